/*
 * Shows a tactical grid projector whose visibility follows how hard the player presses the screen,
 * on devices that report touch pressure. Start clones the projector material and subscribes to the
 * combat state machine; the component stays disabled until the idle state turns it on, and the
 * results state turns it off again. The pressure, mapped through a curve, sets the projector
 * alpha, asks the combat time controller for slow motion above one threshold, and enters tactic
 * mode above another. When the press ends, tactic mode goes to MAINTAIN and stays fully visible
 * for timeToDisableTacticView seconds before it is DISABLED; pressing hard again in that window
 * goes back to ENABLED. The alpha is eased toward its target every frame rather than set at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TacticViewController : MonoBehaviour {
 	
	#region FIELDS
	//--------------------------------------------------------------------
    public AnimationCurve preasureCurve;

    public float colorChangeTimeEnable = .5f;

    public float colorChangeTimeDisable = 2f;

    public float enterTacticModeThreshold = .95f;

    public float preassureThresholdForSlowMo = .3f;

    public float timeToDisableTacticView = 3f;

    private Projector projector;

    private Color cacheColor;
    private GFF3DTouchController touchController;
    private iOSHapticFeedback hapticFeedback;
    private Material instanceMaterial;

    private TacticViewStates currentState;
    private float targetProjectorAlpha;
    /// <summary>
    /// Tracks whether slow motion was last turned off by this component, so that it is turned on
    /// only once per strong press.
    /// </summary>
    private bool isInDefaultTime = true; //TImeScalse control varuable

    private enum TacticViewStates { ENABLED, DISABLED, MAINTAIN};
    //--------------------------------------------------------------------
    #endregion

    #region INITIALIZATION
    //--------------------------------------------------------------------
    void Start()
    {

        GameObject pointer = GameObject.FindGameObjectWithTag("GridProjector");

        if(!IsSupported())
        {
            this.enabled = false;
            // On unsupported devices the component turns itself off and hides the projector
            // object, so nothing here runs for the rest of the scene.
            ChangeState(TacticViewStates.DISABLED);
            if(pointer != null)
                pointer.SetActive(false);

            return;
        }

        if(pointer != null)
        {
            projector = pointer.GetComponent<Projector>();
            // A per-instance copy of the material lets the alpha change without altering the
            // shared material asset.
            instanceMaterial = new Material(projector.material);
            projector.material = instanceMaterial;
            cacheColor = instanceMaterial.color;
            cacheColor.a = 0;
            targetProjectorAlpha = 0;
            projector.material.color = cacheColor;
            
        } else
        {
            //Destroy script if no Projector found
            Destroy(this);
            return;
        }

        //Find touch controller
        touchController = FindObjectOfType<GFF3DTouchController>();
        if(touchController == null)
        {
            Destroy(this);
            return;
        }

        hapticFeedback = GetComponent<iOSHapticFeedback>();
        // The projector starts hidden and the component disabled; the state change handler turns
        // it on once combat reaches the idle state.
        projector.gameObject.SetActive(false);
        this.enabled = false;
        CombatManager.Instance.Fsm.OnStateChange += CombatManager_Instance_Fsm_OnStateChange;
        ChangeState(TacticViewStates.DISABLED);

    }

    private bool IsSupported() {
        bool touchPressureSupported = Input.touchPressureSupported;
        if(touchPressureSupported) {
            //Test only
        }
        return touchPressureSupported;
    }

    /// <summary>
    /// Method to know if a side effect happens in the change of state
    /// </summary>
    private void CombatManager_Instance_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        // Entering the results screen hides the projector, stops updates and forces slow motion
        // off regardless of the current combat state.
        if(_newState == CombatManager.Instance.shwoingResultsState) {
            projector.gameObject.SetActive(false);
            this.enabled = false;
            ToggleSlowMotion(false, true);
        }
        else if(_newState == CombatManager.Instance.idleState) {
            this.enabled = true;
        }
    }
    //--------------------------------------------------------------------
    #endregion

    #region PROCESSING
    //--------------------------------------------------------------------

    void Update() 
    {
        
        if(GameFSM.Instance.IsTutorialActive())
        {
            return;
        }

        // Any press above a very small pressure counts as touching and shows the projector.
        if(touchController.Pressure > 0.01f)
        {

            projector.gameObject.SetActive(true);

            float pressure = preasureCurve.Evaluate(touchController.Pressure);

            // Above the slow-motion threshold slow motion is asked for only on the first frame;
            // below it, restoring is asked for on every frame, and ToggleSlowMotion only restores
            // if tactic-view time is active.
            if(pressure > preassureThresholdForSlowMo)
            {                
                if(isInDefaultTime)
                    ToggleSlowMotion(true);

                isInDefaultTime = false;
            } else
            {
                ToggleSlowMotion(false);
                isInDefaultTime = true;
            }
                    
            // Tactic mode needs a stronger press than slow motion; with the default values a
            // mapped pressure of 0.5 slows time but does not enter tactic mode, while 0.96 does
            // both.
            if(currentState != TacticViewStates.ENABLED && pressure > enterTacticModeThreshold)
            {
                ChangeState(TacticViewStates.ENABLED);
            }

            // Once tactic mode is on the projector goes fully visible; before that its alpha
            // follows the mapped pressure.
            if(currentState == TacticViewStates.ENABLED || currentState == TacticViewStates.MAINTAIN)
                targetProjectorAlpha = 1;
            else
                targetProjectorAlpha = pressure;

            ChangeProjectorAlpha(colorChangeTimeEnable);

        } else
        {

            // Releasing while in tactic mode starts the MAINTAIN countdown instead of hiding the
            // view at once.
            if(currentState == TacticViewStates.ENABLED)
            {
                DeactivateTacticMode();
            }

            if(currentState!=TacticViewStates.MAINTAIN){
                targetProjectorAlpha = 0;
            }
            
            if(!isInDefaultTime)
            {
                ToggleSlowMotion(false);
                isInDefaultTime = true;
            }

        }

        // While the projector is shown this second easing also runs, so a frame with a press moves
        // the alpha toward its target twice, first with the enable time and then with the disable
        // time.
        if(projector.gameObject.activeInHierarchy)
        {
            ChangeProjectorAlpha(colorChangeTimeDisable);
        }

        // The projector object is hidden only after the alpha has faded almost to zero.
        if(instanceMaterial.color.a < 0.01f)
        {
            projector.gameObject.SetActive(false);
        }

    }

    void ChangeProjectorAlpha(float _time)
    {
        cacheColor.a = targetProjectorAlpha;
        // The step is deltaTime divided by _time, so at 60 frames per second with _time 0.5 each
        // frame covers about 3.3% of the remaining distance; Color.Lerp clamps the step at 1.
        instanceMaterial.color = Color.Lerp(instanceMaterial.color, cacheColor, Time.deltaTime * 1 / _time);
    }

    void DeactivateTacticMode()
    {
        // Stopping running coroutines first makes sure only one MAINTAIN countdown is running at a
        // time.
        StopAllCoroutines();
        StartCoroutine(DeactivateTacticModeCoroutine());
    }

    IEnumerator DeactivateTacticModeCoroutine()
    {
        ChangeState(TacticViewStates.MAINTAIN);
        yield return new WaitForSeconds(timeToDisableTacticView);
        ChangeState(TacticViewStates.DISABLED);
    }

    /// <summary>
    /// Important method, changes state and execute state dependent methods and colors and target params in order to changeit smoothly
    /// </summary>
    /// <param name="_stateToChange">State to change</param>
    void ChangeState(TacticViewStates _stateToChange)
    {
        // While a replay is available the state never changes, so tactic mode cannot be entered or
        // left.
        if(CombatManager.Instance.IsReplayAvailable)
        {
            return;
        }

        TacticViewStates cacheState = currentState;

        currentState = _stateToChange;

        switch (_stateToChange)
        {
            case TacticViewStates.ENABLED:

                // Coming from DISABLED, the HUD tactic view is turned on and the device vibrates;
                // coming back from MAINTAIN the HUD is already on, so only the pending countdown
                // to DISABLED is stopped.
                if(cacheState != TacticViewStates.MAINTAIN)
                {
                    CombatManager.Instance.GetCombatHud().ToogleTacticView(true);
                    Handheld.Vibrate();

                } else
                {
                    StopAllCoroutines();
                }

                break;
            case TacticViewStates.DISABLED:
                //Reset projector variables
                targetProjectorAlpha = 0;
                CombatManager.Instance.GetCombatHud().ToogleTacticView(false);
                break;
            case TacticViewStates.MAINTAIN:
                //Reset projector variables
                targetProjectorAlpha = 1;
                break;
        }
    }
    //--------------------------------------------------------------------
    #endregion

    #region TIMESCALE_CONTROLLER

    //Se tiene que tratar como una funcionalidad independiente de las demás
    void ToggleSlowMotion(bool _on, bool _ignoreState = false)
    {
        // Like ChangeState, this does nothing while a replay is available.
        if (CombatManager.Instance.IsReplayAvailable)
        {
            return;
        }

        if (!_ignoreState)
        {
            // Normally time is changed only during the combat state; callers that pass
            // _ignoreState skip this check, as the results-state handler does.
            if (CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.combatState)
            {

                if (_on)
                {
                    if (CombatManager.Instance.CombatTimeController.CurrentState != CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW)
                    {
                        CombatManager.Instance.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW);
                    }

                }
                else
                {
                    // Restore is called only when the tactic-view time state is the current one,
                    // so other time states set elsewhere are left as they are.
                    if (CombatManager.Instance.CombatTimeController.CurrentState == CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW)
                    {
                        CombatManager.Instance.CombatTimeController.Restore();
                    }
                }
            }
        }
        else
        {

            if (_on)
            {
                if (CombatManager.Instance.CombatTimeController.CurrentState != CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW)
                {
                    CombatManager.Instance.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW);
                }

            }
            else
            {
                if (CombatManager.Instance.CombatTimeController.CurrentState == CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW)
                {
                    CombatManager.Instance.CombatTimeController.Restore();
                }
            }
        }
    }
    #endregion
}
