/*
 * Holds one fighter's state: identity, experience and rank data, equipped items, skill levels,
 * unlocks and training timers. Experience queries pick one of the FighterManager exp modules by
 * fighter type (heroes have their own table, and others can ask for an old one) and work out spans
 * and progress from the zero-based meta-level. Item calls go to the inventory, which
 * InitializeInventory sets up with five single-capacity slots. Skills live in two dictionaries
 * chosen by the passive flag. Unlocks store a level each and note first-time additions in
 * newUnlocks until ClearNewUnlocksList is called.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

[System.Serializable]
public class FighterData
{
    public FighterData()
    {
    }

    public class FighterDataPowerComparer: IComparer<FighterData>
    {
        /// <summary>
        /// Sorts by power in descending order: with x.power 10 and y.power 30 it returns 20, so y
        /// comes first.
        /// </summary>
        public int Compare(FighterData x, FighterData y)
        {
          return y.power - x.power;
        }
    }

    [System.Serializable]
    public class LevelData
    {
      /// <summary>
      /// Zero-based overall level that every experience lookup is keyed on.
      /// </summary>
      public int metaLvl;
      /// <summary>
      /// Zero-based level within the current rank; CanLevelUp stops at LEVELS_PER_RANK - 1.
      /// </summary>
      public int lvl;
      public int rank;
      
      public LevelData()
      {
        
      }
    }

    /// <summary>
    /// Number of human-readable relative levels per armor level in CalculateArmorLvl.
    /// </summary>
    public static readonly float ARMOR_LVL_INCREMENTS = 5f;

    /// <summary>
    /// A new GUID is made at construction, but the JSON round trip in CreateCopy writes the stored
    /// id back, so a copy has the same id.
    /// </summary>
    public string id = System.Guid.NewGuid().ToString();
    public string name;
    public int totalExperience;
    public int power;
    public int training;
    public Rarity rarity;
    public Inventory<EquipableItemData> inventory = new Inventory<EquipableItemData>();
    /// <summary>
    /// 1 means full health and 0 means dead; IsHealed and IsDead compare these exact values.
    /// </summary>
    public float normalizedHealth = 1f;

    public string visualPrefab;
    public string combatPrefab;
    public string cityPrefab;

    public FighterData.LevelData lvlData = new FighterData.LevelData();
    /// <summary>
    /// Levels are stored zero-based, and a newly added skill starts at 0.
    /// </summary>
    public Dictionary<string, int> activeSkills = new Dictionary<string, int>(); // <skill_id, skill_level>
    public Dictionary<string, int> passiveSkills = new Dictionary<string, int>(); // <skill_id, skill_level>

    public Dictionary<UnlockTypes, int> unlocks = new Dictionary<UnlockTypes, int>();
    /// <summary>
    /// Not serialized, so a copy made by CreateCopy starts with this list empty.
    /// </summary>
    [JsonIgnore] public List<UnlockTypes> newUnlocks = new List<UnlockTypes>();

    /// <summary>
    /// DateTime.MinValue means no date is set; HasTrainingLost and RemoveTrainingLostDate use it as
    /// that marker.
    /// </summary>
    public DateTime trainingLostDate = DateTime.MinValue;

    public FighterTypes type;
    public int initialRank;

    public SkinManager.SavableSkinConfig savableSkinConfig;

    public bool isAI;
    public float AImetalevelTweak;
    [JsonIgnore] public int metalevelReference;

    public int heroNumberOfPackagesPayed;

    public bool isTrainingBoosterActive;

    public int skillGenerationSeed;

    public List<string> fixedActiveSkills = new List<string>();
    public List<string> fixedPassiveSkills = new List<string>();
    public bool fixedSkillsGenerated;

    public bool someSkillHasBeenRevealed;
    public int skillRevealIndex;

    /// <summary>
    /// Returns 0 when the ArmorPart unlock is missing, rather than the -1 that GetUnlockLevel
    /// gives; the setter discards any value.
    /// </summary>
    [JsonIgnore] public int ArmorLevel
    {
      get
      {
        return HasUnlock(UnlockTypes.ArmorPart) ? GetUnlockLevel(UnlockTypes.ArmorPart) : 0;
      }
      private set
      {
      }
    }

    [JsonIgnore] public float m_eloModifier = 1f;

    /// <summary>
    /// Ignored by JSON, so CreateCopy assigns it by hand and the copy shares the same array.
    /// </summary>
    [JsonIgnore] public FighterStatModifierSO.SerializableFighterStatModifier[] enemyCustomModifiers;

    /// <summary>
    /// Keeps the given LevelData instance itself, so the caller and this fighter share it.
    /// </summary>
    public FighterData(FighterData.LevelData _lvlData) : this()
    {
      lvlData = _lvlData;
    }

    /// <summary>
    /// Makes a deep copy by a JSON round trip. Fields marked JsonIgnore come back at their
    /// defaults, so the two that matter are copied by hand afterward.
    /// </summary>
    public FighterData CreateCopy()
    {
      var fighterDataJson = JsonConvert.SerializeObject(this);
      var newDataCopy = JsonConvert.DeserializeObject<FighterData>(fighterDataJson);
      newDataCopy.enemyCustomModifiers = enemyCustomModifiers;
      newDataCopy.m_eloModifier = m_eloModifier;
      return newDataCopy;
    }

    public bool CanPromote()
    {
      return FighterManager.Instance.CanPromote(this);
    }

    /// <summary>
    /// The first call gives the span of the level and the second gives the experience earned within
    /// it. With a span of 500 and 520 earned, 500 - 520 = -20 &lt;= 0, so the fighter can level up.
    /// The last level of a rank always returns false.
    /// </summary>
    public bool CanLevelUp()
    {
      return GetRelativeExpToNextLevel() - GetNeededExpToNextLevel() <= 0
        && lvlData.lvl < FighterManager.LEVELS_PER_RANK - 1;
    }

    public bool IsHealed()
    {
      return normalizedHealth == 1;
    }

    public bool IsDead()
    {
      return normalizedHealth == 0;
    }

    public void InitializeInventory()
    {
      // Five slots: head, two weapons and two utility, each holding one item.
      inventory.Init(new Dictionary<SlotType, int>() { { SlotType.Head, 1 }, { SlotType.LeftWeapon, 1 }, { SlotType.RightWeapon, 1 }, { SlotType.Utility1, 1 }, { SlotType.Utility2, 1 } }, false);
    }

    public bool AddItem(EquipableItemData _item)
    {
      return inventory.AddItem(_item, false);
    }

    public bool AddItem(EquipableItemData _item, SlotType _slot, bool _regenerateFighterThumbnail = false)
    {
        return inventory.AddItem(_item, _slot, false);
    }

    public void RemoveItem(EquipableItemData _item)
    {
      inventory.RemoveItem(_item, false);
    }

    /// <summary>
    /// Returns the first item found in the slot, or null when the slot is empty.
    /// </summary>
    public EquipableItemData GetItem(SlotType _type)
    {
      List<EquipableItemData> items = inventory.FindItemsBySlotType(_type);
      if(items == null || items.Count == 0)
      {
          return null;
      }
      return items[0];
    }

    public List<EquipableItemData> GetAllItems()
    {
      return inventory.GetAllItems(false);
    }

    public bool CanEquip(EquipableItemPrefab _item)
    {
      if(_item == null)
      {
          return false;
      }

      // Despite the name, this is true for scrap and forge-wildcard items, which the return then
      // rejects.
      bool isOfSameType = _item.equipmentInfo.type == EquipableType.SCRAP || _item.equipmentInfo.type == EquipableType.FORGEWILDCARD;
      bool canBeUsedBySameType = _item.equipmentInfo.canBeUsedBy == FighterTypes.ALL || _item.equipmentInfo.canBeUsedBy == type;
      bool unlocksFulfilled = false;
      bool rankRequirement = GetCurrentRank() >= _item.equipmentInfo.minimumRankForEquip;

      switch (_item.equipmentInfo.slotType)
      {
          case SlotType.Head:
              {
              unlocksFulfilled = HasUnlock(UnlockTypes.Helmet);
              break;
              }
          case SlotType.Utility1:
              {
              unlocksFulfilled = HasUnlock(UnlockTypes.UtilSlot);
              break;
              }
          case SlotType.Utility2:
              {
              // Utility2 needs UtilSlot at exactly level 1, because HasUnlock with a level checks
              // for equality.
              unlocksFulfilled = HasUnlock(UnlockTypes.UtilSlot, 1);
              break;
              }
          default:
              {
              unlocksFulfilled = true;
              break;
              }
      }

      return !isOfSameType && canBeUsedBySameType && unlocksFulfilled && rankRequirement;
    }

    public void UseConsumable(CityFighter _fighter, ConsumableItemPrefab _consumablePrefab, ConsumableItemData _consumableData)
    {
      // The effect only applies when the consumable's id is still in the shared consumable
      // inventory; the item is removed before its effect runs.
      bool consumableInInventory = GameFSM.gameData.inventoryConsumable.FindItem(_consumableData.id) != null;
      
      if(consumableInInventory)
      {
        GameFSM.gameData.RemoveConsumableItem(_consumableData, false);
        _consumablePrefab.UseConsumable(_fighter);
      }
    }

    /**
     *  Returns the current meta-level of this fighter.
     */
    public int GetMetaLevel(bool _humanReadable = false)
    {
      if(_humanReadable)
        return lvlData.metaLvl + 1;

      return lvlData.metaLvl;
    }

    public int GetExp()
    {
      return totalExperience;
    }

    /**
     *  Expands the indicated level to determine what is the exp needed from the current one that is keeping, in order
     *  to reach the next level.
     */
    public int GetNeededExpToNextLevel(bool _useOldData = false)
    {
        // Experience earned inside the current meta-level: total minus the cumulative amount at
        // the level's start. With a total of 1250 and a start of 1000, it returns 250. Heroes
        // ignore _useOldData.
        float xpAtLevel = 0;
        if (type != FighterTypes.HERO)
        {
            if(_useOldData)
            xpAtLevel = FighterManager.ExpModuleOld.GetLevelTotalExp(lvlData.metaLvl);
            else
            xpAtLevel = FighterManager.ExpModule.GetLevelTotalExp(lvlData.metaLvl);
        }
        else
        {
            xpAtLevel = FighterManager.ExpModuleHero.GetLevelTotalExp(lvlData.metaLvl);
        }
        return Mathf.FloorToInt(totalExperience - xpAtLevel);
    }

    /**
     *  Expands the indicated level to determine what is the max exp needed to reach the next level.
     */
    public int GetRelativeExpToNextLevel(bool _useOldData = false)
    {
        // Span of the current meta-level, asked of the module with metaLvl + 1 and floored.
        if(type != FighterTypes.HERO)
        {
            if(_useOldData)
            return Mathf.FloorToInt(FighterManager.ExpModuleOld.GetNeededExpToLevelUp(lvlData.metaLvl + 1));
            else
            return Mathf.FloorToInt(FighterManager.ExpModule.GetNeededExpToLevelUp(lvlData.metaLvl + 1));
        }
        else
            return  Mathf.FloorToInt(FighterManager.ExpModuleHero.GetNeededExpToLevelUp(lvlData.metaLvl + 1));
    }

    /// <summary>
    /// Cumulative experience at the start of the next meta-level, always from the current tables.
    /// </summary>
    public int GetTotalExpToNextLevel()
    {
        if (type != FighterTypes.HERO)
        return Mathf.FloorToInt( FighterManager.ExpModule.GetLevelTotalExp(lvlData.metaLvl+1));
        else
        return Mathf.FloorToInt(  FighterManager.ExpModuleHero.GetLevelTotalExp(lvlData.metaLvl + 1));

    }

    public int GetAccumulatedExpInSpecificLevel(int _level)
    {
      int totalXpInLevel = 0;
      if (type != FighterTypes.HERO)
      {
          // Rounds up here, while the other experience getters round down.
          totalXpInLevel = Mathf.CeilToInt(FighterManager.ExpModule.GetLevelTotalExp(_level));
      }
      else
          totalXpInLevel = Mathf.CeilToInt(FighterManager.ExpModuleHero.GetLevelTotalExp(_level));

      return totalXpInLevel;
    }

    /**
     *  Calculates the fraction of exp between current level and next one.
     */
    public float GetExpProgress(bool _unclamped = false, bool _useOldData = false)
    {
        float progress = 0;

        // Despite the method names, the first is the span of the level and the second is what has
        // been earned within it, so progress is earned / span: 250 of 500 gives 0.5.
        float levelSpanExp = GetRelativeExpToNextLevel(_useOldData);
        float earnedExpInLevel = GetNeededExpToNextLevel(_useOldData);

        // A zero span gives 0 instead of dividing by zero, and a fighter with no experience also
        // stays at 0. Unclamped, the result can go past 1 or below 0.
        if(levelSpanExp == 0)
        {
            progress = 0;
        }
        else if(totalExperience != 0)
        {
            progress = earnedExpInLevel / levelSpanExp;
        }

        if(!_unclamped)
            progress = Mathf.Clamp01(progress);

        return progress;
    }

    public int GetRelativeLevel(bool _humanReadable = false)
    {
       if(_humanReadable)
        return lvlData.lvl + 1;

        return lvlData.lvl;
    }

    /// <summary>
    /// Sets total experience to a point between the start of the current meta-level and the start
    /// of the next. With starts of 1000 and 1500 and 0.4, it sets 1200; Mathf.Lerp clamps the
    /// fraction to 0..1.
    /// </summary>
    public void SetCurrentMetalevelXPToLevelPercentaje(float _levelPercentaje)
    {
        int totalXpInLevel = GetAccumulatedExpInSpecificLevel(GetMetaLevel());
        int totalXpInNextLevel = GetTotalExpToNextLevel();
        float xpInLevel = Mathf.Lerp(totalXpInLevel, totalXpInNextLevel, _levelPercentaje);
        ModifyXp((Mathf.CeilToInt(xpInLevel)));
    }

    /**
     *  Returns the current rank of this fighter.
     */
    public int GetCurrentRank(bool _humanReadable = false)
    {
      if(_humanReadable)
      {
        return lvlData.rank + 1;
      }

      return lvlData.rank;
    }

    public int CalculateArmorLvl()
    {
      int relativeLevelHumanReadable = GetRelativeLevel(true);
      // Relative level 9 (zero-based) becomes 10, and 10 / 5 gives armor level 2; levels 0 to 3
      // give 0.
      return Mathf.FloorToInt((float)relativeLevelHumanReadable / ARMOR_LVL_INCREMENTS);
    }

    public bool IsMaxLevelReached()
    {
      // True only at the last zero-based meta-level; IsFinalLevelReached checks the one below it.
      return GetMetaLevel() == (FighterManager.MAX_RANKS_PLAYER * FighterManager.LEVELS_PER_RANK) - 1;
    }

    public bool IsFinalLevelReached()
    {
      return GetMetaLevel() == (FighterManager.MAX_RANKS_PLAYER * FighterManager.LEVELS_PER_RANK) - 2;
    }

    public void ModifyXp(int _xp)
    {
      // Replaces the total instead of adding to it, and negative values become 0.
      totalExperience = Mathf.Clamp(_xp, 0, int.MaxValue);
    }

    public void SetFighterName(string _name)
    {
      name = _name;
      // Once the name is set, the shared game data is refreshed through SetFightersName.
      GameFSM.gameData.SetFightersName();
    }

    public bool SkillExist(string _id, bool _passive)
    {
      Dictionary<string,int> skillsToCheck = GetSkillList(_passive);

      return skillsToCheck.ContainsKey(_id);
    }

    /// <summary>
    /// A missing skill returns 0 even when _human is true, while a skill stored at level 0 returns
    /// 1.
    /// </summary>
    public int GetSkillLevel(string _id, bool _passive = false, bool _human = true)
    {
      bool skillExist = SkillExist(_id, _passive);
      if(!skillExist) return 0;

      Dictionary<string,int> skillsToCheck = GetSkillList(_passive);

      int skillLevel = skillsToCheck[_id];

      if(_human)
        return skillLevel + 1;
      else
        return skillLevel;
    }

    /// <summary>
    /// An existing skill goes up by one level; a new skill is added at level 0.
    /// </summary>
    public void AddOrLevelUpSkill(string _id, bool _passive)
    {
      bool skillExists = SkillExist(_id, _passive);

      if(skillExists)
      {
        LevelUpSkill(_id, _passive, -1);
        return;
      }

      AddNewSkill(_id, _passive, 0);
    }

    /// <summary>
    /// Does nothing if the skill is already there, so an existing level is never overwritten.
    /// </summary>
    public void AddNewSkill(string _id, bool _passive, int _level = 0)
    {
      bool skillExists = SkillExist(_id, _passive);
      if(skillExists) return;

      Dictionary<string,int> skillList = GetSkillList(_passive);
      skillList.Add(_id, _level);
    }

    public void RemoveSkill(string _id, bool _passive = false)
    {
      bool skillExists = SkillExist(_id, _passive);
      if(!skillExists) return;

      Dictionary<string,int> skillList = GetSkillList(_passive);
      skillList.Remove(_id);
    }

    public void LevelUpSkill(string _id, bool _passive, int _level = -1)
    {
      bool skillExist = SkillExist(_id, _passive);
      if(!skillExist) return;

      Dictionary<string,int> skillList = GetSkillList(_passive);

      // -1 means go up by one; any other value sets that absolute level.
      if(_level == -1)
        skillList[_id]++;
      else
        skillList[_id] = _level;
    }

    /// <summary>
    /// Positions follow the dictionary's enumeration order; an index past the end does nothing.
    /// </summary>
    public void LevelUpSkillByIndex(int _index, bool _passive, int _levelsQuantity = -1)
    {
      Dictionary<string,int> skillList = GetSkillList(_passive);

      if(_index >= skillList.Count) return;

      int count = 0;
      string skillId = null;

      foreach (KeyValuePair<string, int> entry in skillList)
      {
        if(count == _index)
        {
          skillId = entry.Key;
          break;
        }

        count ++;
      }

      LevelUpSkill(skillId, _passive, _levelsQuantity);
    }

    public Dictionary<string, int> GetSkillList(bool _passive)
    {
      return _passive ? passiveSkills : activeSkills;
    }

    /// <summary>
    /// Uses the same enumeration order as LevelUpSkillByIndex and returns null when the index is
    /// out of range.
    /// </summary>
    public string GetSkillAtIndex(int _index, bool _passive = false)
    {
      Dictionary<string,int> skillList = GetSkillList(_passive);

      int count = 0;

      foreach (KeyValuePair<string, int> entry in skillList)
      {
        if(_index == count)
        {
          return entry.Key;
        }

        count ++;
      }

      return null;
    }

    public bool HasRevealedSkills()
    {
      return someSkillHasBeenRevealed;
    }

    /// <summary>
    /// Only the latest reveal index is kept.
    /// </summary>
    public void RevealSkill(int revealIndex)
    {
      someSkillHasBeenRevealed = true;
      skillRevealIndex = revealIndex;
    }

    public bool HasToGenerateFixedSkills()
    {
      // Heroes never generate fixed skills.
      return !fixedSkillsGenerated && (type != FighterTypes.HERO);
    }

    /// <summary>
    /// Adds the two skill names without clearing the list first, so repeated calls pile up unless
    /// ClearFixedSkills runs before them.
    /// </summary>
    public void RegisterFixedSkills(SkillScriptableObject _skill1, SkillScriptableObject _skill2, bool _active)
    {
      List<string> skillList = _active ? fixedActiveSkills : fixedPassiveSkills;
      skillList.Add(_skill1.name);
      skillList.Add(_skill2.name);
    }

    public void ClearFixedSkills(bool active)
    {
      if (active)
      {
        fixedActiveSkills.Clear();
      }
      else
      {
        fixedPassiveSkills.Clear();
      }
    }

    public void SetFixedSkillsGenerated(bool generated)
    {
      fixedSkillsGenerated = generated;
    }

    /// <summary>
    /// Only a first-time addition is marked in newUnlocks. Later calls just overwrite the level,
    /// which can also lower it.
    /// </summary>
    public void AddOrUpgradeUnlock(UnlockTypes _unlock, int _level)
    {
      if(!unlocks.ContainsKey(_unlock))
      {
        unlocks.Add(_unlock, _level);
        newUnlocks.Add(_unlock);
      }
      else
      {
        unlocks[_unlock] = _level;
      }
    }

    /// <summary>
    /// -1 accepts any level; any other value needs an exact match, not a minimum.
    /// </summary>
    public bool HasUnlock(UnlockTypes _unlock, int _level = -1)
    {
      if(_level == -1)
        return (unlocks.ContainsKey(_unlock));

      return (unlocks.ContainsKey(_unlock) && unlocks[_unlock] == _level);
    }

    /// <summary>
    /// Returns -1 when the unlock is missing.
    /// </summary>
    public int GetUnlockLevel(UnlockTypes _unlock)
    {
      int level = 0;
      if(!HasUnlock(_unlock))
      {
        level = -1;
      }
      else
      {
        level = unlocks[_unlock];
      }
      return level;
    }

    public bool IsNewUnlock(UnlockTypes _unlockType)
    {
      return newUnlocks.Contains(_unlockType);
    }

    public void ClearNewUnlocksList()
    {
      newUnlocks.Clear();
    }

    public bool HasTrainingLost()
    {
      // Training counts as lost only when training is positive, a loss date is set and no training
      // booster is active.
      return training > 0 && trainingLostDate != DateTime.MinValue && !isTrainingBoosterActive;
    }

    public void SetTrainingLostDate(DateTime _newDate)
    {
        trainingLostDate = _newDate;
    }

    public void DisableTrainingBoosterIfAny()
    {
        isTrainingBoosterActive = false;
    }

    public DateTime GetTrainingLostDate()
    {
      // Converted to UTC when read; the stored value stays as it was set.
      return trainingLostDate.ToUniversalTime();
    }

    public void RemoveTrainingLostDate()
    {
      trainingLostDate = DateTime.MinValue;
    }

    public string GetCacheThumbnailHash()
    {
      var weaponL = GetItem(SlotType.LeftWeapon);
      var weaponR = GetItem(SlotType.RightWeapon);
      var hat     = GetItem(SlotType.Head);
      // Zero-based.
      int metaLevel = GetMetaLevel();

      var weaponLString = weaponL == null ? "null" : weaponL.objPath;
      var weaponRString = weaponR == null ? "null" : weaponR.objPath;
      var hatString     = hat == null     ? "null" : hat.objPath;

      // Joins the zero-based meta-level and the three item paths with no separators, writing
      // "null" for each empty slot.
      return $"{metaLevel}{weaponLString}{weaponRString}{hatString}";
    }

    /// <summary>
    /// Adds the five skill unlocks at level 0 and leaves existing ones alone. Unlike
    /// AddOrUpgradeUnlock, it does not mark them in newUnlocks.
    /// </summary>
    public void AddHeroUnlocks()
    {
      if(!unlocks.ContainsKey(UnlockTypes.ActiveSkill1))
      {
        unlocks.Add(UnlockTypes.ActiveSkill1, 0);
      }

      if(!unlocks.ContainsKey(UnlockTypes.ActiveSkill2))
      {
        unlocks.Add(UnlockTypes.ActiveSkill2, 0);
      }

      if(!unlocks.ContainsKey(UnlockTypes.PassiveSkill1))
      {
        unlocks.Add(UnlockTypes.PassiveSkill1, 0);
      }

      if(!unlocks.ContainsKey(UnlockTypes.PassiveSkill2))
      {
        unlocks.Add(UnlockTypes.PassiveSkill2, 0);
      }

      if(!unlocks.ContainsKey(UnlockTypes.PassiveSkill3))
      {
        unlocks.Add(UnlockTypes.PassiveSkill3, 0);
      }
    }

    public int GetSkillGenerationSeed()
    {
      // 0 means no seed yet. Random.Range with ints excludes the upper bound, so the seed falls in
      // 1..9998, is never 0 and is only made once.
      if(skillGenerationSeed == 0)
      {
        int rndSeed = UnityEngine.Random.Range(1, 9999);
        skillGenerationSeed = rndSeed;
      }

      return skillGenerationSeed;
    }
}
