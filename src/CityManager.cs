/*
 * Builds and runs the city scene as a scene-wide singleton. Awake loads the enabled building
 * prefabs, registers obstacles on the grid, sets lighting and the terrain skin, and registers the
 * selection and moving states. Initialize then reads the saved GameData, creates buildings and
 * fighters, and registers each one in cityEntities by id. Player input flows through the nested
 * FSM states, which call back into DoSelectionTest, the grid helpers and PlaceNewBuildingIfMoney.
 * Building placement and upgrades go through TryToUpgradeBuilding, which either accepts the
 * request at once or opens a hard coin purchase window with a callback. Once the scene is
 * initialized, a coroutine shows a chain of automatic windows one after another.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Neuron;
using DRAVOLIN;
using ElmeNex.Utils;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

/// <summary>
/// cityEntities is the single registry, keyed by id, for both buildings and fighters;
/// buildingsInsideCity and fighterEntities are parallel lists kept beside it. Instance is set in
/// Awake and cleared in OnDestroy, so the static helpers that go through Instance need a live city
/// scene.
/// </summary>
public class CityManager : MonoBehaviour
{
	public static int AVAILABLE_GLADIATORS_TO_HIRE = 3;
	/// <summary>
	/// Used by GetCostToRefreshFightersRoster as gold per city level plus one. For example, at city
	/// level 4 the roster refresh costs (4 + 1) * 1000 = 5000 gold.
	/// </summary>
	public static int BASE_REFRESH_FIGHTERS_ROSTER_PRICE = 1000;
	public static int CITY_NAME_MAX_LENGTH = 30;

	public static int CITY_MIN_CITYLEVEL_TO_SHOW_RATE_SCREEN = 4;

	/// <summary>
	/// Initialize instantiates every entry at its positioToBuild transform on each load, before
	/// saved buildings are read; this class does not add these buildings to cityEntities itself.
	/// </summary>
	public List<SpecialsBuildingToBuildAutomactlyAtTheBeginning> specialBuildings = new List<SpecialsBuildingToBuildAutomactlyAtTheBeginning>();

	// multiple tasks, can upgrade more than 1 building at the same time.
	private static readonly int MAX_NUMBER_OF_CONSTRUCTIONS_AT_THE_SAME_TIME = 1;
	/// <summary>
	/// GetMaxNumberOfConstructionAtTheSameTime returns this value for VIP players and the non-VIP
	/// value otherwise. TryToUpgradeBuilding compares it against the number of active non-statue
	/// upgrade tasks.
	/// </summary>
	private static readonly int MAX_NUMBER_OF_CONSTRUCTIONS_AT_THE_SAME_TIME_VIP = 2;

	/// <summary>
	/// Assigned in Awake and set back to null in OnDestroy, so Instance is null between scenes.
	/// </summary>
	private static CityManager instance;

	public int gladiatorsAlive;

	public string availableBuildingsResourcesFolder;
	public string availableOrnamentsResourcesFolder;

	public AudioClip mainMusic;
	public AudioClip defaultUpgradeSound;
	public AudioClip defaultDeleteBuilding;
	public AudioClip defaultBuildingReadySound;

	/// <summary>
	/// Parent for the carnival prefab created by CheckIfThereIsACarnival. The world rotation of
	/// this transform is copied into the carnival's local rotation.
	/// </summary>
	public Transform seasonEventPlaceHolder;

	public GameObject updateSignboard;

	public Material gladiatorsSkyboxMaterial;

	/// <summary>
	/// Instantiated under this transform in Awake. The result is cast to GameObject and searched
	/// for ClanBannerCapture, so the asset must be a GameObject carrying that component.
	/// </summary>
	[SerializeField] private UnityEngine.Object capturePrefab;
	private ClanBannerCapture captureInstance;

	public ScreenResolutionChanger screenResolutionChanger;

	public GameObject removeBuildingParticles;
	public GameObject removeObstacleParticles;
	public GameObject builingFinishParticlesSmall;
	public GameObject builingFinishParticlesBig;
	public GameObject buildingReadyParticlesSmall;
	public GameObject buildingReadyParticlesBig;

	public AudioClip removeObstacleSound;

	/// <summary>
	/// In the inspector these three fields reference prefabs. Awake replaces each one with its own
	/// scene instance, so after Awake they point to live objects that are attached to and detached
	/// from the selected building.
	/// </summary>
	public MovingBuildingArrows movingBuildingArrows;
	public MovingBuildingGrid movingBuildingGrid;
	public MovingBuildingGrid movingStatueGrid;

	/// <summary>
	/// AddBuilding and AddSculptorStatue append to this list only when the building is not already
	/// in it. The snow skin and the statue lookups iterate it.
	/// </summary>
	public List<Building> buildingsInsideCity;
	/// <summary>
	/// Filled in Awake from the Resources folder "Buildings/Logic", skipping disabled prefabs. The
	/// name-based InstantiateBuilding overload searches this array, so a saved building whose
	/// prefab is missing here is not recreated.
	/// </summary>
	public Building[] availableBuildings;
	/// <summary>
	/// Layer mask passed to CastEntityWithMouse by DoSelectionTest to decide what a tap can select.
	/// </summary>
	public LayerMask buildingAndObstaclesSelectionMask;

	/// <summary>
	/// Shown while a building is being placed or moved, and hidden again when IdleState is entered.
	/// </summary>
	public Projector gridProjector;

	/// <summary>
	/// Only the original prefab name of this reference is used, to recognise the loaded
	/// headquarters and centre the camera on it during Initialize.
	/// </summary>
	public Building headQuarter;

	public CityLevelUpRewardsSO levelUpRewards;

	public LeagueEvent leagueEvent;

	/// <summary>
	/// Its fighterStats are passed to cityData to compute the account-wide stat bonus that every
	/// gladiator is instantiated with.
	/// </summary>
	public FighterStatsMonobehaviourWrapper exampleFighterStats;

	public ClanCityBanner3D cityClanBanner;

	public ArFsm arFsm;

	/// <summary>
	/// These three colours are applied as trilight ambient light in Awake.
	/// </summary>
	[SerializeField] private Color skyColor = Color.white;
	[SerializeField] private Color equatorColor = Color.white;
	[SerializeField] private Color groundColor = Color.white;

	[Header("Building Shaders")] public Shader defaultBuildingShader;

	public Shader snowBuildingShader;
	public Shader debugBuildingShader;
	public Texture2D snowBuildingTexture;
	/// <summary>
	/// SetSkin overwrites the materials of these groups from the active CitySkin, and SetSnowy and
	/// SetSandy switch them with SetState. Each edited element is written back by index, so the
	/// change holds whether the element type is a class or a struct.
	/// </summary>
	public CityMaterialSwapGroup[] snowSwapGroups;

	/// <summary>
	/// Found in the scene during Awake. The Initialize code and the FSM states use these without
	/// checking for null afterwards.
	/// </summary>
	private GFFGridManager gridManager;
	private CameraBehaviour cityCameraBehaviour;
	/// <summary>
	/// Taken from ScreenResolutionChanger.RtCamera at the start of Initialize. CastEntityWithMouse
	/// and MovingState cast their rays through this camera, not through Camera.main.
	/// </summary>
	private Camera cityCameraRT;

	public List<CityFighter> fighterEntities = new List<CityFighter>();

	// <Is, Entity>
	public Dictionary<string, AbstractEntity> cityEntities = new Dictionary<string, AbstractEntity>();
	/// <summary>
	/// Holds only the buildings loaded from the save during Initialize. Each one gets
	/// IntegrityCheck when GameFSM raises SceneInitialized.
	/// </summary>
	private List<Building> buildingListForItegrityCheck = new List<Building>();
	/// <summary>
	/// Either the GameData passed to Initialize or GameFSM.gameData. Several methods here read
	/// GameFSM.gameData directly instead of this field.
	/// </summary>
	private GameData cityData;

	/// <summary>
	/// Both caches are static, so they keep their values across CityManager instances.
	/// CacheProduction and CacheCapacity rebuild them during Initialize and after every completed
	/// upgrade; the static getters fall back to GFFResourcesManager while they are null.
	/// </summary>
	private static Dictionary<string, int> productionDictionary;
	private static Dictionary<string, int> capacityDictionary;

	/// <summary>
	/// Serialized state objects that Awake registers with the FSM. Their Init reads owner and
	/// cityCameraBehaviour, so they depend on this component's Awake lookups.
	/// </summary>
	public IdleState idleState;
	public SelectBuilding selectBuildingState;
	public SelectingObstacle selectObstacleState;
	public MovingState movingState;
	public MiniGameState minigameState;
	/// <summary>
	/// Holds the building created by PlaceTempBuilding until PlaceNewBuildingWithHardCoins either
	/// adds it or unloads it. It is cleared in both cases.
	/// </summary>
	private Building tempBuilding;

	private EventSystem eventSystem;

	/// <summary>
	/// Set by AddBuilding when the building has isHeadQuarter. GetMaxHqLevel and GetHQId use it.
	/// </summary>
	private string hqEntityId;

	/// <summary>
	/// Arguments are the xp added, the city level after adding, the progress within that level,
	/// whether a level was gained, and the transform the xp came from.
	/// </summary>
	public delegate void AddedXpHandler(int _xp, int _level, float _progress, bool _newLevel, Transform _source);

	/// <summary>
	/// AddXp raises this event after saving. OnDestroy clears it so that listeners do not carry
	/// over.
	/// </summary>
	public event AddedXpHandler OnAddXp;

	public delegate void DivisionChangeHandler(int _currentDivision, int _newDivision);

	public event DivisionChangeHandler OnDivisionChange;

	public delegate void BuildingHandler(Building _building);

	public event BuildingHandler OnSelectedBuilding;

	public delegate void UnselectHandler(Building _building, bool _toMoving);

	public event UnselectHandler OnUnselectedBuilding;

	public event BuildingHandler OnBuildingLevelUp;

	public delegate void GladiatorHandler(CityFighter _gladiator);

	public event GladiatorHandler OnGladiatorHired;

	public delegate void GladiatorRemovedHandler(FighterData _gladiator);

	public event GladiatorRemovedHandler OnGladiatorSold;

	public delegate void SelectedObstacleHandler(CityObstacle _obstacle);

	public event SelectedObstacleHandler OnSelectedObstacle;

	public event SelectedObstacleHandler OnUnselectedObstacle;

	public static CityManager Instance => instance;

	public delegate void Initialized();

	public event Initialized OnEndedInitialization;

	public FSM Fsm { get; private set; }
	/// <summary>
	/// Set near the end of Initialize, after the banner capture. IsSetup becomes true a little
	/// earlier, right after OnEndedInitialization is raised.
	/// </summary>
	public bool IsInitialized { get; private set; }

	public GFFGridManager GridManager
	{
		get => gridManager;
		private set => gridManager = value;
	}

	public ClanBannerCapture BannerCapture => captureInstance;
	bool isSetup = false;

	public bool IsSetup
	{
		get { return isSetup; }
	}

	/// <summary>
	/// The order matters here. The singleton and the Blackboard are set first, and the grid manager
	/// is found before anything uses GridManager.squareSize or places obstacles.
	/// </summary>
	void Awake()
	{
		isCityInitialized = false;
		instance = this;
		Blackboard.Instance.Initialize();
		GridManager = FindObjectOfType<GFFGridManager>();
		cityCameraBehaviour = FindObjectOfType<CameraBehaviour>();
		eventSystem = FindObjectOfType<EventSystem>();

		// set global resolution handler
		if (Camera.main != null)
		{
			// Searches inactive children as well, so only one resolution changer ever exists under
			// the main camera. A multiplier of zero or less is replaced by 1; for example, -1
			// becomes 1.
			if (Camera.main.gameObject.GetComponentsInChildren<ScreenResolutionChanger>(true).Length == 0)
			{
				var scrChanger = Instantiate(screenResolutionChanger);
				float resMultiplier = QualitySettingsConfigurator.Instance.resolutionMultiplier;
				if (resMultiplier <= 0)
				{
					resMultiplier = 1;
				}

				scrChanger.Initialize(Camera.main, resMultiplier);
			}
		}

		// play city music
		SoundManager.Instance.PlayMusic(mainMusic);

		if (GridManager == null)
		{
			Debug.LogError("Wounds! Unable to load grid manager at City.");
		}

		if (cityCameraBehaviour == null)
		{
			Debug.LogError("Wounds! Unable to load camera behaviour at City.");
		}

		// setup fsm
		Fsm = FSM.CreateFSM(this);
		// Every state the city can enter must be registered here before Fsm.ChangeState is called
		// with it.
		Fsm.AddFSMState(idleState, selectBuildingState, movingState, selectObstacleState, minigameState);

		// setup building arrows
		List<Building> tmp = new List<Building>();
		List<Building> eraseCandidates = new List<Building>();
		tmp.AddRange(Resources.LoadAll<Building>("Buildings/Logic"));

		// Disabled components and inactive prefabs are gathered first and removed in a second
		// loop, because removing items from a List while a foreach runs over it throws
		// InvalidOperationException.
		foreach (Building building in tmp)
		{
			if (!building.enabled || !building.gameObject.activeSelf)
			{
				eraseCandidates.Add(building);
			}
		}

		foreach (Building building in eraseCandidates)
		{
			tmp.Remove(building);
		}

		availableBuildings = tmp.ToArray();
		tmp = null;
		eraseCandidates = null;

		movingBuildingArrows = Instantiate(movingBuildingArrows);
		movingBuildingArrows.Setup(transform, GridManager.squareSize);
		movingBuildingGrid = Instantiate(movingBuildingGrid);
		movingStatueGrid = Instantiate(movingStatueGrid);
		movingBuildingGrid.Setup(transform, GridManager.squareSize);
		movingStatueGrid.Setup(transform, GridManager.squareSize);

		// setup grid
		gridProjector.orthographicSize = GridManager.squareSize * 0.5f;
		gridProjector.gameObject.SetActive(false);

		// The grid is created before obstacles are placed so that their cells are marked as
		// occupied. Every scene obstacle is registered here; Initialize later removes those that
		// the save marks as cleared.
		GridManager.CreateGrid();
		foreach (GameObject obstacle in GameObject.FindGameObjectsWithTag("CityObstacle"))
		{
			CityObstacle cityObstacle = obstacle.GetComponent<CityObstacle>();
			GridManager.PlaceObjectInGrid(cityObstacle.transform, new Vector2(cityObstacle.xSize, cityObstacle.ySize), 0.01f, true);
		}

		// Removed again in OnDestroy, but only when GFFOnlineManager still exists.
		GFFOnlineManager.Instance.AddOnlineMessageCallback(OnOnlineMessageReceive);

		RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
		RenderSettings.ambientSkyColor = skyColor;
		RenderSettings.ambientEquatorColor = equatorColor;
		RenderSettings.ambientGroundColor = groundColor;

		// The prefab is parented to this object, so the capture is destroyed together with the
		// city.
		UnityEngine.Object instantiatedClanPrefab = Instantiate(capturePrefab, this.transform);
		captureInstance = ((GameObject)instantiatedClanPrefab).GetComponent<ClanBannerCapture>();
		
		// These are static events, so OnDestroy must remove each handler. Otherwise the events
		// would keep calling into a destroyed CityManager.
		GameFSM.SceneInitialized += GameFSM_SceneInitialized;
		GameFSM.OnOnlineInitialized += OnOnlineInitializedHanler;
		OnlineMessagesController.OnNewAutomaticallyShowedMessage += OnNewAutomaticallyShowedMessage;
		GFFOnlineManager.OnAuthenticated += SetTerrainDependsOnLiveData;
		// Applies the snow or sand skin right away from live data. The same method runs again
		// whenever GFFOnlineManager raises OnAuthenticated.
		SetTerrainDependsOnLiveData(null);
		
	}

	/// <summary>
	/// Undoes every subscription made in Awake and Initialize, in the same groups. The checks on
	/// the singleton instances keep teardown from calling into managers that are already null.
	/// </summary>
	void OnDestroy()
	{
		OnAddXp = null;
		GameFSM.SceneInitialized -= GameFSM_SceneInitialized;
		GameFSM.OnOnlineInitialized -= OnOnlineInitializedHanler;
		OnlineMessagesController.OnNewAutomaticallyShowedMessage -= OnNewAutomaticallyShowedMessage;
		GFFOnlineManager.OnAuthenticated -= SetTerrainDependsOnLiveData;

		if (GFFOnlineManager.Instance != null)
		{
			GFFOnlineManager.Instance.RemoveOnlineMessageCallback(OnOnlineMessageReceive);
		}

		if (TaskManager<TaskTypes>.Instance != null)
		{
			TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
			TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
		}

		instance = null;
	}

	/// <summary>
	/// Must run after Awake, because it relies on the grid, the camera and the building list found
	/// there. Passing null uses GameFSM.gameData.
	/// </summary>
	public void Initialize(GameData _cityData = null)
	{
		cityCameraRT = ScreenResolutionChanger.RtCamera;

		// we want the neuron to be ready to track any messages generated by the initialise process
		if (!Singleton<GGNeuron>.Instance.IsNeuronAvailable())
		{

			string userId = GameFSM.userSaveGame.GetUserInfo().GetUserId();

			GGNeuronEnvironment separativeName = GGNeuronEnvironment.NOTAPPLICABLE;

			// Debug builds and the developer menu both report to the development environment;
			// every other build reports as external.
			if (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled)
			{
				separativeName = GGNeuronEnvironment.DEVELOPMENT;
			}
			else
			{
				separativeName = GGNeuronEnvironment.EXTERNAL;
			}

			Singleton<GGNeuron>.Instance.Initialize(AnalyticsPlatform.BOTH_ANALYTICS, userId, separativeName);

		}


		if (_cityData == null)
		{
			cityData = GameFSM.gameData;
		}
		else
		{
			cityData = _cityData;
		}

		// These handlers save on each added task and refresh caches when an upgrade completes.
		// OnDestroy removes them.
		TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
		TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;

		// Blackboard.cityCamPos is the position that ExitScene stored, so the camera reopens where
		// the player left it.
		CameraBehaviour.Instance.Initialize(Blackboard.Instance.cityCamPos);
		// setup obstacles
		foreach (GameObject obstacle in GameObject.FindGameObjectsWithTag("CityObstacle"))
		{
			CityObstacle cityObstacle = obstacle.GetComponent<CityObstacle>();

			// Silent removal skips particles, sound, costs, rewards, the idle state change and the
			// upload. It only clears the grid cells, marks the obstacle in cityData and destroys
			// it.
			if (GameFSM.Instance.cityState.removeAllObstacles || cityData.IsObstacleRemoved(cityObstacle.GetId()))
			{
				RemoveObstacle(cityObstacle, 0, true);
			}
		}




		// The position and rotation are copied component by component from the marker transform.
		// The building is set up with its own object name before the activation toggle.
		for (int i = 0; i < specialBuildings.Count; i++)
		{
			Building building = Instantiate(specialBuildings[i].building);

			Transform temp = specialBuildings[i].positioToBuild;
			building.transform.localPosition = new Vector3(temp.position.x, temp.position.y, temp.position.z);
			building.ManuallyInitializeBuilding(building.name);
			building.transform.localRotation = new Quaternion(temp.rotation.x, temp.rotation.y, temp.rotation.z, temp.rotation.w);
			building.gameObject.SetActive(false);//workaround to recalculate the workersSlot positions, in the next frame, rendering an aspect bug.
			building.gameObject.SetActive(true);
		}


		// Must be set before CheckIfThereIsACarnival, which returns straight away while this flag
		// is false.
		isCityInitialized = true;

		CheckIfThereIsACarnival();

		// setup buildings
		Dictionary<string, BuildingData> tempBuildngs = cityData.GetAllBuildings();

		// Ids already in cityEntities are skipped so that no saved building is instantiated twice.
		foreach (KeyValuePair<string, BuildingData> kvp in tempBuildngs)
		{
			if (cityEntities.ContainsKey(kvp.Key))
			{
				continue;
			}

			// Passing false registers the building's cells on the grid. A null result means no
			// available prefab has that name, and the saved entry is left untouched.
			Building newBuilding = InstantiateBuilding(kvp.Value.originalPrefab, kvp.Value.GetPosition(), false);

			if (newBuilding == null)
			{
				continue;
			}

			// Grid placement can move the building away from the saved position. The corrected
			// position is written back into the saved BuildingData.
			if (newBuilding.transform.position != kvp.Value.GetPosition())
			{
				kvp.Value.SetPosition(newBuilding.transform.position);
			}

			newBuilding.InitializeBuilding(kvp.Value);
			AddBuilding(newBuilding, false);
			buildingListForItegrityCheck.Add(newBuilding);

			if (newBuilding.GetOriginalPrefabName() == headQuarter.GetOriginalPrefabName())
			{
				cityCameraBehaviour.GoTo(newBuilding.transform.position, 0.5f);
			}
		}

		// Statue bonuses depend on which buildings sit near them, so they are refreshed only after
		// every saved building exists.
		RefreshAllStatues();

		// setup fighters
		foreach (FighterData fighterData in cityData.fighters)
		{
			AddGladiator(fighterData, false);
		}

		CalculateFame();

		// Production and capacity caches are built only after all buildings are registered,
		// because both sums walk cityEntities.
		CacheProduction();
		CacheCapacity();

		if (OnEndedInitialization != null)
		{
			OnEndedInitialization.Invoke();
		}

		isSetup = true;

		// Spectators see a city without update signboards on any building.
		if (GameFSM.Instance.isSpectator)
		{
			foreach (var building in this.buildingsInsideCity)
			{
				building.ToggleUpdateSignboard(false);
			}
		}

		// A spectator with a non-empty spectatorBanner sees that banner; everyone else sees the
		// banner stored in cityData.
		string bannerToShow = cityData.bannerBase64;
		if (GameFSM.Instance.isSpectator && !string.IsNullOrEmpty(GameFSM.Instance.spectatorBanner))
		{
			bannerToShow = GameFSM.Instance.spectatorBanner;
		}

		captureInstance.SetDataAndCapture(bannerToShow);

		IsInitialized = true;

		if (cityClanBanner != null)
		{
			cityClanBanner.CheckIfActivationIsNeeded();
		}

		// An orb request older than ORB_REQUEST_DAYS is closed locally, and the server entry is
		// then fetched to log what share was donated. For example, 4 donated out of 10 requested
		// logs 40; if either count is zero, 0 is logged.
		if (GameFSM.gameData.isOrbsRequestActive)
		{
			if ((TimeManager.Instance.GetServerTime() - GameFSM.gameData.orbsRequestDate).TotalDays > OrbRequest.ORB_REQUEST_DAYS)
			{
				GameFSM.gameData.isOrbsRequestActive = false;

				GFFOnlineManager.Instance.GetMyCollectionEntry("orbRequests", (donateParameters, _success) =>
				{
					if (donateParameters != null)
					{
						if (_success)
						{
							bool wasSuccess1 = donateParameters.TryGetValue("totalRequested", out var tempTotalRequested);
							bool wasSuccess2 = donateParameters.TryGetValue("totalDonated", out var tempTotalDonated);

							int totalRequested = (int) (double) tempTotalRequested;
							int totalDonated = (int) (double) tempTotalDonated;

							if (wasSuccess1 && wasSuccess2)
							{
								if (totalRequested > 0 && totalDonated > 0)
								{
									EventTracker.Instance.DonateRequestFinish((float) totalDonated / (float) totalRequested * 100.0f); // Porcentage.
								}
								else
								{
									EventTracker.Instance.DonateRequestFinish(0);
								}
							}
						}
					}
				});
			}
		}

		// The FSM starts in the idle state only after the city is fully built.
		Fsm.ChangeState(idleState);

	}

	/// <summary>
	/// Stops the automatic windows chain and stores the camera position in Blackboard, where the
	/// next Initialize reads it back.
	/// </summary>
	public void ExitScene()
	{
		if (autoWindowsCoroutine != null)
		{
			StopCoroutine(autoWindowsCoroutine);
		}

		if (Blackboard.Instance != null && CameraBehaviour.Instance != null)
		{
			Blackboard.Instance.cityCamPos = CameraBehaviour.Instance.transform.position;
		}
	}

	public void Save()
	{
		// save game
		SaveGameManager.Instance.SaveGame();
	}

	/// <summary>
	/// Returns null for a null or empty id and for any id that is not registered.
	/// </summary>
	public AbstractEntity GetEntity(string _id)
	{
		if (string.IsNullOrEmpty(_id))
		{
			return null;
		}

		if (!cityEntities.ContainsKey(_id))
		{
			return null;
		}

		return cityEntities[_id];
	}

	/// <summary>
	/// Matches the exact runtime type, not subclasses. For example, asking for TrainingBuilding
	/// does not return a HeroResidence, which is why FindFreeTrainingBuilding queries HeroResidence
	/// separately.
	/// </summary>
	public List<T> GetEntitiesOfType<T>() where T : AbstractEntity
	{
		List<T> result = new List<T>();

		foreach (KeyValuePair<string, AbstractEntity> entity in cityEntities)
		{
			if (entity.Value.GetType() == typeof(T))
			{
				result.Add((T) entity.Value);
			}
		}

		return result;
	}

	private Coroutine autoWindowsCoroutine = null;

	/// <summary>
	/// Shows the automatic windows in a fixed order. Each step waits until the previous window is
	/// closed, and IsExitting is checked between steps so that the chain stops when the scene is
	/// leaving.
	/// </summary>
	public IEnumerator CheckForAutomaticWindowsCoroutine()
	{
		yield return new WaitForEndOfFrame();

		// Nothing is shown while a tutorial runs or while any window is open; the check repeats
		// once per frame.
		while (GameFSM.Instance.IsTutorialActive() || GFFWindow.GetOpenedWindows() > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		if (GameFSM.Instance.IsExitting)
		{
			yield break;
		}

		if (CityHud.Instance == null)
		{
			yield break;
		}

		bool checkOnGoingMatch = true;
		

		if (Tutorial.Instance!=null && Tutorial.Instance.IsSomeTutorialActive())
		{
			checkOnGoingMatch = false;
		}

		if(checkOnGoingMatch)
		{
			// && binds tighter than ||, so this reads as (an ongoing match and the last game was
			// killed or quit) or the last multiplayer match timed out.
			if(GameFSM.gameData.ThereIsAnOnGoingMatch() && CrashControl.Instance.lastGameKilledOrQuit || GameFSM.gameData.LastMultiplayerOverTimeOut())
			{
				// The penalty window is shown only after HealGladiatorTutorial is completed.
				// Otherwise the warning data is reset without showing anything.
				if(GameFSM.gameData.IsTutorialCompleted(typeof(HealGladiatorTutorial)))
				{
					CityHud.Instance.onGoingMatchWarningWindow.Open(GameFSM.gameData.GetFighterIdsForPenalty(), GameFSM.gameData.GetFamePenalty());
				}
				else
				{
					CityHud.Instance.onGoingMatchWarningWindow.ResetData();
				}
			}
			else
			{
				CityHud.Instance.onGoingMatchWarningWindow.ResetData();
			}
		}
		

		while (CityHud.Instance.onGoingMatchWarningWindow.IsOpened)
		{
			yield return new WaitForEndOfFrame();
		}
		

		// Asked only once, with no other window open; the flag stored in userSaveGame stops the
		// question from repeating on later visits.
		if (GFFWindow.GetOpenedWindows() == 0 && !GameFSM.userSaveGame.hasBeenAskedAboutNotifications)
		{
			yield return new WaitForSeconds(0.5f);
			LocalNotificationsManager.Instance.AskToEnableNotifications();
			GameFSM.userSaveGame.hasBeenAskedAboutNotifications = true;
		}

		while (CityHud.Instance.yesNoWindow.IsOpened)
		{
			yield return new WaitForEndOfFrame();
		}

		if (GameFSM.Instance.IsExitting)
		{
			yield break;
		}

		// A fighter waiting to be hired reopens its presentation window, unless that window is
		// already open.
		bool pendingFighterToHire = GameFSM.gameData.ThereIsAPendingFighterToHire();

		if (pendingFighterToHire && !CityHud.Instance.gladiatorPresentationWindow.IsOpened)
		{
			yield return new WaitForEndOfFrame();
			CityHud.Instance.OpenGladiatorPresentationWindow(GameFSM.gameData.GetPendingFighterToHire(), false, null, true, false);
		}

		while (CityHud.Instance.gladiatorPresentationWindow.IsOpened)
		{
			yield return new WaitForEndOfFrame();
		}

		if (GameFSM.Instance.IsExitting)
		{
			yield break;
		}

		// Takes the first key in the dictionary's enumeration order. If that fighter no longer
		// exists in the city, its entry is removed so that it does not block later runs.
		if (!CityHud.Instance.FighterWindow.IsOpened)
		{
			// pending skills selection
			if (GameFSM.gameData.pendingSkillsToSelect.Count > 0)
			{
				yield return new WaitForEndOfFrame();
				string fighterId = string.Empty;

				foreach (KeyValuePair<string, string[]> kvp in GameFSM.gameData.pendingSkillsToSelect)
				{
					fighterId = kvp.Key;
					break;
				}

				AbstractEntity abstractFighter = CityManager.Instance.GetEntity(fighterId);

				if (abstractFighter != null)
				{
					CityFighter cityFighter = abstractFighter.GetComponent<CityFighter>();
					CityHud.Instance.FighterWindow.OpenPromoteFighter(cityFighter, false, null, false, "AutoOpen for Pending Skills");
				}
				else
				{
					GameFSM.gameData.RemovePendingSkills(fighterId);
				}
			}
		}

		while (CityHud.Instance.FighterWindow.IsOpened)
		{
			yield return new WaitForEndOfFrame();
		}

		if (GameFSM.Instance.IsExitting)
		{
			yield break;
		}

		//results multiplayer
		if (!CityHud.Instance.multiplayerResultsWindow.IsOpened)
		{
			// The handler removes itself from the event, which is why it is declared as null first
			// and then assigned. When the callback arrives while exiting or outside the city
			// state, it returns early and leaves the flag false.
			bool multiplayerResultsCheckEnded = false;
			System.Action onMultiplayerResultsEnded = null;

			onMultiplayerResultsEnded = () =>
			{
				if (GameFSM.Instance.IsExitting)
				{
					return;
				}

				if (GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.cityState)
				{
					return;
				}

				MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds -= onMultiplayerResultsEnded;
				multiplayerResultsCheckEnded = true;
			};

			MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds += onMultiplayerResultsEnded;

			MultiplayerEventsController.Instance.ForceCheckForNewMultiplayerResults();

			// Waits until the results request has finished and the results window, if one opened,
			// has been closed.
			while (!multiplayerResultsCheckEnded || (multiplayerResultsCheckEnded && CityHud.Instance.multiplayerResultsWindow.IsOpened))
			{
				yield return new WaitForEndOfFrame();
			}

			if (MultiplayerEventsController.Instance.ThereAreNewMatchResults())
			{
				CityHud.Instance.OpenMultiplayerResultsWindow(true);
			}
		}
		else
		{
			Debug.Log("REQUEST DELAYED!!!");
		}

		// Shown when ClanWarsManager reports that the end of a war has not been notified yet. The
		// chain then waits for that window to close.
		if (ClanWarsManager.Instance != null && !ClanWarsManager.Instance.CheckIfEndWarIsNotificated())
		{
			if (CityHud.Instance != null && !CityHud.Instance.pastClanWarInfoWindow.IsOpened)
			{
				CityHud.Instance.pastClanWarInfoWindow.Open(false);
			}

			while (CityHud.Instance.pastClanWarInfoWindow.IsOpened)
			{
				yield return new WaitForEndOfFrame();
			}
		}


		if (!CityHud.Instance.onlineMessageAndSocialWindow.IsOpened)
		{
			OnlineMessagesController.Instance.ForceCheckForNewOnlineMessages();
		}

		if (MultiplayerManager.Instance != null && !MultiplayerManager.Instance.WaitingForServer)
		{
			MultiplayerManager.Instance.RefreshServerData();
		}

		if (GameFSM.Instance.IsExitting)
		{
			yield break;
		}

		yield return new WaitForSeconds(0.2f);
		// other shared windows

		int currentDivision = CheckDivisionChange();
		int userDivision = GameFSM.userSaveGame.GetUserInfo().GetDivision();

		bool canShowDivisionChange = true;

		if (Tutorial.Instance != null &&  Tutorial.Instance.IsSomeTutorialActive())
		{
			canShowDivisionChange = false;
		}

		if (canShowDivisionChange)
		{
			CityHud.Instance.OpenDivisionChangeWindow(currentDivision, userDivision);
		}

		// The window is requested whenever no tutorial is active, but the chain waits only when
		// the two divisions differ.
		while (currentDivision != userDivision && CityHud.Instance.divisionChangeWindow.IsOpened)
		{
			yield return new WaitForEndOfFrame();
		}

		if (GameFSM.Instance.IsExitting)
		{
			yield break;
		}

		yield return new WaitForSeconds(0.2f);

		// After a short pause, waits until every window is closed before the news step.
		while (GFFWindow.GetOpenedWindows() > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		if (GameFSM.Instance.IsExitting)
		{
			yield break;
		}

		
		bool checkUpdateNews = true;

		if (Tutorial.Instance!=null && Tutorial.Instance.IsSomeTutorialActive())
		{
			checkUpdateNews = false;
		}

		if(checkUpdateNews)
		{
			UpdateNewsWindow.OpenAutomaticallyIfNeeded();
		}
		

		while (CityHud.Instance.updateNewsWindow.IsOpened)
		{
			yield return new WaitForEndOfFrame();
		}

		// The like window and the rate window each appear only when no other window is open and
		// their own CanShow allows it. The chain polls for them to close every 0.1 seconds.
		if (GFFWindow.GetOpenedWindows() == 0)
		{
			if (CityHud.Instance.likeFacebookWindow.CanShow())
			{
				CityHud.Instance.likeFacebookWindow.Open();
			}
		}

		while (CityHud.Instance.likeFacebookWindow.IsOpened)
		{
			yield return new WaitForSeconds(0.1f);
		}

		if (GFFWindow.GetOpenedWindows() == 0)
		{
			if (CityHud.Instance.rateWindow.CanShow())
			{
				CityHud.Instance.rateWindow.Open();
			}
		}

		while (CityHud.Instance.rateWindow.IsOpened)
		{
			yield return new WaitForSeconds(0.1f);
		}

		SerializableLiveEvent liveEvent = LiveEventManager.Instance.currentEvent;

		// The live event info window needs no open windows, an active live event whose private
		// prerequisites are met, and no active tutorial. The player's event data must be missing
		// or still marked new, and a language must be loaded.
		if (GFFWindow.GetOpenedWindows() == 0 && LiveEventManager.Instance.ThereIsALiveEvent() &&  liveEvent.MeetPrivatePreRequiremenets(out string reason))
		{
			bool checkLiveEvent = true;

			if (Tutorial.Instance!=null && Tutorial.Instance.IsSomeTutorialActive())
			{
				checkLiveEvent = false;
			}

			if(checkLiveEvent)
			{
				LiveEventData data = GameFSM.gameData.GetLiveEventData(null);
				if (data == null || (data != null && data.isNew))
				{
					if (LocalizationManager.getInstance().hasLanguageLoaded() == true)
					{
						if (CityHud.Instance != null)
						{
							CityHud.Instance.singlePlayerEventInfoWindow.Open();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the first building whose original prefab name matches, in dictionary enumeration
	/// order, or null.
	/// </summary>
	public Building FindBuilding(string _originalPrefabName)
	{
		foreach (KeyValuePair<string, AbstractEntity> entity in cityEntities)
		{
			Building building = entity.Value as Building;

			if (building != null && building.GetOriginalPrefabName() == _originalPrefabName)
			{
				return building;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns null and sets _trainingBuilding when a building of the fighter's type accepts the
	/// promotion. Otherwise it returns the localized error of the last matching building that
	/// refused, or a generic "need a compatible building" message when no building of that type
	/// exists.
	/// </summary>
	public string FindFreeTrainingBuilding(CityFighter _cityFighter, out TrainingBuilding _trainingBuilding)
	{
		// get all training buildings and hr
		List<TrainingBuilding> trainingBuildings = GetEntitiesOfType<TrainingBuilding>();
		List<HeroResidence> heroResidences = GetEntitiesOfType<HeroResidence>();

		for (int i = 0; i < heroResidences.Count; i++)
		{
			trainingBuildings.Add(heroResidences[i]);
		}

		string errorMessage = null;
		_trainingBuilding = null;

		foreach (TrainingBuilding building in trainingBuildings)
		{
			if (building.type == _cityFighter.Data.type)
			{
				ActionBuilding.ActionError action = building.CanDoAction(_cityFighter, "PROMOTE_WINDOW");

				if (action.canDoAction)
				{
					_trainingBuilding = building;
					errorMessage = null;
					break;
				}
				else
				{
					string buildingName = RebornLocalization.Get(building.nameKey);
					errorMessage = RebornLocalization.Get(action.errorMsg, buildingName);
				}
			}
		}

		if (errorMessage == null && _trainingBuilding == null)
		{
			string typeName = RebornLocalization.Get(_cityFighter.Data.type.ToString());
			errorMessage = RebornLocalization.Get("NEED_COMPATIBLE_TRAINING_BUILDING_ERROR", typeName);
		}

		return errorMessage;
	}

	/// <summary>
	/// Only SculptorStatue entries of buildingsInsideCity with the given orb colour are returned;
	/// the overload below also matches the orb size.
	/// </summary>
	public List<SculptorStatue> GetAllSculpturesOfType(OrbManager.OrbColor orbColor)
	{
		List<SculptorStatue> statueList = new List<SculptorStatue>();

		for (int i = 0; i < buildingsInsideCity.Count; i++)
		{
			SculptorStatue aux = buildingsInsideCity[i] as SculptorStatue;

			if (aux != null && aux.orbColor == orbColor)
			{
				statueList.Add(aux);
			}
		}

		return statueList;
	}

	public List<SculptorStatue> GetAllSculpturesOfType(OrbManager.OrbColor orbColor, OrbManager.OrbSize orbSize)
	{
		List<SculptorStatue> statueList = new List<SculptorStatue>();

		for (int i = 0; i < buildingsInsideCity.Count; i++)
		{
			SculptorStatue aux = buildingsInsideCity[i] as SculptorStatue;

			if (aux != null && aux.orbColor == orbColor && aux.orbSize == orbSize)
			{
				statueList.Add(aux);
			}
		}

		return statueList;
	}

	/// <summary>
	/// Each case returns the first entity carrying the named component, or the first training
	/// building of the matching fighter type. Any enum value without its own case falls to default,
	/// which returns the building flagged isHeadQuarter; null when nothing matches.
	/// </summary>
	public Building FindBuilding(UniqueBuildingTypes _building)
	{
		switch (_building)
		{
			case UniqueBuildingTypes.INFIRMARY:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					if (entity.GetComponent<Infirmary>())
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.ARMORY:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					if (entity.GetComponent<Armory>())
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.SWORD_SHIELD_TRAINING:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					TrainingBuilding trainingBuilding = entity.GetComponent<TrainingBuilding>();

					if (trainingBuilding != null && trainingBuilding.type == FighterTypes.SWORD_SHIELD)
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.DUAL_WEAPON_TRAINING:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					TrainingBuilding trainingBuilding = entity.GetComponent<TrainingBuilding>();

					if (trainingBuilding != null && trainingBuilding.type == FighterTypes.DUAL_WEAPON)
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.TWO_HANDED_TRAINING:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					TrainingBuilding trainingBuilding = entity.GetComponent<TrainingBuilding>();

					if (trainingBuilding != null && trainingBuilding.type == FighterTypes.TWO_HANDED)
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.SPEAR_TRAINING:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					TrainingBuilding trainingBuilding = entity.GetComponent<TrainingBuilding>();

					if (trainingBuilding != null && trainingBuilding.type == FighterTypes.SPEAR)
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.GLADIATOR_RESIDENCE:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					if (entity.GetComponent<GladiatorResidence>())
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.FORGE:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					if (entity.GetComponent<Forge>())
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.MERCHANT:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					if (entity.GetComponent<Merchant>())
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.STOREHOUSE:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					if (entity.GetComponent<Storehouse>())
					{
						return entity as Building;
					}
				}

				break;
			
			case UniqueBuildingTypes.CLAN:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					if (entity.GetComponent<ClanBuilding>())
					{
						return entity as Building;
					}
				}

				break;

			case UniqueBuildingTypes.HEROES_RESIDENCE:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					if (entity.GetComponent<HeroResidence>())
					{
						return entity as Building;
					}
				}

				break;
			case UniqueBuildingTypes.SCULPTOR:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					if (entity.GetComponent<Sculptor>())
					{
						return entity as Building;
					}
				}

				break;

			default:
				foreach (AbstractEntity entity in cityEntities.Values)
				{
					Building b = entity as Building;

					if (b != null && b.isHeadQuarter)
					{
						return entity as Building;
					}
				}

				break;
		}

		return null;
	}

	/// <summary>
	/// The new building is snapped to the grid at the camera's floor centre without taking up
	/// cells. MovingState registers it when placement ends, and tempBuilding keeps it for the
	/// payment callback.
	/// </summary>
	public bool PlaceTempBuilding(Building _newBuilding)
	{
		Building t = InstantiateBuilding(_newBuilding, cityCameraBehaviour.GetFloorCenteredPosition(), true);
		t.CreateNewBuilding();

		gridProjector.gameObject.SetActive(true);
		tempBuilding = t;
		Fsm.ChangeState(movingState, new Hashtable {
			{
				"building", t
			}
		});

		return true;
	}

	/// <summary>
	/// Ordinary buildings pay their level 0 costs through TryToUpgradeBuilding, which calls
	/// PlaceNewBuildingWithHardCoins with the result. Sculptor statues go through their own
	/// one-at-a-time rule.
	/// </summary>
	public void PlaceNewBuildingIfMoney(Building _newBuilding)
	{
		if (_newBuilding.category != BuildingCategories.SCULPTOR_STATUE)
		{
			GFFResourcesCollection[] costs = _newBuilding.GetLevelCosts(0);
			List<Task<TaskTypes>> activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);

			TryToUpgradeBuilding(_newBuilding, costs, activeTasks, PlaceNewBuildingWithHardCoins);
		}
		else
		{
			TryToBuildSculptorStatue(_newBuilding as SculptorStatue);
		}
	}

	/// <summary>
	/// Starts a upgrade process for a specific building.
	/// </summary>
	/// <param name="_building">Building to upgrade.</param>
	/// <param name="_costs">Costs of the resources to upgrade the building.</param>
	/// <param name="_activeTasks">Tasks that are already running.</param>
	/// <param name="_callback">
	/// Called with the payment result and the total hard coins spent.
	/// </param>
	/// <returns></returns>
	public bool TryToUpgradeBuilding(Building _building, GFFResourcesCollection[] _costs, List<Reborn.TaskManaging.Task<TaskTypes>> _activeTasks, System.Action<bool, int> _callback)
	{
		// The diff is positive for every resource the player can cover; AllPositives is true only
		// when all of them are covered.
		ResourcesCollection<ResourceTypes>[] tempDiff = GFFResourcesManager.Instance.GetResourcesDiff(_costs);
		bool enoughResources = ResourcesCollection<ResourceTypes>.AllPositives(tempDiff);

		//there can be a null target for buildingData.
		//Example, when a millstone construction is being done, it has no target.
		//Farm has target with active upgrade.
		List<Task<TaskTypes>> tempActiveTasks = new List<Task<TaskTypes>>();
		tempActiveTasks.Capacity = _activeTasks.Count;

		for (int i = 0; i < _activeTasks.Count; i++)
		{
			if(_activeTasks[i].GetTarget() != null)
			{
				tempActiveTasks.Add(_activeTasks[i]);
			}
		}

		// Statue upgrades do not count against the construction limit; TryToBuildSculptorStatue
		// limits them separately.
		_activeTasks = tempActiveTasks.FindAll(x => (x.GetTarget() as Building).category != BuildingCategories.SCULPTOR_STATUE);

		// For example, a non-VIP player with one active building upgrade gets 1 < 1, which is
		// false, so that upgrade must be finished first. A VIP player with the same task gets 1 <
		// 2 and can start another.
		bool noNeedToFinishOtherTasks = _activeTasks.Count < this.GetMaxNumberOfConstructionAtTheSameTime();

		// first, process all the things that do not require hard coins (essential to show panel with that info).
		// allow to upgrade a building (only one). Ask to buy resources and finish last upgrade if its needed.
		if (enoughResources && noNeedToFinishOtherTasks)
		{
			int totalHardCoinsSpent = 0;

			// log event
			float duration = _building.GetTimeCostInSeconds(_building.GetLevel());


			BuildingData bdt = _building.BuildingData;

			// The OPEN event is logged here only for a building that has no BuildingData yet, with
			// zero hard coins spent.
			if (bdt == null)
			{
				bdt = new BuildingData(transform.position, 0, _building.GetOriginalPrefabName());
				EventTracker.Instance.BuildingActionDDNA(bdt, "buildingLevelUp",
														 EventTracker.ProcessStatus.OPEN, duration, totalHardCoinsSpent, _costs);
			}


			_callback(true, 0);
			return true;
		}
		else
		{
			// prepare message
			string buildingName = RebornLocalization.Get(_building.nameKey);
			string message = string.Empty;

			// Picks the message key: resources only, the slot limit with enough resources, or the
			// slot limit together with missing resources. The name of the first blocking building
			// fills [VALUE1].
			if (!enoughResources && noNeedToFinishOtherTasks)
			{
				// need to buy resources
				message = RebornLocalization.GetAndReplace("BUY_RESOURCES_MESSAGE", "[VALUE]", buildingName);
			}
			else if (!noNeedToFinishOtherTasks)
			{
				// need to finish previous building upgrade
				string otherName = string.Empty;
				Building otherBuilding = _activeTasks[0].GetTarget() as Building;

				if (otherBuilding != null)
				{
					otherName = RebornLocalization.Get(otherBuilding.nameKey);
				}

				string messageKey = enoughResources ? "FINISH_PREVIOUS_UPGRADE" :
					"FINISH_PREVIOUS_UPGRADE_AND_BUY_RESOURCES";
				message = RebornLocalization.GetAndReplace(messageKey, "[VALUE]", buildingName);
				message = message.Replace("[VALUE1]", otherName);
			}

			GFFBuyHardWindow buyWindow = null;

			// A non-VIP player blocked by the construction limit gets the purchase window that
			// also offers VIP; everyone else gets the plain window.
			if(GameFSM.gameData.GetImVIP() == false && !noNeedToFinishOtherTasks)
			{
				buyWindow = CityHud.Instance.buyHardWindowWithBecomeVIP;
			}
			else
			{
				buyWindow = CityHud.Instance.buyHardWindow;
			}

			// open panel
			buyWindow.Open(message, (bool _paid) =>
			{
				// The caller's callback runs first, with the total hard coin cost shown on the
				// button, before this method's own bookkeeping.
				_callback(_paid, GFFBuyHardWindow.Instance.hardButton.TotalHardCost);

				if (_paid)
				{
					if (!noNeedToFinishOtherTasks)
					{
						// finish and add task
						Task<TaskTypes> quickestTask = new Task<TaskTypes>();
						float quickerTime = float.MaxValue;

						// get most important task (not listed correclty)
						foreach (Reborn.TaskManaging.Task<TaskTypes> t in _activeTasks)
						{
							if (t.status == Status.ACTIVE)
							{
								float remainings = t.GetRemainingSeconds();

								// we will select the last one (the quickest available)
								if (quickerTime > remainings)
								{
									quickerTime = remainings;
									quickestTask = t;
								}
							}
						}

						// The speed-up cost is logged against the source building of the finished
						// task, and only when that source is a Building.
						int finishTasksCost = GFFBuyHardWindow.Instance.hardButton.FinishOtherTasksCost;


						Building sourceBuilding = quickestTask.GetSource() as Building;

						if(sourceBuilding != null)
						{
							EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN,
														 finishTasksCost, EventTracker.ResourcesEventsTypes.SpeedUp, sourceBuilding.GetOriginalPrefabName());

						}
						
						quickestTask.ChangeStatus(Status.QUICK_COMPLETED, true);
					}

					int resourceCost = GFFBuyHardWindow.Instance.hardButton.NeededResourcesCost;
					EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, resourceCost, EventTracker.ResourcesEventsTypes.Build, _building.GetOriginalPrefabName());

				}
			}, _activeTasks, tempDiff);

			// Read right after the window opens, so the logged OPEN event carries the hard coin
			// price that was offered, not what was finally paid.
			int totalPausedCost = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;


			BuildingData bdt = _building.BuildingData;
			float duration = _building.GetTimeCostInSeconds(_building.GetLevel());
			if (bdt == null)
			{
				bdt = new BuildingData(transform.position, 0, _building.GetOriginalPrefabName());
				EventTracker.Instance.BuildingActionDDNA(bdt, "buildingLevelUp",
														 EventTracker.ProcessStatus.OPEN, duration, totalPausedCost, _costs);
			}
			else
			{
				// log event

				EventTracker.Instance.BuildingActionDDNA(_building.BuildingData, "buildingLevelUp",
														 EventTracker.ProcessStatus.OPEN, duration, totalPausedCost, _costs);
			}

			return false;
		}

	}

	private int GetMaxNumberOfConstructionAtTheSameTime() 
	{
		int maxConstruction = MAX_NUMBER_OF_CONSTRUCTIONS_AT_THE_SAME_TIME;

		if (GameFSM.gameData.GetImVIP())
		{
			maxConstruction = MAX_NUMBER_OF_CONSTRUCTIONS_AT_THE_SAME_TIME_VIP;
		}

		return maxConstruction;
	}

	/// <summary>
	/// Only one statue upgrade may run at a time, separate from the building limit. The method
	/// returns true when the statue was added straight away, and false when a window was opened or
	/// the blocking task's target is not a SculptorStatue.
	/// </summary>
	public bool TryToBuildSculptorStatue(SculptorStatue _newStatue)
	{
		string errorMsg = string.Empty;
		Task<TaskTypes> statueUpgradeActiveTask = null;
		List<Task<TaskTypes>> activeUpgradeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);

		foreach (var upgradeTask in activeUpgradeTasks)
		{
			var upgradeTaskTarget = upgradeTask.GetTarget() as Building;
			if (upgradeTaskTarget != null && upgradeTaskTarget.category == BuildingCategories.SCULPTOR_STATUE)
			{
				statueUpgradeActiveTask = upgradeTask;
				break;
			}
		}

		if (statueUpgradeActiveTask == null)
		{
			AddSculptorStatue(_newStatue, true);
			return true;
		}
		else
		{
			string message = string.Empty;
			string messageKey = "FINISH_PREVIOUS_UPGRADE";
			SculptorStatue otherStatue = statueUpgradeActiveTask.GetTarget() as SculptorStatue;

			if (!otherStatue)
				return false;

			message = RebornLocalization.GetAndReplace(messageKey, "[VALUE]", RebornLocalization.Get(_newStatue.nameKey));
			message = message.Replace("[VALUE1]", RebornLocalization.Get(otherStatue.nameKey));

			List<Task<TaskTypes>> taskList = new List<Task<TaskTypes>>(1);
			taskList.Add(statueUpgradeActiveTask);

			// If paid, the new statue is added and the blocking statue task is quick-completed
			// while still active. If declined, the new statue is unloaded. The empty resources
			// array means only the running task has to be paid for.
			GFFBuyHardWindow.Instance.Open(message, (bool _paid) =>
			{
			if (_paid)
			{
				AddSculptorStatue(_newStatue, true);

				if (statueUpgradeActiveTask.status == Status.ACTIVE)
				{
					statueUpgradeActiveTask.ChangeStatus(Status.QUICK_COMPLETED, true);

					int totalPausedCost = GFFBuyHardWindow.Instance.hardButton.FinishOtherTasksCost;

					Building targetStatue = statueUpgradeActiveTask.GetSource() as Building;
					if (targetStatue != null)
					{
						EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, totalPausedCost, EventTracker.ResourcesEventsTypes.SpeedUp,
							targetStatue.GetOriginalPrefabName());

					}
				}
			}
			else
			{
				_newStatue.Unload();
			}
			}, taskList, new ResourcesCollection<ResourceTypes>[0]);

			return false;
		}
	}

	/// <summary>
	/// Callback for new building placement. If paid, AddBuilding upgrades the building to level 0,
	/// stores it in cityData and saves, and a START event is logged. If not paid, the temporary
	/// building is unloaded. tempBuilding is cleared either way.
	/// </summary>
	public void PlaceNewBuildingWithHardCoins(bool _paid, int _hardCoins)
	{
		if (_paid)
		{
			AddBuilding(tempBuilding, true);

			EventTracker.Instance.BuildingActionDDNA(tempBuilding.BuildingData, "buildingLevelUp",
													 EventTracker.ProcessStatus.START, tempBuilding.GetTimeCostInSeconds(0), _hardCoins,
													 tempBuilding.GetLevelCosts(0));
		}
		else
		{
			tempBuilding.Unload();
		}

		tempBuilding = null;
	}

	/// <summary>
	/// With _avoidGridRegister set, the building is only snapped and takes no cells; otherwise
	/// PlaceObjectInGrid registers it on the grid at spawn.
	/// </summary>
	public Building InstantiateBuilding(Building _buildingPrefab, Vector3 _position, bool _avoidGridRegister = false)
	{
		Building result = null;

		result = Instantiate(_buildingPrefab, _position, Quaternion.identity);
		if (_avoidGridRegister)
		{
			GridManager.SnapToGrid(result.transform, new Vector2(result.xSize, result.ySize), 0);
		}
		else
		{
			GridManager.PlaceObjectInGrid(result.transform, new Vector2(result.xSize, result.ySize), 0);
		}

		return result;
	}

	/// <summary>
	/// Matches _buildingName against the prefab object names in availableBuildings and forwards
	/// _isNew as _avoidGridRegister. It returns null when no prefab matches.
	/// </summary>
	public Building InstantiateBuilding(string _buildingName, Vector3 _position, bool _isNew)
	{
		Building buildingPrefab = null;

		foreach (Building building in availableBuildings)
		{
			if (building.name == _buildingName)
			{
				buildingPrefab = building;
				break;
			}
		}

		if (buildingPrefab == null)
		{
			return null;
		}

		return InstantiateBuilding(buildingPrefab, _position, _isNew);
	}

	/// <summary>
	/// For a new building, it upgrades to _lvl, stores the data and saves at the end. It is added
	/// to buildingsInsideCity at most once and gets snow when the snow skin is on. An id already in
	/// cityEntities returns early, which also skips the save.
	/// </summary>
	public void AddBuilding(Building _building, bool _isNew, bool _rightNow = false, int _lvl = 0)
	{
		if (_isNew)
		{
			_building.UpgradeBuilding(_lvl, _rightNow);
			cityData.AddBuilding(_building.GetId(), _building.BuildingData);
		}

		if (!buildingsInsideCity.Contains(_building))
		{
			buildingsInsideCity.Add(_building);
		}

		if (isSnowy)
		{
			SetBuildingSnow(_building);
		}

		// we do not want to rewrite the same entity
		if (cityEntities.ContainsKey(_building.GetId()))
		{
			return;
		}

		if (_building.isHeadQuarter)
		{
			hqEntityId = _building.GetId();
		}

		cityEntities.Add(_building.GetId(), _building);

		if (_isNew)
		{
			SaveGameManager.Instance.SaveGame();
		}
	}

	/// <summary>
	/// Follows the same steps as AddBuilding but calls UpgradeBuilding without arguments and skips
	/// the snow material and the headquarters check.
	/// </summary>
	public void AddSculptorStatue(SculptorStatue _sculptorStatue, bool _isNew)
	{
		if (_isNew)
		{
			_sculptorStatue.UpgradeBuilding();
			cityData.AddBuilding(_sculptorStatue.GetId(), _sculptorStatue.BuildingData);
		}

		if (!buildingsInsideCity.Contains(_sculptorStatue))
		{
			buildingsInsideCity.Add(_sculptorStatue);
		}

		// we do not want to rewrite the same entity
		if (cityEntities.ContainsKey(_sculptorStatue.GetId()))
		{
			return;
		}

		cityEntities.Add(_sculptorStatue.GetId(), _sculptorStatue);

		if (_isNew)
		{
			SaveGameManager.Instance.SaveGame();
		}
	}

	/// <summary>
	/// Arrows appear only for buildings with canMove set; any other call detaches them.
	/// </summary>
	private void AttachBuildingArrows(Building _newBuilding, bool _attach)
	{
		if (_attach && _newBuilding.canMove)
		{
			movingBuildingArrows.Attach(_newBuilding);
		}
		else
		{
			movingBuildingArrows.Detach();
		}
	}

	/// <summary>
	/// Statues whose bonus is not global also show a second grid in their own colour, covering
	/// their area of effect. The extents are truncated to whole cells, so 3.7 becomes 3.
	/// </summary>
	private void AttachBuildingGrid(Building _newBuilding, bool _attach)
	{
		SculptorStatue bAsStatue = _newBuilding as SculptorStatue;

		if (_attach)
		{
			movingBuildingGrid.Attach(_newBuilding.transform, _newBuilding.xSize, _newBuilding.ySize);

			if (bAsStatue != null && !bAsStatue.bonusIsGlobal)
			{
				Vector2 myExtents = bAsStatue.GetIntersectionSize();
				movingStatueGrid.SetOriginalColor(bAsStatue.GetStatueRGBColor());
				movingStatueGrid.Attach(_newBuilding.transform, (int)myExtents.x, (int)myExtents.y);
			}
		}
		else
		{
			movingBuildingGrid.Detach();
			movingStatueGrid.Detach();
		}
	}

	private void AttachObstacleGrid(CityObstacle _obstacle, bool _attach)
	{
		if (_attach)
		{
			movingBuildingGrid.Attach(_obstacle.transform, _obstacle.xSize, _obstacle.ySize);
		}
		else
		{
			movingBuildingGrid.Detach();
		}
	}

	/// <summary>
	/// Casts from the render-texture camera up to 9999 units and returns the transform of the
	/// nearest hit on _mask, or null.
	/// </summary>
	public Transform CastEntityWithMouse(LayerMask _mask)
	{
		Ray ray = cityCameraRT.ScreenPointToRay(Input.mousePosition);

		RaycastHit hit = new RaycastHit();

		if (Physics.Raycast(ray, out hit, 9999, _mask))
		{
			return hit.transform;
		}

		return null;
	}

	public void SelectBuildingManually(Building building)
	{
		Fsm.ChangeState(selectBuildingState, new Hashtable { { "building", building }, { "new", false } });
	}

	/// <summary>
	/// Only leaves the selection when the FSM is actually in the building selection state.
	/// </summary>
	public void UnselectBuilding()
	{
		if (Fsm.GetCurrentState() == selectBuildingState)
		{
			Fsm.ChangeState(idleState);
		}
	}

	/// <summary>
	/// Returns true only when a tap on empty ground sends the FSM to idle. Selecting a building or
	/// an obstacle changes state but still returns false. Input is ignored while windows are open,
	/// input is blocked, or a UI element is selected.
	/// </summary>
	public bool DoSelectionTest(GameObject _currentSelection)
	{
		// true iif there was a new selection
		bool selectionTest = false;

		if ((GFFWindow.GetOpenedWindows() > 0) || BlockInputHelperForWindows.IsBlockingInput())
		{
			return false;
		}

		if (UnityEngine.EventSystems.EventSystem.current != null)
		{
			GameObject currentSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

			// if we have touched a UI element, do not perform tests
			if ((currentSelected != null) && (currentSelected.layer == LayerMask.NameToLayer("UI")))
			{
				return false;
			}
		}

		// if not touching UI, then touch testing
		if (Input.GetMouseButtonUp(0) && !cityCameraBehaviour.ThereWasADrag())
		{
			// select an element if it is not beign selected
			Transform cityElement = CastEntityWithMouse(buildingAndObstaclesSelectionMask);

			// While the tutorial blocks buttons, only a tap on its exception building can go
			// through; taps on empty ground are ignored too.
			if (GameFSM.tutorialHelper.blockingButtons)
			{
				if (cityElement != null)
				{
					Building build = cityElement.GetComponent<Building>();

					if (build == null || build != GameFSM.tutorialHelper.exception)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}

			if (cityElement == null)
			{
				// select nothing, return to idle state
				Fsm.ChangeState(idleState);
				gridProjector.gameObject.SetActive(false);
				selectionTest = true;
			}
			else
			{
				// try select building
				Building building = cityElement.GetComponent<Building>();

				// Buildings that are still being placed cannot be selected this way.
				if ((building != null) && building.IsPlaced())
				{
					Fsm.ChangeState(selectBuildingState, new Hashtable { { "building", building }, { "new", false } });
				}

				// Obstacles are checked after buildings, so a hit carrying both ends in obstacle
				// selection. The obstacle already selected is not selected again, and spectators
				// never select obstacles.
				CityObstacle obstacle = cityElement.GetComponent<CityObstacle>();

				if ((obstacle != null) && (obstacle.gameObject != _currentSelection) && !GameFSM.Instance.isSpectator)
				{
					Fsm.ChangeState(selectObstacleState, new Hashtable { { "obstacle", obstacle }, { "new", false } });
				}
			}
		}

		return selectionTest;
	}

	/// <summary>
	/// Removes the building from the save and the registry, frees its grid cells and can refund its
	/// level 0 costs, plus orbs for statues. Destroy takes effect at the end of the frame, so the
	/// transform stays usable for the grid removal and the particle position below.
	/// </summary>
	public void DeleteBuilding(Building _target, bool _returnResources)
	{
		if (_target != null)
		{
			cityData.RemoveBuilding(_target.GetId());
			cityEntities.Remove(_target.GetId());

			if (_target.gameObject != null)
			{
				Destroy(_target.gameObject);
				GridManager.RemoveObjectFromGrid(_target.transform, new Vector2(_target.xSize, _target.ySize));
			}

			if (_returnResources)
			{
				GFFResourcesCollection[] costs = _target.GetLevelCosts(0);
				foreach (GFFResourcesCollection cost in costs)
				{
					GFFResourcesManager.Instance.TryAdd(cost.type, cost.quantity, _target.transform, false, true, true);
					EventTracker.Instance.AddResource(cost.type, cost.quantity, EventTracker.ResourcesEventsTypes.Construction_Cancel, _target.GetOriginalPrefabName());

				}

				if (_target.category == BuildingCategories.SCULPTOR_STATUE)
				{
					SculptorStatue sculptor = _target as SculptorStatue;
					OrbManager.Instance.Add(sculptor.statueTaskProperty.orbCost);
					EventTracker.Instance.AddOrbs(sculptor.statueTaskProperty.orbCost, EventTracker.ResourcesEventsTypes.Construction_Cancel, _target.GetOriginalPrefabName());
				}
			}

			Fsm.ChangeState(idleState);

			SoundManager.Instance.Play2DSound(defaultDeleteBuilding, SoundManager.SoundMangerAudiomixers.UI);

			if (removeBuildingParticles != null && _target.transform != null)
			{
				ParticleSystemManager.Instance.Play(removeBuildingParticles, _target.transform.position);
			}
		}
	}

	/// <summary>
	/// Fighters are created with the account-wide stat bonus and parented under this object, so
	/// they go away with the city.
	/// </summary>
	private GameObject InstantiateGladiator(FighterData _data)
	{
		Dictionary<StatType, float> accountWideStats = cityData.GetGlobalAccumulatedStatsBonus(exampleFighterStats.fighterStats);

		// instantiate gladiator
		GameObject newGladiatorInstance = FighterManager.Instance.InstantiateFighter(_data, false, accountWideStats, FIGHTER_PREFABS.CITY, FIGHTER_PREFABS.STATS);
		newGladiatorInstance.transform.parent = transform;

		return newGladiatorInstance;
	}

	/// <summary>
	/// Returns null for an id that is already registered. A new fighter is added to the game data,
	/// tracked and saved before its city object is created. OnGladiatorHired fires before
	/// RefreshStats runs.
	/// </summary>
	public CityFighter AddGladiator(FighterData _data, bool _isNew = true)
	{
		// if fighter is already added, return
		if (cityEntities.ContainsKey(_data.id))
		{
			return null;
		}

		// if fighter is new, save automatically
		if (_isNew)
		{
			GameFSM.gameData.AddFighter(_data);
			EventTracker.Instance.AnalyticsData.RegisterFighterLevelUpDate(_data);
			FighterManager.Instance.UpdatePlayerItemsRaritiesForBotsGeneration();
			SaveGameManager.Instance.SaveGame();

			AchievementGladiatorsLevel.OnGladiatorHired(_data);
		}

		CityFighter gladiator = InstantiateGladiator(_data).GetComponent<CityFighter>();
		fighterEntities.Add(gladiator);
		cityEntities.Add(_data.id, gladiator);

		if (OnGladiatorHired != null)
		{
			OnGladiatorHired.Invoke(gladiator);
		}

		gladiator.RefreshStats();

		return gladiator;
	}

	/// <summary>
	/// Shows an error only when there is no infirmary; otherwise the infirmary's CanDoAction
	/// decides the result.
	/// </summary>
	public bool CanHealGladiator(CityFighter _fighter)
	{
		Infirmary infirmary = FindBuilding(UniqueBuildingTypes.INFIRMARY) as Infirmary;

		if (infirmary == null)
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("NEED_INFIRMARY_ERROR"));
		}
		else if (infirmary.CanDoAction(_fighter, "INFIRMARY_BUILDING", true).canDoAction)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// An empty string means a fighter can be hired. Heroes are not counted: with room for 5 and 5
	/// non-hero fighters, the upgrade error key is returned.
	/// </summary>
	public string CanHireFighter()
	{
		string errorKey = string.Empty;
		GladiatorResidence residence = FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE) as GladiatorResidence;

		if (residence == null)
		{
			errorKey = "NEED_GLADIATOR_RESIDENCE_ERROR";
		}
		else if (residence.GetMaxGladiatorsAllowed() <= GetAllGladiators().Count)
		{
			errorKey = "NEED_TO_UPGRADE_GLADIATOR_RESIDENCE_ERROR";
		}

		return errorKey;
	}

	public GFFResourcesCollection[] GetCostToRefreshFightersRoster()
	{
		int cityLevel = CityManager.GetCityLevel() + 1;
		int totalCost = cityLevel * BASE_REFRESH_FIGHTERS_ROSTER_PRICE;

		GFFResourcesCollection cost = new GFFResourcesCollection(ResourceTypes.GOLD, totalCost);

		return new[] {cost};
	}

	/// <summary>
	/// Order matters here. Sale tracking and the gold bar come first, then removal from both
	/// collections and the game data, the optional destroy and the sold event. The fighter is then
	/// taken out of multiplayer event lineups and its thumbnail slot, and the game is saved.
	/// </summary>
	public void SellGladiator(CityFighter _fighter, bool _destroyCityFighter = true)
	{
		FighterData gladiatorData = _fighter.Data;
		GFFResourcesCollection[] prize = FighterManager.Instance.GetFighterPrice(_fighter.Data, true);
		EventTracker.Instance.AddResources(prize, EventTracker.ResourcesEventsTypes.Sell, "Gladiator");

		int goldQuantity = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD, true);
		CityHud.Instance.goldBar.ManualUpdate(goldQuantity, true);

		if (fighterEntities.Contains(_fighter))
		{
			fighterEntities.Remove(_fighter);
		}

		if (cityEntities.ContainsKey(_fighter.GetId()))
		{
			cityEntities.Remove(_fighter.GetId());
		}

		GameFSM.gameData.RemoveFighter(_fighter.Data);

		if (_destroyCityFighter)
		{
			Destroy(_fighter.gameObject);
		}

		if (OnGladiatorSold != null)
		{
			OnGladiatorSold.Invoke(gladiatorData);
		}

		EventTracker.Instance.GladiatorSell(_fighter.Data, prize);



		List<MultiplayerEventData> eventDataList = GameFSM.gameData.SearchFighterFromMultiplayerEvents(_fighter.Data);
		for (int i = 0; i < eventDataList.Count; i++)
		{
			// The loop breaks right after Remove, so the list is never enumerated again after it
			// changes.
			foreach (MultiplayerEventData.FighterEventConfig fec in eventDataList[i].fightersConfig)
			{
				if (fec.fighterId == _fighter.id)
				{
					eventDataList[i].fightersConfig.Remove(fec);
					eventDataList[i].ForceOutdate();
					break;
				}
			}

		}




		FighterManager.Instance.UpdatePlayerItemsRaritiesForBotsGeneration();

		//Thumbnail Cache
		int slotIndex = GameFSM.userSaveGame.GetThumbnailCacheSlotIndex(_fighter.Data);
		ThumbnailManager.Instance.CacheSystem.FreeSlotRemoveFromDiskAndFreeMemory(slotIndex);
		


		SaveGameManager.Instance.SaveGame();
	}

	/// <summary>
	/// Each saved building adds its level plus one. For example, buildings at levels 0, 2 and 4
	/// give 1 + 3 + 5 = 9.
	/// </summary>
	public int CalculateFame()
	{
		int result = 0;

		foreach (KeyValuePair<string, BuildingData> kvp in cityData.buildings)
		{
			result += kvp.Value.level + 1;
		}

		return result;
	}

	public static int GetCityLevel()
	{
		return GetCityLevel(GameFSM.userSaveGame.user.GetXp());
	}

	public static int GetCityLevel(int _exp)
	{
		return GameFSM.Instance.prefabs.cityExperienceModule.GetLevel(_exp);
	}

	public float GetCityLevelProgress()
	{
		return GetCityLevelProgress(GameFSM.userSaveGame.user.GetXp());
	}

	public static float GetCityLevelProgress(int _exp)
	{
		return GameFSM.Instance.prefabs.cityExperienceModule.GetLevelProgress(_exp);
	}

	public static int GetExperienceToLevel(int _level)
	{
		return (int)GameFSM.Instance.prefabs.cityExperienceModule.GetNeededExpToLevelUp(_level);
	}

	public static int GetTotalExperienceToLevel(int _level)
	{
		return (int)GameFSM.Instance.prefabs.cityExperienceModule.GetLevelTotalExp(_level);
	}

	/// <summary>
	/// Returns xp earned inside the current level. For example, 1500 total xp with 1200 needed to
	/// reach the current level gives 300.
	/// </summary>
	public int GetCityXP()
	{
		// getting current level total xp
		int baseXp = GetTotalExperienceToLevel(GetCityLevel());

		// getting total xp of current user
		return GameFSM.userSaveGame.user.GetXp() - baseXp;
	}

	public int GetCityTotalXP()
	{
		// getting total xp of current user
		return GameFSM.userSaveGame.user.GetXp();
	}

	/// <summary>
	/// Reads GameFSM.gameData rather than cityData and returns the level of the first entry whose
	/// prefab is "Headquarters", or 0 when there is none.
	/// </summary>
	public static int GetHqLevel()
	{
		int result = 0;

		foreach (KeyValuePair<string, BuildingData> kvp in GameFSM.gameData.buildings)
		{
			if (kvp.Value.originalPrefab == "Headquarters")
			{
				result = kvp.Value.level;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// The maximum is the number of level entries in the headquarters' build task, or 0 when no
	/// headquarters is registered.
	/// </summary>
	public int GetMaxHqLevel()
	{
		Building headquarters = GetEntity(hqEntityId) as Building;

		if (headquarters != null)
		{
			return headquarters.buildTaskProperty.levels.Length;
		}

		return 0;
	}

	public string GetHQId()
	{
		return hqEntityId;
	}

	/// <summary>
	/// newLevel compares the level at the new xp total with the current level before any xp is
	/// added. For example, if level 3 starts at 1000 xp and the player has 950, adding 100 reports
	/// a new level. The stored level is overridden after AddXp, so later GetCityLevel calls return
	/// the new level.
	/// </summary>
	public void AddXp(int _xp, Transform _source)
	{
		bool newLevel = GetCityLevel(GameFSM.userSaveGame.user.GetXp() + _xp) > GetCityLevel();

		// add experience
		GameFSM.userSaveGame.user.AddXp(_xp, newLevel);

		if (newLevel)
		{
			// change also the city leve if it is a new one
			GameFSM.userSaveGame.user.OverrideLevelOLD(GetCityLevel());
			
			GameFSM.userSaveGame.user.OverrideLevel(GetCityLevel());
		}

		SaveGameManager.Instance.SaveGame();
		
		if (OnAddXp != null)
		{
			OnAddXp.Invoke(_xp, GetCityLevel(), GetCityLevelProgress(), newLevel, _source);
		}
		
		if (newLevel)
		{
			AchievementsManager.Instance.SetCityLevel(GetCityLevel());
		}
	}

	/// <summary>
	/// Returns the dictionary held by cityData itself, so a caller's edits change the saved data.
	/// </summary>
	public Dictionary<string, int> GetResources()
	{
		return cityData.resources;
	}
	
	public Dictionary<string, int> GetOrbs()
	{
		return cityData.orbs;
	}

	/// <summary>
	/// Sums the warehouse capacity for _type across every registered building that has a warehouse.
	/// </summary>
	public int CalculateBuildingsCapacities(ResourceTypes _type)
	{
		int result = 0;

		foreach (KeyValuePair<string, AbstractEntity> kvp in cityEntities)
		{
			Building b = kvp.Value as Building;

			if (b != null)
			{
				Warehouse warehouse = b.GetWarehouse();

				if (warehouse != null)
				{
					result += warehouse.GetCapacity(_type);
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Stores the result of GetAllMaxCapacities in the static cache that GetCityBaseCapacity reads.
	/// </summary>
	private void CacheCapacity()
	{
		Dictionary<string, int> result = new Dictionary<string, int>();

		foreach (ResourceTypes type in System.Enum.GetValues(typeof(ResourceTypes)))
		{
			result.Add(type.ToString(), GetCapacityBonification(type));
		}

		capacityDictionary = GetAllMaxCapacities();
	}

	public static int GetCityBaseCapacity(ResourceTypes _type)
	{
		if (capacityDictionary != null && capacityDictionary.ContainsKey(_type.ToString()))
		{
			return capacityDictionary[_type.ToString()];
		}

		return GFFResourcesManager.Instance.GetMaxCapacity(_type);
	}

	/// <summary>
	/// With _withBonus set, the value from GetCapacityBonification is added to the manager's base
	/// capacity.
	/// </summary>
	public int GetMaxCapacity(ResourceTypes _type, bool _withBonus)
	{
		int baseCapacity = GFFResourcesManager.Instance.GetMaxCapacity(_type);

		if (_withBonus)
		{
			return (baseCapacity + GetCapacityBonification(_type));
		}
		else
		{
			return baseCapacity;
		}
	}

	public int GetCapacityBonification(ResourceTypes _type)
	{
		return 0;
	}

	/// <summary>
	/// Each resource starts at its configured initial capacity, or 0 without options, and gains
	/// every warehouse's capacity. For example, 1000 initial plus warehouses of 500 and 250 gives
	/// 1750.
	/// </summary>
	public Dictionary<string, int> GetAllMaxCapacities()
	{
		Dictionary<string, int> result = new Dictionary<string, int>();

		foreach (ResourceTypes temp in System.Enum.GetValues(typeof(ResourceTypes)))
		{
			string key = temp.ToString();

			if (!result.ContainsKey(key))
			{
				// add base capacity
				ResourcesOptions<ResourceTypes> option = GFFResourcesManager.Instance.GetResourceOption(temp);

				if (option != null)
				{
					result.Add(key, option.initialCapacity);
				}
				else
				{
					result.Add(key, 0);
				}
			}

			result[key] += CalculateBuildingsCapacities(temp);
		}

		return result;
	}

	/// <summary>
	/// Returns the build time modifier of the last CityResidence met in enumeration order, or 0
	/// when there is none.
	/// </summary>
	public float GetResidenceBonification()
	{
		float result = 0;

		foreach (KeyValuePair<string, AbstractEntity> kvp in cityEntities)
		{
			CityResidence residence = kvp.Value.GetComponent<CityResidence>();

			if (residence != null)
			{
				result = residence.GetBuildTimeMod();
			}
		}

		return result;
	}

	public int GetCountBuildingInCity(Building _building)
	{
		int result = 0;

		foreach (KeyValuePair<string, AbstractEntity> kvp in cityEntities)
		{
			Building b = kvp.Value as Building;
			if (b != null && b.GetOriginalPrefabName() == _building.GetOriginalPrefabName())
			{
				result++;
			}
		}

		return result;
	}

	public Building[] GetAvailableBuildings(BuildingCategories _category)
	{
		List<Building> tmp = new List<Building>();

		foreach (Building building in availableBuildings)
		{
			if (building.category == _category)
			{
				tmp.Add(building);
			}
		}

		return tmp.ToArray();
	}

	public Building[] GetAllAvailableBuildings()
	{
		return availableBuildings;
	}

	/// <summary>
	/// Lists buildings whose allowed count rises at _hqLvl compared with the level below; statues
	/// are skipped. For example, a maximum of 1 at level 2 and 2 at level 3 lists that building for
	/// level 3. At level 0 the comparison is against 0.
	/// </summary>
	public Building[] GetUnlockedBuildings(int _hqLvl)
	{
		List<Building> result = new List<Building>();

		foreach (Building building in availableBuildings)
		{
			if(building.category != BuildingCategories.SCULPTOR_STATUE)
			{
			int maxAfterUpgrade = building.buildTaskProperty.GetMaxAllowed(_hqLvl);
			int maxBeforeUpgrade = 0;

			if (_hqLvl > 0)
			{
				maxBeforeUpgrade = building.buildTaskProperty.GetMaxAllowed(_hqLvl - 1);
			}

			int diff = (maxAfterUpgrade - maxBeforeUpgrade);

			if (diff > 0)
			{
				result.Add(building);
			}
			}
		}

		return result.ToArray();
	}

	public List<CityFighter> GetAllFighters()
	{
		return fighterEntities;
	}

	/// <summary>
	/// Gladiators are every fighter whose type is not HERO; GetAllHeros returns the rest.
	/// </summary>
	public List<CityFighter> GetAllGladiators()
	{
		List<CityFighter> result = new List<CityFighter>();

		for (int i = 0; i < fighterEntities.Count; i++)
		{
			if (fighterEntities[i].Data.type != FighterTypes.HERO)
			{
				result.Add(fighterEntities[i]);
			}
		}

		return result;
	}

	public List<CityFighter> GetAllHeros()
	{
		List<CityFighter> result = new List<CityFighter>();

		for (int i = 0; i < fighterEntities.Count; i++)
		{
			if (fighterEntities[i].Data.type == FighterTypes.HERO)
			{
				result.Add(fighterEntities[i]);
			}
		}

		return result;
	}

	/// <summary>
	/// Returns the cached per-hour production. Before the cache exists, it falls back to the
	/// resource's configured initialCapacity.
	/// </summary>
	public static int GetCityBaseProduction(ResourceTypes _resource)
	{
		if (productionDictionary != null && productionDictionary.ContainsKey(_resource.ToString()))
		{
			return productionDictionary[_resource.ToString()];
		}

		return GFFResourcesManager.Instance.GetResourceOption(_resource).initialCapacity;
	}

	/// <summary>
	/// Sums the per-second rates of every production building for _resource and converts them to a
	/// floored hourly amount in the first slot. For example, 0.5/s + 0.25/s gives floor(0.75 *
	/// 3600) = 2700.
	/// </summary>
	private int[] GetBaseProduction(ResourceTypes _resource, bool _withBonus)
	{
		int returnArray = 2;

		// values
		int[] result = new int[returnArray];
		float residenceMod = 0;
		float productionMod = 0;

		foreach (KeyValuePair<string, AbstractEntity> kvp in cityEntities)
		{
			// if is a buidling
			Building building = kvp.Value as Building;

			if (building != null)
			{
				ProductionBuilding production = building.GetProduction();

				// and this is a production building an this is the resource I want to know
				if (production != null && production.resource == _resource)
				{
					productionMod += production.GetProductionRatioInSeconds();
				}
			}
		}

		// calculate x per hour -> use Mathf.FloorInt
		result[0] = Mathf.FloorToInt((productionMod * 3600));
		result[1] = Mathf.FloorToInt(((result[0] * residenceMod) - result[0]));

		// return
		return result;
	}

	/// <summary>
	/// Only the first slot of GetBaseProduction is cached, keyed by the resource name.
	/// </summary>
	public void CacheProduction()
	{
		Dictionary<string, int> production = new Dictionary<string, int>();

		foreach (ResourceTypes type in System.Enum.GetValues(typeof(ResourceTypes)))
		{
			int[] _production = GetBaseProduction(type, false);

			production.Add(type.ToString(), _production[0]); // Base production = _production[0];
			// residence bonification= prod[1];
		}

		productionDictionary = production;
	}

	/// <summary>
	/// Levels past the end of the table use the last entry; for example, with 30 entries, level 40
	/// returns entry 29.
	/// </summary>
	public CityLevelUpRewardsSO.Level GetLevelRewards(int _level)
	{
		if (_level >= levelUpRewards.levels.Length)
		{
			_level = levelUpRewards.levels.Length - 1;
		}

		return levelUpRewards.levels[_level];
	}

	public void ChangeName(string _newName)
	{
		GameFSM.userSaveGame.user.SetUserName(_newName);

		SaveGameManager.Instance.SaveGame();
	}

	/// <summary>
	/// leagueEvent works out the division from fame. If it differs from the stored one, the new
	/// division is saved, the league event data is marked outdated and OnDivisionChange fires with
	/// old and new. The return value is the division from before the check.
	/// </summary>
	public int CheckDivisionChange()
	{
		int userFame = GameFSM.userSaveGame.GetUserInfo().GetFame();
		int userDivision = GameFSM.userSaveGame.GetUserInfo().GetDivision();
		int currentDiv = 0;

		leagueEvent.CheckDivisionChange(userFame, userDivision, out currentDiv);

		if (currentDiv != userDivision)
		{
			GameFSM.userSaveGame.GetUserInfo().SetDivision(currentDiv);

			// recalculate position for leagues
			MultiplayerEventData leagueMD = GameFSM.gameData.SearchMultiplayerEvent(leagueEvent.GetName());

			if (leagueMD != null)
			{
				leagueMD.ForceOutdate();
			}

			if (OnDivisionChange != null)
			{
				OnDivisionChange.Invoke(userDivision, currentDiv);
			}
		}

		return userDivision;
	}

	private bool isCityInitialized = false;
	//used for seasonal events
	private GameObject carnivalInstantiatePrefab;

	/// <summary>
	/// While a carnival event is active and its prerequisites are met, the city prefab is created
	/// once under the placeholder. It is then re-initialized, its transform reset, and it is
	/// toggled off and on every call. When the current event has finished, the prefab is only
	/// hidden.
	/// </summary>
	public void CheckIfThereIsACarnival()
	{
		if (!isCityInitialized)
		{
			return;
		}

		if (LiveEventManager.Instance != null)
		{
			string reason;
			if (LiveEventManager.Instance.ThereIsAnActiveLiveEvent() && LiveEventManager.Instance.currentEvent.ThereIsACanival() &&
			    LiveEventManager.Instance.currentEvent.MeetPrivatePreRequiremenets(out reason))
			{
				if (carnivalInstantiatePrefab == null)
				{
					carnivalInstantiatePrefab = Instantiate(LiveEventManager.Instance.currentEvent.GetCarnival().GetCityPrefab());
					carnivalInstantiatePrefab.transform.SetParent(seasonEventPlaceHolder);
				}

				carnivalInstantiatePrefab.GetComponent<SeasonCityConfigurator>().Initialize();
				carnivalInstantiatePrefab.transform.localPosition = new Vector3(0, 0, 0);
				carnivalInstantiatePrefab.transform.localScale = new Vector3(1, 1, 1);
				carnivalInstantiatePrefab.transform.localRotation =
					new Quaternion(seasonEventPlaceHolder.rotation.x, seasonEventPlaceHolder.rotation.y, seasonEventPlaceHolder.rotation.z, seasonEventPlaceHolder.rotation.w);
				carnivalInstantiatePrefab.gameObject
				.SetActive(false); // forces the start methods so new models can be instantiated and initialized
				carnivalInstantiatePrefab.gameObject
				.SetActive(true);
			}
			else
			{
				if (LiveEventManager.Instance.currentEvent != null &&
				    LiveEventManager.Instance.currentEvent.HasFinished())
				{
					if (carnivalInstantiatePrefab != null)
					{
						carnivalInstantiatePrefab.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Fixed rewards are always registered. Random rewards are added only when the level defines a
	/// non-empty array, using the level's lootMetaLevel. Both values of storeInGiftRewards store
	/// the result in pending rewards; the flag only sets isAGift.
	/// </summary>
	public RewardsRegistry GenerateCityLevelUpRewards(int _level, bool storeInGiftRewards)
	{
		RewardsRegistry rewards = new RewardsRegistry();
		rewards.isAGift = storeInGiftRewards;
		CityLevelUpRewardsSO.Level rewardsPerLevel = Instance.GetLevelRewards(_level);

		//REGISTER FIXED REWARDS
		RewardCollection[] tempRewardColl = rewardsPerLevel.fixedRewards.array;
		rewards.RegisterFixedRewardsHelper(tempRewardColl);

		//REGISTER RANDOM REWARDS
		//avoid weird errors...
		if (rewardsPerLevel.randomRewards != null && rewardsPerLevel.randomRewards.array != null && rewardsPerLevel.randomRewards.array.Length > 0)
		{
			RandomReward[] r = rewardsPerLevel.randomRewards.array;
			int lootMetaLevel = rewardsPerLevel.lootMetaLevel;
			rewards.RegisterRandomRewardsHelper(r, lootMetaLevel);
		}

		//STORE REWARDS
		if (storeInGiftRewards)
		{
			rewards.StoreInPendingRewards();
		}
		else
		{
			rewards.StoreInPendingRewards();
		}

		return rewards;
	}

	

	/// <summary>
	/// Uses the exact-type lookup, so only entities whose runtime type is SculptorStatue are
	/// refreshed.
	/// </summary>
	public void RefreshAllStatues()
	{
		List<SculptorStatue> statues = GetEntitiesOfType<SculptorStatue>();
		foreach (var statue in statues)
		{
			RefreshStatue(statue);
		}
	}

	public void RefreshStatue(SculptorStatue _sculptorStatue)
	{
		_sculptorStatue.RefreshBonus();
	}

	public List<EquipableItemData> GetAvaiableItems()
	{
		return cityData.armory.GetAllItems();
	}

	/// <summary>
	/// A null obstacle is ignored. A normal removal plays effects, charges the obstacle cost,
	/// grants its resource, logs either the cost or _hardCoins when it is non-zero, goes idle and
	/// uploads a soft save. Every removal frees the grid cells, marks the obstacle removed in
	/// cityData and destroys it.
	/// </summary>
	public void RemoveObstacle(CityObstacle _obstacle, int _hardCoins, bool _silently = false)
	{
		if (_obstacle == null)
		{
			return;
		}

		if (!_silently)
		{
			GameObject temp;
			if (removeObstacleParticles != null)
			{
				temp = GameObject.Instantiate(removeObstacleParticles);
				temp.transform.position = _obstacle.transform.position;
				// The particle object is destroyed after the constant start lifetime of its
				// ParticleSystem, so the prefab must carry one.
				Destroy(temp, temp.GetComponent<ParticleSystem>().main.startLifetime.constant);
				SoundManager.Instance.Play2DSound(removeObstacleSound, SoundManager.SoundMangerAudiomixers.UI);
			}

			GFFResourcesCollection cost = _obstacle.cost;
			GFFResourcesManager.Instance.TrySubstract(cost, transform);
			GFFResourcesManager.Instance.TryAdd(_obstacle.resource.type, _obstacle.resource.quantity, _obstacle.transform, false, true, true);
			if (_hardCoins == 0)
			{
				EventTracker.Instance.RemoveResource(cost.type, cost.quantity, EventTracker.ResourcesEventsTypes.City, "RemoveObstacle");
			}
			else
			{
				EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, _hardCoins, EventTracker.ResourcesEventsTypes.City, "RemoveObstacle");

			}
			EventTracker.Instance.AddResource(_obstacle.resource.type, _obstacle.resource.quantity, EventTracker.ResourcesEventsTypes.City, "RemoveObstacle");
			Fsm.ChangeState(idleState);
		}

		GridManager.RemoveObjectFromGrid(_obstacle.transform, new Vector2(_obstacle.xSize, _obstacle.ySize));
		cityData.RemoveObstacle(_obstacle.GetId());
		Destroy(_obstacle.gameObject);

		if (!_silently)
		{
			SaveGameManager.Instance.SaveGameSoftWithUpload("Remove Obstacle");
		}
	}

	/// <summary>
	/// Every object tagged CityObstacle must have a BoxCollider. MovingState turns them off on
	/// Enter and back on in Exit.
	/// </summary>
	public void ToggleObstaclesColliders(bool _toggle)
	{
		foreach (GameObject obstacle in GameObject.FindGameObjectsWithTag("CityObstacle"))
		{
			obstacle.GetComponent<BoxCollider>().enabled = _toggle;
		}
	}

	private void HandleOnTaskAdded(Task<TaskTypes> _task)
	{
		SaveGameManager.Instance.SaveGame();
	}

	/// <summary>
	/// Only completed UPGRADE tasks that target a Building refresh the production and capacity
	/// caches and the statue bonuses. A headquarters level-up also updates every leaderboard score.
	/// </summary>
	private void HandleOnTaskComplete(Task<TaskTypes> _task)
	{
		if (_task.type == TaskTypes.UPGRADE)
		{
			Building c = _task.GetTarget() as Building;

			if (c == null)
			{
				return;
			}

			CacheProduction();
			CacheCapacity();
			RefreshAllStatues();

			if (OnBuildingLevelUp != null)
			{
				OnBuildingLevelUp.Invoke(c);
			}

			if (c.isHeadQuarter)
			{
				MultiplayerEventsController.Instance.UpdateAllLeaderboardsScores(MultiplayerEvent.LeaderboardUptdateTrigger.HQ_LEVEL_UP);
			}
		}
	}

	/// <summary>
	/// Starts the automatic windows and logs the resource status, then runs IntegrityCheck on every
	/// building loaded from the save.
	/// </summary>
	void GameFSM_SceneInitialized(UserInfo _userInfo)
	{
		LaunchAutomaticWindows();

		EventTracker.Instance.ResourceStatus();

		for (int i = 0; i < buildingListForItegrityCheck.Count; i++)
		{
			buildingListForItegrityCheck[i].IntegrityCheck();
		}
	}

	/// <summary>
	/// Both scene initialization and online initialization call this. Stopping the running
	/// coroutine first means only one windows chain runs at a time; spectators get none.
	/// </summary>
	private void LaunchAutomaticWindows()
	{
		// if is a spectator, no automatic windows
		if (GameFSM.Instance.isSpectator)
		{
			return;
		}

		if (autoWindowsCoroutine != null)
		{
			StopCoroutine(autoWindowsCoroutine);
		}

		autoWindowsCoroutine = StartCoroutine(CheckForAutomaticWindowsCoroutine());
	}

	void OnOnlineInitializedHanler()
	{
		LaunchAutomaticWindows();
	}

	void OnNewAutomaticallyShowedMessage(OnlineMessage _message)
	{
		CityHud.Instance.OpenOnlineMessage(_message);
	}

	/// <summary>
	/// A JOIN or CREATE clan message reloads the player's clan. Clan wars are initialized only for
	/// a successful JOIN done by the current member. Any exception while reading the message is
	/// caught and ignored.
	/// </summary>
	void OnOnlineMessageReceive(OnlineMessage _message)
	{
		// check for clan message
		if (_message.messageType == OnlineMessageType.TYPE_CLAN_ACTION)
		{
			try
			{
				OnlineMessageClanAction clanMessage = GFFSerializator<OnlineMessageClanAction>.Deserialize(_message.body, Newtonsoft.Json.TypeNameHandling.None);

				if (clanMessage.actionType == OnlineMessageClanAction.ActionType.JOIN ||
				    clanMessage.actionType == OnlineMessageClanAction.ActionType.CREATE)
				{
					Clan.GetMyClan((succes) =>
					{
						// when a clan is joined, all messages are requested
						if (succes && clanMessage.actionType == OnlineMessageClanAction.ActionType.JOIN && Clan.CurrentMember != null &&
						    clanMessage.clanMemberDoAction == Clan.CurrentMember.name)
						{
							ClanWarsManager.Instance.Initialize();
						}
					});
				}
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Does nothing when the banner is unchanged. Otherwise it stores the new banner in
	/// GameFSM.gameData, saves, then recaptures it.
	/// </summary>
	public void SetBannerBase64(string bannerBase64)
	{
		if (GameFSM.gameData.bannerBase64 != bannerBase64)
		{
			GameFSM.gameData.bannerBase64 = bannerBase64;



			//Write local
			SaveGameManager.Instance.SaveGame();


			

			SetCaptureData(bannerBase64);
		}
	}

	public void SetCaptureData(string bannerBase64) 
	{
		captureInstance.SetDataAndCapture(bannerBase64);
	}

	private CitySkin citySkin;

	/// <summary>
	/// An existing skin with a different object name is destroyed first, and a missing skin is
	/// loaded from "CitySkins/" plus the name. The skin's texture and materials are then copied
	/// into the swap groups, up to the shorter of the two arrays.
	/// </summary>
	private void SetSkin(string skinName)
	{
		//Destroy

		if (citySkin != null && citySkin.name != skinName)
		{
			Destroy(citySkin.gameObject);
			citySkin = null;
		}
		//Instantiate

		if (citySkin == null)
		{
			var resource = Resources.Load("CitySkins/"+skinName);

			if(resource!=null)
			{
				var skin = Instantiate(resource, this.transform) as GameObject;
				citySkin = skin.GetComponent<CitySkin>();
			}

		}


		//Retexture
		if (citySkin != null)
		{
			this.snowBuildingTexture = this.citySkin.texture1;
			for (int i = 0; i < snowSwapGroups.Length; i++)
			{
				if (i < citySkin.snowSwapGroups.Length)
				{
					var swapGroup = this.snowSwapGroups[i];
					var newSwapGroup = citySkin.snowSwapGroups[i];

					swapGroup.defaultMaterial = newSwapGroup.defaultMaterial;
					swapGroup.defaultMaterial2 = newSwapGroup.defaultMaterial2;
					swapGroup.defaultMaterial3 = newSwapGroup.defaultMaterial3;

					swapGroup.swapMaterial = newSwapGroup.swapMaterial;
					swapGroup.swapMaterial2 = newSwapGroup.swapMaterial2;
					swapGroup.swapMaterial3 = newSwapGroup.swapMaterial3;

					this.snowSwapGroups[i] = swapGroup;

				}
			}
		}
	}

	private bool isSandy;

	/// <summary>
	/// SetState runs when turning sand on, or when the state actually changes. Turning it off while
	/// it is already off does nothing to the groups.
	/// </summary>
	public void SetSandy(bool state = true)
	{
		bool forceSwap = false;
		if (isSandy != state)
		{
			forceSwap = true;
		}

		isSandy = state;
		if (isSandy)
		{
			
			SetSkin("CitySkinSand");
		}

		if (snowSwapGroups != null)
		{
			if (isSandy || forceSwap)
			{
				for (int i = 0; i < snowSwapGroups.Length; ++i)
				{
					snowSwapGroups[i].SetState(state);
				}
			}
		}
	}

	private bool isDebugShader;
	private bool isSnowy;

	/// <summary>
	/// Always resets every building's materials to match isSnowy. Swap groups follow the same rule
	/// as SetSandy. The "Christmas_Decoration" resource is loaded once and later only shown or
	/// hidden.
	/// </summary>
	public void SetSnowy(bool state = true)
	{
		bool forceSwap = false;
		if (isSnowy != state)
		{
			isSnowy = state;
			forceSwap = true;
		}

		isDebugShader = false;

		if (isSnowy)
		{
			SetSkin("CitySkinSnow");
		}

		if (buildingsInsideCity != null)
		{
			for (int i = 0; i < buildingsInsideCity.Count; ++i)
			{
				SetBuildingSnow(buildingsInsideCity[i], isSnowy);
			}
		}


		if (snowSwapGroups != null)
		{
			if (isSnowy || forceSwap)
			{
				for (int i = 0; i < snowSwapGroups.Length; ++i)
				{
					snowSwapGroups[i].SetState(state);
				}
			}
		}
		

		if (state)
		{
			if (snowDecorations == null)
			{
				UnityEngine.Object resource = Resources.Load("Christmas_Decoration");

				if (resource != null)
				{
					snowDecorations = Instantiate(resource) as GameObject;
				}
			}
			else
			{
				snowDecorations.SetActive(true);
			}
		}
		else if (snowDecorations != null)
		{
			snowDecorations.SetActive(false);
		}
	}

	private void SetBuildingSnow(Building building, bool addSnow = true)
	{
		// Check that it is a valid building (or something, we have even a special flag for this).

		if (building == null || building.name.Contains("Spin_Christmas"))
		{
			return;
		}

		Renderer[] objRenderer =
			building.gameObject.GetComponentsInChildren<Renderer>(true);

		for (int i = 0; i < objRenderer.Length; i++)
		{
			// Reading Renderer.material gives each renderer its own material instance. Only
			// renderers using the default or debug shader (adding snow), or the snow or debug
			// shader (removing it), get a new material that keeps the main texture.
			Shader currentShader = objRenderer[i].material.shader;

			if (addSnow)
			{
				// WARNING. Shader must be properly initialized at BUILDINGS.
				if (currentShader == defaultBuildingShader || currentShader == debugBuildingShader)
				{
					Material newMat =
						new Material(snowBuildingShader);

					newMat.SetTexture("_MainTex",
						objRenderer[i].material.
							mainTexture);

					newMat.SetTexture("_SnowTex",
						snowBuildingTexture);
					// The snow texture is tiled 5 by 5 over the building texture.
					newMat.SetTextureScale(
						"_SnowTex",
						new Vector2(5, 5));

					objRenderer[i].material =
						newMat;
				}
			}
			else
			{
				// WARNING. Shader must be properly initialized at BUILDINGS.
				if (currentShader == snowBuildingShader || currentShader == debugBuildingShader)
				{
					Material newMat =
						new Material(defaultBuildingShader);

					newMat.SetTexture("_MainTex",
						objRenderer[i].material.
							mainTexture);

					objRenderer[i].material =
						newMat;
				}
			}
		}
	}

	public void OnBuildingInstantiated(Building building)
	{
		//default
		if (isSnowy)
		{
			SetBuildingSnow(building);
		}
	}

	private GameObject snowDecorations;

	/// <summary>
	/// Both skins are first reset to off; summer takes precedence over the Christmas skin when both
	/// are enabled. The argument is not used, so the method can also serve as the authentication
	/// handler.
	/// </summary>
	public void SetTerrainDependsOnLiveData(string userId = null)
	{
		//default
		SetSnowy(false);
		SetSandy(false);
		
		if(GameFSM.liveData.summerSkinEnabled)
		{
			SetSandy(true);
		}
		else if (GameFSM.liveData.christmasSkinEnabled)
		{
			SetSnowy(true);
		}
	}

	/// <summary>
	/// Base for every city state: Init caches the owning CityManager and its camera, which the
	/// derived states use in Enter, Update and Exit.
	/// </summary>
	[System.Serializable]
	public class CommonCityState : FSM.FSMState
	{
		protected CityManager myOwner;
		protected CameraBehaviour cityCameraBehaviour;

		public override void Init()
		{
			base.Init();
			myOwner = owner as CityManager;
			cityCameraBehaviour = myOwner.cityCameraBehaviour;
		}
	}

	/// <summary>
	/// Hides the grid projector and pushes GFFUIFloat.NextClick a quarter second ahead. On every
	/// frame it runs the selection test with nothing selected.
	/// </summary>
	[System.Serializable]
	public class IdleState : CommonCityState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			GFFUIFloat.NextClick = Time.unscaledTime + 0.25f;
			myOwner.gridProjector.gameObject.SetActive(false);
		}

		public override void Update()
		{
			base.Update();
			myOwner.DoSelectionTest(null);
		}
	}

	/// <summary>
	/// Enter marks the building selected; the select sound plays only when OnSelectedBuilding has
	/// listeners. For non-spectators it collects production, or reports full warehouses, and
	/// attaches the arrows and grid. Exit raises OnUnselectedBuilding, telling listeners whether
	/// the next state is moving.
	/// </summary>
	[System.Serializable]
	public class SelectBuilding : CommonCityState
	{
		public Building SelectedBuilding { get; private set; }

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			Building building = _parameters["building"] as Building;

			SelectedBuilding = building;
			SelectedBuilding.ToggleSelected(true);

			if (myOwner.OnSelectedBuilding != null)
			{
				myOwner.OnSelectedBuilding.Invoke(SelectedBuilding);
				SoundManager.Instance.Play2DSound(building.selectedSound, SoundManager.SoundMangerAudiomixers.UI);
			}

			if (!GameFSM.Instance.isSpectator)
			{
				ProductionBuilding production = building.GetProduction();

				if (production != null && !production.AreWarehousesFilled())
				{
					production.CollectResources("Building Selected");
				}
				else if (production != null && production.AreWarehousesFilled())
				{
					string resourceName = RebornLocalization.Get("_" + production.resource);
					string message = RebornLocalization.Get("WAREHOUSE_FILLED_ERROR", resourceName);
					ErrorMessageManager.Instance.ShowError(message);
				}

				myOwner.AttachBuildingArrows(SelectedBuilding, true);
				myOwner.AttachBuildingGrid(SelectedBuilding, true);
			}
		}

		/// <summary>
		/// Goes idle when the building or camera is gone and pauses while windows are open. Camera
		/// drag is turned off while the pointer is over the building. Once the building starts
		/// moving, its cells are freed so it cannot collide with itself, and the FSM switches to
		/// moving.
		/// </summary>
		public override void Update()
		{
			base.Update();

			if (!GameFSM.Instance.isSpectator)
			{
				if (SelectedBuilding == null || myOwner.cityCameraBehaviour == null)
				{
					ChangeState(myOwner.idleState, null);
					return;
				}

				bool mouseOver = SelectedBuilding.IsMouseOver();
				bool windowsOpened = GFFWindow.GetOpenedWindows() > 0;

				if (windowsOpened)
				{
					return;
				}

				if (mouseOver)
				{
					myOwner.cityCameraBehaviour.ToggleDrag(false);
				}
				else
				{
					myOwner.cityCameraBehaviour.ToggleDrag(true);
				}

				if (SelectedBuilding.IsMoving())
				{
					if (GameFSM.tutorialHelper.blockingButtons)
					{
						return;
					}

					myOwner.GridManager.RemoveObjectFromGrid(SelectedBuilding.transform, new Vector2(SelectedBuilding.xSize, SelectedBuilding.ySize));
					ChangeState(myOwner.movingState, new Hashtable { { "building", SelectedBuilding } });
					return;
				}
			}

			myOwner.DoSelectionTest(SelectedBuilding.gameObject);
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);

			if (CityManager.Instance.OnUnselectedBuilding != null)
			{
				CityManager.Instance.OnUnselectedBuilding.Invoke(SelectedBuilding, _nextState == myOwner.movingState);
			}

			myOwner.AttachBuildingArrows(null, false);
			myOwner.AttachBuildingGrid(null, false);
			SelectedBuilding.ToggleSelected(false);
		}
	}

	/// <summary>
	/// Drives drag placement for both new and existing buildings. Exit decides the outcome, so
	/// OkButtonClicked and NoButtonClicked only record that a button was used before changing
	/// state.
	/// </summary>
	[System.Serializable]
	public class MovingState : CommonCityState
	{
		public LayerMask floorMask;
		public AudioClip okSound;
		public AudioClip errorSound;
		public AudioClip movedSound;
		public Color canBuyColor;
		public Color cantBuyColor;

		private Vector3 oldPosition;
		private bool buttonTouched;
		private bool isStatue;

		public Building SelectedBuilding { get; private set; }

		/// <summary>
		/// If the starting spot collides, PlaceObjectInGrid looks for a free spot and the camera
		/// follows the building there. Obstacle colliders are disabled while moving.
		/// </summary>
		public override void Enter(Hashtable _parameters)
		{
			buttonTouched = false;
			base.Enter(_parameters);
			Building building = _parameters["building"] as Building;

			SelectedBuilding = building;
			isStatue = (SelectedBuilding as SculptorStatue) != null;
			oldPosition = SelectedBuilding.transform.position;

			myOwner.AttachBuildingArrows(SelectedBuilding, true);
			myOwner.AttachBuildingGrid(SelectedBuilding, true);

			if (!CanBePlacedTest(SelectedBuilding))
			{
				Vector2 size = new Vector2(SelectedBuilding.xSize, SelectedBuilding.ySize);
				myOwner.GridManager.PlaceObjectInGrid(SelectedBuilding.transform, size, 0, false);
				MoveCameraIfPlacedOutisde(SelectedBuilding, false);
			}

			myOwner.gridProjector.gameObject.SetActive(true);
			myOwner.ToggleObstaclesColliders(false);
		}

		/// <summary>
		/// While the button is held on a moving building, the floor hit is snapped to the grid; a
		/// change of cell plays a sound, retests the spot and refreshes a moved statue. On release,
		/// a new building gets the confirm buttons, with OK only on a valid spot. An existing
		/// building tapped without a drag on an invalid spot returns to its saved position.
		/// </summary>
		public override void Update()
		{
			base.Update();

			if (Input.GetMouseButton(0))
			{
				if (GameFSM.tutorialHelper.blockingButtons)
				{
					return;
				}

				if (UnityEngine.EventSystems.EventSystem.current != null)
				{
					GameObject currentSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

					// if we have touched a UI element, do not move
					if ((currentSelected != null) && (currentSelected.layer == LayerMask.NameToLayer("UI")))
					{
						return;
					}
				}

				if (SelectedBuilding.IsMoving())
				{
					myOwner.cityCameraBehaviour.ToggleCamera(false);
					myOwner.cityCameraBehaviour.FollowOnBorders = true;
					CityHud.Instance.placeBuildingsButtons.Close();

					Ray ray = myOwner.cityCameraRT.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit = new RaycastHit();

					if (Physics.Raycast(ray, out hit, 9999, floorMask))
					{
						SelectedBuilding.transform.position = hit.point;
						myOwner.GridManager.SnapToGrid(SelectedBuilding.transform, new Vector2(SelectedBuilding.xSize, SelectedBuilding.ySize), 0);

						if (SelectedBuilding.transform.position != oldPosition)
						{
							SoundManager.Instance.Play2DSound(movedSound, Random.Range(0.9f, 1.1f), SoundManager.SoundMangerAudiomixers.UI);
							CanBePlacedTest(SelectedBuilding);

							if (isStatue)
							{
								myOwner.RefreshStatue(SelectedBuilding as SculptorStatue);
							}
						}
					}

					oldPosition = SelectedBuilding.transform.position;
				}
				else
				{
					myOwner.cityCameraBehaviour.ToggleCamera(true);
					myOwner.cityCameraBehaviour.FollowOnBorders = false;
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				if (SelectedBuilding != null && !SelectedBuilding.IsPlaced())
				{
					if (CanBePlacedTest(SelectedBuilding))
					{
						CityHud.Instance.placeBuildingsButtons.Setup(SelectedBuilding, OkButtonClicked, NoButtonClicked);
					}
					else
					{
						CityHud.Instance.placeBuildingsButtons.Setup(SelectedBuilding, null, NoButtonClicked);
					}
				}
				else if (!cityCameraBehaviour.ThereWasADrag())
				{
					if (!CanBePlacedTest(SelectedBuilding))
					{
						SoundManager.Instance.Play2DSound(errorSound, SoundManager.SoundMangerAudiomixers.UI);
						ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("INVALID_BUILDING_POSITION"));

						SelectedBuilding.transform.position = SelectedBuilding.GetSavedPosition();
						SelectedBuilding.SaveCurrentPosition();
						MoveCameraIfPlacedOutisde(SelectedBuilding, true);

						ChangeState(myOwner.selectBuildingState, new Hashtable { { "building", SelectedBuilding }, { "new", false } });
					}
					else
					{
						myOwner.DoSelectionTest(SelectedBuilding.gameObject);
					}
				}

				myOwner.cityCameraBehaviour.ToggleCamera(true);
				myOwner.cityCameraBehaviour.FollowOnBorders = false;
			}
		}

		/// <summary>
		/// A new building left without either button is removed. Otherwise the building is
		/// registered on the grid: a new one goes to PlaceNewBuildingIfMoney and an existing one
		/// saves its position. If registration fails, an error is shown.
		/// </summary>
		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);

			myOwner.cityCameraBehaviour.ToggleCamera(true);
			myOwner.cityCameraBehaviour.FollowOnBorders = false;
			myOwner.AttachBuildingArrows(null, false);
			myOwner.AttachBuildingGrid(null, false);
			myOwner.ToggleObstaclesColliders(true);

			if (!buttonTouched && !SelectedBuilding.IsPlaced())
			{
				RemoveBuilding();
				CityHud.Instance.placeBuildingsButtons.Close();
			}

			if (SelectedBuilding == null)
			{
				return;
			}

			bool placed = myOwner.GridManager.PlaceObjectInGrid(SelectedBuilding.transform, new Vector2(SelectedBuilding.xSize, SelectedBuilding.ySize), 0, true);

			if (placed)
			{
				if (!SelectedBuilding.IsPlaced())
				{
					myOwner.PlaceNewBuildingIfMoney(SelectedBuilding);
					SoundManager.Instance.Play2DSound(okSound, SoundManager.SoundMangerAudiomixers.UI);
				}
				else
				{
					SelectedBuilding.SaveCurrentPosition();
					SoundManager.Instance.Play2DSound(okSound, SoundManager.SoundMangerAudiomixers.UI);
				}

				myOwner.RefreshAllStatues();
				SaveGameManager.Instance.SaveGameSoftWithUpload("Moving Building");
			}
			else
			{
				myOwner.movingBuildingGrid.SetAvailablePlace(false, false);
				myOwner.movingStatueGrid.SetAvailablePlace(false, false);
				SoundManager.Instance.Play2DSound(errorSound, SoundManager.SoundMangerAudiomixers.UI);
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("INVALID_BUILDING_POSITION"));
			}
		}

		/// <summary>
		/// Also colours both grid overlays, so every test updates what the player sees.
		/// </summary>
		private bool CanBePlacedTest(Building _building)
		{
			bool canBePlaced = !myOwner.GridManager.CheckIntersection(_building.transform, new Vector2(_building.xSize, _building.ySize));
			myOwner.movingBuildingGrid.SetAvailablePlace(canBePlaced, false);
			myOwner.movingStatueGrid.SetAvailablePlace(canBePlaced, false);

			return canBePlaced;
		}

		private void MoveCameraIfPlacedOutisde(Building _building, bool _inmediate)
		{
			if (_inmediate)
			{
				myOwner.cityCameraBehaviour.GoTo(SelectedBuilding.transform.position, 0.5f, false, 1f);
			}
			else
			{
				myOwner.cityCameraBehaviour.GoTo(SelectedBuilding.transform.position, 0.5f, true, 0.5f);
			}
		}

		public void OkButtonClicked()
		{
			buttonTouched = true;
			ChangeState(myOwner.idleState, null);
		}

		public void NoButtonClicked()
		{
			buttonTouched = true;
			SoundManager.Instance.Play2DSound(errorSound, SoundManager.SoundMangerAudiomixers.UI);
			RemoveBuilding();
			ChangeState(myOwner.idleState, null);
		}

		/// <summary>
		/// Clears SelectedBuilding after unloading it, which makes Exit return before registering
		/// anything on the grid.
		/// </summary>
		private void RemoveBuilding()
		{
			if (myOwner.removeBuildingParticles != null)
			{
				ParticleSystemManager.Instance.Play(myOwner.removeBuildingParticles, SelectedBuilding.transform.position);
			}

			CityHud.Instance.placeBuildingsButtons.Close();
			myOwner.AttachBuildingGrid(null, false);
			SelectedBuilding.Unload();
			SelectedBuilding = null;
		}
	}

	[System.Serializable]
	public class SelectingObstacle : CommonCityState
	{
		public CityObstacle currentObstacle { get; private set; }

		/// <summary>
		/// An obstacle already removed in the game data sends the FSM straight back to idle;
		/// otherwise it animates, shows its grid and raises OnSelectedObstacle.
		/// </summary>
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			CityObstacle obstacle = _parameters["obstacle"] as CityObstacle;

			currentObstacle = obstacle;

			if (GameFSM.gameData.IsObstacleRemoved(currentObstacle.GetId()))
			{
				ChangeState(myOwner.idleState, null);
			}
			else
			{
				currentObstacle.SelectionAnimation();
				myOwner.AttachObstacleGrid(currentObstacle, true);

				if (myOwner.OnSelectedObstacle != null)
				{
					myOwner.OnSelectedObstacle.Invoke(currentObstacle);
				}
			}
		}

		public override void Update()
		{
			base.Update();

			if (currentObstacle != null)
			{
				myOwner.DoSelectionTest(currentObstacle.gameObject);
			}
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			myOwner.AttachObstacleGrid(currentObstacle, false);

			if (myOwner.OnUnselectedObstacle != null)
			{
				myOwner.OnUnselectedObstacle.Invoke(currentObstacle);
			}
		}
	}

	/// <summary>
	/// Has no behaviour of its own, but Awake registers it so other code can switch the city into
	/// it.
	/// </summary>
	[System.Serializable]
	public class MiniGameState : CommonCityState
	{
	}
}
