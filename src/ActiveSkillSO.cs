using System;
using UnityEngine;

/// <summary>
/// Contains all the skill related information.
/// - Type of skill.
/// - Targets.
/// - Action with values.
/// - Modifiers with values.
/// </summary>
public class ActiveSkillSO : SkillScriptableObject
{
	[Serializable]
	public class ActiveSkillSOSerializable
	{
		public ActiveSkillSO skill;
		/// <summary>
		/// The level runs from -1 to 2; a level at or below zero is read as level 0 when the
		/// description is built.
		/// </summary>
		[Range(-1, 2)]
		public int skillLevel = -1;
	}

	[Serializable]
	public class AnimationByFighterClass
	{
		public FighterTypes fighterType = FighterTypes.ALL;
		public string skillAnimationsFile;
		public string skillClipName;
	}

	public bool applySkillToAllTargetsInsideArea;
	public AttackTypes applyIfAttackTypeReceived;
	public AnimationByFighterClass[] animationByClass;
	public bool canBeMerged;
	public SkillAIEvaluationTrigger[] aiEvaluationTriggers;
	public SkillAIDirectorAddon[] skillAiDirectorsAddons;
	public bool forceWaitToAnimationEnds;
	public bool interrupt = true;

	/// <summary>
	/// Returns True if has at leat one active AI Evaluation trigger of the given type.
	/// A trigger could be (when a friendly dies, when someone attacks the fighter, etc
	/// </summary>
	/// <param name="_trigger"></param>
	/// <returns></returns>
	public bool ContainsAIEvaluationTrigger(SkillAIEvaluationTrigger _trigger)
	{
		// Returns true when the given trigger is anywhere in aiEvaluationTriggers; the array must
		// not be null.
		bool contains = false;

		for (int i = 0; i < aiEvaluationTriggers.Length; ++i)
		{
			SkillAIEvaluationTrigger trigger = aiEvaluationTriggers[i];
			if (trigger == _trigger)
			{
				contains = true;
				break;
			}
		}

		return contains;
	}
}
