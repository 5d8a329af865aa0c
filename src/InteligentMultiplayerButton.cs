/*
 * Keeps a multiplayer button's look and click behaviour in step with whether the online manager
 * reports itself ready. Static events from the game state machine, the online manager and the clan
 * wars manager all lead to one Refresh. Refresh caches readiness in a field and swaps the button
 * material and a warning icon to match. Clicks read that cached flag, so the events window opens
 * only after a Refresh has seen the manager ready; otherwise a localized connection error is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteligentMultiplayerButton : MonoBehaviour
{
    
    private static readonly string MP_BUTTON_CONNECTION_ERROR_KEY = "MP_BUTTON_CONNECTION_ERROR";
    public Material disabledMaterial;
    public GameObject connectionProblemIcon;
    private RebornButton mpButton;
    private bool available;

    private void Awake()
    {
        // The button component is fetched here, before OnEnable runs, so the click subscription
        // there can find it; without such a component the null checks skip every button step.
        mpButton = GetComponent<RebornButton>();
        // Static events are subscribed in Awake and removed only in OnDestroy, so the state stays
        // current while the object is disabled and is correct when it is shown again.
        GameFSM.SceneInitialized += GameFSM_SceneInitialized;
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
        GFFOnlineManager.OnInternetConnectionLost += InternetConnectionChange;
        GFFOnlineManager.OnAuthenticated += GFFOnlineManager_OnAuthenticated;
        GFFOnlineManager.OnAvailable += GFFOnlineManager_OnAvailable;
        ClanWarsManager.OnStateChange += ClanWarsManager_OnStateChange;
    }

    /// <summary>
    /// Click handling follows the enabled state: it is added here and removed in OnDisable, so a
    /// disabled button does not react.
    /// </summary>
    private void OnEnable()
    {
        if (mpButton != null)
        {
            mpButton.OnClickEvent += MpButton_OnClickEvent;
        }
    }

    private void OnDisable()
    {
        if (mpButton != null)
        {
            mpButton.OnClickEvent -= MpButton_OnClickEvent;
        }
    }

    private void OnDestroy()
    {
        GameFSM.SceneInitialized -= GameFSM_SceneInitialized;
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        GFFOnlineManager.OnInternetConnectionLost -= InternetConnectionChange;
        GFFOnlineManager.OnAuthenticated -= GFFOnlineManager_OnAuthenticated;
        GFFOnlineManager.OnAvailable -= GFFOnlineManager_OnAvailable;
        ClanWarsManager.OnStateChange -= ClanWarsManager_OnStateChange;
    }

    private void ClanWarsManager_OnStateChange(ClanWarState _oldState, ClanWarState _newState)
    {
        Refresh();
    }

    private void GameFSM_SceneInitialized(UserInfo _userInfo)
    {
        Refresh();
    }

    private void GameFSM_OnOnlineInitialized()
    {
        Refresh();
    }

    private void InternetConnectionChange()
    {
        Refresh();
    }

    private void GFFOnlineManager_OnAuthenticated(string _userId)
    {
        Refresh();
    }

    private void GFFOnlineManager_OnAvailable(bool _available)
    {
        Refresh();
    }

    private void Refresh()
    {
        // Without an online manager instance the previous state is kept, including the initial
        // false, so clicks still show the error.
        if (GFFOnlineManager.Instance == null)
        {
            return;
        }
        available = GFFOnlineManager.Instance.IsReady();
        if (available)
        {
            if (mpButton != null)
            {
                // A null material makes the graphic fall back to the default UI material, undoing
                // the disabled look.
                mpButton.Button.targetGraphic.material = null;
            }
            connectionProblemIcon.SetActive(false);
        }
        else
        {
            if (mpButton != null)
            {
                mpButton.Button.targetGraphic.material = disabledMaterial;
            }
            connectionProblemIcon.SetActive(true);
        }
    }

    private void MpButton_OnClickEvent(GameObject _source)
    {
        // Uses the flag cached by the last Refresh rather than asking the manager again.
        if(available)
        {
            CityHud.Instance.multiplayerEventsWindow.Open();
        }
        else
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(MP_BUTTON_CONNECTION_ERROR_KEY), true);
        }
    }

    private void GoToClanWarsButton_OnClickEvent(GameObject _source)
    {
        CityHud.Instance.clanWarInfoWindow.Open();
    }
}
