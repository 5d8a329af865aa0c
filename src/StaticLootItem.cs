/*
 * A loot entry whose fixed baseChance is StaticLootTable's selection weight.
 */
using UnityEngine;

public class StaticLootItem : GenericLootInfo
{

    public float baseChance = 1.0f;


}
