/*
 * Serializable stat modifier entries pair a FighterStatModifierSO, whose fighterStat gives the
 * StatType, with a base value and an additive-or-multiplicative flag. GetValue scales that base by
 * a level-dependent multiplier from a ForgeWeaponSO, which is loaded from Resources once and kept
 * in a static field shared by every entry. Critical stats, small additive values and all other
 * values each scale by a different rule.
 */
using UnityEngine;

public class FighterStatModifierSO : ScriptableObject {
  public FighterStatSO fighterStat;

  [System.Serializable]
  public class SerializableFighterStatModifier {
    public FighterStatModifierSO statModifier;
    public float baseValue;
    public bool isAdditive = true;

    public SerializableFighterStatModifier() {
    }

    public SerializableFighterStatModifier (FighterStatModifierSO _statModifier, float _baseValue, bool _isAdditive = true) {
      statModifier = _statModifier;
      isAdditive = _isAdditive;
      baseValue = _baseValue;
    }

    public StatType GetStatType () {
      return statModifier.fighterStat.statType;
    }

    /// <summary>
    /// Values left at their default (additive 0 or less, multiplicative 1) return baseValue
    /// unscaled. If the forge data asset can't be loaded, the result is 0.
    /// </summary>
    public float GetValue (int _level = 0) {
      if (!IsDifferentFromDefault()) return baseValue;

      if (forgeWeaponScriptableObject == null) {
        forgeWeaponScriptableObject = Resources.Load<ForgeWeaponSO>("ForgeWeaponsData");
        if (forgeWeaponScriptableObject == null) return 0;
      }

      var multiplier = forgeWeaponScriptableObject.GetStatsMultiplier(_level);

      float modifiedBaseValue = baseValue;

      StatType type = GetStatType();
      if (type == StatType.CRITICAL_CHANCES || type == StatType.CRITICAL_DAMAGE_MULTIPLIER) {
        // Only the part above 1 is scaled: baseValue 1.5 with multiplier 2 gives (0.5 × 2 × 1.2) +
        // 1 = 2.2.
        modifiedBaseValue = ((baseValue - 1) * multiplier * CRITICAL_FORGE_MODIFIER) + 1;
      } else if (isAdditive) {
        float weaponMultiplierLvl1 = forgeWeaponScriptableObject.GetStatsMultiplier(1);
        // If the level-1 multiplier is 1.25, noGrowthValue is 1 / 0.25 = 4. A baseValue of 3 would
        // gain under 1 at level 1 if multiplied, so it gains exactly _level instead.
        float noGrowthValue = 1f / (weaponMultiplierLvl1 - 1);
        if (baseValue < noGrowthValue) {
          modifiedBaseValue = baseValue + _level;
        } else {
          modifiedBaseValue = multiplier * baseValue; 
        }
      } else {
        modifiedBaseValue = multiplier * baseValue;
      }
      
      return modifiedBaseValue;
    }

    public bool IsDifferentFromDefault () {
      var applyValue = baseValue;
      return (isAdditive && applyValue > 0) || (!isAdditive && applyValue != 1);
    }

    public void SetValueWithMultiplier (float _multiplier) {
      // The cast truncates toward zero: 2.5 × 1.5 = 3.75 is stored as 3.
      var integerValue = (int)(baseValue * _multiplier);
      baseValue = integerValue;
    }
  }

  private static readonly float CRITICAL_FORGE_MODIFIER = 1.2f;

  private static ForgeWeaponSO forgeWeaponScriptableObject;
}
