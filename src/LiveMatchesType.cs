/// <summary>
/// How a live event's matches are set: a fixed list or generated at random.
/// </summary>
public enum LiveMatchesType
{
	FIXED,
	RANDOM
}
