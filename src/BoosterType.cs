/// <summary>
/// What an active booster speeds up or improves.
/// </summary>
public enum BoosterType
{
	XP,
	TRAINING,
	HEALING,
	HEALTH
}
