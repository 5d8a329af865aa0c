/*
 * Query settings for a loot-table draw: rarity, tag filter, tag-only mode, and whether the rarity
 * was rolled.
 */
using UnityEngine;

public class RandomItemOptions
{
    public Rarity rarity = Rarity.NONE;
    public string itemsTag;
    public bool tagOnly;
    /// <summary>
    /// The loot table sets this when it rolls the rarity itself, so an empty result can be retried
    /// with Rarity.NONE.
    /// </summary>
    public bool isRandomRarity = false;


    public RandomItemOptions(Rarity _rarity, string _itemsTag = null, bool _tagOnly = false){
        rarity = _rarity;
        itemsTag = _itemsTag;
        tagOnly = _tagOnly;
    }

    /// <summary>
    /// Builds a fresh instance on each get, because the loot table writes back into the options it
    /// receives.
    /// </summary>
    public static RandomItemOptions DEFAULT {
        get {
            return new RandomItemOptions(Rarity.NONE, null, false);
        }
    }
}
