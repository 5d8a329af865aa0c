/*
 * Drives the persistent world-map object. A singleton MapManager survives scene loads and shows
 * its root only in the WorldMap scene. Its Initialize creates a finite-state machine, or on later
 * calls re-initializes and restarts it. The idle state steps through a fixed progress enum and
 * hands control to one state per step: consuming the last played challenge, unlocking paths with
 * campaign missions and chests, presenting a boss, generating challenges, and placing
 * single-player events. The states shown here return to idle when they finish. They share the
 * paths array and campaign progress in GameFSM.gameData, and the path isUnlocked flags set during
 * path unlocking decide which paths the later steps touch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Responses;
using System;
using DG.Tweening;

public class MapManager : MonoBehaviour
{
    #region SerializedFields

    /// <summary>
    /// Campaign key used for progress lookups throughout this class; a few calls pass the same text
    /// as a literal.
    /// </summary>
    public static readonly string DEFAULT_CAMPAIGN_ID = "Default";

    /// <summary>
    /// Started through the SoundManager on every Initialize call.
    /// </summary>
    public AudioClip music;

    /// <summary>
    /// Paths in array order. Most loops here walk them from index 0 and stop at the first path
    /// whose isUnlocked flag is false, so unlocked paths are treated as a prefix of this array.
    /// </summary>
    public MissionPath[] paths;
    
    public AbstractMissionButton randomMissionsPrefab;
    public int hoursToGenerateRandomMissions = 3;
    public int secondsToOutdateHardChallenges;
    public int secondsToOutdateEpicChallenges;
    public int[] randomMissionCount;

    /// <summary>
    /// Targets shown by the HUD progress bars: normal wins toward hard, and hard wins toward epic.
    /// The consume-last-challenge state passes them to the bars' Initialize.
    /// </summary>
    public int normalChallengesToUnlockHard = 3;
    public int hardChallengesToUnlockEpic = 4;

    #region FSM

    public Tutorial tutorial;
    public ScreenResolutionChanger screenResolutionChanger;
    public MapManagerIdleState idleState;
    public MapManagerGenerateAndUnlockPathsState generateAndUnlockPathsState;
    public MapManagerGenerateBossesState showBossState;
    public MapManagerConsumeLastChallengeState consumeLastChallengeState;
    public MapManagerGenerateChallengeState generateNormalChallenges;
    public MapManagerGenerateChallengeState generateHardChallenges;
    public MapManagerGenerateChallengeState generateEpicChallenges;
    public MapManagerGenerateSinglePlayerEventState generateSinglePlayerEvents;

    #endregion
    #endregion

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, only by the instance that owns it.
    /// </summary>
    public static MapManager Instance { get; private set; }

    /// <summary>
    /// Button of the next campaign mission to play, or of the last played mission when none
    /// follows; assigned while campaign missions are created.
    /// </summary>
    public AbstractMissionButton LastCampaignMission3DButton { get; private set; }

    /// <summary>
    /// Caravan upgrade button currently on the map. It is replaced while paths are unlocked and
    /// destroyed once the caravan level equals the last path's availableAtCaravanDistance.
    /// </summary>
    public CaravanUpgradeButton Caravan3DButton { get; private set; }

    public FSM Fsm { get; private set; }

    /// <summary>
    /// Makes Initialize create the FSM and register its states only once; later calls re-initialize
    /// the existing states instead.
    /// </summary>
    private bool isSetup = false;

	#region MonoBehaviour

	/// <summary>
	/// Keeps the first MapManager alive across scene loads by marking its whole root object. Any
	/// later copy destroys its own root and returns before creating another resolution changer, so
	/// only the kept instance creates a ScreenResolutionChanger for the main camera.
	/// </summary>
	public void Awake()
	{
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(transform.root.gameObject);
        }
        else if (Instance != this)
        {
            Destroy(transform.root.gameObject);
            return;
        }
        
        ScreenResolutionChanger changer = Instantiate(screenResolutionChanger);
        changer.Initialize(Camera.main, QualitySettingsConfigurator.Instance.resolutionMultiplier);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Activates the root only while the active scene is named "WorldMap" and deactivates it in any
    /// other scene. The scene is read from the SceneManager rather than from the index argument.
    /// </summary>
    public void OnLevelWasLoaded(int levelIndex)
    {
        UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        switch (scene.name)
        {
            case "WorldMap":
                if (!transform.root.gameObject.activeSelf)
                {
                    transform.root.gameObject.SetActive(true);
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
    #endregion

    /// <summary>
    /// Restores the camera to the position saved by ExitScene and starts the map music. The first
    /// call creates the FSM and registers the states with the idle state first. Every later call
    /// reruns Init on each registered state, which rebuilds their map objects and resets the idle
    /// progress to NONE. It then changes to the first state flagged initialState, so the whole
    /// build sequence runs again.
    /// </summary>
    public void Initialize()
    {
        CameraBehaviour.Instance.Initialize(Blackboard.Instance.mapCamPos);

        //Audio
        SoundManager.Instance.PlayMusic(music);

        if (!isSetup)
        {
            this.Fsm = FSM.CreateFSM(this);
            this.Fsm.AddFSMState(this.idleState, generateAndUnlockPathsState, showBossState, generateNormalChallenges, generateHardChallenges, generateEpicChallenges, generateSinglePlayerEvents, consumeLastChallengeState);
            this.isSetup = true;
        }
        else
        {
            List<FSM.FSMState> states = this.Fsm.GetStates();
            int stateCount = states.Count;

            for (int i = 0; i < stateCount; ++i)
            {
                states[i].Init();
            }

            // Only the first state flagged initialState is entered; if none is flagged, no state
            // change is made here.
            for (int i = 0; i < stateCount; ++i)
            {
                if (states[i].initialState)
                {
                    Fsm.ChangeState(states[i]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Saves the camera position for the next Initialize and stops every coroutine started on this
    /// component. That includes the state animations started through myOwner.StartCoroutine, but
    /// not the single-player event animation started on GameFSM.
    /// </summary>
    public void ExitScene()
    {
        if (Blackboard.Instance != null && CameraBehaviour.Instance != null)
        {
            Blackboard.Instance.mapCamPos = CameraBehaviour.Instance.transform.position;
        }

        StopAllCoroutines();
    }

    /// <summary>
    /// Gathers available mission buttons from the unlocked paths in array order. Locked paths are
    /// skipped rather than ending the scan, and the result is an empty list when nothing is
    /// unlocked.
    /// </summary>
    public List<MapMission> GetAvailableMissionButtons(bool _getFullPath)
    {
        List<MapMission> missions = new List<MapMission>();

        foreach (MissionPath path in paths)
        {
            if (path.isUnlocked)
            {
                missions.AddRange(path.GetAvailableMissionButtons(_getFullPath));
            }
        }

        return missions;
    }

    /// <summary>
    /// Finds a random challenge spot by path id and by the spot's GameObject name, for locating the
    /// pending challenge from a saved snapshot. The scan stops at the first path whose id matches,
    /// so a missing spot name in that path gives null.
    /// </summary>
    public RandomMapMission SearchChallenge(string _pathId, string _spawnPointId)
    {
        RandomMapMission challenge = null;

        for (int i = 0; i < paths.Length; i++)
        {
            MissionPath path = paths[i];
            if (path.id == _pathId)
            {
                for (int j = 0; j < path.randomMissions.Length; j++)
                {
                    RandomMapMission challengeInPath = path.randomMissions[j];
                    if (challengeInPath.name == _spawnPointId)
                    {
                        challenge = challengeInPath;
                        break;
                    }
                }

                break;
            }
        }

        return challenge;
    }

    /// <summary>
    /// True only when the idle state is current and has advanced its progress to MAP_INI_FINISHED.
    /// </summary>
    public bool IsIdle()
    {
        return Fsm.GetCurrentState() == idleState && idleState.AllStatesHaveFinished();
    }

    /// <summary>
    /// Grants one item from the fixed chest loot table, applied with particle effects at the chest,
    /// and lowers the campaign's chestsToPick by one. That count decides how many chests are
    /// respawned later. The quantity is reported to the event tracker as collected hard coins.
    /// </summary>
    private void ApplyRewardForRanomMapChests(ChestController _chest)
    {
        GameProgress.CampaignProgress campaignProgress = GameFSM.gameData.progress.GetCampaignProgress(DEFAULT_CAMPAIGN_ID);
        _chest.OnChestOpened -= ApplyRewardForRanomMapChests;

        //Apply Rewards
        StaticLootTable lootTable = Resources.Load<StaticLootTable>("LootTables/Fixed/FixedLootTable_Chests");
        RewardCollection reward = lootTable.RandomItem(RandomItemOptions.DEFAULT).GetComponent<RewardCollectionMonobehavior>().reward;
        ResourceReward resourceReward = reward.rewardType as ResourceReward;
        resourceReward.ApplyRewardWithParticleEffects(reward, _chest.transform);
        int resourceObtained = reward.quantity;
        campaignProgress.chestsToPick--;
        EventTracker.Instance.AddResource(ResourceTypes.HARD_COIN, resourceObtained, EventTracker.ResourcesEventsTypes.Collect, sceneName: "WorldMap");
    }

    /// <summary>
    /// Writes progress so that everything up to a given mission counts as reached. It sets the
    /// caravan building level to the target path's availableAtCaravanDistance, unlocks paths 0
    /// through _pathIndex, and gives one star to each mission in that range that has none. Earlier
    /// paths get all their missions and the target path gets missions 0 through _missionIndex.
    /// Example: _pathIndex 1 with _missionIndex 2 covers every mission of path 0 plus missions 0, 1
    /// and 2 of path 1. Indices past the ends of the arrays throw.
    /// </summary>
    public static void UnlockPaths(int _pathIndex, int _missionIndex, MapManager _mapManager, bool _goToMap = false)
    {
        int travelDistance = _mapManager.paths[_pathIndex].availableAtCaravanDistance;

        BuildingData[] storedData = GameFSM.gameData.GetBuildingsByName(_mapManager.generateAndUnlockPathsState.caravan.GetOriginalPrefabName());
        // Without stored caravan building data nothing at all is written.
        if (storedData == null || storedData.Length == 0)
        {
            return;
        }

        storedData[0].level = travelDistance;

        GameProgress.CampaignProgress campaignProgress = GameFSM.gameData.progress.GetCampaignProgress(DEFAULT_CAMPAIGN_ID);
        if (campaignProgress == null)
        {
            GameFSM.gameData.SetCampaignProgress(DEFAULT_CAMPAIGN_ID, new GameProgress.CampaignProgress());
        }

        //unlock the corresponding missions
        for (int i = 0; i <= _pathIndex; i++)
        {
            MissionPath myPath = _mapManager.paths[i];
            GameFSM.gameData.UnlockCampaignPathIfNeeded("Default", myPath.id);

            int startMissionIndex = 0;
            int finalMissionIndex = 0;

            if (i == _pathIndex)
            {
                finalMissionIndex = _missionIndex;
            }
            else
            {
                startMissionIndex = 0;
                finalMissionIndex = myPath.campaignMissions.Length - 1;
            }

            for (int j = startMissionIndex; j <= finalMissionIndex; j++)
            {
                CampaignMapMission map = myPath.campaignMissions[j];
                // A result record is created if missing; only a zero star count is raised to one,
                // and higher counts are left as they are.
                GameProgress.CampaignResultData result = GameFSM.gameData.progress.CreateOrGetCampaignResult(DEFAULT_CAMPAIGN_ID, myPath.id, map.mission.GetName());
                if (result != null)
                {
                    if (result.stars == 0)
                    {
                        GameFSM.gameData.progress.SetCampaignResultStars("Default", myPath.id, map.mission.GetName(), 1);
                    }
                }
            }
        }

        // The scene change comes after every progress write above.
        if (_goToMap)
        {
            GameFSM.Instance.GoToMapScene();
        }
    }

    #region States
    /// <summary>
    /// This is the idle state of the map. Every time it is entered it advances the map initialization progress
    /// and moves to the state in charge of the next step, until every step has finished.
    /// </summary>
    [System.Serializable]
    public class MapManagerIdleState : FSM.FSMState
    {
        /// <summary>
        /// Owner cast from the FSM owner in Init; used to reach the other states.
        /// </summary>
        private MapManager myOwner;
        /// <summary>
        /// Current build step. Init resets it to NONE and each Enter advances it by one until
        /// MAP_INI_FINISHED.
        /// </summary>
        private MapProgress currentProgress;
        /// <summary>
        /// Invoked with the new step on each advance, before the matching state is entered; not
        /// invoked once the sequence has finished.
        /// </summary>
        public System.Action<MapProgress> OnMapProgressChange;

        public MapManagerIdleState()
        {

        }

        /// <summary>
        /// Resetting to NONE lets a later Initialize run the whole build sequence again.
        /// </summary>
        public override void Init()
        {
            base.Init();

            this.myOwner = this.owner as MapManager;
            this.currentProgress = MapProgress.NONE;
        }

        /// <summary>
        /// The states shown in this class return here, so each entry advances one enum value and
        /// dispatches to the state for that step. Example: after Init, the first entry moves NONE
        /// to CONSUME_LAST_CHALLENGE and enters the consume state. The eighth entry reaches
        /// MAP_INI_FINISHED, which hits the default case and stays idle. Only later entries take
        /// the early save-and-return branch.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (this.currentProgress == MapProgress.MAP_INI_FINISHED)
            {
                SaveGameManager.Instance.SaveGame();
                return;
            }

            // Relies on the enum values being consecutive and listed in run order; reordering the
            // enum reorders the build.
            this.currentProgress = (MapProgress)(((int)this.currentProgress) + 1);

            if (this.OnMapProgressChange != null)
            {
                this.OnMapProgressChange(this.currentProgress);
            }

            switch (this.currentProgress)
            {
                case MapProgress.CONSUME_LAST_CHALLENGE:
                    base.ChangeState(myOwner.consumeLastChallengeState);
                    break;

                case MapProgress.UNLOCK_NEW_PATH:
                    base.ChangeState(myOwner.generateAndUnlockPathsState);
                    break;

                case MapProgress.BOSS_PRESENTATION:
                    base.ChangeState(myOwner.showBossState);
                    break;

                case MapProgress.GENERATE_EPIC_CHALLENGES:
                    base.ChangeState(myOwner.generateEpicChallenges);
                    break;

                case MapProgress.GENERATE_HARD_CHALLENGES:
                    base.ChangeState(myOwner.generateHardChallenges);
                    break;

                case MapProgress.GENERATE_NORMAL_CHALLENGES:
                    base.ChangeState(myOwner.generateNormalChallenges);
                    break;

                case MapProgress.GENERATE_SINGLE_PLAYER_EVENTS:
                    base.ChangeState(myOwner.generateSinglePlayerEvents);
                    break;

                default:

                    break;
            }
        }

        /// <summary>
        /// Used by IsIdle to tell the finished map from one still being built.
        /// </summary>
        public bool AllStatesHaveFinished()
        {
            return this.currentProgress == MapProgress.MAP_INI_FINISHED;
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        /// <summary>
        /// Order of the values is the order in which build steps run; NONE is the reset value and
        /// MAP_INI_FINISHED the terminal one.
        /// </summary>
        public enum MapProgress
        {
            NONE,
            CONSUME_LAST_CHALLENGE,
            UNLOCK_NEW_PATH,
            BOSS_PRESENTATION,
            GENERATE_EPIC_CHALLENGES,
            GENERATE_HARD_CHALLENGES,
            GENERATE_NORMAL_CHALLENGES,
            GENERATE_SINGLE_PLAYER_EVENTS,
            MAP_INI_FINISHED
        }
    }

    /// <summary>
    /// This FSM state is in charge of unlocking the paths the caravan has reached and creating the campaign missions,
    /// the mission chests and the chests with hard coins on them. A path unlocked for the first time is revealed
    /// with an animation.
    /// </summary>
    [System.Serializable]
    public class MapManagerGenerateAndUnlockPathsState : FSM.FSMState
    {
        /// <summary>
        /// Hours that must pass since lastPicked before hard-coin chests are regenerated.
        /// </summary>
        public int hoursToRespawnChests = 8;
        /// <summary>
        /// Its stored building level is the travel distance level that decides how many paths are
        /// unlocked.
        /// </summary>
        public Caravan caravan;
        public AbstractMissionButton campaignMissionPrefab;
        public GameObject chestPrefab;
        public CaravanUpgradeButton caravanUpgradePrefab;
        public ChestController missionChestPrefab;
        public AudioClip missionChestAppearSound;
        /// <summary>
        /// Maximum chests to pick, indexed by the number of path progress entries and clamped to
        /// the last element.
        /// </summary>
        public int[] chestCount;
        public GameObject missionChestAppearParticles;
        private MapManager myOwner;
        /// <summary>
        /// Progress record of the default campaign, fetched or created in Init and changed by the
        /// chest and mission code.
        /// </summary>
        private GameProgress.CampaignProgress campaignProgress;
        /// <summary>
        /// Path reveal animation, stopped in Exit if it is still running.
        /// </summary>
        private Coroutine unlockPathCoroutine;

        /// <summary>
        /// Paths unlocked for the first time during the latest Init, in path order; read by Enter
        /// and cleared in Exit.
        /// </summary>
        private List<MissionPath> newUnlockedPath = new List<MissionPath>();
        /// <summary>
        /// Every chest GameObject created by this state, so the next Init can destroy them before
        /// building new ones.
        /// </summary>
        private List<GameObject> chestInstances = new List<GameObject>(100);

        public MapManagerGenerateAndUnlockPathsState()
        {

        }

        /// <summary>
        /// Rebuilds this state's map content from saved progress, destroying the previous chests
        /// first. UnlockNewPath must run before the creation steps, because they only visit paths
        /// whose isUnlocked flag it sets and stop at the first locked one.
        /// </summary>
        public override void Init()
        {
            base.Init();
            this.DestroyAllChests();
            ParticleSystemManager.Instance.CacheParticleSystem(missionChestAppearParticles);

            this.myOwner = this.owner as MapManager;
            this.campaignProgress = GameFSM.gameData.progress.GetCampaignProgress(DEFAULT_CAMPAIGN_ID);
            // A missing campaign record is created and stored so the steps below have one to write
            // to.
            if (campaignProgress == null)
            {
                campaignProgress = new GameProgress.CampaignProgress();
                GameFSM.gameData.SetCampaignProgress(DEFAULT_CAMPAIGN_ID, campaignProgress);
            }

            this.newUnlockedPath = this.UnlockNewPath();
            this.CreateCampaignMissions();
            this.CreateMissionChests();
            this.CreateChestsWithHardCoins();
        }

        /// <summary>
        /// When paths were newly unlocked, all but the last are revealed at once and only the last
        /// plays the reveal animation, whose callback returns to idle. Otherwise control returns to
        /// idle immediately.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (newUnlockedPath.Count > 0)
            {
                //Clear clouds to all areas expect for the last one.
                for (int i = 0; i < newUnlockedPath.Count - 1; i++)
                {
                    newUnlockedPath[i].ClearClouds(0.0f);
                }

                unlockPathCoroutine = myOwner.StartCoroutine(UnlockPathWithAnimation(newUnlockedPath[newUnlockedPath.Count - 1],
                    () => base.ChangeState(myOwner.idleState)));
            }
            else
            {
                base.ChangeState(myOwner.idleState);
            }
        }

        /// <summary>
        /// Stopping the reveal coroutine keeps its callback from changing state after this state
        /// has been left.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            this.newUnlockedPath.Clear();

            if (unlockPathCoroutine != null)
            {
                myOwner.StopCoroutine(unlockPathCoroutine);
            }
        }

        /// <summary>
        /// Reads the caravan's first building level as the travel distance level, treating a
        /// missing or non-positive level as 0, and unlocks the paths named "Path 0" through "Path
        /// N" for level N. Names not found in the array are skipped. At the last index, the caravan
        /// upgrade button is placed on that path unless the level equals the last path's
        /// availableAtCaravanDistance, in which case any existing button is destroyed. Example:
        /// level 2, with the last path available at distance 4, unlocks Path 0 to Path 2 and puts
        /// the button on Path 2.
        /// </summary>
        private List<MissionPath> UnlockNewPath()
        {
            List<MissionPath> newUnlockedPath = new List<MissionPath>();

            int currentTravelDistanceLvl = 0;
            int[] buildings = GameFSM.gameData.GetBuildingLevels(caravan.GetOriginalPrefabName());
            if (buildings.Length > 0 && buildings[0] > 0)
            {
                currentTravelDistanceLvl = buildings[0];
            }

            //Unlock paths
            for (int i = 0; i <= currentTravelDistanceLvl; i++)
            {
                string id = string.Format("Path {0}", i);
                MissionPath currentPath = FindPath(id);
                if (currentPath != null)
                {
                    bool firstUnlock = UnlockPath(currentPath);
                    if (firstUnlock)
                    {
                        newUnlockedPath.Add(currentPath);
                    }
                }

                //It's the last one so there is no path to unlock, but the upgrade button needs to appear.
                if (i == currentTravelDistanceLvl && currentTravelDistanceLvl != myOwner.paths[myOwner.paths.Length - 1].availableAtCaravanDistance)
                {
                    CreateCaravanUpgrade(currentPath);
                }
                else if (i == currentTravelDistanceLvl && myOwner.Caravan3DButton != null)
                {
                    Destroy(myOwner.Caravan3DButton.gameObject);
                }
            }

            return newUnlockedPath;
        }

        /// <summary>
        /// Flags and shows the path, then asks campaign progress whether this is its first unlock.
        /// Path 0 never counts as a first unlock, so it is never animated. Any path that is not a
        /// first unlock has its clouds removed immediately, while first unlocks keep their clouds
        /// for Enter.
        /// </summary>
        private bool UnlockPath(MissionPath _path)
        {
            _path.isUnlocked = true;

            _path.Toggle(true);

            bool firstUnlock = this.campaignProgress.UnlockPathIfNeeded(_path.id);

            if (firstUnlock && _path.id == "Path 0")
                firstUnlock = false;

            if (!firstUnlock)
            {
                _path.ClearClouds(0.0f);
            }

            return firstUnlock;
        }

        /// <summary>
        /// Returns true only for a path whose isUnlocked flag is still false and whose
        /// availableAtCaravanDistance is within the caravan's travel distance. That distance comes
        /// from travelDistanceLevels at the building level minus one. Example: building level 3
        /// reads travelDistanceLevels[2]; with no level the distance is 0.
        /// </summary>
        public bool IsPathUnlocked(MissionPath _path)
        {
            bool isUnlocked = false;

            if (!_path.isUnlocked)
            {
                int[] buildings = GameFSM.gameData.GetBuildingLevels(caravan.GetOriginalPrefabName());
                int travelDistance = 0;
                if (buildings != null && buildings.Length > 0 && buildings[0] > 0)
                {
                    travelDistance = caravan.travelDistanceLevels[buildings[0] - 1];
                }

                isUnlocked = _path.availableAtCaravanDistance <= travelDistance;
            }

            return isUnlocked;
        }

        /// <summary>
        /// Linear search by id; null when no path has it.
        /// </summary>
        private MissionPath FindPath(string _id)
        {
            for (int i = 0; i < myOwner.paths.Length; i++)
            {
                if (myOwner.paths[i].id == _id)
                {
                    return myOwner.paths[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Creates or refreshes the 3D button for every campaign mission on the unlocked paths. It
        /// creates result records for unplayed missions lying behind the furthest played one, then
        /// picks the next mission to play. That mission's button becomes
        /// LastCampaignMission3DButton and its name is saved as lastAvailableStoryMission.
        /// </summary>
        private void CreateCampaignMissions()
        {
            #region Cols&Rows

            // Counts every non-null mission across unlocked paths in order, including those that
            // already have a button; only new buttons receive the value.
            int globalMissionIndex = 0;
            // Each matching mission overwrites these indices, so after the loop they hold the last
            // played and the last unplayed mission in iteration order. A value of -1 means none
            // was found.
            int lastPathToHaveMissionsPlayed = -1;
            int lastRowToHaveMissionsPlayed = -1;
            int firstPathToHaveMissionsNotPlayed = -1;
            int firstRowToHaveMissionsNotPlayed = -1;

            // Camera.main can be null; existing billboards then receive a null camera transform.
            Transform camTransform = null;
            if (Camera.main != null)
            {
                camTransform = Camera.main.transform;
            }

            for (int i = 0; i < myOwner.paths.Length; i++)
            {
                MissionPath path = myOwner.paths[i];
                if (!path.isUnlocked) break;

                GameProgress.CampaignProgress.PathProgress pathProgress = campaignProgress.GetPathProgress(path.id);

                for (int y = 0; y < path.campaignMissions.Length; y++)
                {
                    CampaignMapMission mission = path.campaignMissions[y];

                    if (mission == null)
                        continue;

                    string missionName = mission.mission.GetName();
                    // Played missions are marked available here; unplayed ones keep whatever flag
                    // they had.
                    if (pathProgress.IsMissionPlayed(missionName))
                    {
                        mission.isAvailable = true;
                        lastPathToHaveMissionsPlayed = i;
                        lastRowToHaveMissionsPlayed = y;
                    }
                    else
                    {
                        firstPathToHaveMissionsNotPlayed = i;
                        firstRowToHaveMissionsNotPlayed = y;
                    }

                    //Create prefab if doesn't have it
                    if (mission.uiBtn == null)
                    {
                        AbstractMissionButton newMission = Instantiate(campaignMissionPrefab);
                        (newMission as CampaignMissionButton).GlobalMissionIndex = globalMissionIndex;
                        newMission.transform.SetParent(mission.transform);
                        newMission.transform.localPosition = Vector3.zero;
                        newMission.Setup(mission);
                    }
                    else
                    {
                        mission.uiBtn.Setup(mission);
                        Billboard billboard = mission.uiBtn.GetComponent<Billboard>();
                        billboard.cameraTransform = camTransform;
                    }

                    globalMissionIndex++;
                }
            }

            // True when the recorded unplayed mission lies at or before the last played one in
            // both path index and row index. Example: last played at path 1 row 2 and last
            // unplayed at path 0 row 1 gives 0 <= 1 and 1 <= 2. The second pass then creates
            // results for unplayed missions with path index up to 1 and row up to 2.
            bool generateMissionsInbetween = (firstPathToHaveMissionsNotPlayed <= lastPathToHaveMissionsPlayed) && (firstRowToHaveMissionsNotPlayed <= lastRowToHaveMissionsPlayed);
            if (generateMissionsInbetween)
            {
                for (int i = 0; i < myOwner.paths.Length; i++)
                {
                    MissionPath path = myOwner.paths[i];
                    if (!path.isUnlocked) break;

                    GameProgress.CampaignProgress.PathProgress pathProgress = campaignProgress.GetPathProgress(path.id);

                    for (int y = 0; y < path.campaignMissions.Length; y++)
                    {
                        CampaignMapMission mission = path.campaignMissions[y];

                        if (mission == null)
                            continue;

                        string missionName = mission.mission.GetName();
                        bool playedMission = pathProgress.IsMissionPlayed(missionName);
                        if (!playedMission && (lastPathToHaveMissionsPlayed >= i) && (lastRowToHaveMissionsPlayed >= y))
                        {
                            GameFSM.gameData.progress.CreateOrGetCampaignResult(DEFAULT_CAMPAIGN_ID, path.id, missionName);
                        }
                    }
                }
            }
            #endregion

            //Ordenadas por paths, ultima mision disponible
            CampaignMapMission lastAvailableMissionToPlay = null;

            // Picks the next mission. With nothing played it takes the first mission of path 0.
            // Otherwise it takes the following row of the last played path, or the first mission
            // of the next path when the last played row ends its path. Example: last played row 4
            // on a path of 5 missions selects row 0 of the following path if one exists; otherwise
            // nothing is selected.
            if ((lastRowToHaveMissionsPlayed == -1) && (lastPathToHaveMissionsPlayed == -1))
            {
                lastAvailableMissionToPlay = this.myOwner.paths[0].campaignMissions[0];
            }
            else if (lastRowToHaveMissionsPlayed < (this.myOwner.paths[lastPathToHaveMissionsPlayed].campaignMissions.Length - 1))
            {
                lastAvailableMissionToPlay = this.myOwner.paths[lastPathToHaveMissionsPlayed].campaignMissions[lastRowToHaveMissionsPlayed + 1];
            }
            else if ((lastRowToHaveMissionsPlayed == (this.myOwner.paths[lastPathToHaveMissionsPlayed].campaignMissions.Length - 1)) && ((lastPathToHaveMissionsPlayed + 1) < this.myOwner.paths.Length))
            {
                lastAvailableMissionToPlay = this.myOwner.paths[lastPathToHaveMissionsPlayed + 1].campaignMissions[0];
            }

            if (lastAvailableMissionToPlay != null)
            {
                lastAvailableMissionToPlay.isAvailable = true;
                // The cast yields null for a button that is not a CampaignMissionButton. The null
                // is then stored, but no setup is done and the story mission name is left
                // unchanged.
                CampaignMissionButton btn = lastAvailableMissionToPlay.uiBtn as CampaignMissionButton;
                myOwner.LastCampaignMission3DButton = btn;
                if (btn != null)
                {
                    btn.Setup(lastAvailableMissionToPlay);
                    GameFSM.gameData.lastAvailableStoryMission = lastAvailableMissionToPlay.mission.name;
                }
            }
            else
            {
                // With no next mission, the last played mission's button is kept as the reference
                // and the story mission name is cleared.
                myOwner.LastCampaignMission3DButton = this.myOwner.paths[lastPathToHaveMissionsPlayed].campaignMissions[lastRowToHaveMissionsPlayed].uiBtn;
                GameFSM.gameData.lastAvailableStoryMission = null;
            }
        }

        /// <summary>
        /// Restores the chests saved in campaign progress first, so their spawn points have a child
        /// and are not counted as free. When more than hoursToRespawnChests have passed since
        /// lastPicked, the chest count is topped back up to its maximum and the difference is
        /// spawned on random free points.
        /// </summary>
        private void CreateChestsWithHardCoins()
        {
            List<Transform> freeSpawnPoints = new List<Transform>();

            //Spawn existing chests.
            for (int i = 0; i < campaignProgress.chestsPositions.Count; i++)
            {
                // Saved ids have the form pathName-spawnPointName, built below; only the first two
                // pieces after splitting on '-' are used.
                string[] savedPositionInfo = campaignProgress.chestsPositions[i].Split('-');
                string pathName = savedPositionInfo[0];
                string spawnpointName = savedPositionInfo[1];
                //Find the path for that name, and the spawnpoint

                MissionPath path = this.FindPath(pathName);

                foreach (Transform t in path.chestSpawnPoints)
                {
                    if (t.name == spawnpointName)
                    {
                        this.CreateChestAux(t, campaignProgress.chestsPositions[i]);
                        break;
                    }
                }
            }

            //Search free spawn points to generate chests.
            for (int i = 0; i < myOwner.paths.Length; i++)
            {
                MissionPath path = myOwner.paths[i];
                if (!path.isUnlocked) break;

                for (int y = 0; y < path.chestSpawnPoints.Length; y++)
                {
                    Transform spawnPoint = path.chestSpawnPoints[y];

                    if (spawnPoint == null)
                        continue;

                    if (spawnPoint.childCount == 0)
                    {
                        freeSpawnPoints.Add(spawnPoint);
                    }
                }
            }

            if (freeSpawnPoints.Count == 0)
                return;

            //Time has passed and lets reset chests.
            DateTime now = TimeManager.Instance.GetServerTime();

            // The interval is measured against server time from TimeManager rather than the local
            // clock.
            TimeSpan timeSinceLastDay = now - campaignProgress.lastPicked;
            double hoursPassed = timeSinceLastDay.TotalHours;

            if (hoursPassed > hoursToRespawnChests)
            {
                // Example: chestCount {2, 3, 4} with 5 path progress entries clamps the index to
                // 2, so the maximum is 4. With chestsToPick at 1, amount is 3, and with only 2
                // free spawn points 2 chests are generated. chestsToPick and lastPicked are reset
                // even when fewer chests fit.
                int currentPathIndex = Mathf.Clamp(campaignProgress.pathProgress.Count, 0, chestCount.Length - 1);
                int maxChestsToPick = chestCount[currentPathIndex];
                int amount = maxChestsToPick - campaignProgress.chestsToPick;
                campaignProgress.chestsToPick = maxChestsToPick;
                campaignProgress.lastPicked = now;


                //Generate
                int chestsToGenerate = Mathf.Clamp(amount, 0, freeSpawnPoints.Count);

                for (int i = 0; i < chestsToGenerate; i++)
                {
                    // Each chosen point is removed from the list so no spawn point gets two chests
                    // in one pass.
                    int chosenIndex = UnityEngine.Random.Range(0, freeSpawnPoints.Count);
                    Transform point = freeSpawnPoints[chosenIndex];
                    freeSpawnPoints.RemoveAt(chosenIndex);

                    // Uses the spawn point's great-grandparent name as the path name, which
                    // FindPath must match when the id is restored.
                    string point_parentName = point.transform.parent.parent.parent.name;
                    string chestId = point_parentName + "-" + point.name;
                    campaignProgress.chestsPositions.Add(chestId);

                    CreateChestAux(point, chestId);
                }
            }
        }

        /// <summary>
        /// Places a chest on the point, turned 180 degrees and parented to the point so that point
        /// no longer counts as free. Opening it reports the interaction, removes its id from the
        /// saved positions so it is not restored again, and grants the reward. Toggling the object
        /// off and on runs its OnDisable and OnEnable once more.
        /// </summary>
        private void CreateChestAux(Transform _point, string _chestId)
        {
            GameObject chest = Instantiate(chestPrefab);
            chest.transform.position = _point.position;
            chest.transform.SetParent(_point, true);
            chest.transform.Rotate(Vector3.up * 180.0f);
            chest.GetComponent<ChestController>().OnChestOpened += (ChestController _chest) =>
            {
                EventTracker.Instance.UIInteraction("OpenChest", "Random", "3DButton");
                campaignProgress.chestsPositions.Remove(_chestId);
                myOwner.ApplyRewardForRanomMapChests(_chest);
            };
            chest.gameObject.SetActive(false);
            chest.gameObject.SetActive(true);
            chestInstances.Add(chest);
        }

        /// <summary>
        /// Replaces any existing caravan upgrade button with a new one at the path's caravan anchor
        /// and stores it on the owner. Does nothing for a null path.
        /// </summary>
        public void CreateCaravanUpgrade(MissionPath _missionPath)
        {
            if (_missionPath == null)
            {
                return;
            }

            if (myOwner.Caravan3DButton != null)
            {
                Destroy(myOwner.Caravan3DButton.gameObject);
            }

            CaravanUpgradeButton caravanButton = Instantiate(caravanUpgradePrefab);
            caravanButton.transform.SetParent(_missionPath.caravanTransform, false);
            caravanButton.transform.localPosition = Vector3.zero;
            caravanButton.Initialize(_missionPath);
            myOwner.Caravan3DButton = caravanButton;

            caravanButton.gameObject.SetActive(false);
            caravanButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Adds a chest to each mission chest point on the unlocked paths whose CanInstantiateChest
        /// allows one. The point is initialized with the chest, and opening it only reports the
        /// interaction here.
        /// </summary>
        private void CreateMissionChests()
        {
            for (int i = 0; i < myOwner.paths.Length; i++)
            {
                MissionPath path = myOwner.paths[i];
                if (!path.isUnlocked) break;

                for (int j = 0; j < path.missionChests.Length; j++)
                {
                    MissionChestInMap point = path.missionChests[j];
                    if (point.CanInstantiateChest(path.id))
                    {
                        ChestController chest = Instantiate(missionChestPrefab);
                        chest.transform.SetParent(point.transform);
                        chest.transform.localPosition = Vector3.zero;
                        chest.transform.localRotation = Quaternion.identity;
                        chest.OnChestOpened += (ChestController _chest) =>
                        {
                            EventTracker.Instance.UIInteraction("OpenChest", "Mission", "3DButton");
                        };
                        point.Initialize(chest, path.id);
                        chest.gameObject.SetActive(false);
                        chest.gameObject.SetActive(true);

                        chestInstances.Add(chest.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every chest from the previous build and empties the list.
        /// </summary>
        private void DestroyAllChests()
        {
            if (this.chestInstances.Count > 0)
            {
                for (int i = 0; i < this.chestInstances.Count; i++)
                {
                    Destroy(this.chestInstances[i]);
                }
                this.chestInstances.Clear();
            }
        }

        /// <summary>
        /// Move camera to a path and then clear clouds with an animation, end calls callback once this ends.
        /// </summary>
        /// <param name="_path"></param>
        /// <param name="_animationEnds"></param>
        /// <returns></returns>
        public IEnumerator UnlockPathWithAnimation(MissionPath _path, Action _animationEnds)
        {
            // Mission chests stay hidden while the clouds clear and reappear one by one at the
            // end.
            foreach (MissionChestInMap chest in _path.missionChests)
            {
                chest.gameObject.SetActive(false);
            }

            // Timing is 1.5 s before the camera moves, 1 s of travel, 3 s for the clouds, then 0.2
            // s per chest. With 3 chests the callback runs after about 6.1 s of scaled time.
            yield return new WaitForSeconds(1.5f);

            CameraBehaviour.Instance.GoTo(_path.cloudsParent.transform.position, 0.5f, true, 1f);

            yield return new WaitForSeconds(1.0f);

            _path.ClearClouds(3.0f);

            yield return new WaitForSeconds(3.0f);

            foreach (MissionChestInMap missionChest in _path.missionChests)
            {
                missionChest.AppearAnimation();
                ParticleSystemManager.Instance.Play(missionChestAppearParticles, missionChest.transform.position);
                SoundManager.Instance.Play2DSound(missionChestAppearSound, SoundManager.SoundMangerAudiomixers.Wheel);
                yield return new WaitForSeconds(0.2f);
            }

            if (_animationEnds != null)
            {
                _animationEnds();
            }
        }
    }

    /// <summary>
    /// Removes the last played challenge from the map when one is pending, animating it away and
    /// filling the matching HUD progress bar, then returns to idle. The saved match and the pending
    /// id are cleared in Exit.
    /// </summary>
    [System.Serializable]
    public class MapManagerConsumeLastChallengeState : FSM.FSMState
    {
        private MapManager myOwner;
        public GameObject removeNormalChallengeParticles;
        public GameObject removeHardChallengeParticles;
        public GameObject removeEpicChallengeParticles;
        public AudioClip removeChallengeSound;
        /// <summary>
        /// Map spot of the pending challenge; null when there is nothing to animate.
        /// </summary>
        private RandomMapMission challengeToRemove;
        private Coroutine removeChallengeCoroutine;
        /// <summary>
        /// Saved snapshot of the pending challenge, giving its difficulty and its path and city
        /// ids.
        /// </summary>
        private RandomMatchSnapshot challengeSnapshot;

        /// <summary>
        /// Reads challenge wins per difficulty and, when a challenge is pending removal, its
        /// snapshot. The count for that challenge's difficulty is lowered by one, never below 0, so
        /// its HUD bar starts one step short and the removal animation fills that step. Example: 3
        /// normal wins with a pending normal challenge initializes the normal bar at 2 of
        /// normalChallengesToUnlockHard.
        /// </summary>
        public override void Init()
        {
            base.Init();
            this.myOwner = this.owner as MapManager;
            this.challengeToRemove = null;

            GameProgress progress = GameFSM.gameData.progress;

            bool thereIsAChallengePendingOfBeingRemoved = progress.ThereIsAChallengePendingOfBeingRemoved();
            int normalProgress = progress.GetChallengesWon(MatchDifficulties.NORMAL);
            int hardProgress = progress.GetChallengesWon(MatchDifficulties.HARD);

            if (thereIsAChallengePendingOfBeingRemoved)
            {
                //Retrieve the random challenge from the campaign progress
                string randomMatchIdToRemove = progress.GetIdOfPendingChallenge();

                this.challengeSnapshot = progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).SearchExistingRandomMatch(randomMatchIdToRemove);

                MatchDifficulties challengeToRemoveDifficulty = MatchDifficulties.NONE;
                if (this.challengeSnapshot != null)
                {
                    challengeToRemoveDifficulty = this.challengeSnapshot.difficulty;

                    if (challengeToRemoveDifficulty == MatchDifficulties.NORMAL)
                    {
                        if (normalProgress > 0)
                            normalProgress--;
                    }
                    else if (challengeToRemoveDifficulty == MatchDifficulties.HARD)
                    {
                        if (hardProgress > 0)
                            hardProgress--;
                    }

                    // The camera is sent to the challenge and its button is made non-interactable
                    // while it is being removed.
                    RandomMapMission pendingChallenge = myOwner.SearchChallenge(this.challengeSnapshot.pathTransformId, this.challengeSnapshot.cityTransformId);
                    if (pendingChallenge != null)
                    {
                        CameraBehaviour.Instance.GoTo(pendingChallenge.transform.position, 0.2f, false);
                        this.challengeToRemove = pendingChallenge;
                        this.challengeToRemove.uiBtn.btn.interactable = false;
                    }
                }
                else
                {
                    //The challenge to remove does not exist.
                    progress.SetPendingChallengeIdToRemoveItLater(null);
                }
            }

            // Bars are initialized even when nothing is pending, using the unadjusted win counts.
            MapHud.Instance.progressOfNormalCombats.Initialize(myOwner.normalChallengesToUnlockHard, normalProgress);
            MapHud.Instance.progressOfHardCombats.Initialize(myOwner.hardChallengesToUnlockEpic, hardProgress);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (this.challengeToRemove != null)
            {
                this.removeChallengeCoroutine = myOwner.StartCoroutine(this.RemoveAnimation(this.challengeToRemove));
            }
            else
            {
                base.ChangeState(myOwner.idleState);
            }
        }

        /// <summary>
        /// The saved match and pending id are removed whenever the state exits with a target,
        /// including when the animation is cut short.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (this.challengeToRemove != null)
            {
                GameFSM.gameData.RemoveCampaignProgressRandomMatch(MapManager.DEFAULT_CAMPAIGN_ID, this.challengeSnapshot.id);
                GameFSM.gameData.progress.SetPendingChallengeIdToRemoveItLater(null);
            }

            if (this.removeChallengeCoroutine != null)
            {
                this.myOwner.StopCoroutine(this.removeChallengeCoroutine);
            }
        }

        /// <summary>
        /// Shows the challenge, waits 1 s, then shrinks it to zero over 0.5 s. At 80 % of the
        /// sequence, 0.4 s in, the HUD bar for normal or hard challenges starts filling from the
        /// challenge's position. Other difficulties have no bar and count as done at once. The spot
        /// is reset and the state returns to idle only after both the tween and the bar finish.
        /// </summary>
        public IEnumerator RemoveAnimation(RandomMapMission _challengeToRemove)
        {
            //move to challenge, spawns, animate it, progress starts, when is full it destroy (challenge)

            _challengeToRemove.gameObject.SetActive(true);

            yield return new WaitForSeconds(1.0f);
            
            Sequence removeSequence = this.RemoveChallengeFromMapSequence(_challengeToRemove);
            bool uiAnimationEnded = false;

            removeSequence.InsertCallback(removeSequence.Duration(true) * 0.8f, () => 
            {
                ChallengeProgressUI progressUI = null;

                if (this.challengeSnapshot.difficulty == MatchDifficulties.NORMAL)
                {
                    progressUI = MapHud.Instance.progressOfNormalCombats;
                }
                else if (this.challengeSnapshot.difficulty == MatchDifficulties.HARD)
                {
                    progressUI = MapHud.Instance.progressOfHardCombats;
                }

                if (progressUI != null)
                {
                    progressUI.IncreaseProgress(() => uiAnimationEnded = true, _challengeToRemove.transform.position);
                }
                else
                {
                    uiAnimationEnded = true;
                }
            });

            removeSequence.Play();

            // Particles and sound start once the tween starts playing.
            yield return removeSequence.WaitForStart();
            this.PlayRemoveChallengeParticles(this.challengeSnapshot.difficulty, _challengeToRemove.transform.position);
            SoundManager.Instance.Play2DSound(this.removeChallengeSound, SoundManager.SoundMangerAudiomixers.Wheel);
            yield return removeSequence.WaitForCompletion();

            // Waiting here keeps the spot from being reset before the HUD bar finishes.
            yield return new WaitWhile(() => !uiAnimationEnded);

            _challengeToRemove.Reset();
            base.ChangeState(this.myOwner.idleState);
        }

        /// <summary>
        /// Spawns the removal particles for the difficulty at the position and destroys them after
        /// the particle system's constant start lifetime.
        /// </summary>
        private void PlayRemoveChallengeParticles(MatchDifficulties _difficulty, Vector3 _position)
        {
            GameObject removeParticlesPrefab = null;

            switch (_difficulty)
            {
                case MatchDifficulties.NORMAL:
                    removeParticlesPrefab = removeNormalChallengeParticles;
                    break;

                case MatchDifficulties.HARD:
                    removeParticlesPrefab = removeHardChallengeParticles;
                    break;

                case MatchDifficulties.EPIC:
                    removeParticlesPrefab = removeEpicChallengeParticles;
                    break;
            }

            GameObject go = Instantiate(removeParticlesPrefab, _position, Quaternion.identity);
            float time = go.GetComponent<ParticleSystem>().main.startLifetime.constant;
            Destroy(go, time);
        }

        /// <summary>
        /// Scale-down tween with an InBack ease; the caller adds its callback and plays it.
        /// </summary>
        public Sequence RemoveChallengeFromMapSequence(RandomMapMission _challengeToRemove)
        {
            Sequence removeSequence = DOTween.Sequence();
            float time = 0.5f;

            removeSequence.Append(_challengeToRemove.transform.DOScale(Vector3.zero, time).SetEase(Ease.InBack));

            return removeSequence;
        }
    }
    
    /// <summary>
    /// Places the boss of the first unlocked campaign mission that has boss info and has not been
    /// played on normal difficulty. It shows the boss's introduction dialog when the boss is new
    /// and returns to idle from Update once done.
    /// </summary>
    [System.Serializable]
    public class MapManagerGenerateBossesState : FSM.FSMState
    {
        private MapManager myOwner;
        private Coroutine coroutine;
        public float cameraTravelingTime = 2.0f;
        /// <summary>
        /// Set when no boss is being created, when the boss needs no dialog, or when the dialog
        /// coroutine ends.
        /// </summary>
        private bool hasFinished;
        private MapBossInfo pendingBossToShowDialog;
        /// <summary>
        /// Counts down in unscaled time from the value set in Init. Once it runs out while nothing
        /// is generating and the state has not finished, the state returns to idle.
        /// </summary>
        private float m_safetyTimer = 3.0f;
        /// <summary>
        /// generatingBoss is set before CreateBoss is called and bossGenerated by its completion
        /// callback; Update turns the pair into one call to BossIsReady.
        /// </summary>
        private bool generatingBoss = false;
        private bool bossGenerated = false;

        public override void Init()
        {
            base.Init();

            this.myOwner = this.owner as MapManager;
            this.m_safetyTimer = 3.0f;
            this.CreateBosses();
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            if (coroutine != null)
            {
                myOwner.StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Checked in order: a boss whose callback has arrived is handled, a finished state returns
        /// to idle, otherwise the safety timer runs down. While generatingBoss is set and the
        /// callback has not arrived, nothing else happens. Example: with the default
        /// cameraTravelingTime of 2, the dialog takes 1.5 + 0.3 = 1.8 s of scaled time, inside the
        /// 3 s timer.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (this.generatingBoss)
            {
                if (this.bossGenerated)
                {
                    this.generatingBoss = false;
                    this.BossIsReady();
                }
            }
            else if (!this.generatingBoss && this.hasFinished)
            {
                base.ChangeState(this.myOwner.idleState);
            }
            //Safety timer. If map sever content is not configured to reach at least until a boss then you don't need to deal with it
            else if (this.m_safetyTimer > 0.0f)
            {
                this.m_safetyTimer -= Time.unscaledDeltaTime;
            }
            else
            {
                base.ChangeState(this.myOwner.idleState);
            }
        }

        /// <summary>
        /// Walks unlocked paths in order and stops at the first boss for which CreateBoss returns
        /// true. When no mission qualifies, the state is marked finished at once.
        /// </summary>
        private void CreateBosses()
        {
            bool createBoss = false;

            for (int i = 0; i < myOwner.paths.Length; i++)
            {
                MissionPath currentPath = myOwner.paths[i];
                if (!currentPath.isUnlocked) break;
                
                for (int j = 0; j < currentPath.campaignMissions.Length; j++)
                {
                    CampaignMapMission map = currentPath.campaignMissions[j];
                    MapBossInfo mapBossInfo = map.GetComponent<MapBossInfo>();
                    if (mapBossInfo != null && !map.mission.IsAlreadyPlayed(MatchDifficulties.NORMAL))
                    {
                        this.generatingBoss = true;
                        this.bossGenerated = false;
                        createBoss = mapBossInfo.CreateBoss(map.mission, () =>
                        {
                            this.pendingBossToShowDialog = mapBossInfo;
                            this.bossGenerated = true;
                        });

                        if (createBoss)
                        {
                            break;
                        }
                    }
                }

                if (createBoss)
                {
                    break;
                }
            }

            if (!this.generatingBoss)
            {
                this.hasFinished = true;
            }
        }

        /// <summary>
        /// Without a pending boss the state is finished; otherwise it finishes now only if no
        /// dialog was started.
        /// </summary>
        private void BossIsReady()
        {
            if (this.pendingBossToShowDialog != null)
            {
                bool showDialog = ShowBossDialogIfNeeded(this.pendingBossToShowDialog);
                this.hasFinished = (showDialog == false);
            }
            else
            {
                this.hasFinished = true;
            }
        }

        //Check if I need to show a dialog in case that the boss is being faced for the first time.
        private bool ShowBossDialogIfNeeded(MapBossInfo _mapBossInfo)
        {
            //Early return dont show boss if some bubble is active on screen
            if (myOwner != null && myOwner.tutorial != null && myOwner.tutorial.IsSomeTutorialActive())
            {
                return false;
            }

            bool showed = false;

            // Storing the boss match name in currentBossLevel means a dialog is shown once per
            // boss until a different boss is recorded.
            if (_mapBossInfo.Match.GetName() != GameFSM.gameData.currentBossLevel)
            {
                GameFSM.gameData.currentBossLevel = _mapBossInfo.Match.GetName();
                // A coroutine cannot be started on an inactive GameObject, so the owner is
                // activated first.
                if (!myOwner.gameObject.activeInHierarchy)
                {
                    myOwner.gameObject.SetActive(true);
                }
                coroutine = myOwner.StartCoroutine(DialogCoroutine(_mapBossInfo));
                showed = true;
            }

            return showed;
        }

        /// <summary>
        /// Starts the camera travel, shows the dialog after 75 % of the travel time and marks the
        /// state finished 0.3 s later.
        /// </summary>
        private IEnumerator DialogCoroutine(MapBossInfo _mapBossInfo)
        {
            CameraBehaviour.Instance.GoTo(_mapBossInfo.bossAnchor.position, 0.2f, true, cameraTravelingTime);
            yield return new WaitForSeconds(cameraTravelingTime * 0.75f);
            _mapBossInfo.ShowDialog();
            yield return new WaitForSeconds(0.3f);
            hasFinished = true;
        }
    }

    /// <summary>
    /// Shows the current live event on the map as a building on a single-player event spot. Init
    /// recreates buildings for events already placed, and Enter places new events with a camera
    /// move and appear animation. A finished event with an unclaimed reward gets a claim building,
    /// and the game is saved on every exit.
    /// </summary>
    [System.Serializable]
    public class MapManagerGenerateSinglePlayerEventState : FSM.FSMState
    {
        private MapManager myOwner;
        /// <summary>
        /// Camera travel time used when moving to an event spot.
        /// </summary>
        private static readonly float MOVE_CAMERA_TIME_TO_NEW_SINGLE_PLAYER_EVENT = 0.8f;
        /// <summary>
        /// Static, so a request from MoveCameraToEventNextTimeWeEnterInMap persists across Init
        /// calls until Enter resets it.
        /// </summary>
        private static bool MOVE_CAMERA_TO_THE_EVENT = false;
        /// <summary>
        /// Resources path of the building used when there is no event or its live matches give no
        /// prefab path.
        /// </summary>
        private const string DEFAULT_SPE_BUILDING_PATH = "DefaultSinglePlayerEventWorldMapBuilding";
        public GameObject singlePlayerEventAppearParticles;
        private SerializableLiveEvent currentEvent;
        private GameData gameData;
        private GameObject m_missionButton;
        private List<SerializableSinglePlayerEvent> eventList = new List<SerializableSinglePlayerEvent>();
        private bool firstInit = true;

        /// <summary>
        /// Buttons created in the current build, destroyed and cleared at the start of the next
        /// Init. Stays null until an Init gets past the event timer check.
        /// </summary>
        public List<SinglePlayerEventMissionButton> SinglePlayersEventsButtonsCreated { get; private set; }

        /// <summary>
        /// Clears every event building and spot snapshot from the last build, then recreates
        /// buttons from saved live event data. An event still marked new is left for Enter, which
        /// places it with an animation. Otherwise a building appears while the event is running or
        /// has an unclaimed reward.
        /// </summary>
        public override void Init()
        {
            base.Init();

            this.myOwner = this.owner as MapManager;

            gameData = GameFSM.gameData;

            // Clearing runs before the timer check, so buildings from the previous build are
            // removed even when events cannot be shown now.
            this.ClearAllSingleplayerEvents();

            if (!SinglePlayerEventsCityTimer.CanShowEvents())
                return;

            ParticleSystemManager.Instance.CacheParticleSystem(singlePlayerEventAppearParticles);

            SinglePlayersEventsButtonsCreated = new List<SinglePlayerEventMissionButton>();

            currentEvent = LiveEventManager.Instance.currentEvent;

            string unmetRequirement = null;
            if (!currentEvent.MeetPrivatePreRequiremenets(out unmetRequirement))
                return;

            if (currentEvent.ThereIsLiveMathesAndCanBePlayed())
            {                
                if (currentEvent.CanBePreviewed() || currentEvent.HasStarted())
                {
                    LiveEventData data = GameFSM.gameData.GetLiveEventData(currentEvent.GetEventDataID());
                    if (data == null)
                        return;

                    if (!data.isNew)
                    {
                        // A finished event keeps its building only while a reward is waiting to be
                        // claimed.
                        if (!currentEvent.HasFinished() || (currentEvent.HasFinished() && data.hasRewardToBeClaimed))
                        {
                            this.CreateSinglePlayerEvent(currentEvent);
                        }
                    }
                }
            }
            else
            {
                // When the event has no playable live matches, a claim building is created from
                // the data returned for a null id, if a reward is waiting.
                LiveEventData data = GameFSM.gameData.GetLiveEventData(null);
                if (data != null && data.hasRewardToBeClaimed)
                {
                    this.CreateLiveEventToBeClaimed(data);
                }
            }
        }

        /// <summary>
        /// Only a running, unfinished event that passes the timer and its prerequisites is handled.
        /// New event data gets a fresh spot with an appear animation, and an already placed event
        /// gets a camera move when one was requested. The request flag is then reset and control
        /// returns to idle right away. The appear animation keeps running because it is started on
        /// GameFSM.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            SerializableLiveEvent liveEvent = LiveEventManager.Instance.currentEvent;

            if ((liveEvent != null) &&
                (liveEvent.ThereIsLiveMathesAndCanBePlayed())
                && (!liveEvent.HasFinished()) && (SinglePlayerEventsCityTimer.CanShowEvents()))
            {
                string unmetRequirement = null;
                if (liveEvent.MeetPrivatePreRequiremenets(out unmetRequirement))
                {
                    LiveEventData data = GameFSM.gameData.GetLiveEventData(liveEvent.GetEventDataID());
                    RandomMapMission freePosition = this.GetNewFreePosition();

                    if (data != null && data.isNew)
                    {
                        this.CreateNewSinglePlayerEvent(currentEvent, freePosition);
                    }
                    else if (data != null && !data.isNew && MOVE_CAMERA_TO_THE_EVENT)
                    {
                        LiveEventData _data = GameFSM.gameData.GetLiveEventData(currentEvent.GetEventDataID());
                        RandomMapMission _freePosition = this.SearchAnchorInMap(_data);

                        if (_freePosition != null)
                        {
                            CameraBehaviour.Instance.GoTo(_freePosition.transform.position, 0.2f, true, MOVE_CAMERA_TIME_TO_NEW_SINGLE_PLAYER_EVENT);
                        }
                    }
                }

                MOVE_CAMERA_TO_THE_EVENT = false;
            }

            base.ChangeState(myOwner.idleState);
        }

        /// <summary>
        /// Saves the game on every exit, which is also the last step of the build sequence.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (firstInit)
            {
                firstInit = false;
            }

            SaveGameManager.Instance.SaveGame();
        }

        #region public
        /// <summary>
        /// Requests a camera move to the event's spot on the next Enter that handles a running
        /// event.
        /// </summary>
        public static void MoveCameraToEventNextTimeWeEnterInMap()
        {
            MOVE_CAMERA_TO_THE_EVENT = true;
        }

        /// <summary>
        /// Random free spot from the unlocked paths, or null when none is free.
        /// </summary>
        public RandomMapMission GetNewFreePosition()
        {
            RandomMapMission freePosition = null;
            List<RandomMapMission> availableSinglePlayerEventPos = new List<RandomMapMission>();

            availableSinglePlayerEventPos = this.GetFreeSinglePlayerEventSpawnPoints();
            if (availableSinglePlayerEventPos != null && availableSinglePlayerEventPos.Count > 0)
            {
                freePosition = availableSinglePlayerEventPos[UnityEngine.Random.Range(0, availableSinglePlayerEventPos.Count)];
            }

            return freePosition;
        }

        /// <summary>
        /// Reuses the spot saved in the event data when it is still free, else takes a random free
        /// spot. Nothing is created when no spot is free.
        /// </summary>
        public void CreateSinglePlayerEvent(SerializableLiveEvent liveEvent)
        {
            LiveEventData data = GameFSM.gameData.GetLiveEventData(liveEvent.GetEventDataID());

            RandomMapMission anchorInMap = this.SearchAnchorInMap(data);
            List<RandomMapMission> availablePos = new List<RandomMapMission>();
            availablePos = this.GetFreeSinglePlayerEventSpawnPoints();

            if (anchorInMap == null)
            {
                anchorInMap = this.GetNewFreePosition();
            }
            else if (!availablePos.Contains(anchorInMap))
            {
                anchorInMap = this.GetNewFreePosition();
            }

            if (anchorInMap != null)
            {
                AbstractMissionButton mission3Dbtn = this.InstantiateSinglePlayerEvent(anchorInMap, liveEvent);

                mission3Dbtn.gameObject.SetActive(false);
                mission3Dbtn.gameObject.SetActive(true);

                SinglePlayerEventMissionButton singlePlayerEventMission = mission3Dbtn as SinglePlayerEventMissionButton;

                singlePlayerEventMission.Setup(liveEvent);
                this.SinglePlayersEventsButtonsCreated.Add(singlePlayerEventMission);
            }
        }

        /// <summary>
        /// Puts a new event on a random free spot. It clears the data's isNew flag and stores the
        /// spot's path name and transform name so later builds find the same spot. The building
        /// stays hidden until the appear animation shows it.
        /// </summary>
        public void CreateNewSinglePlayerEvent(SerializableLiveEvent _liveEvent, RandomMapMission _randomMapMission)
        {
            LiveEventData data = GameFSM.gameData.GetLiveEventData(_liveEvent.GetEventDataID());

            RandomMapMission freePosition = this.GetNewFreePosition();

            if (freePosition != null)
            {
                data.isNew = false;
                AbstractMissionButton mission3Dbtn = this.InstantiateSinglePlayerEvent(freePosition, _liveEvent);

                mission3Dbtn.gameObject.SetActive(false);
                data.SetPathAndCityTrasnformId(freePosition.GetPathname(), freePosition.transform.name);

                SinglePlayerEventMissionButton singlePlayerEventMission = mission3Dbtn as SinglePlayerEventMissionButton;
                singlePlayerEventMission.Setup(_liveEvent);
                this.SinglePlayersEventsButtonsCreated.Add(singlePlayerEventMission);

                GameFSM.Instance.StartCoroutine(this.CreateSinglePlayerEventAnimation(freePosition, singlePlayerEventMission));
            }
        }

        /// <summary>
        /// Same placement as CreateSinglePlayerEvent but with no event, so the default building is
        /// used and the button is set up with null.
        /// </summary>
        public void CreateLiveEventToBeClaimed(LiveEventData liveEventData)
        {
            RandomMapMission anchorInMap = this.SearchAnchorInMap(liveEventData);
            List<RandomMapMission> availablePos = new List<RandomMapMission>();
            availablePos = this.GetFreeSinglePlayerEventSpawnPoints();

            if (anchorInMap == null)
            {
                anchorInMap = this.GetNewFreePosition();
            }
            else if (!availablePos.Contains(anchorInMap))
            {
                anchorInMap = this.GetNewFreePosition();
            }

            if (anchorInMap != null)
            {
                AbstractMissionButton mission3Dbtn = this.InstantiateSinglePlayerEvent(anchorInMap, null);

                mission3Dbtn.gameObject.SetActive(false);
                mission3Dbtn.gameObject.SetActive(true);

                SinglePlayerEventMissionButton singlePlayerEventMission = mission3Dbtn as SinglePlayerEventMissionButton;
                singlePlayerEventMission.Setup(null);
                this.SinglePlayersEventsButtonsCreated.Add(singlePlayerEventMission);
            }
        }
        #endregion

        #region private

        /// <summary>
        /// Loads the building prefab from Resources and parents it to the spot without keeping its
        /// world position. It is then offset by the button's positionToSetTheBuilding. The spot
        /// receives a new RandomMatchSnapshot, and the building's chest, if any, is toggled off and
        /// on.
        /// </summary>
        public AbstractMissionButton InstantiateSinglePlayerEvent(RandomMapMission _freePosition, SerializableLiveEvent _event = null)
        {
            string prefabPath;
            if (_event == null || string.IsNullOrEmpty(_event.GetLiveMatches().GetWorldMapPrefabPath()))
            {
                prefabPath = DEFAULT_SPE_BUILDING_PATH;
            }
            else
            {
                prefabPath = _event.GetLiveMatches().GetWorldMapPrefabPath();
            }

            GameObject eventToSpawn = Resources.Load(prefabPath) as GameObject;
            GameObject newPrefab = Instantiate(eventToSpawn);
            this.m_missionButton = newPrefab;
            newPrefab.transform.SetParent(_freePosition.transform, false);
            newPrefab.transform.localPosition = newPrefab.GetComponent<SinglePlayerEventMissionButton>().positionToSetTheBuilding;

            //Create Snapshot
            RandomMatchSnapshot freeRepresentation = new RandomMatchSnapshot();
            _freePosition.SetRandomMatchSnapshot(freeRepresentation, 0);

            AbstractMissionButton singlePlayerEvent = newPrefab.GetComponent<AbstractMissionButton>();
            SinglePlayerEventMissionButton spEvent = newPrefab.GetComponent<SinglePlayerEventMissionButton>();

            if (spEvent != null && spEvent.chest != null)
            {
                spEvent.chest.gameObject.SetActive(false);
                spEvent.chest.gameObject.SetActive(true);
            }

            return singlePlayerEvent;
        }

        /// <summary>
        /// Moves the camera to the spot, waits 0.5 s, and shows the building with the
        /// normal-challenge state's appear animation. It then starts DelayedExit on the owner.
        /// </summary>
        public IEnumerator CreateSinglePlayerEventAnimation(RandomMapMission _freePoint, SinglePlayerEventMissionButton _button)
        {
            CameraBehaviour.Instance.GoTo(_freePoint.transform.position, 0.2f, true, MOVE_CAMERA_TIME_TO_NEW_SINGLE_PLAYER_EVENT);

            yield return new WaitForSeconds(0.5f);

            if (_button != null)
            {
                _button.gameObject.SetActive(true);
                myOwner.generateNormalChallenges.AppearAnimation(_button.gameObject);
            }

            if (myOwner != null)
            {
                myOwner.StartCoroutine(this.DelayedExit(0.0f));
            }
        }

        /// <summary>
        /// Returns to idle once the delay has passed.
        /// </summary>
        private IEnumerator DelayedExit(float _delay)
        {
            yield return new WaitForSeconds(_delay);

            base.ChangeState(myOwner.idleState);
        }

        /// <summary>
        /// Free spots on unlocked paths in order, stopping at the first locked path and skipping
        /// null entries.
        /// </summary>
        public List<RandomMapMission> GetFreeSinglePlayerEventSpawnPoints()
        {
            List<RandomMapMission> availablePos = new List<RandomMapMission>();

            for (int l = 0; l < myOwner.paths.Length; ++l)
            {
                MissionPath path = myOwner.paths[l];
                if (!path.isUnlocked) break;

                for (int m = 0; m < path.singlePlayerEvents.Length; m++)
                {
                    RandomMapMission spawn = path.singlePlayerEvents[m];

                    if (spawn == null)
                        continue;

                    if (spawn.ItsFree())
                    {
                        availablePos.Add(spawn);
                    }
                }
            }

            return availablePos;
        }

        /// <summary>
        /// Finds the free spot whose path name and transform name match the ids saved in the event
        /// data. Returns null when that spot is missing or taken.
        /// </summary>
        private RandomMapMission SearchAnchorInMap(LiveEventData eventData)
        {
            string pathId = eventData.GetPathId();
            string cityId = eventData.GetCityId();

            RandomMapMission anchorInMap = null;



            for (int l = 0; l < myOwner.paths.Length; l++)
            {
                MissionPath path = myOwner.paths[l];
                if (!path.isUnlocked) break;

                for (int m = 0; m < path.singlePlayerEvents.Length; m++)
                {
                    RandomMapMission spawn = path.singlePlayerEvents[m];

                    if (spawn == null)
                        continue;

                    if (spawn.GetPathname() == pathId && spawn.transform.name == cityId && spawn.ItsFree())
                    {
                        anchorInMap = spawn;
                        break;
                    }
                }
            }

            return anchorInMap;
        }

        /// <summary>
        /// Removes the snapshots from single-player event spots on every unlocked path, skipping
        /// locked paths instead of stopping at them. It then destroys the buttons created by the
        /// last build.
        /// </summary>
        private void ClearAllSingleplayerEvents()
        {
            MissionPath path = null;
            RandomMapMission spawn = null;

            for (int l = 0; l < myOwner.paths.Length; l++)
            {
                path = myOwner.paths[l];
                if (!path.isUnlocked) continue;

                for (int m = 0; m < path.singlePlayerEvents.Length; m++)
                {
                    spawn = path.singlePlayerEvents[m];

                    if (spawn != null)
                    {
                        spawn.RandomMatchSnapshot = null;
                    }
                }
            }


            if (SinglePlayersEventsButtonsCreated != null)
            {
                for (int i = 0; i < SinglePlayersEventsButtonsCreated.Count; i++)
                {
                    Destroy(SinglePlayersEventsButtonsCreated[i].gameObject);
                }

                SinglePlayersEventsButtonsCreated.Clear();
            }
        }
        #endregion
    }
    #endregion
}
