/*
 * Holds a per-level table of forge multipliers and turns it into experience numbers for the forge
 * screens. Each getter reads one column from a row chosen by a clamped index. The experience
 * methods combine three lookups: the xp multiplier indexed by forge level, the base value indexed
 * by the prefab's meta level, and the rarity multiplier indexed by rarity plus one.
 * GetExpToSumFromWeapon totals what a set of sacrificed weapons gives a main weapon. The bar-ratio
 * methods divide such totals by the main weapon's next-level requirement.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName ="ForgeWeapon" ,menuName= "Data/Forge/Weapon",order= 201)]
public class ForgeWeaponSO : ScriptableObject{

    /// <summary>
    /// One row of the table; which row applies depends on the caller, since the same list is
    /// indexed by forge level, meta level or rarity.
    /// </summary>
    [System.Serializable]
    public class ForgeWeaponMultipliers
    {
        
        public float xpMultiplier;
        public float statsMultiplier;
        public float baseValue;
        public float rarityMultiplier;
        public float goldMultiplier;
        public float forgeStone;
        public float sellPriceMultiplier;
    }
    /// <summary>
    /// Divides a sacrificed non-wildcard weapon's level-0 requirement to get its base contribution,
    /// e.g. 30 becomes ceil(30 / 1.5) = 20.
    /// </summary>
    private const float WEAPON_SECONDARY_XP_MODIFIER = 1.5f;

    public List<ForgeWeaponMultipliers> forgeWeaponsLevels = new List<ForgeWeaponMultipliers>();

    /// <summary>
    /// Clamps the index into the table, so with 10 rows a level of 12 reads row 9 and -3 reads row
    /// 0. The list must hold at least one row, since an empty list clamps to -1 and the indexer
    /// throws.
    /// </summary>
    private ForgeWeaponMultipliers GetForgeWeaponMultiplier(int _level)
    {
        if (_level >= forgeWeaponsLevels.Count) _level = forgeWeaponsLevels.Count - 1;
        else if (_level < 0) _level = 0;

        return forgeWeaponsLevels[_level];
    }

    public float GetXpMultiplayer(int _level)
    {
        return GetForgeWeaponMultiplier(_level).xpMultiplier;
    }

    public float GetStatsMultiplier(int _level)
    {
        return GetForgeWeaponMultiplier(_level).statsMultiplier;
    }

    public float GetBaseValue(int _level)
    {
        return GetForgeWeaponMultiplier(_level).baseValue;
    }

    public float GetRarityMultiplier(int _level)
    {
        return GetForgeWeaponMultiplier(_level).rarityMultiplier;
    }

    public float GetGoldMultiplier(int _level)
    {
        return GetForgeWeaponMultiplier(_level).goldMultiplier;
    }
    public float GetForgeStone(int _level) {
        return GetForgeWeaponMultiplier(_level).forgeStone;
    }

    public float GetSellPriceMultiplier(int _level)
    {
        return GetForgeWeaponMultiplier(_level).sellPriceMultiplier;
    }

    /// <summary>
    /// Sums, over every sacrificed weapon, a base amount plus the requirements of all levels it has
    /// already passed plus the xp it holds in its current level.
    /// </summary>
    public int GetExpToSumFromWeapon(List<EquipableItemData> _weapons, EquipableItemData _mainWeapon)
    {
        int exp = 0;

        for (int i = 0; i < _weapons.Count; i++)
        {
            int level = _weapons[i].GetForgeLevel(false);
            int lastLevelExp = 0;

            EquipableItemPrefab itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_weapons[i].objPath);

            // A wildcard's base is the larger of its fixed minimum and a percentage of the main
            // weapon's requirement at its current level. For example, 250 * 30 / 100 = 75 in
            // integer math, and a minimum of 100 wins over it.
            if (itemPrefab.equipmentInfo.isForgeWildCard)
            {
                 int minExpToWildCard = itemPrefab.equipmentInfo.minExpToWildCard;

                 int exPToCurrentLevelOfTarget = GetExpToASelectLevel(_mainWeapon, _mainWeapon.GetForgeLevel(false)) * itemPrefab.equipmentInfo.percentageForWildCard / 100;

                if(minExpToWildCard > exPToCurrentLevelOfTarget)
                {
                    lastLevelExp = minExpToWildCard;
                }
                else
                {
                    lastLevelExp = exPToCurrentLevelOfTarget;
                }
            }
            else
            {
                lastLevelExp = Mathf.CeilToInt(GetXPForItemAndLevel(_weapons[i], 0) / WEAPON_SECONDARY_XP_MODIFIER);
            }
            



            // Adds the requirement of each completed level 0 .. level-1 of the sacrificed weapon,
            // rounded up per level.
            for (int x = 0; x < level; x++)
            {
                lastLevelExp += GetXPForItemAndLevel(_weapons[i], x);
            }

            

            lastLevelExp += _weapons[i].GetXpCurrentLevel();

            exp += lastLevelExp;
        }
        
        return exp;
    }

    /// <summary>
    /// Same formula as GetExpToASelectLevel but rounds up instead of truncating, so 1.25 * 10 * 3 =
    /// 37.5 gives 38 here and 37 there.
    /// </summary>
    private int GetXPForItemAndLevel(EquipableItemData _item, int _itemLevel)
    {
        float multiplier = GetXpMultiplayer(_itemLevel);
        float baseValue = GetBaseValue(GetMetaLevelFromWeapon(_item));
        float rarityMultiplier = GetRarityMultiplier(GetRarityFromWeapon(_item));


        return Mathf.CeilToInt(multiplier * baseValue * rarityMultiplier);
    }

    public int GetExpToASelectLevel(EquipableItemData _weapon,int _level)
        {
            float _multiplier = GetXpMultiplayer(_level);
            float _basevalue = GetBaseValue(GetMetaLevelFromWeapon(_weapon));
            float _rarityMultiplier = GetRarityMultiplier(GetRarityFromWeapon(_weapon));
            return (int)(_multiplier * _basevalue * _rarityMultiplier);
        }

    /// <summary>
    /// Equivalent to GetExpToASelectLevel at the weapon's own forge level.
    /// </summary>
    public int GetExpToNextLevelFromWeapon(EquipableItemData _weapon)
    {
        float multiplier = GetXpMultiplayer(_weapon.GetForgeLevel(false));
        float baseValue = GetBaseValue(GetMetaLevelFromWeapon(_weapon));
        float rarityMultiplier = GetRarityMultiplier(GetRarityFromWeapon(_weapon));

        return (int)(multiplier * baseValue * rarityMultiplier);
    }

    public int GetMetaLevelFromWeapon(EquipableItemData _weapon)
    {
        EquipableItemPrefab _weaponPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_weapon.objPath);
        return (_weaponPrefab.equipmentInfo.metalevel);
    }

    /// <summary>
    /// The enum value is shifted by one before it indexes the table, so rarity 0 reads row 1.
    /// </summary>
    public int GetRarityFromWeapon(EquipableItemData _weapon)
    {
        EquipableItemPrefab _weaponPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_weapon.objPath);
        int rarity= (int)_weaponPrefab.equipmentInfo.rarity;
        return rarity+1;
    }

    /// <summary>
    /// Returns 0 when the requirement is 0 instead of dividing by it; the result is not capped at
    /// 1.
    /// </summary>
    public float GetExpBarRatio(EquipableItemData _weapon)
    {
        float ratio = 0;

        float expNextLevel = GetExpToNextLevelFromWeapon(_weapon);
        float currentExp = _weapon.GetXpCurrentLevel();

        if (expNextLevel == 0)
            return ratio;

        ratio = currentExp / expNextLevel;

        return ratio;
    }

    /// <summary>
    /// Uses the given xp instead of the weapon's stored xp; negative or oversized values pass
    /// through unclamped.
    /// </summary>
    public float GetExpBarRatio(EquipableItemData _weapon, int _xp)
    {
        float ratio = 0;

        float expNextLevel = GetExpToNextLevelFromWeapon(_weapon);
        float currentExp = _xp;

        if (expNextLevel == 0)
            return ratio;

        ratio = currentExp / expNextLevel;

        return ratio;
    }

    /// <summary>
    /// Projects the main weapon's current xp plus everything gained from the secondaries against
    /// one level's requirement, capped at 1. It stays 0 when nothing is selected.
    /// </summary>
    public float GetExpGainBarRatio(EquipableItemData _mainWeapon , List<EquipableItemData> _secondaryWeapons)
    {
        float ratio = 0f;
        if(_secondaryWeapons.Count > 0)
        {
            float expNextLevel = GetExpToNextLevelFromWeapon(_mainWeapon);
            
            float exp = GetExpToSumFromWeapon(_secondaryWeapons, _mainWeapon);
            exp += _mainWeapon.GetXpCurrentLevel();

            if (exp == 0 || expNextLevel == 0)
                return ratio;

            ratio = exp / expNextLevel;

            if (ratio > 1) return 1f;

        }

        return ratio;
    }

}
