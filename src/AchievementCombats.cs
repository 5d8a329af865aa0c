/// <summary>
/// Counts enemies killed and combats won into their achievement missions.
/// </summary>
public static class AchievementCombats
{
	private const string ENEMIES_KILLED_ACHIEVEMENT_KEY = "ENEMIES_KILLED_ACHIEVEMENT";
	private const string COMBATS_WON_ACHIEVEMENT_KEY = "COMBATS_WON_ACHIEVEMENT";

	/// <summary>
	/// Called once for each enemy fighter that dies in a player's combat.
	/// </summary>
	public static void AddEnemyDead(AbstractFighter _killedFighter)
	{
		AchievementsManager.Instance.IncreaseValue(ENEMIES_KILLED_ACHIEVEMENT_KEY, 1);
	}

	/// <summary>
	/// Called once for each combat the player wins.
	/// </summary>
	public static void AddMatchSnapshootWhenWin(MatchSnapshot _matchSnapshot)
	{
		AchievementsManager.Instance.IncreaseValue(COMBATS_WON_ACHIEVEMENT_KEY, 1);
	}
}
