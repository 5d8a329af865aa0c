/*
 * Defines the equipment data, definition and prefab types, plus a generic MonoBehaviour base.
 * EquipableItemData holds per-instance forge level, XP and lock state. EquipableItemDefinition
 * holds fixed stats and picks a main stat by equipment type, and EquipableItemPrefab wraps one
 * definition. CodeItem pairs a data object with a prefab. On Start it initialises from the
 * prefab's info path if a prefab is set, otherwise from the data.
 */
using System;
using UnityEngine;

#region data

[Serializable]
public class EquipableItemData : GenericItemData {
    
    /// <summary>
    /// Stored zero-based. GetForgeLevel(true) adds one for display, so level 2 shows as 3.
    /// </summary>
    public int level = 0;
    public int xp = 0;

    public EquipableItemData () {

    }

    public EquipableItemData (string _objPath) : base (_objPath) {

    }

    public bool locked { get; set; }

    public bool IsSpecial() {

        return false;
    }

    public int GetForgeLevel(bool _human = false) {
        if (_human) {
            return level + 1;
        } else {
            return level;
        }
    }

    public int GetXpCurrentLevel() {
        return xp;
    }

    public void SetLevel(int _level) {
        level = _level;
    }

    public void SetExp(int _xp) {
        xp = _xp;
    }

    public void LockItem() {
        locked = true;
    }

    public void UnlockItem() {
        locked = false;
    }
}
#endregion

#region definition
[Serializable]
public class EquipableItemDefinition : GenericItemDefinition {
    public Rarity rarity;
    public Skin skin;
    public EquipableType type;
    public EquipableSubType subType;
    public FighterTypes canBeUsedBy;
    public System.Collections.Generic.List<FighterStatModifierSO.SerializableFighterStatModifier> stats;
    public System.Collections.Generic.List<DamageCondition.DamageConditionSerializable> damageModifiers;

    public int sellPrice;
    public int metalevel;
    public int lootMetalevel;
    public int minimumRankForEquip;
    public int maxForgeLevel;
    public bool isForgeWildCard;
    public int minExpToWildCard;
    public int percentageForWildCard;

    /// <summary>
    /// For a weapon, the first DEFENSE stat is returned for shields and the first DAMAGE stat for
    /// everything else; either can be null if missing. For a util or helmet, the stat with the
    /// highest baseValue is returned, and ties keep the earlier entry: base values 5, 8, 8 return
    /// the first 8. Any other type returns null.
    /// </summary>
    public FighterStatModifierSO.SerializableFighterStatModifier GetMainStat() {
        FighterStatModifierSO.SerializableFighterStatModifier toReturn = null;
        bool isWeapon = GFFEquipableItemManager.IsWeapon(type);
        bool isUtilOrHelmet = GFFEquipableItemManager.IsUtilOrHelmet(type);
        if (isWeapon) {
            if (type == EquipableType.SHIELD) {
                toReturn = GetStat(StatType.DEFENSE);
            } else {
                toReturn = GetStat(StatType.DAMAGE);
            }
        } else if (isUtilOrHelmet) {
            foreach (FighterStatModifierSO.SerializableFighterStatModifier mod in stats) {
                if (toReturn == null || toReturn.baseValue < mod.baseValue) {
                    toReturn = mod;
                }
            }
        } else if (type == EquipableType.SCRAP || type == EquipableType.FORGEWILDCARD) {
            toReturn = null;
        }
        return toReturn;
    }

    /// <summary>
    /// Counts stats that differ from their defaults and stops at the second one. It returns true
    /// only for two or more.
    /// </summary>
    public bool HasMoreThanOneStat() {
        int statsWithoutDefault = 0;
        foreach (FighterStatModifierSO.SerializableFighterStatModifier stat in stats) {
            bool result = stat.IsDifferentFromDefault();
            if (result) {
                statsWithoutDefault++;
                if (statsWithoutDefault > 1) {
                    break;
                }
            }
        }

        return statsWithoutDefault > 1;
    }


    private FighterStatModifierSO.SerializableFighterStatModifier GetStat(StatType _type) {
        FighterStatModifierSO.SerializableFighterStatModifier toReturn = null;
        foreach (FighterStatModifierSO.SerializableFighterStatModifier mod in stats) {
            if (mod.GetStatType() == _type) {
                toReturn = mod;
                break;
            }
        }

        return toReturn;
    }

    public string GetLocalizedName() {
        return RebornLocalization.Get(itemKey);
    }

    /// <summary>
    /// Uses the main stat's value at the given level, truncated to an int. It is 0 when the item
    /// has no main stat.
    /// </summary>
    public int GetWeaponQuality(int _level) {
        FighterStatModifierSO.SerializableFighterStatModifier stat = GetMainStat();
        if (stat == null) {
            return 0;
        }

        return (int) stat.GetValue(_level);

    }

    /// <summary>
    /// Maps lootMetalevel to its last digit, with 0 read as 10. So 23 gives 3, while 30 and 0 both
    /// give 10.
    /// </summary>
    public int GetRelativeLevel() {
        int tens = lootMetalevel / 10;
        int lastDigit = lootMetalevel - (tens * 10);
        if (lastDigit == 0) {
            return 10;
        }

        return lastDigit;
    }
}

#endregion

#region prefab

[Serializable]
public class EquipableItemPrefab : GenericItemPrefab {

    public EquipableItemDefinition equipmentInfo;

    /// <summary>
    /// The cast throws if the definition is not an EquipableItemDefinition.
    /// </summary>
    public override void CopyInfo(GenericItemDefinition _info) {
        equipmentInfo = (EquipableItemDefinition)_info;
    }

    public override GenericItemDefinition GetItemDefinition() {
        return equipmentInfo;
    }

    public override Rarity GetRarity() {
        return equipmentInfo.rarity;
    }
}

#endregion

/// <summary>
/// T needs a public parameterless constructor, which the new() constraint enforces.
/// </summary>
public abstract class CodeItem<T, E> : MonoBehaviour where T : GenericItemData, new() where E: GenericItemPrefab {
    public T itemData;
    public E itemPrefab;

    public abstract void Initialize(string _objPath);
    public abstract void Initialize(T _itemData);

    /// <summary>
    /// A set prefab takes precedence over existing data. Initialize(string) may rebuild itemData
    /// from the path, as EquipableItem does.
    /// </summary>
    protected virtual void Start() {
        if (itemPrefab != null) {
            Initialize(itemPrefab.infoPrefabPath);
        } else if (itemData != null) {
            Initialize(itemData);
        }
    }

    public GenericItemData GetItemData() {
        return itemData;
    }

    public GenericItemPrefab GetItemSO() {
        return itemPrefab;
    }

    
}
