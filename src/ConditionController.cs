/*
 * A status condition attached to a target fighter. NewCondition either merges into an existing
 * controller of the same damage type by keeping the longer duration, or adds a new component. The
 * new component spawns particles, registers stat modifiers, instantiates action prefabs and
 * subscribes to combat events. Duration is counted in turn steps (turns × fighters): the start of
 * every turn step lowers the count, each crossed turn boundary runs the per-turn actions, and zero
 * steps removes the condition. The condition is also removed when the target is killed or removed,
 * when results are shown, or when the target is attacked if cancelOnAttacked is set.
 * RemoveCondition notifies listeners, reverses the actions, unsubscribes and destroys the
 * particles, the actions and itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConditionController : MonoBehaviour
{
    public DamageCondition.DamageConditionSerializable damageModifierValuePair;

    /// <summary>
    /// Duration in turns from the data's GetTime, truncated to an int; a merge keeps the larger
    /// value.
    /// </summary>
    private int timeToExpire;

    public event Action<ConditionController> OnRemoved;

    public event Action<ConditionController, bool> OnUpdated;

    private GameObject instantiatedParticles;

    private int turnsCounter;

    /// <summary>
    /// Turn steps left, equal to turns × fighters at the last SetCounters. originalFightersCount
    /// holds that fighter count, lowered as other fighters die, and converts steps back into turns.
    /// </summary>
    private int stepsCounter;

    private int originalFightersCount;

    private List<AbstractDamageConditionAction> conditionActionsInstances = new List<AbstractDamageConditionAction>();

    public AbstractFighter Target
    {
        get; private set;
    }

    private AbstractFighter Executer
    {
        get;
        set;
    }

    /// <summary>
    /// Initializes component.
    /// </summary>
    private void Awake()
    {
        // These are static events, so every instance reacts to every fighter's steps and deaths;
        // OnDestroy must unsubscribe or the events keep calling a destroyed component.
        TurnsManager.OnTurnStepStarts += HandleOnTurnStepStarts;

        TurnsManager.OnTurnStepEnds += HandleOnTurnStepEnds;

        AbstractFighter.OnKilled += AbstractFighter_OnKilled;
    }

    /// <summary>
    /// Finalizes component.
    /// </summary>
    private void OnDestroy()
    {
        TurnsManager.OnTurnStepStarts -= HandleOnTurnStepStarts;

        TurnsManager.OnTurnStepEnds -= HandleOnTurnStepEnds;

        AbstractFighter.OnKilled -= AbstractFighter_OnKilled;
    }

    public static void NewCondition(AbstractFighter _executer, AbstractFighter _target, DamageCondition.DamageConditionSerializable _damageModifierValuePair)
    {
        // A target has at most one controller per damage type, and a second application merges
        // into it.
        ConditionController condition = _target.GetActiveConditionController(_damageModifierValuePair.damageCondition.damageType);

        if (condition != null)
        {
            condition.MergeControllers(_executer, _target, _damageModifierValuePair);
        }
        else
        {
            ConditionController newController = _target.GetGameObject().AddComponent<ConditionController>();
            newController.damageModifierValuePair = _damageModifierValuePair;
            newController.timeToExpire = (int) _damageModifierValuePair.GetTime();
            newController.SetCounters(newController.timeToExpire);
            newController.Target = _target;
            newController.Executer = _executer;

            if (_damageModifierValuePair.damageCondition.damageParticles != null)
            {
                newController.instantiatedParticles = Instantiate(
                    _damageModifierValuePair.damageCondition.damageParticles);
                // Particles follow the hips bone, or the head when particleAttachToHead is set; a
                // zero local position places them on that bone.
                var parent = _target.GetHips();

                if (_damageModifierValuePair.damageCondition.particleAttachToHead)
                {
                    parent = _target.GetHead();
                }

                newController.instantiatedParticles.transform.SetParent(parent);
                newController.instantiatedParticles.transform.localPosition = Vector3.zero;
            }

            _target.RegisterConditionController(newController);

            foreach (var modifierValuePair in _damageModifierValuePair.damageCondition.statModifiers)
            {
                _target.MyStats.RegisterStatModifier(modifierValuePair, 0);
            }

            foreach (var actionPrefab in _damageModifierValuePair.damageCondition.actions)
            {
                var action = Instantiate(actionPrefab);
                action.transform.SetParent(newController.transform);
                // Each action is instantiated under this GameObject and gets the applied call,
                // then is kept for the per-turn and removal calls.
                action.ConditionAppliedAction(_damageModifierValuePair, _executer, _target);
                newController.conditionActionsInstances.Add(action);
            }

            // These subscriptions use the new instance's handlers and are undone in
            // RemoveCondition.
            _target.OnAttackReceived += newController.HandleOnAttackReceived;
            CombatManager.Instance.OnShowingResults += newController.CombatManager_Instance_OnShowingResults;
            CombatManager.Instance.OnFighterRemoved += newController.CombatManager_Instance_OnFighterRemoved;
        }
    }

    private void RemoveCondition()
    {
        // Listeners are told before anything is torn down, while Target and the condition data are
        // still set.
        if (OnRemoved != null)
        {
            OnRemoved(this);
        }

        foreach (var action in conditionActionsInstances)
        {
            action.RemoveCondition(damageModifierValuePair, Executer, Target);
        }

        Target.UnregisterConditionControllers(this);

        Target.OnAttackReceived -= HandleOnAttackReceived;
        CombatManager.Instance.OnShowingResults -= CombatManager_Instance_OnShowingResults;
        CombatManager.Instance.OnFighterRemoved -= CombatManager_Instance_OnFighterRemoved;

        if (instantiatedParticles != null)
        {
           Destroy(instantiatedParticles.gameObject);
        }

        foreach (var action in conditionActionsInstances)
        {
            Destroy(action.gameObject);
        }

        // Unity destroys the component at the end of the frame, so code that runs after
        // RemoveCondition returns still executes on this object.
        Destroy(this);
    }

    public DamageTypes GetDamageType()
    {
        return damageModifierValuePair.damageCondition.damageType;
    }

    public void MergeControllers(AbstractFighter _executer, AbstractFighter _target, DamageCondition.DamageConditionSerializable _damageModifierValuePair)
    {
        // Keeps whichever duration is longer, counted from now, so 1 turn left merged with a
        // 3-turn application gives 3. Executer and the action instances stay those of the first
        // application.
        timeToExpire = (int)Mathf.Max(timeToExpire, _damageModifierValuePair.GetTime());

        SetCounters(timeToExpire); ;

        if (OnUpdated != null)
        {
            OnUpdated(this, true);
        }
    }

    private void SetCounters(int _totalTurns)
    {
        turnsCounter = _totalTurns;

        // Steps are turns × the current fighter count, so 2 turns with 3 fighters gives 6.
        stepsCounter = turnsCounter * CombatManager.Instance.GetFighters().Length;

        originalFightersCount = CombatManager.Instance.GetFighters().Length;
    }

    public float GetTurns()
    {
        return turnsCounter;
    }

    public float GetSteps()
    {
        return stepsCounter;
    }

    private void DecreaseStep()
    {
        stepsCounter--;

        DecreaseTurnIfNeccesary();

        // Removal comes after the turn check, so the last turn's actions run first.
        if ( stepsCounter <= 0)
        {
            RemoveCondition();
        }
    }
    
    private void DecreaseTurnIfNeccesary()
    {
        // A turn passes when ceil(steps / fighters) drops below turnsCounter. With 2 turns and 3
        // fighters, steps 5 and 4 keep 2 turns, 3 gives 1 and ticks a turn, and 0 ticks the last
        // one.
        var currentTurn = Mathf.CeilToInt((float)stepsCounter / (float)originalFightersCount);

        if (currentTurn < turnsCounter)
        {
            turnsCounter--;

            foreach (var action in conditionActionsInstances)
            {
                action.ConditionTurnStepAction(damageModifierValuePair, Executer, Target);
            }

            if (OnUpdated != null)
            {
                OnUpdated(this, false);
            }
        }
    }

    public void DecreaseTurns(int turns)
    {
        // A negative argument also reduces the duration, so -2 and 2 both remove two turns, with a
        // floor of 0.
        turns = Mathf.Abs(turns);

        turnsCounter -= turns;
        turnsCounter = Mathf.Clamp(turnsCounter,0,int.MaxValue);

        // Recomputing steps from the current fighter count discards any progress made inside the
        // current turn.
        SetCounters(turnsCounter);

        // Per-turn actions run once, however many turns were removed.
        foreach (var action in conditionActionsInstances)
        {
            action.ConditionTurnStepAction(damageModifierValuePair, Executer, Target);
        }

        if (OnUpdated != null)
        {
            OnUpdated(this, false);
        }

        if (stepsCounter <= 0)
        {
            RemoveCondition();
        }
    }

    #region event handlers

    private void HandleOnTurnStepStarts(ITurnTarget _target)
    {
        // This fires for every fighter's step, not only the Target's, which is why steps are
        // counted as turns × fighters.
        DecreaseStep();
    }

    private void HandleOnTurnStepEnds(ITurnTarget _target)
    {
        if (_target == Target)
        {
        }
    }

    private void AbstractFighter_OnKilled(AbstractFighter _killed)
    {
        if (_killed == Target)
        {
            RemoveCondition();
        }else
        {
            // When another fighter dies, one step per remaining turn is removed and the divisor is
            // lowered, keeping steps aligned with turns: 2 turns, 3 fighters and 5 steps become 3
            // steps over 2 fighters, and ceil still gives 2 turns.
            stepsCounter -= turnsCounter;
            originalFightersCount--;
        }
    }

    /// <summary>
    /// Is called when this fighter receives an attack.
    /// </summary>
    /// <param name="_other">the attacking fighter.</param>
    /// <param name="_attackType">the type of the attack.</param>
    /// <param name="_totalDamage">the total damage dealt.</param>
    private void HandleOnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        if (damageModifierValuePair.damageCondition.cancelOnAttacked)
        {
            // Traps, walls and damage conditions never cancel the condition; any other attack type
            // does when cancelOnAttacked is set.
            if(_attackType != AttackTypes.TRAP && _attackType!=AttackTypes.WALL && _attackType != AttackTypes.DAMAGE_CONDITION)
            {
                RemoveCondition();
            }
        }
    }
    #endregion

    private void CombatManager_Instance_OnShowingResults(MatchResult _matchResult, float _animationTime)
    {
        // Every condition ends when the match results are shown.
        RemoveCondition();
    }

    public float GetTime()
    {
        return turnsCounter;
    }

    private void CombatManager_Instance_OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
    {
        if ( _fighter == Target)
        {
            RemoveCondition();
        }
    }
}
