/*
 * Clan-war scene HUD. It creates its window prefabs under canvas layers, wires button and
 * capture-point events, and shows spectator or reward UI. It offers the way back to the city. It
 * watches the war state through ClanWarsManager.OnStateChange and the online-initialized event.
 * When the war is calculating results or has ended, it opens a dialog whose confirmation always
 * returns to the city scene.
 */
using UnityEngine;

public class ClanWarsHud : MonoBehaviour
{
    private const string CLAN_WAR_FINISHED_TITLE_KEY = "CLAN_WAR_FINISHED_TITLE";
    private const string CLAN_WAR_FINISHED_BODY_KEY = "CLAN_WAR_FINISHED_BODY";
    private const string CLAN_WAR_CALCULATING_BODY_KEY = "CLAN_WAR_CALCULATING_BODY";

    /// <summary>
    /// The numeric values are used as child indices of this transform, so the enum order must match
    /// the order of the canvas children. Example: WINDOWS = 3 selects the fourth child.
    /// </summary>
    public enum CanvasLayer
    {
        FLOATING_BACK = 0,
        FLOATING_FRONT,
        HUD,
        WINDOWS,
        RESOURCES,
        CHAT,
    }

    public RebornButton cityBtn;
    public ClanWarsCapturePointWindows capturePointWindow;
    public ClanWarsInfoWindow clanWarsInfoWindow;
    public ClanWarsRankingWindow clanWarRanking;
    public UIClanChat uiClanChat;
    public UIClanChatButton chatButton;
    public UIClan uiClan;
    public Transform chatHud;
    public ClanWarsScore score;
    public ClanWarsRewardSection rewards;
    public RebornButton infoButton;
    public ClanBannerCapture yourBannerCapture;
    public ClanBannerCapture enemyBannerCapture;
    public GameObject spectatorMode;
    public YesNoWindow clanWarEnded;
    public ClanWindow clanWindow;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static ClanWarsHud Instance { get; private set; }

    /// <summary>
    /// The prefab fields are replaced by their spawned instances, so every later use of these
    /// windows goes to the scene copies.
    /// </summary>
    protected void Awake()
    {
        Instance = this;

        capturePointWindow = this.CreateChild(capturePointWindow, CanvasLayer.WINDOWS);
        clanWarsInfoWindow = this.CreateChild(clanWarsInfoWindow, CanvasLayer.WINDOWS);
        clanWarRanking = this.CreateChild(clanWarRanking, CanvasLayer.WINDOWS);
        uiClan = this.CreateChild(uiClan, CanvasLayer.WINDOWS);
        uiClanChat = this.CreateChild(uiClanChat, chatHud);
        clanWarEnded = this.CreateChild(clanWarEnded, CanvasLayer.WINDOWS);
        clanWindow = this.CreateChild(clanWindow, CanvasLayer.WINDOWS);

        chatButton.SetClanChat(uiClanChat);
        // Chat starts closed, and the chat button opens the instance created just above.
        uiClanChat.Close();

        ClanWarsCapturePointVisual.OnVisualCapturePointClicked += OnVisualCapturePointClicked;
        cityBtn.OnClickEvent += OnCityTouch;
        infoButton.OnClickEvent += OnInfoButtonClicked;

        // Spectators see the spectator banner instead of the reward section. Without a manager
        // neither is changed.
        if (ClanWarsManager.Instance != null)
        {
            if (ClanWarsManager.Instance.IsSpectator)
            {
                spectatorMode.SetActive(true);
                rewards.gameObject.SetActive(false);
            }
            else
            {
                spectatorMode.SetActive(false);
                rewards.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The static subscriptions are paired with removals in OnDisable, so a disabled HUD receives
    /// no state changes.
    /// </summary>
    private void OnEnable()
    {
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
        ClanWarsManager.OnStateChange += ClanWarsManager_OnStateChange;
    }

    private void OnDisable()
    {
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        ClanWarsManager.OnStateChange -= ClanWarsManager_OnStateChange;
    }

    private void OnInfoButtonClicked(GameObject _source)
    {
        clanWarsInfoWindow.Open();
    }

    /// <summary>
    /// After the online layer initializes, the current state is checked in case the war already
    /// finished before the HUD was listening.
    /// </summary>
    private void GameFSM_OnOnlineInitialized()
    {
        CheckIfClanWarsHasEnded();
    }

    protected void OnDestroy()
    {
        Instance = null;
        cityBtn.OnClickEvent -= OnCityTouch;
        ClanWarsCapturePointVisual.OnVisualCapturePointClicked -= OnVisualCapturePointClicked;
    }

    private void OnCityTouch(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("GoTo", "City", "Scene");
        ExitToCity();
    }

    private void OnVisualCapturePointClicked(ClanWarsCapturePoint _capturePoint)
    {
        capturePointWindow.Open(_capturePoint);
    }

    private T CreateChild<T>(T _prefab, CanvasLayer _canvas) where T : MonoBehaviour
    {
        T child = Instantiate(_prefab);
        // false keeps the prefab's local layout instead of preserving its world position under the
        // new parent.
        child.transform.SetParent(transform.GetChild((int)_canvas), false);
        return child;
    }

    private T CreateChild<T>(T _prefab, Transform _parent) where T : MonoBehaviour
    {
        return Instantiate(_prefab, _parent);
    }

    /// <summary>
    /// Entering either finished state opens the exit dialog; any other state closes it if it is
    /// open.
    /// </summary>
    private void ClanWarsManager_OnStateChange(ClanWarState _oldState, ClanWarState _newState)
    {
        if (_newState == ClanWarState.Ended || _newState == ClanWarState.CalculateWarResults)
        {
            OpenExitToCityWindows(_newState);
        }
        else if (clanWarEnded.IsOpened)
        {
            clanWarEnded.Close(false);
        }
    }

    private void CheckIfClanWarsHasEnded()
    {
        if (ClanWarsManager.Instance != null)
        {
            // Both finished states open the dialog with the calculating text here, whichever one
            // is current.
            if (ClanWarsManager.Instance.ClanWarState == ClanWarState.CalculateWarResults || ClanWarsManager.Instance.ClanWarState == ClanWarState.Ended)
            {
                OpenExitToCityWindows(ClanWarState.CalculateWarResults);
            }
        }
    }
    /// <summary>
    /// Title and body are localization keys. A state other than the two finished ones leaves the
    /// body null.
    /// </summary>
    public void OpenExitToCityWindows(ClanWarState _newState = ClanWarState.CalculateWarResults)
    {
        string title = CLAN_WAR_FINISHED_TITLE_KEY;
        string body = null;

        if (_newState == ClanWarState.CalculateWarResults)
        {
            body = CLAN_WAR_CALCULATING_BODY_KEY;
        }
        else if (_newState == ClanWarState.Ended)
        {
            body = CLAN_WAR_FINISHED_BODY_KEY;
        }

        // The callback ignores the result, so closing the dialog either way leads back to the
        // city.
        clanWarEnded.Open((_success) =>
        {

            ExitToCity();
        }, title, body);
    }

    private void ExitToCity()
    {
        // Passes null for both arguments of the scene change.
        GameFSM.Instance.GoToCityScene(null, null);
    }
}
