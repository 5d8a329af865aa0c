using System;

/// <summary>
/// Run once when a save from before the achievements is updated: counts what the player already
/// has into the missions, then marks the tiers already completed so they pay their
/// retrocompatibility rewards.
/// </summary>
public static class AchievementsRetroactivity
{
	public static void CheckRetroAchievements()
	{
		foreach (FighterData fighter in GameFSM.gameData.fighters)
		{
			AchievementGladiatorsLevel.OnGladiatorLevelUp(fighter);
		}

		foreach (AchievementMission.GLOBAL_DIFFICULTY category in Enum.GetValues(typeof(AchievementMission.GLOBAL_DIFFICULTY)))
		{
			foreach (AchievementMission mission in AchievementsManager.Instance.GetListByCategory(category))
			{
				mission.SetRetroActivity();
			}
		}
	}
}
