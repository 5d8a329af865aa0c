/// <summary>
/// Counts hired gladiators and the highest gladiator level reached into their achievement missions.
/// </summary>
public static class AchievementGladiatorsLevel
{
	private const string GLADIATORS_HIRED_ACHIEVEMENT_KEY = "GLADIATORS_HIRED_ACHIEVEMENT";
	private const string GLADIATOR_LEVEL_ACHIEVEMENT_KEY = "GLADIATOR_LEVEL_ACHIEVEMENT";

	public static void OnGladiatorHired(FighterData _data)
	{
		AchievementsManager.Instance.IncreaseValue(GLADIATORS_HIRED_ACHIEVEMENT_KEY, 1);
		OnGladiatorLevelUp(_data);
	}

	/// <summary>
	/// The mission keeps the highest level shown to the player (meta level, counted from 1).
	/// </summary>
	public static void OnGladiatorLevelUp(FighterData _data)
	{
		AchievementsManager.Instance.IncreaseValueTo(GLADIATOR_LEVEL_ACHIEVEMENT_KEY, _data.GetMetaLevel(true));
	}
}
