// Stand-in for Unity Ads (UnityEngine.Advertisements): the SDK on the device. Once initialised with a game id it holds
// a rewarded video ready for each placement. Show plays the video in the SDK's own full-screen view: the game goes to
// the background while it plays and comes back when it ends; the player watches what they asked for to its end, so the
// caller's result callback hears ShowResult.Finished on the return. Shown before initialisation, it reports Failed.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static string s_GameId;

		public static bool isSupported
		{
			get { return true; }
		}

		public static bool isInitialized
		{
			get { return s_GameId != null; }
		}

		public static void Initialize(string gameId)
		{
			s_GameId = gameId;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized && !string.IsNullOrEmpty(placementId);
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = ShowResult.Failed;
			if (IsReady(placementId))
			{
				EngineLoop.Pause(true);
				EngineLoop.Pause(false);
				result = ShowResult.Finished;
			}
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(result);
			}
		}
	}
}
