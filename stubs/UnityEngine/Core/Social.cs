// Stand-in for the Unity engine's Social (UnityEngine) and UnityEngine.SocialPlatforms.ILocalUser: no social platform is
// signed in on a headless player, so the user stays unauthenticated and every request answers false.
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
		static readonly ILocalUser s_User = new NoUser();

		public static ILocalUser localUser { get { return s_User; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
		public static void ShowAchievementsUI() { }

		sealed class NoUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public string id { get { return "0"; } }
			public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
		}
	}
}
