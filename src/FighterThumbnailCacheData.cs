/// <summary>
/// Plain record pairing a fighter id and hash with a slot index that starts at -1.
/// </summary>
public class FighterThumbnailCacheData
{
    public string fighterId;
    public string fighterHash;
    public int slotIndex = -1;
}
