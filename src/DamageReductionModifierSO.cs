using UnityEngine;

/// <summary>
/// A resistance to one damage condition. Its serializable value scales the chance that the
/// condition takes hold (1 leaves it unchanged, 0 makes the fighter immune).
/// </summary>
public class DamageReductionModifierSO : ScriptableObject
{
	public DamageCondition damageCondition;

	[System.Serializable]
	public class DamageReductionModifierSV
	{
		public DamageReductionModifierSO damageReductionModifier;
		public float baseChanceMultiplier = 1f;

		public DamageTypes GetDamageType()
		{
			return damageReductionModifier.damageCondition.damageType;
		}

		/// <summary>
		/// The chance multiplier; the level does not change it.
		/// </summary>
		public float GetChanceMultiplier(int _level)
		{
			return baseChanceMultiplier;
		}
	}
}
