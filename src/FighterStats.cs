/*
 * Keeps a fighter's live stat values and damage-reduction chances, built from inspector-assigned
 * base definitions. Initialize samples every base stat at the given level, progress and tweak into
 * one StatEntry per stat type and one DamageReductionEntry per damage type, clearing any previous
 * entries. Modifiers then stack onto those entries through the register and unregister calls,
 * which raise a change event carrying the old total whenever the total moves. Lookups and
 * modifications made before Initialize first build the entries in debug mode from the inspector
 * defaults. GetPower condenses five stats into one rating, optionally corrected for an Elo
 * modifier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FighterStats
{
    #region Properties

    /// <summary>
    /// Receives the entry after the change along with its total from before, so listeners can work
    /// out the delta.
    /// </summary>
    public delegate void StatChangedHandler(FighterStats.StatEntry _statEntry, float _oldValue);

    /// <summary>
    /// Same pattern for damage reductions; the old value is the previous base chance times the
    /// multiplier.
    /// </summary>
    public delegate void DamageReductionCHangedHandler(FighterStats.DamageReductionEntry _damageReductionEntry, float _oldValue);

    public event StatChangedHandler OnStatChanged;

    public event DamageReductionCHangedHandler OnDamageReductionChanged;

    /// <summary>
    /// One live stat whose total is (BaseValue + Additive) * Multiplier, so additive bonuses are
    /// scaled by the multiplier: base 100, additive 20 and multiplier 1.5 give 180.
    /// </summary>
    [Serializable]
    public class StatEntry
    {
        public StatEntry(float _baseValue, FighterStatSO _stat)
        {
            this.BaseValue = _baseValue;
            this.Stat = _stat;
            // With the multiplier at 1 and the additive at 0, a new entry's total equals its base
            // value.
            this.Multiplier = 1f;
        }

        public float Additive { get; private set; }

        public float Multiplier { get; private set; }

        public float BaseValue { get; private set; }

        public FighterStatSO Stat { get; private set; }

        #region Public functions

        public float GetTotalValue()
        {
            return (this.BaseValue + Additive) * Multiplier;
        }

        public int GetTotalIntValue()
        {
            // Floors rather than rounds, so 179.9 reads as 179.
            return Mathf.FloorToInt(this.GetTotalValue());
        }

        public void AddAdditiveModifier(float _value)
        {
            this.Additive += _value;
        }

        /// <summary>
        /// Replaces the accumulated additive instead of adding to it, just as
        /// MultiplicativeModifier replaces the multiplier; ModifyStat uses both on its overwrite
        /// path.
        /// </summary>
        public void AdditiveModifier(float _value)
        {
            this.Additive = _value;
        }

        public void AddMultiplicativeModifier(float _value)
        {
            Multiplier *= _value;
        }

        public void MultiplicativeModifier(float _value)
        {
            Multiplier = _value;
        }

        public void AddModifier(FighterStatModifierSO.SerializableFighterStatModifier _statModifier, int _level)
        {
            float value = _statModifier.GetValue(_level);
            if (_statModifier.isAdditive)
                AddAdditiveModifier(value);
            else
                AddMultiplicativeModifier(value);
        }

        /// <summary>
        /// Undoes AddModifier by subtracting the additive value or multiplying by its reciprocal,
        /// so a 1.25 multiplier is removed by multiplying by 0.8. Cancellation is exact only for
        /// the same modifier and level used when registering, because the value is re-read at that
        /// level.
        /// </summary>
        public void RemoveModifier(FighterStatModifierSO.SerializableFighterStatModifier _statModifier, int _level)
        {
            float value = _statModifier.GetValue(_level);
            if (_statModifier.isAdditive)
                AddAdditiveModifier(-value);
            else
                AddMultiplicativeModifier(1 / value);
        }

        /// <summary>
        /// Changes the base while keeping the current additive and multiplier, so existing
        /// modifiers now apply to the new base.
        /// </summary>
        public void HackBaseValue(float _value)
        {
            this.BaseValue = _value;
        }

        public override string ToString()
        {
            return string.Format("[StatEntry: {0} = {1}]", Stat.statType, GetTotalValue());
        }

        /// <summary>
        /// Drops every modifier but keeps BaseValue, returning the total to the sampled base.
        /// </summary>
        public void Clean()
        {
            Multiplier = 1f;
            Additive = 0f;
        }

        #endregion Public functions
    }

    /// <summary>
    /// One damage type's reduction chance; the effective value is BaseChance * ChanceMultiplier.
    /// </summary>
    [Serializable]
    public class DamageReductionEntry
    {
        public DamageReductionEntry(float _baseChanceToApply, DamageReductionModifierSO _damageReductionModifier)
        {
            this.BaseChance = _baseChanceToApply;
            this.DamageReduction = _damageReductionModifier;
            this.ChanceMultiplier = 1f;
        }

        public float ChanceMultiplier { get; private set; }

        public float BaseChance { get; private set; }

        public DamageReductionModifierSO DamageReduction { get; private set; }

        #region Public functions

        public float GetTotalChanceMultiplier()
        {
            return BaseChance * ChanceMultiplier;
        }

        public void AddMultiplicativeModifier(float _value)
        {
            // A multiplier of zero would absorb every later product, so from zero the value is
            // added instead: zero followed by 0.5 gives 0.5 rather than staying at 0.
            if (ChanceMultiplier == 0)
            {
                ChanceMultiplier += _value;
            }
            else
            {
                ChanceMultiplier *= _value;
            }
        }

        public void AddModifier(DamageReductionModifierSO.DamageReductionModifierSV _damageModifier, int _level)
        {
            float value = _damageModifier.GetChanceMultiplier(_level);
            AddMultiplicativeModifier(value);
        }

        public void RemoveModifier(DamageReductionModifierSO.DamageReductionModifierSV _damageModidier, int _level)
        {
            float value = _damageModidier.GetChanceMultiplier(_level);
            // Reverses a registered modifier by multiplying by the reciprocal of the same level's
            // chance multiplier.
            AddMultiplicativeModifier(1 / value);
        }

        public void HackBaseValue(float _value)
        {
            BaseChance = _value;
        }

        public override string ToString()
        {
            return string.Format("[StatEntry: {0} = {1}]", DamageReduction.damageCondition.damageType, GetTotalChanceMultiplier());
        }

        /// <summary>
        /// Resets the multiplier only; BaseChance, including a value set by HackBaseValue, is kept.
        /// </summary>
        public void Clean()
        {
            ChanceMultiplier = 1f;
        }

        public DamageTypes GetDamageType()
        {
            return this.DamageReduction.damageCondition.damageType;
        }

        #endregion Public functions
    }

    #endregion Properties

    #region Variables

    /// <summary>
    /// Initialize reads only the first entry per stat type and skips null entries and entries
    /// without an asset.
    /// </summary>
    public FighterStatSO.SerializableFighterStat[] baseStats;

    public DamageReductionModifierSO.DamageReductionModifierSV[] baseDamageReductions;

    /// <summary>
    /// The five stats that feed GetPowerFloat, in accumulation order.
    /// </summary>
    private static readonly StatType[] STATS_FOR_POWER = new StatType[] { StatType.ATTACK, StatType.DEFENSE, StatType.ARMOR, StatType.HEALTH, StatType.DAMAGE };

    /// <summary>
    /// Per-stat baselines subtracted in the power formula, so a stat sitting at its baseline adds
    /// nothing to power; only these five types have a baseline.
    /// </summary>
    private static readonly Dictionary<StatType, float> statentryInitialBaseValues = new Dictionary<StatType, float>() { { StatType.ATTACK, 100 }, { StatType.DEFENSE, 100 }, { StatType.ARMOR, 50 }, { StatType.HEALTH, 500 }, { StatType.DAMAGE, 100 } };

    protected Dictionary<StatType, StatEntry> statEntries = new Dictionary<StatType, StatEntry>();

    protected Dictionary<DamageTypes, DamageReductionEntry> damageReductionEntries = new Dictionary<DamageTypes, DamageReductionEntry>();

    /// <summary>
    /// -1 in level and progress marks the stats as not yet initialized; IsInitialized tests these
    /// values.
    /// </summary>
    private int level = -1;

    private int maxLevel = -1;

    private float progress = -1;

    private float metaLevelTweak = -1;

    //Elos modifier
    private float m_eloModifier = 1f;

    /// <summary>
    /// Values at or below zero, or between 0.99 and 1.01, leave power unchanged; other values
    /// divide stat totals in GetPower.
    /// </summary>
    public float EloModifier
    {
        get { return m_eloModifier; }
        set { m_eloModifier = value; }
    }

    #endregion Variables

    #region Public functions

    /// <summary>
    /// Builds entries from the asset curves rather than from inspector defaults.
    /// </summary>
    public void Initialize(int _level, int _maxLevel, float _progress, float _metalevelTweak = 0)
    {
        Initialize(_level, _maxLevel, _progress, false, _metalevelTweak);
    }

    private void Initialize(int _level, int _maxLevel, float _progress, bool _debugMode, float _metalevelTweak)
    {
        this.level = _level;
        this.maxLevel = _maxLevel;
        // Because progress is clamped here, it can no longer be -1 after any Initialize call.
        this.progress = Mathf.Clamp01(_progress);
        this.metaLevelTweak = _metalevelTweak;

        {
            // Clearing first means re-initializing discards every registered modifier along with
            // the old entries.
            statEntries.Clear();
            damageReductionEntries.Clear();
            foreach (FighterStatSO.SerializableFighterStat fighterStat in this.baseStats)
            {
                if (fighterStat == null) continue;
                if (fighterStat.stat == null) continue;
                // Duplicate stat types are ignored, so the first listed definition wins.
                if (statEntries.ContainsKey(fighterStat.stat.statType)) continue;
                float initialValue = 0;

                // Debug mode, reached through the lazy initialization in the check methods, takes
                // the inspector default instead of sampling the asset.
                if (!_debugMode)
                    initialValue = fighterStat.GetValue(_level, _progress, _metalevelTweak);
                else
                    initialValue = fighterStat.GetDebugValue();

                statEntries.Add(fighterStat.stat.statType, new StatEntry(initialValue, fighterStat.stat));
            }

            if (baseDamageReductions != null)
            {
                foreach (DamageReductionModifierSO.DamageReductionModifierSV fighterDamage in baseDamageReductions)
                {
                    if (fighterDamage == null) continue;
                    if (damageReductionEntries.ContainsKey(fighterDamage.GetDamageType())) continue;
                    // Damage reductions sample their chance multiplier at level 0 whatever the
                    // fighter's level; the first entry per damage type wins.
                    float initialValue = fighterDamage.GetChanceMultiplier(0);

                    damageReductionEntries.Add(fighterDamage.GetDamageType(), new DamageReductionEntry(initialValue, fighterDamage.damageReductionModifier));
                }
            }
        }
    }

    public bool IsInitialized()
    {
        // A fighter initialized with level -1 still counts as uninitialized here.
        return (level != -1) && (progress != -1);
    }

    public int GetPower(bool _realPower = false)
    {
        float powerAccumulation = GetPowerFloat(_realPower);

        // Rounds to the nearest integer and raises anything below 5 to 5, so the rating never
        // drops under 5.
        return Mathf.RoundToInt(Mathf.Clamp(powerAccumulation, 5, int.MaxValue));
    }
    public float GetPowerFloat(bool _realPower = false)
    {
        // Power starts at 100, and each stat in STATS_FOR_POWER adds its weighted distance from
        // its baseline.
        float powerAccumulation = 100;

        foreach (StatType type in STATS_FOR_POWER)
        {
            powerAccumulation = GetPower(powerAccumulation, type, _realPower);
        }

        return powerAccumulation;
    }
    /// <summary>
    /// Will accumulate at real power acumulator.
    /// </summary>
    public float GetPower(float _accumulated, StatType _statType, bool _realPower)
    {
        // The type passed here must have a stat entry, a base stat and a baseline in
        // statentryInitialBaseValues, since all three are used without null or key checks.
        FighterStats.StatEntry statEntry = GetStat(_statType);
        FighterStatSO.SerializableFighterStat baseStat = GetBaseStat(_statType);

        float statEntryInitialBaseValue = statentryInitialBaseValues[_statType];
        // Real power ignores both the class modifier and the Elo correction and measures only the
        // raw stat total.
        float modifierByClass = !_realPower ? baseStat.modiferByClass : 1;
        float statWeight = statEntry.Stat.powerWeight;
        float statValue = statEntry.GetTotalValue();

        if (!_realPower)
        {
            if (m_eloModifier > 0f)
            {
                // Modifiers within 1% of 1 are treated as neutral and skipped.
                if (m_eloModifier < 0.99f || m_eloModifier > 1.01f)
                {
                    if (MultiplayerManager.Instance != null)
                    {
                        float ponderationOfStatOverElo = MultiplayerManager.Instance.GetEloStatWeight(_statType);
                        float realModifier = 0.0f;
                        // The per-stat weight sets how much of the Elo modifier applies: with Elo
                        // modifier 1.2 and weight 0.5 the divisor is 1.1, so a total of 220 counts
                        // as 200.
                        realModifier = Mathf.Lerp(1.0f, m_eloModifier, ponderationOfStatOverElo);
                        statValue = statValue / realModifier; // so we do not cheat.
                    }
                }
            }
        }

        // Example: total 200, class modifier 1, baseline 100 and power weight 0.5 add 50 to the
        // accumulator; a class modifier of 2 would instead give (100 - 100) * 0.5 = 0.
        float powerIncrement = (statValue / (modifierByClass) - statEntryInitialBaseValue) * statWeight;

        return _accumulated + powerIncrement;
    }

    /// <summary>
    /// Returns a separate FighterStats with its own dictionaries and base-stat wrappers, while the
    /// stat and modifier assets are shared by reference. EloModifier and event subscribers are not
    /// carried over, so the clone starts with an Elo modifier of 1 and no listeners.
    /// </summary>
    public FighterStats Clone()
    {
        FighterStats newFighterStats = new FighterStats();

        newFighterStats.level = this.level;
        newFighterStats.maxLevel = this.maxLevel;
        newFighterStats.progress = this.progress;
        newFighterStats.metaLevelTweak = this.metaLevelTweak;

        newFighterStats.baseStats = new FighterStatSO.SerializableFighterStat[this.baseStats.Length];
        for (int i = 0; i < newFighterStats.baseStats.Length; ++i)
        {
            newFighterStats.baseStats[i] = new FighterStatSO.SerializableFighterStat();
            newFighterStats.baseStats[i].defaultValue = this.baseStats[i].defaultValue;
            newFighterStats.baseStats[i].forceDebug = this.baseStats[i].forceDebug;
            newFighterStats.baseStats[i].modiferByClass = this.baseStats[i].modiferByClass;
            newFighterStats.baseStats[i].stat = this.baseStats[i].stat;
        }


        foreach (var item in this.statEntries)
        {
            FighterStats.StatEntry itemEntry = new FighterStats.StatEntry(item.Value.BaseValue, item.Value.Stat);

            // A fresh entry starts at multiplier 1 and additive 0, so adding the source's values
            // reproduces them exactly.
            itemEntry.AddMultiplicativeModifier(item.Value.Multiplier);
            itemEntry.AddAdditiveModifier(item.Value.Additive);

            newFighterStats.statEntries.Add(item.Key, itemEntry);
        }

        if (this.baseDamageReductions != null)
        {
            newFighterStats.baseDamageReductions = new DamageReductionModifierSO.DamageReductionModifierSV[this.baseDamageReductions.Length];
            Array.Copy(this.baseDamageReductions, newFighterStats.baseDamageReductions, this.baseDamageReductions.Length);
        }

        foreach (var item in this.damageReductionEntries)
        {
            // The source's effective chance becomes the clone's base chance with multiplier 1, so
            // registered reductions are folded into the base.
            FighterStats.DamageReductionEntry itemEntry = new FighterStats.DamageReductionEntry(item.Value.GetTotalChanceMultiplier(), item.Value.DamageReduction);

            newFighterStats.damageReductionEntries.Add(item.Key, itemEntry);
        }

        return newFighterStats;
    }

    public int GetLevel()
    {
        return this.level;
    }

    public int GetMaxLevel()
    {
        return this.maxLevel;
    }

    public float GetProgress()
    {
        return progress;
    }

    public float GetMetaLevelTweak()
    {
        return this.metaLevelTweak;
    }

    /// <summary>
    /// Pass the same level when unregistering, since removal re-reads the modifier's value at that
    /// level.
    /// </summary>
    public void RegisterStatModifier(FighterStatModifierSO.SerializableFighterStatModifier _modifier, int _modifierLevel = 0)
    {
        ModifyStat(_modifier, _modifierLevel, true);
    }

    public void RegisterStatsModifiers(List<FighterStatModifierSO.SerializableFighterStatModifier> _modifiers, int _modifierLevel)
    {
        foreach (FighterStatModifierSO.SerializableFighterStatModifier modifier in _modifiers)
        {
            RegisterStatModifier(modifier, _modifierLevel);
        }
    }

    /// <summary>
    /// Adds to or multiplies the current modifier, or with _overwrite replaces it: overwriting the
    /// multiplier with 2 on an entry at 1.5 sets it to 2 rather than 3. Stat types without an entry
    /// are ignored.
    /// </summary>
    public void ModifyStat(StatType _statType, float _quantity, bool _isAdditive, bool _overwrite = false)
    {
        if (!CommonStatChecks(_statType))
            return;

        StatEntry statEntry = statEntries[_statType];
        float totalValue = statEntry.GetTotalValue();
        if (!_overwrite)
        {
            if (_isAdditive)
                statEntry.AddAdditiveModifier(_quantity);
            else
                statEntry.AddMultiplicativeModifier(_quantity);
        }
        else
        {
            if (_isAdditive)
                statEntry.AdditiveModifier(_quantity);
            else
                statEntry.MultiplicativeModifier(_quantity);
        }

        // Listeners are notified only when the total actually changes, and they receive the total
        // from before the change.
        bool eventChanged = totalValue != statEntry.GetTotalValue();
        if (eventChanged && OnStatChanged!=null)
        {
            OnStatChanged.Invoke(statEntry, totalValue);
        }
    }

    public void UnregisterStatModifier(FighterStatModifierSO.SerializableFighterStatModifier _modifier, int _modifierLevel = 0)
    {
        ModifyStat(_modifier, _modifierLevel, false);
    }

    public void UnregisterStatsModifiers(List<FighterStatModifierSO.SerializableFighterStatModifier> _modifiers, int _modifierLevel)
    {
        foreach (FighterStatModifierSO.SerializableFighterStatModifier modifier in _modifiers)
        {
            UnregisterStatModifier(modifier, _modifierLevel);
        }
    }

    /// <summary>
    /// Resets every stat entry's modifiers without raising OnStatChanged and leaves
    /// damage-reduction entries untouched.
    /// </summary>
    public void UnregisterAllStatModifiers()
    {
        foreach (var statEntry in statEntries)
        {
            statEntry.Value.Clean();
        }
    }

    private void ModifyStat(FighterStatModifierSO.SerializableFighterStatModifier _modifier, int _modifierLevel, bool _register)
    {
        if (!CommonStatChecks(_modifier.GetStatType()))
            return;

        StatEntry statEntry = statEntries[_modifier.GetStatType()];
        float totalValue = statEntry.GetTotalValue();
        if (_register)
            statEntry.AddModifier(_modifier, _modifierLevel);
        else
            statEntry.RemoveModifier(_modifier, _modifierLevel);

        bool eventChanged = totalValue != statEntry.GetTotalValue();
        if (eventChanged && OnStatChanged != null)
        {
            OnStatChanged.Invoke(statEntry, totalValue);
        }
    }

    /// <summary>
    /// When nothing is initialized yet, builds entries in debug mode at level 0 and progress 0 from
    /// inspector defaults, then reports whether the stat type has an entry.
    /// </summary>
    private bool CommonStatChecks(StatType _type)
    {
        if (!IsInitialized())
            Initialize(0, int.MaxValue, 0, true, 0);

        if (!statEntries.ContainsKey(_type))
            return false;

        return true;
    }

    public StatEntry GetStat(StatType _type)
    {
        if (!CommonStatChecks(_type))
            return null;

        return statEntries[_type];
    }

    /// <summary>
    /// Linear search returning the first match or null; unlike GetStat it does not trigger lazy
    /// initialization.
    /// </summary>
    public FighterStatSO.SerializableFighterStat GetBaseStat(StatType _type)
    {
        FighterStatSO.SerializableFighterStat baseStat = null;
        foreach (var itemStat in this.baseStats)
        {
            if (itemStat == null) continue;
            if (itemStat.stat == null) continue;

            if (itemStat.stat.statType == _type)
            {
                baseStat = itemStat;
                break;
            }
        }

        return baseStat;
    }

    /// <summary>
    /// Builds a detached entry showing this stat at another level with the current modifiers
    /// applied, leaving the stored entries unchanged. A progress of -1 means the stored progress is
    /// used, and no meta-level tweak is applied.
    /// </summary>
    public StatEntry SampleStat(StatType _type, int _level, float _progress = -1f)
    {
        if (!CommonStatChecks(_type))
            return null;

        StatEntry stat = GetStat(_type);
        _progress = _progress != -1 ? _progress : this.progress;
        float sampledStat = stat.Stat.GetValue(_level, _progress);

        StatEntry statSample = new StatEntry(sampledStat, stat.Stat);
        statSample.AddAdditiveModifier(stat.Additive);
        statSample.AddMultiplicativeModifier(stat.Multiplier);

        return statSample;
    }

    #region Damage reduction

    public void RegisterDamageReductionModifier(DamageReductionModifierSO.DamageReductionModifierSV _modifier, int _modifierLevel)
    {
        ModifyDamageReduction(_modifier, _modifierLevel, true);
    }

    public void RegisterDamageReductionModifiers(List<DamageReductionModifierSO.DamageReductionModifierSV> _modifiers, int _modifierLevel)
    {
        foreach (DamageReductionModifierSO.DamageReductionModifierSV modifier in _modifiers)
        {
            RegisterDamageReductionModifier(modifier, _modifierLevel);
        }
    }

    public void UnregisterDamageReductionModifier(DamageReductionModifierSO.DamageReductionModifierSV _modifier, int _modifierLevel)
    {
        ModifyDamageReduction(_modifier, _modifierLevel, false);
    }

    public void UnregisterDamageReductionModifiers(List<DamageReductionModifierSO.DamageReductionModifierSV> _modifiers, int _modifierLevel)
    {
        foreach (DamageReductionModifierSO.DamageReductionModifierSV modifier in _modifiers)
        {
            UnregisterDamageReductionModifier(modifier, _modifierLevel);
        }
    }

    private void ModifyDamageReduction(DamageReductionModifierSO.DamageReductionModifierSV _modifier, int _modifierLevel, bool _register)
    {
        // Damage types that received no entry during Initialize are ignored.
        if (!CommonDamageReductionChecks(_modifier.GetDamageType()))
            return;

        DamageReductionEntry statEntry = damageReductionEntries[_modifier.GetDamageType()];
        float totalValue = statEntry.GetTotalChanceMultiplier();

        if (_register)
            statEntry.AddModifier(_modifier, _modifierLevel);
        else
            statEntry.RemoveModifier(_modifier, _modifierLevel);

        bool eventChanged = totalValue != statEntry.GetTotalChanceMultiplier();
        if (eventChanged && OnDamageReductionChanged != null)
        {
            OnDamageReductionChanged.Invoke(statEntry, totalValue);
        }
    }

    private bool CommonDamageReductionChecks(DamageTypes _type)
    {
        if (!IsInitialized())
            Initialize(0, int.MaxValue, 0, true, 0);

        if (!damageReductionEntries.ContainsKey(_type))
            return false;

        return true;
    }

    /// <summary>
    /// Returns null for damage types not listed in baseDamageReductions.
    /// </summary>
    public DamageReductionEntry GetDamageReduction(DamageTypes _type)
    {
        if (!CommonDamageReductionChecks(_type))
            return null;

        return damageReductionEntries[_type];
    }

    #endregion Damage reduction

    #endregion Public functions
}
