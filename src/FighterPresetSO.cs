/*
 * Editor-created asset that stores one fighter preset as plain fields. Most groups of values are
 * preceded by a boolean "set" flag, which is followed by the fields it covers. For example,
 * setRarity comes before minRarity and maxRarity, and setPrefabs comes before the three prefab
 * name strings. The class has no methods, so it only holds data for whatever reads the asset.
 */
using UnityEngine;

/// <summary>
/// Adds an "Assets &gt; Create &gt; ScriptableObjects &gt; FighterPreset" menu entry that creates
/// new assets named "FighterPreset" by default.
/// </summary>
[CreateAssetMenu(fileName ="FighterPreset",menuName ="ScriptableObjects/FighterPreset",order =1)]
public class FighterPresetSO : ScriptableObject
{
    public bool setName;
    public string fighterName;
    public bool setRarity;
    public Rarity minRarity;
    public Rarity maxRarity;
    public bool setType;
    public FighterTypes type;
    public bool setPrefabs;
    public string visualPrefab;
    public string combatPrefab;
    public string cityPrefab;
    public bool setRightSlot;
    public EquipableItemPrefab rightSlotItem;
    public EquipableItemPrefab[] rightSlotRandomItems;
    public bool setLeftSlot;
    public EquipableItemPrefab leftSlotItem;
    public EquipableItemPrefab[] leftSlotRandomItems;
    public bool setHelmetSlot;
    public EquipableItemPrefab helmetSlot;
    public EquipableItemPrefab[] helmetSlotRandomItems;
    public bool setUtility1Slot;
    public EquipableItemPrefab utility1Slot;
    public bool setUtility2Slot;
    public EquipableItemPrefab utility2Slot;
    /// <summary>
    /// Unlike the other flags, this one has no value field of its own after it.
    /// </summary>
    public bool setSkillsAutomatically;
    public bool setActiveSkills;
    public ActiveSkillSO.ActiveSkillSOSerializable[] activeSkills;
    public bool setPassiveSkills;
    public PassiveSkillSO.PassiveSkillSOSerializable[] passiveSkills;
    /// <summary>
    /// No flag precedes this array, unlike most of the other groups.
    /// </summary>
    public FighterStatModifierSO.SerializableFighterStatModifier[] customEnemyModifiers;
    public bool setUnlocks;
    public UnlockTypes[] unlockTypes;
    public int[] unlockLevels;
    public int[] unlockLevelsMax;
    public bool setPremiumSkinConfig;
    public SkinConfigsPackSO premiumSkinConfigsPack;
    public bool setSkinConfig;
    public SkinConfigScriptableObject skinConfig;
    public bool setMtlvl;
    public int rank;
    public int level;
    public bool setPower;
    public bool setRealPowerForDevelopment;
    public int power;
    public bool setTraining;
    public int minTraining;
    public int maxTraining;
    /// <summary>
    /// Stands alone, with no flag and no value fields paired with it.
    /// </summary>
    public bool avoidHelmet;
}
