/// <summary>
/// Chain kinds by their behaviour: an accumulative chain adds up progress stage after stage, as a
/// chained match does.
/// </summary>
public static class ChainedMatchTypes
{
	public const ChainedType ACCUMULATIVE = ChainedType.CHAINED;
}
