/// <summary>
/// Test group a player falls in for a decision point; NONE until the server answers.
/// </summary>
public enum SegmentTypes
{
	NONE,
	A,
	B
}
