/*
 * Heals or damages the target by a fraction of its maximum life taken from the action's value,
 * with particles and a skill icon on the next life or damage label. The action ends only once the
 * skills manager reports this action as applied. It is rejected when the target's life is already
 * full, and the AI discards it when the target's life percentage reaches discardLifeForAI.
 */
using UnityEngine;
using GeneraUtils;

public class ModifyLifeAction : ActionController {
    public GameObject specialParticleSystem;

    /// <summary>
    /// If the actions tries to heal this or more amount of life, the it's discarded.
    /// </summary>
    /// <remarks>
    /// : Set 1f to complete discard on full life heal.
    /// </remarks>
    public float discardLifeForAI = .9f;

    public override string DoErrorsCheckBeforeApply() {
        string error = null;
        if (Target.MyLifeModule.LifeIsMax()) {
            error = RebornLocalization.Get("MAX_HEALTH_ERROR");
        }
        return error;
    }

    public override void StartExecutingAction(System.Action _callback) {
        base.StartExecutingAction(_callback);

        // With maxLife 200, a value of 0.25 heals 50, while a value of -0.1 gives -20, which takes
        // the damage branch.
        float amount = Target.MyLifeModule.maxLife * Action.value;

        SkillScriptableObject skill = this.context["Skill"] as SkillScriptableObject;

        if (amount > 0) {
            if(specialParticleSystem != null) {
                ParticleSystemManager.Instance.Emit(specialParticleSystem, Executer.transform.position, true);

                if(Executer != Target) {
                    ParticleSystemManager.Instance.Emit(specialParticleSystem, Target.transform.position, true);
                }
            }

            // The life label icon is set only while the target is below full life.
            if (Target.MyLifeModule.GetPercentage() < 1) {
                GFFLabelManager.Instance.SetNextImageForLabel(Target.transform, skill.spriteIcon, GFFLabelManager.NextLabelImageType.LIFE);
            }
            Target.MyLifeModule.AddLife(amount);
        } else {
            GFFLabelManager.Instance.SetNextImageForLabel(Target.transform, skill.spriteIcon, GFFLabelManager.NextLabelImageType.DAMAGE);
            // The amount passed here is zero or negative; DoDamage takes away its size.
            Target.MyLifeModule.DoDamage(amount);
        }

        ActionController.TryPlayAnimHelper(this, false);

        // Ending waits for this event, and the handler unsubscribes itself when it sees this
        // action, so EndAction runs once.
        CombatManager.Instance.SkillsManager.OnSkillApplied += CombatManager_Instance_SkillsManager_OnSkillApplied;
    }

    private void CombatManager_Instance_SkillsManager_OnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, bool _interrupted, bool _inmediate) {
        if (_action == this) {
            CombatManager.Instance.SkillsManager.OnSkillApplied -= CombatManager_Instance_SkillsManager_OnSkillApplied;
            EndAction();
        }
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger) {
        // At 95% life with the default 0.9, the action scores int.MinValue + 1.
        if (_target.MyLifeModule.GetPercentage() >= this.discardLifeForAI) {
            return int.MinValue + 1;
        }

        return 0;
    }
}
