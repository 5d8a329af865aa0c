/// <summary>
/// Counts campaign missions won for the first time into their achievement missions: one for the
/// whole campaign and one for each campaign path.
/// </summary>
public static class AchievementCampaingMission
{
	private const string CAMPAIGN_ACHIEVEMENT_KEY = "CAMPAIGN_ACHIEVEMENT";

	public static void AddCampaingCombat(string _pathId, int _quantity)
	{
		AchievementsManager.Instance.IncreaseValue(CAMPAIGN_ACHIEVEMENT_KEY, _quantity);
		AchievementsManager.Instance.IncreaseValue(CAMPAIGN_ACHIEVEMENT_KEY + "_" + _pathId, _quantity);
	}
}
