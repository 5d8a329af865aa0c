/// <summary>
/// Fighter quantities used as class restrictions of a match.
/// </summary>
public static class QuestRestrictions
{
	public const int MAX_2_CUS = 2;
	public const int MAX_3_CUS = 3;
	/// <summary>No limit.</summary>
	public const int UNRESTRICTED_NORMAL_QTY = int.MaxValue;
}
