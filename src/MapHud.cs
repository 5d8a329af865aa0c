/*
 * Runs the world-map HUD as one persistent instance. The first copy keeps its whole root alive
 * across scene loads, and any later copy destroys its own root. Awake creates the map windows and
 * wires the chat and savings buttons. Init, called with user info, subscribes the static
 * mission-button event and, only once, the city, notification and chest handlers, some of which
 * OnDestroy detaches. Mission clicks are routed by match type to the campaign, challenge or
 * single-player event windows. After each scene load, the root stays active only in the "WorldMap"
 * scene, and Start runs again when the root is reactivated.
 */
using UnityEngine;
using enums = GladiatorManager.Enums;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapHud : ResourceHud 
{
	public static MapHud	Instance { get; private set;}

	[Separator]
	public RebornButton	cityBtn;
	public RebornButton notificationsBtn;
	public RebornButton hideNotificationsBtn;
	public RebornButton goToLastMissionButton;
	
	[Separator]
	public AbstractMissionButton storyBtnPrefab;
	public AbstractMissionButton playerBtnPrefab;
	public AbstractMissionButton resourcesBaseBtnPrefab;
	public AbstractMissionButton aiBtnPrefab;
	
	[Separator]
	public MissionInfoWindow	campaignMissionWindow;
	public MissionInfoWindow	randomMissionWindow;
	public SinglePlayerEventWindow	singlePlayerEventWindow;
	public StageInfoWindow stageInfoWindow;
	public GFFBuyHardWindow		buyHardWindow;
	public WorldMapRewardsWindow worldMapRewardsWindow;
	public ErrorInfoWindow errorInfoWindow;
	
	[Separator]
	public GameObject		notificationsList;
	public Dialog			bossMapDialogPrefab;

	[Separator]
	public AudioClip 		goToLastMissionFlagSound;

	[Space]
	public float			timeToFocusOnNextMission = 0.4f;

	[Separator]
	public ChallengeProgressUI progressOfNormalCombats;
	public ChallengeProgressUI progressOfHardCombats;

	[Separator]
	public GameObject hud;
	public GameObject resources;

	[Separator] 
	public UIClanChat uiClanChat;
	public UIClanChatButton chatButton;
	public HardCoinsSavingsButton hardCoinsSavingsButton;
	public HardCoinsSavingsWindow hardCoinsSavingsWindow;

	private DialogManager		m_dialogManager;
	/// <summary>
	/// Set by Init after the one-time subscriptions, so they happen only once and OnDestroy
	/// detaches them only if they were made.
	/// </summary>
	private bool 				m_setup;

	#region AWAKE DESTROY
	protected override void Awake()
	{
		base.Awake();

		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(transform.root.gameObject);
		}
		else
		{
			// A duplicate destroys its whole root and returns early, so it never creates windows
			// or subscribes handlers.
			Destroy(transform.root.gameObject);
			return;
		}

		// Each field is overwritten with what CreateChild returns, so later code uses that object
		// rather than the assigned reference.
		campaignMissionWindow = CreateChild(campaignMissionWindow, CanvasLayer.WINDOWS, true);
		randomMissionWindow = CreateChild(randomMissionWindow, CanvasLayer.WINDOWS, true);
		singlePlayerEventWindow = CreateChild(singlePlayerEventWindow, CanvasLayer.WINDOWS, true);
		stageInfoWindow = CreateChild(stageInfoWindow, CanvasLayer.WINDOWS, true);
		buyHardWindow = CreateChild(buyHardWindow, CanvasLayer.WINDOWS, true).GetComponent<GFFBuyHardWindow>();
		worldMapRewardsWindow = CreateChild(worldMapRewardsWindow, CanvasLayer.WINDOWS, true);
		errorInfoWindow = CreateChild(errorInfoWindow, CanvasLayer.WINDOWS, true);
		uiClanChat = CreateChild(uiClanChat, CanvasLayer.CHAT, true);
		hardCoinsSavingsWindow = CreateChild(hardCoinsSavingsWindow, CanvasLayer.WINDOWS, true);

		goToLastMissionButton.OnClickEvent += GoToLastMissionButton_OnClickEvent;
		m_dialogManager = new DialogManager();

		if (chatButton != null)
		{
			chatButton.SetClanChat(uiClanChat);
		}
		// The clan chat starts closed, after the chat button has been linked to it.
		uiClanChat.Close();

		if (hardCoinsSavingsButton != null)
		{
			hardCoinsSavingsButton.UpdateSavings(HardCoinsSavingsController.Instance.GetSavings());
			hardCoinsSavingsButton.button.OnClickEvent += OpenHardCoinsSavingsWindow;
		}
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The static reference is cleared only by the registered instance, so a destroyed
		// duplicate leaves it intact.
		if (Instance == this)
			Instance = null;
		if (m_setup)
		{
			m_setup = false;
			cityBtn.OnClickEvent -= OnCityTouch;
			goToLastMissionButton.OnClickEvent -= GoToLastMissionButton_OnClickEvent;
			AbstractMissionButton.OnMissionButtonClicked -= HandleOnMissionButtonClicked;
			MissionChestInMap.OnMissionChestOpened -= HandleOnMissionChestOpened;
		}

	}

	/// <summary>
	/// Called after each scene load. Outside "WorldMap" the HUD root is deactivated. When the
	/// player returns, the root is reactivated and Start is called directly.
	/// </summary>
	public void OnLevelWasLoaded(int levelIndex)
	{
		Scene scene = SceneManager.GetActiveScene();
		switch (scene.name)
		{
			case "WorldMap":
				if (!transform.root.gameObject.activeSelf)
				{
					transform.root.gameObject.SetActive(true);
					Start();
				}
				break;
			default:
				if (transform.root.gameObject.activeSelf)
				{
					transform.root.gameObject.SetActive(false);				
				}
				break;
		}
	}

	// PUBLIC FUNCTIONS
	public override void Init(UserInfo _user)
    {
		base.Init(_user);
		// This subscription is outside the m_setup guard, so it runs on every Init call.
		AbstractMissionButton.OnMissionButtonClicked += HandleOnMissionButtonClicked;
		if (!m_setup)
		{
			cityBtn.OnClickEvent += OnCityTouch;
			notificationsBtn.OnClickEvent += OnNotificationsTouch;
			hideNotificationsBtn.OnClickEvent += OnNotificationsTouch;

			MissionChestInMap.OnMissionChestOpened += HandleOnMissionChestOpened;

			m_setup = true;	
		}

	}
	#endregion

	#region HANDLERS
	private void HandleOnMissionChestOpened(MissionChestInMap _chest, RewardsRegistry _rewards)
	{
		GFFWindow.CloseAll();

		worldMapRewardsWindow.Open(_rewards);
	}

	private void HandleOnMissionButtonClicked(AbstractMissionButton _missionButton)
	{
	    // Mission clicks are ignored while any GFFWindow is open.
	    if (GFFWindow.GetOpenedWindows() > 0) return;
		if(_missionButton.missionType == GladiatorManager.Enums.MatchTypes.CAMPAIGN || _missionButton.missionType == GladiatorManager.Enums.MatchTypes.CHALLENGE)
		{
			MissionInfoWindow window = null;

			switch(_missionButton.missionType)
			{
				case GladiatorManager.Enums.MatchTypes.CAMPAIGN:
					window = campaignMissionWindow;
					break;
				case GladiatorManager.Enums.MatchTypes.CHALLENGE:
					window = randomMissionWindow;
					break;
			}

			// The type check above ensures window was set by one of the two cases.
			window.Setup(_missionButton.mapMission);
			window.Open();
		}
		else if (_missionButton.missionType == GladiatorManager.Enums.MatchTypes.SINGLE_PLAYER_EVENT)
		{ //Mision Especial / Evento

			SinglePlayerEventWindow window = singlePlayerEventWindow;
			string unlockRecruitReq = null;
			// If the public prerequisites fail, the message returned in the out parameter is shown
			// and no window opens.
			bool canPlay = _missionButton.liveEvent.MeetPublicPreRequiremenets(out unlockRecruitReq);

			if (!canPlay)
			{
				ErrorMessageManager.Instance.ShowError(unlockRecruitReq, true);
				return;
			}

			// For a finished event, the reward registry is loaded from the data of
			// LiveEventManager's current event. If the registry exists, the claim runs and the
			// rewards window opens; a null registry shows a localized error instead.
			if (_missionButton.liveEvent.HasFinished()) {
				var data = GameFSM.gameData.GetLiveEventData(LiveEventManager.Instance.currentEvent.GetEventDataID());
				var reward = data.eventReward.LoadRegistry();
				SinglePlayerEventMissionButton button = _missionButton as SinglePlayerEventMissionButton;
				if (reward != null) {
					button.OnEventClaimRewards();
					Instance.worldMapRewardsWindow.Open(reward);
				} else {
					ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("LIVE_EVENT_REWARD_ERROR"), true);
				}
			} else {
				window.Open(_missionButton.liveEvent);
			}
		}
	}

	private void OnCityTouch(GameObject _source)
	{
		EventTracker.Instance.UIInteraction("GoTo", "City", "Scene");

		GameFSM.Instance.GoToCityScene();
 	}

	private void OnNotificationsTouch(GameObject _source)
	{
		// The list stays visible only when the click came from notificationsBtn. A click on
		// hideNotificationsBtn, which shares this handler, closes it.
		notificationsList.SetActive(notificationsBtn.gameObject == _source);
	}
	#endregion

	public BossDialog ShowDialog(string _dialog, CityFighter _fighter)
	{
		FighterEquipment fightEquip = _fighter.GetComponent<FighterEquipment>();
		// The dialog is anchored to the fighter's helmet anchor and shown in the UP position.
		BossDialog dialog = (BossDialog)m_dialogManager.ShowDialog(fightEquip.helmetAnchor, bossMapDialogPrefab, 50f, true, Dialog.DialogPosition.UP);
		string name = string.Empty;
		// Hero names are localization keys and are translated, while other fighters' names are
		// shown as stored.
		if(_fighter.Data.type != FighterTypes.HERO)
		{
			name = _fighter.Data.name;
		}
		else
		{
			name = RebornLocalization.Get(_fighter.Data.name);
		}
		dialog.bossName.text = name;
		dialog.bossName.ArabicFix();
		dialog.GetComponent<CombatDialogContainer>().Init(RebornLocalization.Get(_dialog));
		return dialog;
	}

	private void GoToLastMissionButton_OnClickEvent(GameObject _source)
	{
		// Focuses the last campaign mission button when it exists, and the caravan button
		// otherwise.
		Transform currentMissionTargetTransform = (MapManager.Instance.LastCampaignMission3DButton != null)? MapManager.Instance.LastCampaignMission3DButton.transform : MapManager.Instance.Caravan3DButton.transform;
		EventTracker.Instance.UIInteraction("Button", "GoToLastMission", "Map");
		if (currentMissionTargetTransform == null)
			return;

		// Kill with complete set to true finishes any running tween on this transform, so repeated
		// clicks do not stack punches.
		DOTween.Kill(currentMissionTargetTransform.transform, true);

		// Punches the target's scale by 1.2 for 0.3 seconds, delayed by 90% of the focus time.
		// With 0.4, it starts at 0.36 seconds, just before the camera arrives, and the flag sound
		// plays when it starts.
		Tweener punchScaleTween = currentMissionTargetTransform.transform.DOPunchScale(Vector3.one * 1.2f, 0.3f, 1, 1.0f).SetDelay(timeToFocusOnNextMission * 0.9f);
		punchScaleTween.OnStart(() =>
		{
			SoundManager.Instance.Play2DSound(goToLastMissionFlagSound, SoundManager.SoundMangerAudiomixers.UI);
		});
		Vector3 targetPosition = currentMissionTargetTransform.position;
		CameraBehaviour.Instance.GoTo(targetPosition, 0.1f, true, timeToFocusOnNextMission);
	}

	private void OpenHardCoinsSavingsWindow(GameObject _source)
	{
		// The savings window does not open while any tutorial is active.
		if (Tutorial.Instance != null && Tutorial.Instance.IsSomeTutorialActive())
			return;

		hardCoinsSavingsWindow.Open();
	}
}
