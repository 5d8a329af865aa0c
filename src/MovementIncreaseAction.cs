/*
 * Before applying the inherited consumable-point change, ends every damage condition of the
 * configured type on the target and shows the skill icon for each one. The AI weight rises when
 * some enemy lies farther along a path than the executer's current movement points reach.
 */
using System;
using UnityEngine;

public class MovementIncreaseAction : ModifyConsumablePointsAction {

    public DamageTypes damageConditionToRemove;

    public override void StartExecutingAction(Action _callback) {
        var allConditions = Target.GetAllDamageConditionControllers();

        foreach (var cond in allConditions) {
            if(cond.Key == damageConditionToRemove) {
                for (int i = 0; i < cond.Value.Count; i++) {
                    var conditionController = cond.Value[i];
                    // Lowering a condition by its own remaining turns brings it to zero.
                    conditionController.DecreaseTurns((int)conditionController.GetTurns());
                    var skill = GetContextEntry<ActiveSkillSO>("Skill");
                    GFFLabelManager.Instance.ShowIcon(this.Target.transform, skill.spriteIcon);
                }
            }
        }

        base.StartExecutingAction(_callback);
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger) {

        var grid = CombatManager.Instance.Grid;
        var moveCost = (int)_executer.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST);

        int weight = base.EvaluateWeightForAI(_executer, _target, _triggerTarget, _position, _activeSkill, _trigger);

        // A negative base weight is returned unchanged.
        if(weight >= 0) {
            foreach (var enemy in CombatManager.Instance.GetFighters(!_executer.IsPlayer)) {
                // Path length against current movement points: longer gives 2, equal gives 1 and
                // shorter gives 0, each only raising the weight; for example, 5 points and a
                // 7-cell path give 2.
                var path = grid.GetAStarPath(_executer, enemy.GetPoint(), Color.clear, moveCost);

                if(path != null && path.Length > 0) {
                    var moveP = _executer.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);

                    if (path.Length > moveP) {
                        weight = Mathf.Max(weight, 2);
                    }
                    else if (path.Length == moveP) {
                        weight = Mathf.Max(weight, 1);
                    }
                    else if (path.Length <= moveP) {
                        weight = Mathf.Max(weight, 0);
                    }

                }

                // 2 is the highest value, so the remaining enemies are skipped.
                if (weight == 2) {
                    break;
                }
            }
        }       

        return weight;
    }
}
