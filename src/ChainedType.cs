/// <summary>
/// Kind of a live event's chain of stages.
/// </summary>
public enum ChainedType
{
	COMBAT,
	CHAINED,
	HORDE,
	SURVIVAL,
	SEASON
}
