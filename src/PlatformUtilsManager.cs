using System.IO;
using UnityEngine;

public static class PlatformUtilsManager
{
	/// <summary>Free bytes, available to this user, on the drive that holds the game's data folder.</summary>
	public static ulong GetFileSystemFreeSpace()
	{
		DriveInfo drive = new DriveInfo(Path.GetFullPath(Application.persistentDataPath));
		return (ulong)drive.AvailableFreeSpace;
	}
}
