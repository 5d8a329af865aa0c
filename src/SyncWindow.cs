/*
 * A popup that shows a title and message, then hides itself once GameFSM reports that online setup
 * is done or its state machine enters the loading state. Open subscribes to both events and
 * OnDisable removes both, so the handlers are live only while the popup is shown.
 */
using GameSparks.Api.Responses;
using StatePattern;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This window is not a GFFWindow, it is just a popup. To simplify it, all methods are hardcoded (Open, Close...)
/// </summary>
public class SyncWindow : MonoBehaviour
{
    public Text title;

    public Text msg;

    private void Awake()
    {
        // Starts hidden; only Open shows it.
        gameObject.SetActive(false);
    }
        
    /// <summary>
    /// Clears both subscriptions when the popup hides. The static event needs no check, while the
    /// state machine is reached only when a GameFSM instance still exists.
    /// </summary>
    private void OnDisable()
    {
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;

        if (GameFSM.Instance != null)
        {
            GameFSM.Instance.fsm.OnStateChange -= GameFSM_Instance_fsm_OnStateChange;
        }
    }

    public void Open(string _titleKey, string _msgKey)
    {
        gameObject.SetActive(true);
        // The texts are assigned as given, without a localization lookup, and only the Arabic fix
        // is applied.
        this.title.text = _titleKey;
        RebornLocalizationExt.ArabicFix(this.title);
        this.msg.text = _msgKey;
        RebornLocalizationExt.ArabicFix(this.msg);
        // Each handler is removed before it is added, so calling Open again while shown does not
        // register it twice.
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
        GameFSM.Instance.fsm.OnStateChange -= GameFSM_Instance_fsm_OnStateChange;
        GameFSM.Instance.fsm.OnStateChange += GameFSM_Instance_fsm_OnStateChange;
    }

    void GameFSM_Instance_fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        // Only a change into the loading state closes the popup; other state changes are ignored.
        if (_newState == GameFSM.Instance.loadingState)
        {
            Close();
        }
    }

    void GameFSM_OnOnlineInitialized()
    {
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
