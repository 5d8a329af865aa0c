/*
 * Runs a round-robin order over turn targets sorted by initiative, one step per target, and
 * reports step and turn boundaries through static events. StartNextStep picks the target, waiting
 * for it to be ready if needed, and StepStarts runs it. The target then calls EndStep, which
 * reaches StepEnds after stepEndDelay; StepEnds advances StepIndex, wraps it into a new turn and,
 * with autoStepsIncrease, starts the next step. lockStep blocks a second step meanwhile, except
 * for a forced target. Update force-ends steps of targets left idle or dead too long.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TurnsManager : MonoBehaviour 
{
    public int TurnCounter{ get; private set; }
    public float stepEndDelay;
    public bool autoStepsIncrease;
    public bool waitToEndOfStep = true;
    public bool automaticRecoverFromError = true;
    /// <summary>
    /// Seconds of accumulated idle or dead time after which Update ends the current step.
    /// </summary>
    private float maxIdleTime = 4f;

    public int StepIndex{ get; private set; }
    public int StepCount{ get; private set; }
    public ITurnTarget StepTarget{ get; private set; }
    public bool Interrupted{ get; private set; }
    private ITurnTarget ForcedNextStepTarget {get;set;}
    
    public delegate void TurnStartHandler ();
    
    public static event TurnStartHandler OnTurnStart;

    public delegate void TurnEndHandler ();
    
    public static event TurnEndHandler OnTurnEnd;

    public delegate void TurnStepHandler (ITurnTarget _target);

    public static event TurnStepHandler OnTurnStepPreStarts;
    
    public static event TurnStepHandler OnTurnStepStarts;

    public static event TurnStepHandler OnTurnStepEnds;

    private List<ITurnTarget> turnTargets = new List<ITurnTarget>();
    private bool lockStep;
    private float timeCounter;
    /// <summary>
    /// Target whose step Update last forced to end. StepStarts clears it, so a match means the same
    /// step got stuck twice with no new step between.
    /// </summary>
    private ITurnTarget lastStepTargetSkippedByError;
    

    void OnDestroy()
    {
        // These events are static and outlive this component, so they are emptied to drop handlers
        // registered while it lived.
        OnTurnEnd = null;
        OnTurnStart = null;
        OnTurnStepEnds = null;
        OnTurnStepStarts = null;
        OnTurnStepPreStarts = null;
    }

    void Update()
    {

        if (automaticRecoverFromError && StepTarget != null)
        {
            if (StepTarget.IsIdle() || StepTarget.IsDead())
            {
                    timeCounter += Time.deltaTime;
                    if (timeCounter >= maxIdleTime)
                    {
                        // On the second forced end of the same stuck step, StepIndex moves one
                        // slot further so the order gets past it. For example, with 3 targets and
                        // StepIndex 1 it becomes 2, and StepEnds then moves it to 3, which wraps
                        // to 0.
                        if (lastStepTargetSkippedByError == StepTarget && turnTargets.Count > 0)
                        {
                            if (StepIndex >= turnTargets.Count)
                            {
                                StepIndex = 0;
                            }
                            else
                            {
                                StepIndex += 1;
                            }
                        }

                        lastStepTargetSkippedByError = StepTarget;
                        StepTarget.EndStep();
                        timeCounter = 0f;
                    }
            }
            else if (StepTarget != null && !StepTarget.IsIdle())
            {
               timeCounter = 0;
            }
        }

    }

    public void Initialize(params ITurnTarget[] _targets)
    {
        // Targets are appended to what the list already holds, so replacing the order needs Reset
        // first. StepCount restarts but TurnCounter does not.
        turnTargets.AddRange(SetInitiatives(_targets));
        StepCount = 0;
    }

    public void StartNextStep(ITurnTarget _forced = null)
    {
        if(!enabled)
        {
            return;
        }
        
        // While a step runs, plain calls are ignored. A forced target starts regardless and does
        // not change StepIndex.
        if (lockStep && _forced == null)
        {
            return;
        }

        lockStep = true;

        // Removals can leave StepIndex past the end; it then wraps to the first slot.
        if (StepIndex >= turnTargets.Count)
        {
            StepIndex = 0;
        }
        
        if (StepIndex < turnTargets.Count)
        {
            ITurnTarget _nextStepTarget = _forced == null ? turnTargets[StepIndex] : _forced;
            if (_nextStepTarget.ReadyToStartStep())
            {
                StepStarts(_nextStepTarget);
            }
            else
            {
                // A target that is not ready starts once it raises OnReadyToStartStep; the handler
                // unsubscribes, so this starts only one step.
                _nextStepTarget.OnReadyToStartStep += HandleOnReadyToStartStep;
            }
        }
    }
    
    private void HandleOnReadyToStartStep (object sender, EventArgs e)
    {
        ITurnTarget _nextStepTarget = (ITurnTarget) sender;

        _nextStepTarget.OnReadyToStartStep -= HandleOnReadyToStartStep;
        StepStarts(_nextStepTarget);
    }
    
    private void StepStarts(ITurnTarget _stepTarget) 
    {
        lastStepTargetSkippedByError = null;
        StepTarget = _stepTarget;
        // Interrupted is read before it is cleared. A target swapped in by InterruptCurrentStep
        // therefore starts as a replay, which skips the step start events and is passed on to
        // DoStartStepActions.
        bool wasReplay = Interrupted;
        Interrupted = false;

        // OnTurnStart is raised for any step starting on slot 0, replays and forced targets
        // included.
        if (StepIndex == 0)
        {
        
			if (OnTurnStart != null)
			{
				OnTurnStart();
			}

        }

        if (!wasReplay)
        {
            if (OnTurnStepPreStarts != null)
            {
                OnTurnStepPreStarts(StepTarget);
            }

            if (OnTurnStepStarts != null)
            {
                OnTurnStepStarts(StepTarget);
            }
        }        
        CombatManager.Instance.ReplayManager.IncrementTickCount(null);
        // A target skipping its turn ends at once through StepEnds, bypassing EndStep and its
        // delay. With waitToEndOfStep off, the end is requested right after the start actions
        // instead of by the target.
        if (StepTarget.SkipMyTurn())
        {
            StepEnds(StepTarget);
        }
        else if (waitToEndOfStep)
        {
            StepTarget.DoStartStepActions(wasReplay);
        }
        else
        {
            StepTarget.DoStartStepActions(wasReplay);
            EndStep(StepTarget);
        }
    }
    
    public void EndStep(ITurnTarget _who)
    {
        // Requests from any target other than the current one are ignored.
        if (_who == StepTarget)
        {
            StartCoroutine(DelayStepEnd(_who, stepEndDelay));
        }
    }

    public void InterruptCurrentStep(ITurnTarget _whoInterrupted, string reason)
    {
        // The current target is told before being replaced. StepIndex is left unchanged, and if
        // the interrupter already is the current target nothing else changes.
        StepTarget.InterruptStep(_whoInterrupted, reason);
        if (_whoInterrupted != StepTarget)
        {
            StepTarget = _whoInterrupted;
            Interrupted = true;
        }
    }

    public void RemoveTurnTargetAndEndStep(ITurnTarget _who)
    {
        if (turnTargets.Contains(_who))
        {
            // The targets after it move down a slot, so StepIndex follows when the removed target sat before the
            // current slot; a step target removed on its step keeps its slot, as its step end does not pass it (StepEnds):
            // no one is skipped.
            int index = turnTargets.IndexOf(_who);
            if (index < StepIndex)
            {
                StepIndex--;
            }
            turnTargets.Remove(_who);
        }
        if (_who == StepTarget)
        {
            EndStep(_who);
        }        
    }

    public void RemoveTurnTarget(ITurnTarget _who)
    {
        if (turnTargets.Contains(_who))
        {
            turnTargets.Remove(_who);
        }
    }

    public bool IAmTheNext(ITurnTarget _who)
    {
        // While interrupted, the slot at StepIndex itself is the candidate; otherwise it is the
        // slot after it. Targets skipping their turn are passed, wrapping at the end, and after a
        // full loop the search stops on the start slot. For example, with 4 targets and StepIndex
        // 3 the candidate is 0, or 1 if 0 skips.
        int nextStep = Interrupted ? StepIndex : StepIndex + 1;
        if (nextStep >= turnTargets.Count)
        {
            nextStep = 0;
        }
        int startStep = nextStep;
        while (turnTargets[nextStep].SkipMyTurn() )
        {
            nextStep++;
            if (nextStep == turnTargets.Count)
            {
                nextStep = 0;
            }
            if (nextStep == startStep)
            {
                break;
            }
        }
        return _who == turnTargets[nextStep];
    }

    public List<ITurnTarget> GetListOfTurnTargets ()
    {
        // The live list is returned, so changes made by the caller change the turn order.
        return turnTargets;
    }

    public void Reset()
    {
        // TurnCounter, StepCount and Interrupted keep their values.
        StepIndex = 0;
        lockStep = false;
        StepTarget = null;
        turnTargets.Clear();
    }

    private ITurnTarget[] SetInitiatives(ITurnTarget[] _targets)
    {
        // Sorts the given array in place by pairwise swaps, highest initiative first, with ties
        // putting the game object name that compares greater first. For example, initiatives 3, 7,
        // 5 become 7, 3, 5 and then 7, 5, 3.
        for (int i = 0; i < _targets.Length; i++)
        {
            for (int j = i + 1; j < _targets.Length; j++)
            {
                float currentInitiative = _targets[i].GetInitiative();
                float nextInitiative = _targets[j].GetInitiative();
                bool swap = false;

                if (nextInitiative == currentInitiative)
                {
                    string nextName = _targets[j].GetGameObject().name;
                    string currentName = _targets[i].GetGameObject().name;

                    swap = nextName.CompareTo(currentName) > 0;

                }
                else
                {
                    swap = nextInitiative > currentInitiative;
                }

                if (swap)
                {
                    ITurnTarget p = _targets[i];
                    _targets[i] = _targets[j];
                    _targets[j] = p;
                }
            }
        }

        return _targets;
    }

    private void StepEnds(ITurnTarget _who) 
    {
        // An interrupted step ends without raising OnTurnStepEnds or moving the order.
        if (!Interrupted)
        {
            if (OnTurnStepEnds != null)
            {
                OnTurnStepEnds(StepTarget);
            }

            // A target that left the order on its step is not passed: the next one has moved into its slot.
            if (turnTargets.Contains(_who))
            {
                StepIndex++;
            }
            // Wrapping completes a turn. For example, with 3 targets the step on slot 2 moves
            // StepIndex to 3, which wraps to 0, adds one to TurnCounter and raises OnTurnEnd.
            if (StepIndex >= turnTargets.Count)
            {
                StepIndex = 0;
                TurnCounter++;

                if (OnTurnEnd != null)
                {
                    OnTurnEnd();
                }
            }

        }

        // Unlocking happens for interrupted ends too, so the next StartNextStep can go through.
        lockStep = false;
        StepCount++;

        if (autoStepsIncrease)
        {
            StartNextStep();
        }
    }

    private IEnumerator TryToStartNextStep(ITurnTarget _who)
    {
        while (!_who.IsIdle())
        {
            yield return new WaitForEndOfFrame();
        }
        StartNextStep();
    }


    private IEnumerator DelayStepEnd(ITurnTarget _target, float _delay)
    {
        // A zero delay skips the wait and ends the step within the same call. After a wait, an end whose step is no
        // longer the current one is dropped, as EndStep drops it (a fighter dying on its step ends it twice).
        if (_delay != 0f)
        {
            yield return new WaitForSeconds(_delay);
            if (_target != StepTarget)
            {
                yield break;
            }
        }
        StepEnds(_target);
    }
}
