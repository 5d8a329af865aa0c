/// <summary>
/// Parts a fighter is assembled from when instantiated.
/// </summary>
public enum FIGHTER_PREFABS
{
	VISUAL,
	STATS,
	CITY,
	COMBAT
}
