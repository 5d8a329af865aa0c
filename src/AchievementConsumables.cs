/// <summary>
/// Counts the consumables the player uses into their achievement missions.
/// </summary>
public static class AchievementConsumables
{
	private const string HEALING_CONSUMABLES_ACHIEVEMENT_KEY = "HEALING_CONSUMABLES_ACHIEVEMENT";
	private const string TRAINING_CONSUMABLES_ACHIEVEMENT_KEY = "TRAINING_CONSUMABLES_ACHIEVEMENT";
	private const string XP_CONSUMABLES_ACHIEVEMENT_KEY = "XP_CONSUMABLES_ACHIEVEMENT";

	/// <summary>
	/// One use of a consumable of this type; types with no case here are not counted.
	/// </summary>
	public static void AddConsumable(ConsumableType _type)
	{
		switch (_type)
		{
			case ConsumableType.HEALING:
				AchievementsManager.Instance.IncreaseValue(HEALING_CONSUMABLES_ACHIEVEMENT_KEY, 1);
				break;

			case ConsumableType.TRAINING:
				AchievementsManager.Instance.IncreaseValue(TRAINING_CONSUMABLES_ACHIEVEMENT_KEY, 1);
				break;

			case ConsumableType.XP:
				AchievementsManager.Instance.IncreaseValue(XP_CONSUMABLES_ACHIEVEMENT_KEY, 1);
				break;
		}
	}
}
