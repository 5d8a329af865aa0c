// Stand-in for the Unity engine's Social (UnityEngine) and UnityEngine.SocialPlatforms.ILocalUser: the device's platform
// account (Game Center, Play Games) is signed in, with the device's id as its id, as on a phone signed in to its store;
// the game logs in to its backend with it. No achievements are kept, so reporting one answers false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser s_User = new DeviceUser();

		public static ILocalUser localUser { get { return s_User; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
		public static void ShowAchievementsUI() { }

		sealed class DeviceUser : ILocalUser
		{
			public bool authenticated { get { return true; } }
			public string id { get { return SystemInfo.deviceUniqueIdentifier; } }
			public void Authenticate(Action<bool> callback) { if (callback != null) callback(true); }
		}
	}
}
