/*
 * Drives the clan war scene. Awake registers the singleton and sets the canvas resolution.
 * Initialize wires the chat and scene-exit callbacks and places the camera, then builds the map,
 * HUD score, rewards and banners from the manager's graph. Losing the connection, or finishing
 * online initialization, sends the player to the city whenever the online manager reports it is
 * not ready. A kicked chat message opens the exit window.
 */
using UnityEngine;

public class ClanWarsScene : MonoBehaviour
{
  public static ClanWarsScene Instance { get; private set; }

  public ScreenResolutionChanger screenResolutionChanger;
  public ClanWarsGraph debugGraph;
  [SerializeField] ClanWarsMap clanWarsMap;

  ClanWarsGraph graph;

  void Awake()
  {
    Instance = this;

    // Resize the canvas to the expected resolution
    var resChanger = GameObject.Instantiate (screenResolutionChanger);
    resChanger.Initialize (Camera.main, QualitySettingsConfigurator.Instance.resolutionMultiplier);

  }

  void OnEnable()
  {
    GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
    GFFOnlineManager.OnInternetConnectionLost += GFFOnlineManager_OnInternetConnectionLost;
  }

  void OnDisable()
  {
    GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
    GFFOnlineManager.OnInternetConnectionLost -= GFFOnlineManager_OnInternetConnectionLost;
  }

  public void Initialize ()
  {
    GameFSM.SceneExit += OnSceneExit;
    if(GFFOnlineManager.Instance != null)
    {
      // Removed again in OnSceneExit, so the chat callback is tied to this scene's lifetime.
      GFFOnlineManager.Instance.AddClanChatCallback(OnReceiveClanMessage);
    }
    CameraBehaviour.Instance.Initialize(Blackboard.Instance.clanWarsMapCamPos);

    // Initialize the virtual graph based in the GraphObject value
    graph = ClanWarsManager.Instance.ClanWarGraph;

    // Either early return leaves the map, HUD score, rewards and banners uninitialised, while the
    // camera and callbacks stay set up.
    if (clanWarsMap == null || graph == null)
    {
      return;
    }

    // The number of capture points must match the visual list
    ClanWarsCapturePointVisualBase[] visualCapturePoints = clanWarsMap.visualCapturePoints;
    ClanWarsCapturePoint[] clanWarsCapturePoints = graph.clanWarsCapturePoints;
    // Graph points are paired with visuals through their combat index, so the map is built only
    // when both arrays have the same length.
    if (visualCapturePoints.Length != clanWarsCapturePoints.Length)
    {
      return;
    }

    clanWarsMap.Initialize(graph);
    ClanWarsHud.Instance.score.Initialize();
    ClanWarsHud.Instance.rewards.Initialize();
    RenderBanners();
  }

  void GFFOnlineManager_OnInternetConnectionLost()
  {
    TryToGoCityScene();
  }

  void GameFSM_OnOnlineInitialized()
  {
    TryToGoCityScene();
  }

  void TryToGoCityScene()
  {
    // Both connection events end here, and the scene is left only while the online manager is not
    // ready.
    if(!GFFOnlineManager.Instance.IsReady())
    {
      GameFSM.Instance.GoToCityScene();
    }
  }

  void RenderBanners()
  {
    if (ClanWarsManager.Instance != null &&
      ClanWarsManager.Instance.EnemyTeam != null)
    {
      var yourBanner = ClanWarsManager.Instance.MyTeam.bannerBase64;
      var enemyBanner = ClanWarsManager.Instance.EnemyTeam.bannerBase64;
      // Both banners must be present: if either one is empty, neither is captured.
      if (!string.IsNullOrEmpty(yourBanner) && !string.IsNullOrEmpty(enemyBanner))
      {
        ClanWarsHud.Instance.yourBannerCapture.SetDataAndCapture(yourBanner);
        ClanWarsHud.Instance.enemyBannerCapture.SetDataAndCapture(enemyBanner);
      }
    }
  }

  void OnSceneExit()
  {
    if(GFFOnlineManager.Instance != null)
    {
      GFFOnlineManager.Instance.RemoveClanChatCallback(OnReceiveClanMessage);
    }
  }

  void OnReceiveClanMessage(ClanMessage _message)
  {
    // Only the Kicked subtype reacts, opening the exit window with CalculateWarResults as the
    // state.
    if (_message.SubType == ClanMessage.MessageSubType.Kicked)
    {
      ClanWarsHud.Instance.OpenExitToCityWindows(ClanWarState.CalculateWarResults);
    }
  }
}
