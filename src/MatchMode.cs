/// <summary>
/// How a match or an event stage is played: a single combat, rounds (plain, horde, survival) or
/// chained combats, and whether its content is fixed (DEFAULT) or random.
/// </summary>
public enum MatchMode
{
	DEFAULT,
	SINGLE_MATCH,
	ROUNDS,
	ROUNDS_HORDE,
	ROUNDS_SURVIVAL,
	CHAINED,
	RANDOM
}
