/*
 * Serializable per-slot options for five equipment slots. Each slot has a generate flag that
 * defaults to true and a rarity that defaults to Rarity.NONE.
 */
using System;

// Added seriazlitable to inspect all unlocks groups
[System.Serializable]
public class FighterStatueEquipmentOptions
{ 
    public bool generateRightItem = true;
    public Rarity rightItemRarity = Rarity.NONE;
    public bool generateLeftItem = true;
    public Rarity leftItemRarity = Rarity.NONE;
    public bool generateUtil1Item = true;
    public Rarity util1Rarity = Rarity.NONE;
    public bool generateUtil2Item = true;
    public Rarity util2Rarity = Rarity.NONE;
    public bool generateHelmetItem = true;
    public Rarity helmetRarity = Rarity.NONE;
}
