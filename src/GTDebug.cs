using UnityEngine;

/// <summary>
/// Debug log tagged with the part of the game it comes from.
/// </summary>
public static class GTDebug
{
	public enum Context
	{
		Downsample,
		SceneFSM
	}

	public static void Log(Context _context, string _message, bool _isError = false)
	{
		string message = string.Format("[{0}] {1}", _context, _message);
		if (_isError)
		{
			Debug.LogError(message);
		}
		else
		{
			Debug.Log(message);
		}
	}
}
