/*
 * Passes the action's value to the target's damage multiplier for a span of steps and adds the
 * skill icon to the target's next damage label whenever it is attacked. On end it passes 2 minus
 * Action.value. Merging a new cast resets the step counters instead of calling the multiplier
 * again.
 */
using System;
using System.Collections.Generic;

public class ModifyNextAttackDamageAction : StatsBoostAction {

	public int stepsLength = 2;
	
	/// <summary>
	/// Register the callback function to handle the attack event
	/// </summary>
	public override void StartExecutingAction(System.Action _callback)
  {
		base.StartExecutingAction (_callback);
		turnsCounter = stepsLength;
		// Steps span all fighters, so stepsLength 2 with 6 fighters gives 12 steps.
		stepsCounter = turnsCounter * CombatManager.Instance.GetFighters().Length;
		
		Target.OnAttackReceived += Target_OnAttackReceived;
		Target.ModifyDamageMultiplier(Action.value); 
	}

	public override void MergeWith(ActionController _action)
  {
		Executer = _action.Executer;
		Target = _action.Target;

		ActionController.TryPlayAnimHelper(_action, false);

		// The counters are reset here without another call to ModifyDamageMultiplier.
		turnsCounter = stepsLength;
		stepsCounter = turnsCounter * CombatManager.Instance.GetFighters().Length;

		Refresh(true);
	}

  /// <summary>
  /// Show the skill icon on the next damage label of the target.
  /// </summary>
  private void Target_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
  {
    SkillScriptableObject skill = this.context["Skill"] as SkillScriptableObject;

    GFFLabelManager.Instance.SetNextImageForLabel(Target.transform, skill.spriteIcon, GFFLabelManager.NextLabelImageType.DAMAGE);
  }

  /// <summary>
  /// End the action and restore the damage modifier
  /// </summary>
  protected override void EndAction() {
		if (!HasFinished()) {
			Target.OnAttackReceived -= Target_OnAttackReceived;

			// A value of 1.5 gives 0.5 here, and a value of 0.8 gives 1.2.
			float normalizedModifier = 1 + (1 - Action.value) ;
			Target.ModifyDamageMultiplier(normalizedModifier);
		}
		base.EndAction();
	}

  public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, UnityEngine.Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger) {
        int weight = 0;

        List<ActionController> allActiveSkills = CombatManager.Instance.SkillsManager.GetAllActiveSkills(_target, _activeSkill);

        if (allActiveSkills != null && allActiveSkills.Count > 0) {
            foreach (ActionController action in allActiveSkills) {
                ModifyNextAttackDamageAction damageAction = action as ModifyNextAttackDamageAction;

                // Any active copy on the target with steps left makes the AI skip this skill.
                if (damageAction.stepsCounter > 0) {
                    weight = int.MinValue;
                    break;
                }
            }
        }

        return weight;
    }
}
