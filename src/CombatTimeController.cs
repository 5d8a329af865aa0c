/*
 * Drives Time.timeScale from four states: normal at 1, X2 at 2, tactic view at 0.3 and pause at 0.
 * Every accepted change records the state it leaves, so Restore can return there once, or
 * Pause(false) can after a pause. A change is either instant or eased by Update toward a target at
 * a fixed real-time rate. While blocked, every change request is ignored.
 */
using UnityEngine;

/// <summary>
/// Controls the combat time scale: normal, double speed, tactic view and pause.
/// </summary>
public class CombatTimeController : MonoBehaviour
{

    #region fields

    private static readonly float X2_MULTIPLIER = 2;
    /// <summary>
    /// Only one level deep: this holds the state active before the latest accepted change, which
    /// Restore returns to.
    /// </summary>
    private CombatTimeControllerStates lastState;

    private static readonly float TACTIC_VIEW_MULTIPLIER = 0.3f;

    private static readonly float TIMESCALE_CHANGE_SPEED = 2;

    private float originalTimeScale;

    /// <summary>
    /// Stays true while Update eases Time.timeScale toward targetTimeScale; an instant change
    /// clears it so the ease cannot override the new value.
    /// </summary>
    private bool changeTimeScaleSmoothly;

    private float targetTimeScale = 1;

    private bool blockTimeChanges;

    /// <summary>
    /// Set after a Restore so that a repeated Restore does not bounce back; ChangeToState and
    /// Pause(true) clear it.
    /// </summary>
    private bool restoreAlreadyDone;

    #endregion

    #region properties

    public CombatTimeControllerStates CurrentState { get; private set; }

    #endregion

    #region methods

    /// <summary>
    /// Initilalizes the component.
    /// </summary>
    private void Awake()
    {
        ChangeToState(CombatTimeControllerStates.NORMAL);
    }

    private void Update()
    {
        if (changeTimeScaleSmoothly)
        {
            // The scale moves at 2 units per second of unscaled delta time, so it also progresses
            // from a timescale of 0.
            Time.timeScale = Mathf.MoveTowards(Time.timeScale, targetTimeScale, Time.unscaledDeltaTime* TIMESCALE_CHANGE_SPEED);
           
            // Snaps to the target once within 0.01. Going from 1 to 0.3 takes about 0.35 seconds
            // of real time.
            if(Mathf.Abs(Time.timeScale - targetTimeScale) < 0.01f)
            {
                Time.timeScale = targetTimeScale;
                changeTimeScaleSmoothly = false;
            }
        }
    }

    /// <summary>
    /// Changes to the given combat time state.
    /// </summary>
    private void ChangeState(CombatTimeControllerStates _stateToChange, bool _instant)
    {
        // Blocking rejects every request, including Restore and unpausing.
        if (_stateToChange == CurrentState || blockTimeChanges)
        {
            return;
        }

        lastState = CurrentState;

        CurrentState = _stateToChange;

        switch (_stateToChange)
        {
            case CombatTimeControllerStates.NORMAL:
                SetTimeScale(1,_instant);
                break;
            case CombatTimeControllerStates.X2:
                SetTimeScale(X2_MULTIPLIER, _instant);
                break;
            case CombatTimeControllerStates.TACTIC_VIEW:
                SetTimeScale(TACTIC_VIEW_MULTIPLIER, _instant);
                break;
            case CombatTimeControllerStates.PAUSE:
                SetTimeScale(0, _instant);
                break;
        }
    }

    public void Restore(bool _instant = true)
    {
        // The flag is set even when ChangeState ignored the request because it was blocked or
        // already in that state.
        if (!restoreAlreadyDone)
        {
            ChangeState(lastState,_instant);
            restoreAlreadyDone = true;
        }
    }

    public void ChangeToState(CombatTimeControllerStates _stateToChange, bool _instant = true)
    {
        restoreAlreadyDone = false;
        ChangeState(_stateToChange, _instant);
    }

    public void SlowmoHit(float _timeReduction, float _slomwmoTime)
    {

    }

    public void BlockTimeChanges(bool _block)
    {
        blockTimeChanges = _block;
    }

    public void GuaranteeNormalTimeAndBlock()
    {
        // Normal time is set before blocking, because once blocked ChangeState returns early.
        ChangeState(CombatTimeControllerStates.NORMAL, true);
        BlockTimeChanges(true);
    }

    public void Pause(bool _pause)
    {
        if (_pause)
        {
            // Pausing resets restoreAlreadyDone, so unpausing restores the state before the pause.
            restoreAlreadyDone = false;
            ChangeState(CombatTimeControllerStates.PAUSE, true);
        }
        else
        {
            Restore(true);
        }
    }

    public CombatTimeControllerStates GetCurrentState()
    {
        return CurrentState;
    }

    private void SetTimeScale(float _targetTimeScale, bool _instant)
    {
        if (_instant)
        {
            // An instant change also stops any ease in progress.
            Time.timeScale = _targetTimeScale;
            changeTimeScaleSmoothly = false;
        }
        else
        {
            targetTimeScale = _targetTimeScale;
            changeTimeScaleSmoothly = true;
        }
    }

    public enum CombatTimeControllerStates
    {
        NORMAL, X2, TACTIC_VIEW, PAUSE
    }

    #endregion

}
