/*
 * Serializable settings for one spin prize: its item or loot table, rarity, and display and real
 * weights.
 */
using System;

[Serializable]
public class SpinPrize
{
    public string itemOrLootTable;
    public bool isDead;
    public Rarity rarity;
    public float visualWeight;
    public float realWeight;
}
