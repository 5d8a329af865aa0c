/// <summary>
/// Match difficulties. NORMAL, HARD and EPIC are 0, 1 and 2: arrays (difficulty icons, expected
/// metalevels) are indexed by them and campaign stars map onto them. NONE is last, so it must be
/// excluded before comparing with "greater than NORMAL".
/// </summary>
public enum MatchDifficulties
{
	NORMAL,
	HARD,
	EPIC,
	EASY,
	NONE
}
