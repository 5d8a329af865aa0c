/*
 * Base MonoBehaviour for loot items; every subclass must report its Rarity.
 */
using UnityEngine;

public abstract class AbstractLootItem : MonoBehaviour
{
    public abstract Rarity GetRarity();
}
