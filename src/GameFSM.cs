using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start of the game: the singleton of the first scene ("Splash"), kept across scene loads.
/// It holds the save data, runs the boot (load saves, migrate, create and initialise the managers,
/// log in, download content) and then drives the scene changes through its state machine. Every
/// scene change goes through the loading state, which raises SceneExit, loads the scene with
/// SceneLoader and then enters the scene's own state; that state initialises the scene's manager
/// and raises SceneInitialized.
/// </summary>
public partial class GameFSM : MonoBehaviour
{
	public enum GameStates
	{
		City,
		WorldMap,
		Combat,
		ClanWars
	}

	public delegate void SceneInitializedHandler(UserInfo _userInfo);
	public delegate void SceneExitHandler();
	public delegate void OnlineInitializedHandler();
	public delegate void InitializationProgressHandler(float _percentage);

	/// <summary>
	/// Raised once a loaded scene has been initialised, with the user whose data it shows.
	/// </summary>
	public static event SceneInitializedHandler SceneInitialized;
	/// <summary>
	/// Raised when a scene is about to be left.
	/// </summary>
	public static event SceneExitHandler SceneExit;
	/// <summary>
	/// Raised when the online initialisation ends, whether or not it logged in.
	/// </summary>
	public static event OnlineInitializedHandler OnOnlineInitialized;
	/// <summary>
	/// Boot progress from 0 to 1.
	/// </summary>
	public static event InitializationProgressHandler OnInitializationProgressChange;

	public const string FIRST_SCENE = "Splash";
	public const string CITY_SCENE = "City";
	public const string MAP_SCENE = "WorldMap";
	public const string CLAN_WARS_SCENE = "ClanWarsMap";
	public const string DEVELOPER_SCENE = "DeveloperScene";
	/// <summary>The opening fight's campaign matches (not on the map): with the drag-and-tap orders (segment B) and
	/// without.</summary>
	public const string FIRST_COMBAT_NO_ORDERS = "Matches/CampaignMatches/FirstCombatNoOrders/FirstCombatNoOrders";
	public const string FIRST_COMBAT_WITH_ORDERS = "Matches/CampaignMatches/FirstCombatWithOrders/FirstCombatWithOrders";

	public static GameFSM Instance { get; private set; }

	public static GameData gameData;
	public static UserLocalData userSaveGame;
	public static OnlineTaskManagerData TaskSaveGame;
	public static TutorialHelper tutorialHelper = new TutorialHelper();
	public static LiveData liveData = new LiveData();
	public static DialogManager dialogManager = new DialogManager();

	/// <summary>
	/// Values are read from the scrambled (V2) stores; UserInfo.OnLoad seeds them from the legacy
	/// values.
	/// </summary>
	public static bool useScrambledData = true;

	/// <summary>
	/// Slots every armory or consumable storage has before its building levels add theirs.
	/// </summary>
	public static int INITIAL_ARMORY_CAPACITY;
	public static int INITIAL_CONSUMABLES_CAPACITY;

	/// <summary>
	/// Result of the last boot, polled by the maintenance screen.
	/// </summary>
	public static bool initSuccess;
	public static bool initFailed;
	public static string initFailedMessage;

	/// <summary>
	/// Set while logging in when the server changed saved data; the boot then saves.
	/// </summary>
	public static bool RequireSaveAfterInit;

	/// <summary>
	/// Player id of the account logged in for maintenance.
	/// </summary>
	public static string adminId;

	[Header("Version")]
	public string gameVersion = "0";
	public int compatibilityVersion;
	public int clanWarsCompatVersion;

	/// <summary>
	/// How saves are written and read. The encrypted mode needs a 256-bit Rijndael block, which
	/// .NET does not provide, so saves are compressed only.
	/// </summary>
	[Header("Save")]
	public ConversionMode writeMode = ConversionMode.Compressed;
	public string gamePWD;

