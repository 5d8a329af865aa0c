using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A damage condition (stun, bleed, blind...): what it is, how it shows, the stat modifiers and
/// actions it brings while it lasts. DamageConditionSerializable is a use of it on a weapon, skill
/// or trap: how long it lasts, its strength, the chance that it takes hold and how many times it
/// can.
/// </summary>
public class DamageCondition : MonoBehaviour
{
	/// <summary>
	/// Random stream of the save rolls.
	/// </summary>
	public static string seedID = "DamageCondition";

	public DamageTypes damageType;

	public Sprite icon;

	/// <summary>
	/// Particles shown on the affected fighter (hips, or head with particleAttachToHead).
	/// </summary>
	public GameObject damageParticles;

	public bool particleAttachToHead;

	/// <summary>
	/// Being attacked ends the condition.
	/// </summary>
	public bool cancelOnAttacked;

	public List<FighterStatModifierSO.SerializableFighterStatModifier> statModifiers = new List<FighterStatModifierSO.SerializableFighterStatModifier>();

	public List<AbstractDamageConditionAction> actions = new List<AbstractDamageConditionAction>();

	[Serializable]
	public class DamageConditionSerializable
	{
		public DamageCondition damageCondition;

		/// <summary>
		/// Duration, in turns.
		/// </summary>
		public float time;

		/// <summary>
		/// Strength of the condition (its meaning depends on the condition).
		/// </summary>
		public float value;

		/// <summary>
		/// Chance (0..1) that the condition takes hold.
		/// </summary>
		public float chance = 1f;

		/// <summary>
		/// Times it can take hold or be resisted before it is used up (0 = no limit).
		/// </summary>
		public int maxUses;

		/// <summary>
		/// The condition falls on whoever carries it instead of the one hit.
		/// </summary>
		public bool targetIsExecuter;

		/// <summary>
		/// Attacks of these types never bring the condition.
		/// </summary>
		public AttackTypes[] ignoreAttackTypes;

		[NonSerialized]
		private int uses;

		public DamageConditionSerializable()
		{
		}

		public DamageConditionSerializable(DamageCondition _damageCondition)
		{
			damageCondition = _damageCondition;
		}

		public float GetTime()
		{
			return time;
		}

		public float GetValue()
		{
			return value;
		}

		public DamageConditionSerializable Copy()
		{
			DamageConditionSerializable copy = (DamageConditionSerializable)MemberwiseClone();
			copy.uses = 0;
			return copy;
		}

		public void IncreasesUses()
		{
			uses++;
		}

		public bool MaxUsesReached()
		{
			return maxUses > 0 && uses >= maxUses;
		}

		/// <summary>
		/// Adds another use of the same condition into this one: the longer time, the stronger
		/// value, the combined chance, and the other's settings where this one has none.
		/// </summary>
		public void MergeWith(DamageConditionSerializable _other)
		{
			if (damageCondition == null)
			{
				damageCondition = _other.damageCondition;
				targetIsExecuter = _other.targetIsExecuter;
				ignoreAttackTypes = _other.ignoreAttackTypes;
				maxUses = _other.maxUses;
				time = _other.time;
				value = _other.value;
				chance = _other.chance;
				return;
			}

			time = Mathf.Max(time, _other.time);
			value = Mathf.Max(value, _other.value);
			chance = 1f - (1f - Mathf.Clamp01(chance)) * (1f - Mathf.Clamp01(_other.chance));
			maxUses = maxUses == 0 || _other.maxUses == 0 ? 0 : maxUses + _other.maxUses;
		}

		/// <summary>
		/// Rolls whether the target resists. The chance of taking hold is scaled by the target's
		/// resistance (_savingMultiplier) and, when the target is the stronger, by the power ratio.
		/// Returns true when the target resists; the out values tell whether the resistance or the
		/// power turned a roll that would have taken hold into a save.
		/// </summary>
		public bool DoSaveRoll(float _savingMultiplier, int _primaryStat, int _adversaryStat, out bool _saveThrowAsPrimaryStatTest, out bool _saveThrowAsAdversaryStatTest)
		{
			float baseChance = Mathf.Clamp01(chance);
			float afterResistance = baseChance * Mathf.Max(0f, _savingMultiplier);
			float afterPower = afterResistance;
			if (_primaryStat > _adversaryStat && _primaryStat > 0)
			{
				afterPower *= (float)Mathf.Max(0, _adversaryStat) / _primaryStat;
			}

			float roll = CombatRandom.Range(seedID, 0f, 1f, "DamageCondition::DoSaveRoll");
			bool saved = roll >= afterPower;

			_saveThrowAsPrimaryStatTest = saved && roll < baseChance && roll >= afterResistance;
			_saveThrowAsAdversaryStatTest = saved && roll < afterResistance;
			return saved;
		}
	}
}
