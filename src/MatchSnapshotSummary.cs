/// <summary>
/// Holds a subset of MatchSnapshot's fields: id, power, loot metalevel, seeds, stage index and
/// base-match names.
/// </summary>
public class MatchSnapshotSummary
{
    public string id;

    public int totalPower;

    public int lootMetaLevel;

    public int fixedSeed;
    public int randomSeed;
    public int stageIndex;
    public string baseMatchName;
    public string originalBaseMatchReference;
}
