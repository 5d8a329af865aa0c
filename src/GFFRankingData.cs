/// <summary>
/// Abstract base for ranking entries, carrying a single rank position.
/// </summary>
public abstract class GFFRankingData
{
	public int rankPos;
}