	[Header("Options")]
	public bool enableFacebookLogin;
	public bool enableTutorial = true;
	public int hardCoinRewardWhenChangeDefenseTeam;
	public GameVars GameVars = new GameVars();

	public PrefabForInstantiate prefabs = new PrefabForInstantiate();

	[NonSerialized]
	public bool isSpectator;
	/// <summary>
	/// Banner shown instead of the visited city's own one; set by the windows that start a visit.
	/// </summary>
	[NonSerialized]
	public string spectatorBanner;

	public FSM fsm;

	public LoadingState loadingState = new LoadingState();
	public RestartState restartState = new RestartState();
	public DownloadContentState downloadContentState = new DownloadContentState();
	public CityState cityState = new CityState();
	public MapState mapState = new MapState();
	public CombatState combatState = new CombatState();
	public ClanWarsState clanWarsState = new ClanWarsState();
	public DeveloperSceneState developerSceneState = new DeveloperSceneState();
	public GoToBackgroundState goToBackgroundState = new GoToBackgroundState();
	public MultiplayerCombatHandshakeState multiplayerCombatHandshakeState = new MultiplayerCombatHandshakeState();

	public bool InitBoostrapRunning { get; private set; }
	public bool IsInitializationDone { get; private set; }
	public int InitCount { get; private set; }
	/// <summary>
	/// True when no save had ever been written on this device before this boot.
	/// </summary>
	public bool FirstExecution { get; private set; }
	/// <summary>
	/// True while a scene is being left or the application quits.
	/// </summary>
	public bool IsExitting { get; private set; }
	public bool MultiDeviceMode { get; private set; }
	public bool HasDeviceChanged { get; private set; }

	public string DeviceUniqueIdentifier
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	public HelpShiftManager HelpShiftProperty
	{
		get { return GetComponent<HelpShiftManager>(); }
	}

	/// <summary>
	/// Saving on or off; SaveGameManager skips every save while off.
	/// </summary>
	public bool EnableSaveGame
	{
		get { return SaveGameManager.Instance != null && SaveGameManager.Instance.IsActive(); }
		set
		{
			if (value)
			{
				SaveGameManager.Instance.Activate();
			}
			else
			{
				SaveGameManager.Instance.Deactivate();
			}
		}
	}

	private bool prefabsInstantiated;
	/// <summary>
	/// Set when the boot stops short of the city: a ban, a maintenance block, a forced update, or a
	/// restart on the server's save.
	/// </summary>
	private bool playBlocked;
	/// <summary>
	/// Set by the login when the server's save is to be offered (forced check, switched user or
	/// another device); social when the login was with Facebook.
	/// </summary>
	private bool onlineDataCheck;
	private bool socialDataCheck;
	private bool skipInitializationFromBackground;
	private float skipInitializationUntil;

	#region MonoBehaviour

