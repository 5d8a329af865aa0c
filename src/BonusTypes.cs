/// <summary>
/// What a building, statue or general bonus improves.
/// </summary>
public enum BonusTypes
{
	PRODUCTION,
	PRODUCTION_TIME,
	BUILD_TIME,
	HEALING_TRAINING_TIME,
	FIGHTER_STATS
}
