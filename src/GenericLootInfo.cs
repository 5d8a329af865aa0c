using UnityEngine;

/// <summary>
/// Base class for a lootable item
/// </summary>
public class GenericLootInfo : MonoBehaviour
{
    /// <summary>
    /// Unique ID for this lootable item.
    /// </summary>
    public string ID;

    public string lootInfoPath;

 

    public bool overrideEditor;

    /// <summary>
    /// If this is != "" This item is limited to a specific loot table (identified by its tag)
    /// </summary>
    public string tableTag;

    /// <summary>
    /// Some loot items depend on previous loot items being acquired for them to show up in the loot table.
    /// If this is not final, we don't want to check if it's compatible with the loot table tag.
    /// 
    /// For instance, Weapons and Bases are not final, their tool components are.
    /// </summary>
    public bool isFinal = true;

    public Rarity GetRarity()
    {
        // Prefabs without an AbstractLootItem count as rarity NONE.
        AbstractLootItem lootItem = GetComponent<AbstractLootItem>();
        if (lootItem == null)
        {
            return Rarity.NONE;
        }
        return lootItem.GetRarity();
    }

    public bool CompatibleWithTag(string _tag, bool _tagOnly)
    {
        bool compatible = false;

        // Items that are not final go into every table, whatever their tag.
        if (!isFinal)
        {
            compatible = true;
        }
        else if (string.IsNullOrEmpty(tableTag) && !_tagOnly)
        {
            // An untagged item fits any table unless the table asks for tagged items only.
            compatible = true;
        }
        else if (string.IsNullOrEmpty(_tag) && string.IsNullOrEmpty(tableTag))
        {
            compatible = true;
        }
        else
        {
            // Otherwise the tags must match exactly; an empty table tag never matches a tagged
            // item.
            compatible = _tag == tableTag;
        }

        return compatible;
    }
}
