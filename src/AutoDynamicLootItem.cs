/// <summary>
/// Loot weight for an item, plus the chance last computed for it.
/// </summary>
public class AutoDynamicLootItem : GenericLootInfo
{
    public float finalChance;
    public float baseLootWeight = 1f;
}
