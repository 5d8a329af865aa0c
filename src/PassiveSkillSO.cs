using System;
using UnityEngine;

/// <summary>
/// Contains all the skill related information.
/// - Type of skill.
/// - Targets.
/// - Action with values.
/// - Modifiers with values.
/// </summary>
public class PassiveSkillSO : SkillScriptableObject
{
	[Serializable]
	public class PassiveSkillSOSerializable
	{
		public PassiveSkillSO skill;
		[Range(-1, 2)]
		public int skillLevel = -1;

		/// <summary>
		/// The parameterless constructor is kept alongside the one that takes a skill.
		/// </summary>
		public PassiveSkillSOSerializable() { }

		public PassiveSkillSOSerializable(PassiveSkillSO _skill)
		{
			skill = _skill;
		}
	}

	public enum APPLY_EVENT
	{
		/// <summary>
		/// These values say when the passive is applied; Area is the only one not named after an
		/// event.
		/// </summary>
		OnCombatStart,// Sometimes skills are activated at the begining of the battle
		OnAttackHit,
		OnAttackReceived,
		OnAllyDie,
		OnEnemyDie,
		OnEndStep,
		OnCombatEnds,
		OnDie,
		OnCity,
        Area
	}

	public APPLY_EVENT applyEvent;
	public bool showNameOnLabel;

	public bool avoidDuplicates;

	public bool silently;
}
