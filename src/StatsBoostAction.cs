/*
 * Timed stat boost counted in turn steps. SetCounters turns a number of turns into steps, one per
 * fighter per turn, and every turn-step start removes one. The shown turn count drops when the
 * steps left, divided by the fighter count, round up below it. The boost ends at zero steps or
 * when its target is killed; merging restarts the count from the longer of the two durations.
 */
using System;
using UnityEngine;
using Zalrinix.Hexagons;

public class StatsBoostAction : ActionController {

    /// <summary>
    /// Float, so the division in the step handler is not integer division.
    /// </summary>
    protected float stepsCounter;
    protected float turnsCounter;
    protected int originalFightersCount;

    public int fixedTurns;
    public bool useFixedTurns;

    public override void InitializeAction(ActionController.SerializableAction _action, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3)) {
        base.InitializeAction(_action, level, _executer, _target, _targetPosition);
    }

    public override void StartExecutingAction(Action _callback) {
        base.StartExecutingAction(_callback);
        ActionController.TryPlayAnimHelper(this);

        // Duration is Action.value turns, or fixedTurns when useFixedTurns is set.
        if (!useFixedTurns) {
            SetCounters((int)Action.value);
        } else {
            SetCounters(fixedTurns);
        }

        TurnsManager.OnTurnStepStarts += TurnsManager_OnTurnStepStarts;
        AbstractFighter.OnKilled += AbstractFighter_OnKilled;
    }

    protected override void RemoveAction(bool _manual = false, bool _destroyAuto = true) {
        base.RemoveAction(_manual, _destroyAuto);
        // Only the turn-step handler is removed here; the kill handler is removed in OnDestroy.
        TurnsManager.OnTurnStepStarts -= TurnsManager_OnTurnStepStarts;
    }

    private void OnDestroy() {
        AbstractFighter.OnKilled -= AbstractFighter_OnKilled;
    }

    private void AbstractFighter_OnKilled(AbstractFighter _killed) {
        if (_killed == Target) {
            EndAction();
        } else {
            // One fewer fighter means one fewer step per remaining turn, so turnsCounter steps are
            // removed.
            stepsCounter -= turnsCounter;
        }
    }

    void TurnsManager_OnTurnStepStarts(ITurnTarget _target) {
        stepsCounter--;
        // With 2 turns and 4 fighters there are 8 steps: at 7, 7/4 rounds up to 2 and nothing
        // changes; at 4 the result is 1 and turnsCounter drops to 1.
        int secureTurns = Mathf.CeilToInt(stepsCounter / originalFightersCount);

        if (secureTurns < turnsCounter) {
            turnsCounter--;
            Refresh();
        }

        if (stepsCounter <= 0) {

            Refresh();
            EndAction();
        }
    }

    public override void MergeWith(ActionController _otherAction) {
        base.MergeWith(_otherAction);
        ActionController.TryPlayAnimHelper(this);

        // The longer of the two durations wins.
        int turns = (int)Mathf.Max(_otherAction.Action.value, Action.value);

        if (!useFixedTurns) {
            SetCounters(turns);
        } else {
            SetCounters(fixedTurns);
        }

        Refresh(true);
    }

    public override string GetReadableEffect(bool _positive) {
        return turnsCounter + "";
    }

    void SetCounters(int _totalTurns) {
        turnsCounter = _totalTurns;
        // Fighter count is read when the counters are set.
        stepsCounter = turnsCounter * CombatManager.Instance.GetFighters().Length;
        originalFightersCount = CombatManager.Instance.GetFighters().Length;
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger) {
        int weight = 0;

        var duplicate = CombatManager.Instance.SkillsManager.GetActiveSkillIfExist(_executer, _target, _activeSkill) as StatsBoostAction;
        // Weight is 0 unless a copy is still counting down.
        if (duplicate != null && duplicate.stepsCounter > 0) {
            // hay una activa ya no activo otra
            weight = int.MinValue;
        }



        return weight;
    }
}
