/// <summary>
/// Parts a fighter is assembled from when instantiated. STATS is the default value: a request of one
/// default part (new FIGHTER_PREFABS[1]) builds a fighter with only its class stats, which the callers read.
/// </summary>
public enum FIGHTER_PREFABS
{
	STATS,
	VISUAL,
	CITY,
	COMBAT
}