	/// <summary>
	/// Only the machine is built here; the boot runs from Start, so the fields set on this
	/// component after it was added are in place. The copy a reload of the first scene brings goes
	/// at once, before its other components wake and take over their singletons or it starts a boot.
	/// </summary>
	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);

		fsm = FSM.CreateFSM(this);
		fsm.AddFSMState(loadingState, restartState, downloadContentState, cityState, mapState, combatState,
			clanWarsState, developerSceneState, goToBackgroundState, multiplayerCombatHandshakeState);
	}

	void Start()
	{
		StartCoroutine(InitBoostrap());
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void OnApplicationQuit()
	{
		IsExitting = true;
	}

	/// <summary>
	/// Going to the background leads to a new initialisation on return, unless it was skipped
	/// for a while (purchases, ads, camera, location) or switched off.
	/// </summary>
	void OnApplicationPause(bool _paused)
	{
		if (InitBoostrapRunning || skipInitializationFromBackground || Time.unscaledTime < skipInitializationUntil)
		{
			return;
		}

		if (_paused)
		{
			fsm.ChangeState(goToBackgroundState);
		}
		else if (fsm.GetCurrentState() == goToBackgroundState)
		{
			RestartGame();
		}
	}

	#endregion

	#region Boot

	/// <summary>
	/// Runs the boot again, as the developer calendar does after switching servers.
	/// </summary>
	public void CompleteInitBoostrap()
	{
		StartCoroutine(InitBoostrap());
	}

	/// <summary>
	/// Boots on the given player's data for maintenance: the operator logs in as admin and the
	/// player's data is loaded from the server.
	/// </summary>
	public void DoMaintenance(string _userID)
	{
		GFFOnlineManager.PerformingMaintenance = true;
		GFFOnlineManager.Instance.UserMaintenanceID = _userID;
		CompleteInitBoostrap();
	}

	/// <summary>
	/// Loads the saves (a first run gets a new game), creates and initialises the managers, runs
	/// the version migration, logs in, downloads the live content and goes to the city.
	/// </summary>
	private IEnumerator InitBoostrap()
	{
		InitBoostrapRunning = true;
		IsInitializationDone = false;
		initSuccess = false;
		initFailed = false;
		initFailedMessage = null;
		InitCount++;
		playBlocked = false;
		SetInitializationProgress(0f);

		LoadSaves();

		if (!prefabsInstantiated)
		{
			prefabs.InstantiatePrefabs(this);
			prefabsInstantiated = true;
		}

		InitializeManagers();
		SetInitializationProgress(0.2f);

		DoNewVersionOperations newVersionOperations = GetComponent<DoNewVersionOperations>();
		bool versionUpdated = newVersionOperations != null && newVersionOperations.UpdateVersion(gameVersion, gameData.gameVersion);
		gameData.gameVersion = gameVersion;
		userSaveGame.user.UpdateGameVersion();
		SetInitializationProgress(0.4f);

		yield return StartCoroutine(OnlineInitialization());

		if (playBlocked)
		{
			InitBoostrapRunning = false;
			yield break;
		}

		// Maintenance works on the server's copy of a player, so it cannot go on offline.
		if (GFFOnlineManager.PerformingMaintenance && !GFFOnlineManager.Instance.IsReady())
		{
			initFailed = true;
			initFailedMessage = "ERROR: login failed";
			InitBoostrapRunning = false;
			yield break;
		}

		// The operator's tools that boot in maintenance without a player (the events calendar) read no player's data.
		if (GFFOnlineManager.PerformingMaintenance && !string.IsNullOrEmpty(GFFOnlineManager.Instance.UserMaintenanceID))
		{
			bool targetLoaded = false;
			GFFOnlineManager.Instance.AdminGetGameData(GFFOnlineManager.Instance.UserMaintenanceID, (GameData _gameData, UserInfo _userInfo, bool _success) =>
			{
				if (_success)
				{
					// The player's game keeps this device's id, so the operator's device signs in as itself again.
					_gameData.uniqueDeviceId = gameData.GetUniqueDeviceId();
					DoOverwrite(_userInfo, _gameData);
				}

				initFailed = !_success;
				targetLoaded = true;
			});

			while (!targetLoaded)
			{
				yield return null;
			}

			if (initFailed)
			{
				initFailedMessage = "ERROR: no data for " + GFFOnlineManager.Instance.UserMaintenanceID;
				InitBoostrapRunning = false;
				yield break;
			}
		}

		if (TimeManager.Instance != null)
		{
			TimeManager.Instance.Initialize();
		}

		// The shop's offers of the analytics campaigns (starter pack, special offer, attribution gift), the
		// weekend offer and the savings pot's switch; each is built once its content is read from the server.
		if (ShopOffersManager.Instance != null)
		{
			ShopOffersManager.Instance.DownloadStarterPack(null);
			ShopOffersManager.Instance.DownloadSpecialOffer(null);
			ShopOffersManager.Instance.DownloadAtributtionGift(null);
			ShopOffersManager.Instance.CheckForSecutityOffers(_found => { });
			ShopOffersManager.Instance.GetSavingActivation(HardCoinsSavingsController.DataReceivedFromDelta);
		}

		SetInitializationProgress(0.6f);

		fsm.ChangeState(downloadContentState);

		while (!downloadContentState.Done)
		{
			yield return null;
		}

		SetInitializationProgress(0.9f);

		if (FirstExecution || versionUpdated || RequireSaveAfterInit)
		{
			RequireSaveAfterInit = false;
			SaveGameManager.Instance.SaveGame();
		}

		InitBoostrapRunning = false;
		IsInitializationDone = true;
		initSuccess = true;
		SetInitializationProgress(1f);

		// After a restart the transition that brought the first scene back may still be fading out;
		// the city loads the frame after it ended, once it and its loader are gone.
		if (!SceneLoader.CanLoad())
		{
			while (!SceneLoader.CanLoad())
			{
				yield return null;
			}

			yield return null;
		}

		// From the first scene the boot goes on to the city; a tool's scene that boots (maintenance, the events
		// calendar, the admin menus) stays where it is.
		if (SceneManager.GetActiveScene().name == FIRST_SCENE)
		{
			// A new game opens with the first fight; a game that has played it (its healing lesson, which both intros
			// teach, consumed) or already has a city goes to the city.
			if (gameData.GetHqLevel() == 0 && !gameData.IsTutorialCompleted(typeof(AddHealthTutorial)))
			{
				CampaignMatch firstCombat = Resources.Load<CampaignMatch>(SegmentsBoard.Instance.OrderSystem == SegmentTypes.B ? FIRST_COMBAT_WITH_ORDERS : FIRST_COMBAT_NO_ORDERS);
				GoToCombatScene(MatchsFactory.Instance.GenerateMatchSnapshot(firstCombat, MatchDifficulties.NORMAL), true);
			}
			else
			{
				GoToCityScene();
			}
		}
	}

	/// <summary>
	/// The first boot reads the saves from disk; with no file a new game and new user are made. A
	/// restart goes on with the saves in memory, as the callers left them (OverwriteData, an
	/// unlinked device id). The texts of the saved language (the device's on a first run) are loaded,
	/// and the saved music and sound settings applied.
	/// </summary>
	private void LoadSaves()
	{
		userSaveGame = LocalSaveGame<UserLocalData>.Load(typeof(UserLocalData).ToString(), writeMode, InitCount == 1);
		gameData = LocalSaveGame<GameData>.Load(typeof(GameData).ToString(), writeMode, InitCount == 1);
		TaskSaveGame = gameData.taskSaveGame;

		FirstExecution = !userSaveGame.user.hasEverBeenSaved;
		userSaveGame.user.OnLoad();
		LocalizationManager.getInstance().LoadLanguageV2(userSaveGame.language);
		SoundManager.Instance.SetMusicVolume(userSaveGame.music ? SoundManager.Instance.defaultMusicVolume : 0f);
		SoundManager.Instance.SetFXVolume(userSaveGame.fx ? SoundManager.Instance.defaultFXVolume : 0f);
	}

	/// <summary>
	/// The managers made from prefabs wake on their own; these need the loaded save first.
	/// </summary>
	private void InitializeManagers()
	{
		SaveGameManager.Instance.Initialize(writeMode);
		// Saving comes back on after a session taken over by another device; a maintenance boot does
		// not save the player's data on the operator's device.
		EnableSaveGame = !GFFOnlineManager.PerformingMaintenance;

		if (GFFResourcesManager.Instance != null)
		{
			GFFResourcesManager.Instance.Initialize(gameData);
		}

		if (OrbManager.Instance != null)
		{
			OrbManager.Instance.Initialize(gameData);
		}

		if (CrashControl.Instance != null)
		{
			CrashControl.Instance.Init();
		}

		if (QualitySettingsConfigurator.Instance != null)
		{
			QualitySettingsConfigurator.Instance.Initialize();
		}

		if (SegmentsBoard.Instance != null)
		{
			SegmentsBoard.Instance.Init();
		}

		if (ShopManager.Instance != null)
		{
			ShopManager.Instance.Init();
		}
	}

	/// <summary>
	/// Initialises Facebook when its login is enabled, waits for the connection check, starts the
	/// online manager, logs in (as admin for maintenance; else Facebook when enabled and
	/// remembered, else with the device) and registers the device. Every failure ends it offline.
	/// A banned player or one under maintenance, or a forced update, stops the boot; else the
	/// server's save is offered when the login asks for it. OnOnlineInitialized is raised in every
	/// case.
	/// </summary>
	private IEnumerator OnlineInitialization()
	{
		GFFOnlineManager onlineManager = GFFOnlineManager.Instance;
		onlineDataCheck = false;

		if (enableFacebookLogin && !FB.IsInitialized)
		{
			bool facebookInitialized = false;
			FB.Init(() => facebookInitialized = true);

			while (!facebookInitialized)
			{
				yield return null;
			}
		}

		if (onlineManager != null && onlineManager.OnlineActivated)
		{
			InternetConnectionChecker checker = onlineManager.internetConnectionChecker;

			while (!checker.InternetAvailable && (checker.DoingCheck || !checker.Initialized))
			{
				yield return null;
			}

			if (checker.InternetAvailable)
			{
				// A connection closed since (a reset, an admin login elsewhere) is opened again.
				bool initFinished = onlineManager.Initialized && onlineManager.IsAvailable();
				bool initSucceeded = initFinished;

				if (!initFinished)
				{
					onlineManager.Init((bool _succeeded) =>
					{
						initSucceeded = _succeeded;
						initFinished = true;
					});
				}

				while (!initFinished)
				{
					yield return null;
				}

				if (initSucceeded)
				{
					yield return StartCoroutine(Login(onlineManager));
				}

				if (onlineManager.IsReady())
				{
					// The player's clan is known from the login on; the clan war starts from it once it is read.
					Clan.RequestRunning = true;
					Clan.GetMyClan((bool _success) => Clan.RequestRunning = false);
					ClanWarsManager.Instance.Initialize();
				}
			}
		}

		if (onlineManager != null && !playBlocked)
		{
			bool updateChecked = false;
			onlineManager.GetForceUpdate((UpdateInfo _updateInfo, LogEventResponse _response) =>
			{
				playBlocked = _updateInfo.playForbidden;
				updateChecked = true;
			});

			while (!updateChecked)
			{
				yield return null;
			}

			if (playBlocked)
			{
				prefabs.forceUpdateWindow.Open();
			}
		}

		if (onlineDataCheck && !playBlocked)
		{
			yield return StartCoroutine(CheckOnlineData(onlineManager));
		}

		if (OnOnlineInitialized != null)
		{
			OnOnlineInitialized();
		}
	}

	private IEnumerator Login(GFFOnlineManager _onlineManager)
	{
		bool loginFinished = false;
		bool loginSucceeded = false;
		string userId = null;
		bool userSwitched = false;
		bool forceDataCheck = false;
		bool maintenance = false;
		bool banned = false;

		GFFOnlineManager.OnAuthenticatedDelegated onAuthenticated = (bool _loginResult, bool _userSwitched, bool _newUser, string _userId, bool _forceDataCheck, bool _maintenance, bool _banned) =>
		{
			loginFinished = true;
			loginSucceeded = _loginResult;
			userId = _userId;
			userSwitched = _userSwitched;
			forceDataCheck = _forceDataCheck;
			maintenance = _maintenance;
			banned = _banned;
		};

		// The operator's own device account, signed in as admin, reads the player under maintenance.
		if (GFFOnlineManager.PerformingMaintenance)
		{
			_onlineManager.AuthenticateAsAdmin(_onlineManager.UniqueIdentifier, _onlineManager.UniquePwd, (ServerTimedAuthenticationResponse _response) =>
			{
				GSData scriptData = _response.HasErrors ? new GSData() : _response.ScriptData;
				adminId = _response.UserId;
				onAuthenticated(!_response.HasErrors, false, false, _response.UserId, false, scriptData.GetBoolean("maintenance") ?? false, scriptData.GetBoolean("banned") ?? false);
			});

			while (!loginFinished)
			{
				yield return null;
			}
		}
		else if (enableFacebookLogin && userSaveGame.autoLoginFacebook && FB.IsLoggedIn)
		{
			_onlineManager.AuthenticateWithFacebook(onAuthenticated);

			while (!loginFinished)
			{
				yield return null;
			}
		}

		if (!loginSucceeded)
		{
			loginFinished = false;
			_onlineManager.AuthenticateWithDevice(onAuthenticated);

			while (!loginFinished)
			{
				yield return null;
			}
		}

		if (!loginSucceeded)
		{
			yield break;
		}

		userSaveGame.user.maintenance = maintenance;
		userSaveGame.user.banned = banned;

		if (banned || maintenance)
		{
			playBlocked = true;
			(banned ? prefabs.banWindow.gameObject : prefabs.blockPlayWindow.gameObject).SetActive(true);
			yield break;
		}

		userSaveGame.user.SetUserId(userId);
		HasDeviceChanged = userSwitched;

		bool deviceRegistered = false;
		_onlineManager.RegisterUserDevice(DeviceUniqueIdentifier, (bool _multiDevice, bool _deviceChanged, bool _success) =>
		{
			if (_success)
			{
				MultiDeviceMode = _multiDevice;
				HasDeviceChanged = HasDeviceChanged || _deviceChanged;
			}

			deviceRegistered = true;
		});

		while (!deviceRegistered)
		{
			yield return null;
		}

		SaveGameManager.Instance.RefreshSaveThreshold();

		onlineDataCheck = !GFFOnlineManager.PerformingMaintenance && (forceDataCheck || HasDeviceChanged);
		socialDataCheck = _onlineManager.LoginType == LoginTypeEnum.Facebook;
	}

	/// <summary>
	/// Offers the server's save when there is one: keeping the local game uploads it soon after the
	/// boot; taking the server's replaces the local game and user, tells the server they were taken
	/// (which ends a forced check) and restarts the game on them.
	/// </summary>
	private IEnumerator CheckOnlineData(GFFOnlineManager _onlineManager)
	{
		UserInfo onlineUser = null;
		bool answered = false;
		_onlineManager.DownloadUserInfo((UserInfo _userInfo, bool _success) =>
		{
			onlineUser = _userInfo;
			answered = true;
		});

		while (!answered)
		{
			yield return null;
		}

		if (onlineUser == null || string.IsNullOrEmpty(onlineUser.gameDataUploadId))
		{
			yield break;
		}

		bool? takeOnline = null;
		Action<bool> onChoice = (bool _takeOnline) => takeOnline = _takeOnline;

		if (socialDataCheck)
		{
			_onlineManager.OpenSocialDataCheckWindow(onlineUser, onChoice);
		}
		else
		{
			_onlineManager.OpenCloudDataCheckWindow(onlineUser, onChoice);
		}

		while (takeOnline == null)
		{
			yield return null;
		}

		if (!takeOnline.Value)
		{
			SaveGameManager.Instance.SaveGameSoftWithUpload("DATA_CHECK");
			yield break;
		}

		GameData onlineData = null;
		answered = false;
		SaveGameManager.Instance.DownloadByUploadId<GameData>(onlineUser.gameDataUploadId, (GameData _gameData, bool _success) =>
		{
			onlineData = _success ? _gameData : null;
			answered = true;
		});

		while (!answered)
		{
			yield return null;
		}

		if (onlineData == null)
		{
			yield break;
		}

		onlineUser.forceMaintenanceUpdate = false;
		DoOverwrite(onlineUser, onlineData);

		answered = false;
		_onlineManager.UploadUserInfo(onlineUser, (LogEventResponse _response) => answered = true);

		while (!answered)
		{
			yield return null;
		}

		playBlocked = true;
		RestartGame(FIRST_SCENE);
	}

	private void SetInitializationProgress(float _percentage)
	{
		if (OnInitializationProgressChange != null)
		{
			OnInitializationProgressChange(_percentage);
		}
	}

	#endregion

	#region Scene changes

	/// <summary>
	/// Goes to the player's own city, or visits another city when its data is given.
	/// </summary>
	public void GoToCityScene(GameData _gameData = null, UserInfo _userInfo = null)
	{
		GoToScene(CITY_SCENE, cityState, new Hashtable { { "gameData", _gameData }, { "userInfo", _userInfo } });
	}

	public void GoToMapScene()
	{
		GoToScene(MAP_SCENE, mapState, null);
	}

	public void GoToClanWarsScene()
	{
		GoToScene(CLAN_WARS_SCENE, clanWarsState, null);
	}

	public void GoToDeveloperScene()
	{
		GoToScene(DEVELOPER_SCENE, developerSceneState, null);
	}

	/// <summary>
	/// Loads the match's scene and starts it; in explore mode nothing is charged or rewarded.
	/// </summary>
	public void GoToCombatScene(MatchSnapshot _matchSnapshot, bool _exploreMode)
	{
		combatState.Configure(_matchSnapshot, _exploreMode, null, null);
		GoToScene(_matchSnapshot.scene, combatState, null);
	}

	/// <summary>
	/// Plays a stored match again.
	/// </summary>
	public void GoToCombatReplay(MatchResult _matchResult)
	{
		combatState.Configure(_matchResult.matchSnapshot, false, _matchResult, null);
		GoToScene(_matchResult.matchSnapshot.scene, combatState, null);
	}

	/// <summary>
	/// Starts the given stage of the live event's chained match.
	/// </summary>
	public void GoToSinglePlayerEventCombat(SerializableLiveEvent _liveEvent, int _stageIndex, MatchsFactory.GenerationDataForSnapshots _generationData)
	{
		SerializableChainedMatch chainedMatch = _liveEvent.GetChainedMatch();
		LiveEventData liveEventData = gameData.GetLiveEventData(_liveEvent.GetEventDataID());
		MatchSnapshot matchSnapshot = chainedMatch.GenerateMatchSnapshot(_stageIndex, liveEventData.playerHqLevelWhenJoined, _generationData);

		combatState.Configure(matchSnapshot, false, null, chainedMatch);
		GoToScene(matchSnapshot.scene, combatState, null);
	}

	/// <summary>
	/// Opens the defence team set-up of a multiplayer event.
	/// </summary>
	public void GoToMultiplayerEventConfig(MultiplayerEvent _multiplayerEvent)
	{
		MatchSnapshot matchSnapshot = MatchsFactory.Instance.GenerateMultiplayerEventConfigMatch(_multiplayerEvent, TimeManager.Instance.GetServerTime());
		GoToCombatScene(matchSnapshot, false);
	}

	/// <summary>
	/// Finds an opponent (the given player, or one from matchmaking) in the handshake state, then
	/// goes to combat. Each call after the first one of a search counts as a new opponent.
	/// </summary>
	public void GoToMultiplayerCombat(MultiplayerEvent _multiplayerEvent, MatchDifficulties _difficulty, string _targetPlayerId = null, string _targetGameDataId = null, bool _developer = false)
	{
		fsm.ChangeState(multiplayerCombatHandshakeState, new Hashtable
		{
			{ "event", _multiplayerEvent },
			{ "difficulty", _difficulty },
			{ "playerId", _targetPlayerId },
			{ "gameDataId", _targetGameDataId },
			{ "developer", _developer }
		});
	}

	/// <summary>
	/// Attacks back the player who won the summarised match.
	/// </summary>
	public void GoToRevengeCombat(MatchResultSummary _summary)
	{
		MultiplayerEvent multiplayerEvent = MultiplayerEvent.LoadEvent<MultiplayerEvent>(_summary.eventId);

		fsm.ChangeState(multiplayerCombatHandshakeState, new Hashtable
		{
			{ "event", multiplayerEvent },
			{ "difficulty", _summary.difficulty },
			{ "playerId", _summary.attacker.playerId },
			{ "gameDataId", _summary.attacker.gameDataUploadId },
			{ "revengeId", _summary.GetId() }
		});
	}

	/// <summary>
	/// Starts the last match again; only the developer tools call it.
	/// </summary>
	public void RetryCombatOnlyForDevelopment()
	{
		GoToCombatScene(combatState.matchSnapshot, combatState.exploreMode);
	}

	/// <summary>
	/// Goes back to the scene that was left to come here (the city when that is unknown).
	/// </summary>
	public void ReturnToPreviousScene()
	{
		FSM.FSMState previous = loadingState.PreviousSceneState;

		if (previous == mapState)
		{
			GoToMapScene();
		}
		else if (previous == clanWarsState)
		{
			GoToClanWarsScene();
		}
		else if (previous == developerSceneState)
		{
			GoToDeveloperScene();
		}
		else
		{
			GoToCityScene();
		}
	}

	/// <summary>
	/// Loads the given scene (the first scene when null) and runs the boot again.
	/// </summary>
	public void RestartGame(string _scene = null)
	{
		fsm.ChangeState(restartState, new Hashtable { { "scene", string.IsNullOrEmpty(_scene) ? FIRST_SCENE : _scene } });
	}

	/// <summary>
	/// Replaces the player's data (maintenance copy between accounts).
	/// </summary>
	public void DoOverwrite(UserInfo _userInfo, GameData _gameData)
	{
		gameData = LocalSaveGame<GameData>.OverwriteData(_gameData);
		userSaveGame.SetUserInfo(_userInfo);
		userSaveGame.user.OnLoad();

		GFFResourcesManager.Instance.OverwriteResources(gameData);
		OrbManager.Instance.Initialize(gameData);
	}

	/// <summary>
	/// Ends the loading screen of the running scene transition, which lets SceneLoader finish.
	/// </summary>
	public void EndLoadingScreen()
	{
		SceneTransition transition = FindObjectOfType<SceneTransition>();

		if (transition != null)
		{
			transition.EndLoadingScreen();
		}
	}

	public bool IsTransitionAcitve()
	{
		return SceneLoader.ScemeTransitionRunning;
	}

	public GameStates ActualGameStateBasedOnCurrentScene()
	{
		string sceneName = SceneManager.GetActiveScene().name;

		if (sceneName.Contains(MAP_SCENE))
		{
			return GameStates.WorldMap;
		}

		if (sceneName.Contains(CLAN_WARS_SCENE))
		{
			return GameStates.ClanWars;
		}

		if (sceneName.Contains("Battle"))
		{
			return GameStates.Combat;
		}

		return GameStates.City;
	}

	private void GoToScene(string _scene, FSM.FSMState _sceneState, Hashtable _parameters)
	{
		if (!SceneLoader.CanLoad())
		{
			return;
		}

		fsm.ChangeState(loadingState, new Hashtable
		{
			{ "scene", _scene },
			{ "state", _sceneState },
			{ "parameters", _parameters }
		});
	}

	private static void RaiseSceneExit()
	{
		if (SceneExit != null)
		{
			SceneExit();
		}
	}

	private static void RaiseSceneInitialized(UserInfo _userInfo)
	{
		if (SceneInitialized != null)
		{
			SceneInitialized(_userInfo);
		}
	}

	#endregion
}
