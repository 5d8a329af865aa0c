/*
 * Rest skill that adds Action.value skill points to the pool of the executer's side. A static
 * lastStep blocks a second use in the same turn step until ClearStepCont resets it. If
 * ShouldInterrupt holds at the start, the points are added at once; otherwise the action waits for
 * the next turn step that belongs to the executer. After adding them it shows a label, then 1.5 s
 * later refreshes, ends the executer's step and ends the action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RestAction : ActionController {

    /// <summary>
    /// Shared by every instance, so one rest in a step blocks all others in that step.
    /// </summary>
    static int lastStep = -1;

    public override string DoErrorsCheckBeforeApply() {
        string error = base.DoErrorsCheckBeforeApply();

        // This error replaces any error returned by the base check.
        if (lastStep == CombatManager.Instance.TurnsManager.StepCount) {
            error = RebornLocalization.Get("SKILLS_IN_USE_ERROR");
        }

        return error;
    }

    public override void StartExecutingAction(Action _callback) {
        base.StartExecutingAction(_callback);

        // Evaluated before lastStep is updated.
        var interruptOnBeginning = ShouldInterrupt();

        lastStep = CombatManager.Instance.TurnsManager.StepCount;
        if(interruptOnBeginning) {
            ApplySkill();
        } else {
            TurnsManager.OnTurnStepStarts += HandleOnTurnStepStarts;
        }



    }

    protected override void EndAction() {
        if (!HasFinished()) {
            // The guard keeps the unsubscribe from running twice.
            TurnsManager.OnTurnStepStarts -= HandleOnTurnStepStarts;
        }

        base.EndAction();
    }

    void HandleOnTurnStepStarts(ITurnTarget _target) {
        // Compares identity, so only the executer's own step applies the skill.
        if(ReferenceEquals(_target,Executer)){
            ApplySkill();
        }
    }

    void ApplySkill () {
        PlayActionAnim(false);

        if (Executer.IsPlayer) {
            // The value is truncated to an int before it is added.
            CombatManager.Instance.skillPointsManagerPlayer.AddSkillPoints((int)Action.value);
        } else {
            CombatManager.Instance.skillPointsManagerEnemy.AddSkillPoints((int)Action.value);
        }

        // The "Skill" context entry must be an ActiveSkillSO; anything else gives null here.
        ActiveSkillSO skill = context["Skill"] as ActiveSkillSO;
        var labelStr = RebornLocalization.Get("SKILL_POINTS_SKILL_LABEL", "+" + (int)Action.value);
        FloatingLabelManager.Instance.ShowLabel(labelStr, Executer.transform, 1, false, skill.spriteIcon);

        StartCoroutine(CustomDelay(1.5f));
    }


    IEnumerator CustomDelay(float _time) {
        yield return new WaitForSeconds(_time);

        Refresh();
        Executer.EndStep();
        EndAction();
    }

    public override string GetReadableEffect(bool _positive) {
        // Returns "1" for the positive case and "0" otherwise.
        if(_positive) {
            return 1 + "";
        } else {
            return 0 + "";
        }

    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger) {
        // Returns int.MinValue while the executer is fighting, when the step is not its own, or
        // when the skill is already active on the target.
        if (_executer.Fsm.GetCurrentState() == _executer.fightingState) {
            return int.MinValue;
        }

        if ((AbstractFighter)CombatManager.Instance.TurnsManager.StepTarget != _executer) {
            return int.MinValue;
        }

        var duplicates = CombatManager.Instance.SkillsManager.GetAllActiveSkills(_target, _activeSkill);
        if(duplicates != null && duplicates.Count > 0) {
            return int.MinValue;
        }

        // int.MinValue plus one; returned as is when every allied skill is affordable.
        int value = -2147483647;

        var skillManager = CombatManager.Instance.SkillsManager;
        var skillPointsManager = _executer.IsPlayer ? CombatManager.Instance.skillPointsManagerPlayer : CombatManager.Instance.skillPointsManagerEnemy;

        foreach (var fighter in CombatManager.Instance.GetFighters(_executer.IsPlayer)) {
            var skillPoints = skillPointsManager.SkillPoints;

            foreach(var skill in fighter.activeSkills) {

                if(_activeSkill.ID() == skill.ID()) {
                    continue;
                }

                var skillCost = skillManager.GetSkillFinalCost(fighter, skill);

                // A negative value means the pool is short: with 3 points and a cost of 5 it is
                // -2, and with a rest amount of 3 the half is 1.5, so 2 exceeds it and the weight
                // is 2.
                var critical = skillPoints - skillCost;

                if (critical < 0) {
                    var skillLevel = _target.HasData() ? _target.Data.GetSkillLevel(_activeSkill.ID()) : 0;
                    var restAmount = _activeSkill.GetAcion(skillLevel).value;

                    if (Mathf.Abs(critical) > restAmount/2f) {
                        value = Mathf.Max(value, 2);
                        // Only leaves this fighter's skill loop; the remaining fighters are still
                        // checked.
                        break;
                    }
                    else {
                        value = Mathf.Max(value, 1);
                    }
                }
            }
        }

        return value;
    }

    public override bool ShouldInterrupt() {
        var movPoints = Executer.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);
        var attPoints = Executer.GetConsumableStatPoints(StatType.ATTACK_POINTS);

        var totalMov = (int)Executer.GetStatValue(StatType.MOVEMENT_POINTS);
        var totalAtt = (int)Executer.GetStatValue(StatType.ATTACK_POINTS);

        // With 5 total points the half is 2.5, so at least 3 must remain; all attack points must
        // be unspent too.
        var totalMovCheck = movPoints >= totalMov / 2f;

        var all = totalMovCheck && attPoints == totalAtt;

        return all && Executer.IsMyTurn();
    }

    public static void ClearStepCont() {
        lastStep = -1;
    }
}
