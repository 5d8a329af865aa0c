/*
 * Runs one combat match in the scene: it loads a MatchSnapshot, spawns and places both teams'
 * fighters, and moves the match through a state machine of nested states. Initialize (or
 * InitializeForReplay / InitializeForChainedMatch) must come first, because MatchSnapshot and
 * BaseMatch are read everywhere after it. The FightersInitialization coroutine then enters
 * introState, which leads to idleState, where extra fighters can be placed through
 * placeFighterState. StartCombat moves the fighters from tempFightersList into the fighters array
 * and enters combatState. Kills counted there lead to lastDeathState and then nextRoundState,
 * which either loops back to idle for another round or goes on through the results and chest
 * states to Exit. The round index, round results, dead-fighter records and the two fighter
 * collections are shared by all states through the owning manager.
 */
using GladiatorManager.Enums;
using UnityEngine;
using System;
using Zalrinix.Hexagons;
using System.Collections.Generic;
using System.Collections;
using DRAVOLIN;
using static FSM;
using MovementEffects;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


/// <summary>
/// Scene singleton (Instance) that owns the combat state machine, the fighter collections and the
/// round bookkeeping. The nested state classes reach back into it through their myOwner field.
/// </summary>
public class CombatManager : MonoBehaviour
{
    /// <summary>
    /// Tags and layers given to spawned fighters by side. InstantiateAndInitializeFighter gives the
    /// attacker side playerTag and the other side enemyTag. GetFighters(true/false) then selects by
    /// these tags, so "player" below means fighters carrying playerTag.
    /// </summary>
    public string playerTag = "Player";
    public string enemyTag = "Enemy";
    public string playerLayer = "Player";
    public string enemyLayer = "Enemy";

    /// <summary>
    /// Stream key for CombatRandom. SetSeeds reseeds it, and CheckMemorableDeath draws from it.
    /// </summary>
    static public string seedID = "Combat";

    /// <summary>
    /// Combat roster, filled from tempFightersList in StartCombat. Before that it is null or empty,
    /// so GetFighters and GetFighter fall back to tempFightersList.
    /// </summary>
    public AbstractFighter[] fighters;
    public AUTO_MODE autoMode;
    /// <summary>
    /// Applied to Time.timeScale in Awake; it is also the upper clamp for the space-bar speed
    /// toggle in Update.
    /// </summary>
    public float defaultTimeScale = 1;
    public float stepStartDelay = 0.35f;
    public AudioClip mainMusic;
    public AudioClip musicForDefensiveConfig;
    /// <summary>
    /// Honoured only in debug builds; Awake forces it back to false otherwise.
    /// </summary>
    public bool skipIntro = false;
    public AudioClip surrenderSound;
    /// <summary>
    /// Health stat whose per-level minimum value GetTrapsDamage scales.
    /// </summary>
    public FighterStatSO healthStat = null;
    public AudioClip mapJingleFx = null;

    public float damagePercentBecauseOfTraps = 20;
    public float damagePercentBecauseHitOnWall = 10;
    /// <summary>
    /// Threshold for the roll in CheckMemorableDeath: the memorable-death path goes on only when
    /// the roll is below this value. With 0.5, about half of the eligible lethal hits qualify.
    /// </summary>
    public float memorableDeathDebugProbability = 0.5f;

    public string dragFighterAreaTag = "DragFighterArea";
    /// <summary>
    /// Minimum world distance between a placed fighter and any enemy. It is also turned into the
    /// radius of the NavMesh obstacles that carve the placement area around non-player fighters.
    /// </summary>
    public float placeFighterSecurityMargin = 5;
    public AnimationCurve damageArmorRelation;

    /// <summary>
    /// Looked up by match type in SearchAndInitializeModule; defaultModule is instantiated when no
    /// entry matches the snapshot type.
    /// </summary>
    public ModuleTypeAndPrefab[] moduleTypesAndPrefabs;
    public CombatModule defaultModule = null;

    public ScreenResolutionChanger screenResolutionChanger = null;
    public ActiveSkillSO testTargetSkillForAllFighters = null;
    public SkillPointsManager skillPointsManagerPlayer;
    public SkillPointsManager skillPointsManagerEnemy;
    public SkillsAIDirector skillsAIDirector;

    public int debugSeed = -1;
    public float saveRollModifierByLevelDifference = 0.05f;

    /// <summary>
    /// State objects set up in the inspector. Awake registers all nine with the FSM, and the states
    /// also call ChangeState on one another through these fields.
    /// </summary>
    public IntroState introState;
    public IdleState idleState;
    public PlaceFighterState placeFighterState;
    public LastDeathState lastDeathState;
    public ShowingResultsState shwoingResultsState;
    public CombatState combatState;
    public ShowingChestState chestState;

    public NextRoundState nextRoundState;
    public SelectPowerUpState selectPowerUpState;

    /// <summary>
    /// Start and end stamps read by GetCombatLengthInSeconds. The end stamp is set when results are
    /// shown.
    /// </summary>
    DateTime combatStartedDate;
    DateTime combatEndDate;
    /// <summary>
    /// Set when an enemy obstacle is added and cleared at the end of UpdateVisibleMeshArea. While
    /// it is set, PlaceFighterState rejects clicks, because the navmesh sampled for placement may
    /// still be stale.
    /// </summary>
    bool updatingNavMesh = false;

    /// <summary>
    /// Fighters gathered before combat, from the scene, snapshot spawns and manual placement.
    /// StartCombat copies it into fighters and then clears it; ClearAllFighters also empties it
    /// between rounds.
    /// </summary>
    List<AbstractFighter> tempFightersList = new List<AbstractFighter>();

    NewCombatHud newCombatHud;

    /// <summary>
    /// Fighter id mapped to the round index of that fighter's first death, split by tag side in
    /// CombatState.HandleOnKill: player-tagged deaths go to deadAttackerFighters and the rest to
    /// deadDefenderFighters. IsFighterDead reads these.
    /// </summary>
    Dictionary<string, int> deadAttackerFighters = new Dictionary<string, int>();
    Dictionary<string, int> deadDefenderFighters = new Dictionary<string, int>();

    /// <summary>
    /// Fighters that died or surrendered, kept so that GetFighter(id, true) can still find them
    /// after they leave the roster. It is cleared only when the player wins a round.
    /// </summary>
    List<AbstractFighter> deadPlayerFightersInThisRound = new List<AbstractFighter>();

    private static string REPLAY_ERROR_TITLE_KEY = "REPLAY_ERROR_TITLE";
    private static string REPLAY_ERROR_MSG_KEY = "REPLAY_ERROR_MSG";

    //Pathing stuff
    GameObject dragVisibleArea;
    /// <summary>
    /// True from the start of AddPlayerFighterManually until the new fighter's arena-enter
    /// animation completes; CanStartCombat returns false while it is set.
    /// </summary>
    bool instantiatingPlayerFighter;
    /// <summary>
    /// While true, GetFighters(bool, ...) returns the two cached arrays and ignores every filter
    /// argument. ToggleCachePlayerAndEnemyFighters sets both.
    /// </summary>
    bool fightersCacheEnabled;

    AbstractFighter[] playerFightersCache;
    AbstractFighter[] enemyFightersCache;

    [Serializable]
    public class ModuleTypeAndPrefab
    {
        public MatchTypes type;
        public CombatModule modulePrefab;
    }

    [Serializable]
    public class IntroState : FSM.FSMState
    {
        /// <summary>
        /// Owner cast once in Init so the state methods don't repeat it.
        /// </summary>
        CombatManager myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        /// <summary>
        /// Without a MatchIntro, the camera intro length (or zero when skipIntro) is waited out
        /// before switching to idle. With a MatchIntro, the fighters are put in intro status and
        /// the state waits for the intro's end event instead.
        /// </summary>
        public override void Enter(Hashtable _hashtable)
        {
            // Hides the drag area while the intro plays; IdleState.Enter turns the renderer back
            // on.
            myOwner.dragVisibleArea.GetComponent<Renderer>().enabled = false;
            if (myOwner.MatchIntro == null)
            {
                if (!myOwner.skipIntro)
                {
                    float introTime = Camera.main.GetComponent<CombatDebugCamera>().StartIntro();
                    myOwner.StartCoroutine(DelayedChangeState(introTime));
                }
                else
                {
                    myOwner.StartCoroutine(DelayedChangeState(0));
                }
            }
            else
            {
                Camera.main.GetComponent<CombatDebugCamera>().StartIntro(myOwner.MatchIntro);

                AbstractFighter[] fighters = myOwner.GetFighters();
                foreach (AbstractFighter fighter in fighters)
                {
                    fighter.ChangeStatusToIntro();
                }
                // Subscribed before InitializeIntro so that an end event raised during
                // initialization is not missed.
                myOwner.MatchIntro.OnIntroEnds += HandleOnIntroEnds;
                myOwner.MatchIntro.InitializeIntro();
            }
        }

        void HandleOnIntroEnds()
        {
            // Unsubscribed first so that a later intro end does not call back into this state.
            myOwner.MatchIntro.OnIntroEnds -= HandleOnIntroEnds;

            myOwner.StartCoroutine(myOwner.UpdateVisibleMeshArea());

            // The intro asset decides whether combat starts straight away or the player gets the
            // idle phase to place fighters.
            if (myOwner.MatchIntro.startCombatWhenEnds)
            {
                myOwner.StartCombat();
            }
            else
            {
                myOwner.GoToIdleState();
            }

        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so the Time.timeScale set in Awake stretches or
        /// shortens this wait.
        /// </summary>
        IEnumerator DelayedChangeState(float _delay)
        {
            yield return new WaitForSeconds(_delay);
            // Unity's null check also returns true for a destroyed manager, so a scene torn down
            // during the wait does not change state.
            if (myOwner != null)
            {
                ChangeState(myOwner.idleState);
            }
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Leaving the intro by any route puts every fighter back in idle.
        /// </summary>
        public override void Exit(FSMState _nextState)
        {
            base.Exit(_nextState);
            AbstractFighter[] fighters = myOwner.GetFighters();
            foreach (AbstractFighter fighter in fighters)
            {
                fighter.ChangeStateToIdle();
            }
        }
    }

    [Serializable]
    public class IdleState : FSM.FSMState
    {
        CombatManager myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        /// <summary>
        /// Shows the drag area again. Both the GameObject and its renderer are switched on, because
        /// HideDragArea deactivates the object and IntroState disables the renderer.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            GameObject dragVisibleAreaGO = myOwner.dragVisibleArea;
            if (dragVisibleAreaGO != null)
            {
                dragVisibleAreaGO.SetActive(true);
                dragVisibleAreaGO.GetComponent<Renderer>().enabled = true;
            }
        }
        public override void Update()
        {
            base.Update();
        }

        public override void Exit(FSMState _nextState)
        {
            base.Exit(_nextState);
        }
    }

    [Serializable]
    public class PlaceFighterState : FSM.FSMState
    {
        public AudioClip wrongPositionClip = null;
        public string outisdeGridErrorKey = "OUTISDE_GRID_ERROR";
        public string occupiedCellErrorKey = "OCCUPIED_CELL_ERROR";
        public string trapCellErrorKey = "TRAP_CELL_ERROR";
        public string minimumDistanceError = "MINIMUM_DISTANCE_ERROR";

        public GameObject placeFighterFeedback;
        /// <summary>
        /// Non-null from an accepted click until the instantiation callback. HandleOnCellClicked
        /// ignores clicks while it is set, which allows one placement at a time.
        /// </summary>
        public FighterData FighterBeingPlaced { get; private set; }

        /// <summary>
        /// Side passed to AddPlayerFighterManually; it decides the tag, the layer and the stat
        /// bonus of the placed fighter.
        /// </summary>
        public bool isPlayer = true;
        /// <summary>
        /// Raised with true as soon as a position is accepted, before the asynchronous
        /// instantiation finishes.
        /// </summary>
        public event Action<FighterData, bool> OnFighterPlaced;

        protected CombatManager myOwner;
        protected FighterData fighterData = null;

        public override void Init()
        {
            base.Init();

            myOwner = owner as CombatManager;

            // Pre-caches the placement feedback particle so the first Emit doesn't create it on
            // demand.
            ParticleSystemManager.Instance.CacheParticleSystem(placeFighterFeedback, false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Without a "FighterData" entry the click handler is never attached, so this state
            // does nothing until it is left.
            if (!_parameters.ContainsKey("FighterData"))
                return;

            fighterData = _parameters["FighterData"] as FighterData;
            // Attached here and detached in Exit, so clicks place a fighter only while this state
            // is current.
            myOwner.Grid.OnCellClicked += HandleOnCellClicked;
        }

        public override void Exit(FSMState _nextState)
        {
            base.Exit(_nextState);
            myOwner.Grid.OnCellClicked -= HandleOnCellClicked;
        }

        /// <summary>
        /// Checks run in a fixed order: UI focus, a placement already in progress, inside the grid,
        /// cell accessible, cell allows staying, not a trap, navmesh not updating, distance to
        /// every enemy, navmesh present. The first failure sets errorMsg and clears success, and
        /// the later checks are skipped. On failure an error and sound are played; on success the
        /// fighter is spawned.
        /// </summary>
        private void HandleOnCellClicked(HexCoord _point)
        {
            // don't place fighters if user clicked on a button or some UI element
            if (EventSystem.current == null)
                return;

            // A selected UI GameObject is treated as the click having landed on UI.
            GameObject clickedObject = EventSystem.current.currentSelectedGameObject;
            if (clickedObject != null)
            {
                return;
            }

            if (FighterBeingPlaced != null)
                return;

            bool success = true;
            string errorMsg = string.Empty;

            // The cell is fetched only for points inside the grid, so every cell check below is
            // guarded by success.
            if (!myOwner.Grid.IsInsideGrid(_point))
            {
                errorMsg = RebornLocalization.Get(outisdeGridErrorKey);
                success = false;
            }

            GFFGridCell cell = null;

            if (success)
            {
                cell = myOwner.Grid.GetCell(_point);
            }

            if (success && !cell.IsAccessible(null))
            {
                errorMsg = RebornLocalization.Get(occupiedCellErrorKey);
                success = false;
            }
            else if (success && !cell.CanStay)
            {
                // A cell that cannot be stayed on reuses the outside-grid message.
                errorMsg = RebornLocalization.Get(outisdeGridErrorKey);
                success = false;
            }
            else if (success && cell.IsATrap())
            {
                errorMsg = RebornLocalization.Get(trapCellErrorKey);
                success = false;
            }
            else if (success && myOwner.updatingNavMesh)
            {
                // While a NavMesh rebuild is pending, the cell is reported as occupied.
                errorMsg = RebornLocalization.Get(occupiedCellErrorKey);
                success = false;
            }
            else if (success)
            {
                // GetFighters(false) returns enemy-tagged fighters. The distance is the 3D
                // distance from the hex centre to each fighter. With a margin of 5, an enemy 4.8
                // units away rejects the click and one 5.2 away passes.
                foreach (AbstractFighter fighter in myOwner.GetFighters(false))
                {
                    float dist = (_point.Position3D() - fighter.transform.position).magnitude;

                    if (dist <= myOwner.placeFighterSecurityMargin)
                    {
                        errorMsg = RebornLocalization.Get(minimumDistanceError);
                        success = false;
                        break;
                    }
                }

                if (success)
                {
                    NavMeshHit result = new NavMeshHit();
                    // Samples the navmesh just above ground (y 0.03) within 0.3 units. Enemy
                    // obstacles carve the mesh around them, so no hit reports the same
                    // minimum-distance error.
                    if (!NavMesh.SamplePosition(new Vector3(_point.Position3D().x, 0.03f, _point.Position3D().z), out result, 0.3f, NavMesh.AllAreas))
                    {
                        errorMsg = RebornLocalization.Get(minimumDistanceError);
                        success = false;
                    }
                }
            }

            // Has some condition failed?
            if (!success)
            {
                ErrorMessageManager.Instance.ShowError(errorMsg, true);
                SoundManager.Instance.Play2DSound(wrongPositionClip, SoundManager.SoundMangerAudiomixers.UI_SFX);
                return;
            }
            // The position is correct...
            else
            {
                // Feedback is raised 0.1 units so it renders above the floor.
                ParticleSystemManager.Instance.Emit(placeFighterFeedback, _point.Position3D() + Vector3.up * 0.1f, false);

                // New fighters initially face hex (0,0).
                Quaternion directionRotation = Quaternion.LookRotation(new HexCoord(0, 0).Position3D() - _point.Position3D());
                // Marked before the spawn starts, so that clicks during the asynchronous load are
                // ignored.
                FighterBeingPlaced = fighterData;
                if (OnFighterPlaced != null)
                    OnFighterPlaced.Invoke(fighterData, true);

                // The callback runs once the fighter exists. It clears FighterBeingPlaced, gathers
                // enemies by tag and turns the body and IK toward the nearest one, if any.
                CombatManager.Instance.AddPlayerFighterManually(fighterData, _point.Position3D(), directionRotation, isPlayer, (AbstractFighter _newFighter) =>
                {
                    FighterBeingPlaced = null;
                    GameObject[] enemies = GameObject.FindGameObjectsWithTag(myOwner.enemyTag);
                    AbstractFighter[] enemyFighters = new AbstractFighter[enemies.Length];

                    for (int i = 0; i < enemies.Length; i++)
                    {
                        enemyFighters[i] = enemies[i].GetComponent<AbstractFighter>();
                    }

                    AbstractFighter directioningEnemy = myOwner.Grid.GetNearestEnemy(_newFighter, enemyFighters);
                    if (directioningEnemy != null)
                    {
                        _newFighter.FighterMovementRotation.LookAtPoint(directioningEnemy.GetPoint().Position3D(), true);
                        _newFighter.MyIk.SetTarget(directioningEnemy.MyTransform, true);
                    }
                }, true);

                // Returns to idle right away, before the spawn completes. The state change runs
                // Exit, which detaches the click handler.
                ChangeState(myOwner.idleState);
            }

        }
    }

    [Serializable]
    public class CombatState : FSM.FSMState
    {
        public AudioClip crowdBoo;
        public AudioClip crowdCheers;

        /// <summary>
        /// Seconds the first fighter in turn order waits before acting when combat begins.
        /// </summary>
        static readonly float INITIAL_DELAY = 1.4f;

        CombatManager myOwner;

        /// <summary>
        /// Kill totals are never reset on Enter, so they accumulate over all rounds;
        /// NextRoundState.AreAllPlayerFightersDead relies on that. The remaining counts are
        /// recomputed on each Enter.
        /// </summary>
        public int TotalPlayerKilledFighters { get; private set; }
        public int TotalEnemyKilledFighters { get; private set; }
        public int RemainingPlayerFighters { get; private set; }
        public int RemainingEnemyFighters { get; private set; }


        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        /// <summary>
        /// Sets up one round of fighting. It initializes the AI director, counts each side,
        /// subscribes to every fighter's death, delays the first actor, starts the first step when
        /// steps advance automatically, unblocks time changes and moves the camera to combat.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Block Framerate
            BatterySaving.Mode = BatterySaving.FrameRateMode.High;

            //Inicializar motor de IA
            bool playerIsAttacker = myOwner.PlayerIsAttacker();
            // The AI director is initialized again on every entry, with per-side difficulties from
            // the base match and the side the player is on.
            myOwner.skillsAIDirector.Initialize(myOwner.BaseMatch, myOwner, myOwner.BaseMatch.skillsAIDifficultyForPlayer, myOwner.BaseMatch.skillsAIDifficultyForEnemy, playerIsAttacker);

            // Recounted from the current roster; fighters already dead from earlier rounds are not
            // in fighters at this point.
            RemainingPlayerFighters = 0;
            RemainingEnemyFighters = 0;

            // Sides are counted by IsPlayer, and every fighter is subscribed to OnKill; Exit and
            // HandleOnKill undo the subscriptions.
            foreach (AbstractFighter fighter in myOwner.fighters)
            {
                if (fighter.IsPlayer)
                    ++RemainingPlayerFighters;
                else
                    ++RemainingEnemyFighters;

                fighter.MyLifeModule.OnKill += HandleOnKill;
                fighter.ChangeStateToIdle();
            }

            // The first entry of the turn list is assumed to be an AbstractFighter and the list
            // non-empty.
            AbstractFighter firstFighterToAct = myOwner.TurnsManager.GetListOfTurnTargets()[0] as AbstractFighter;
            firstFighterToAct.SetDelayWhenStepStarts(INITIAL_DELAY);

            if (myOwner.TurnsManager.autoStepsIncrease)
            {
                myOwner.TurnsManager.StartNextStep();
            }

            // Re-enables time changes that LastDeathState blocked with
            // GuaranteeNormalTimeAndBlock.
            myOwner.CombatTimeController.BlockTimeChanges(false);

            myOwner.CombatCamera.GoToCombat();
        }

        public override void Exit(FSMState _nextState)
        {
            base.Exit(_nextState);

            // Liberate blocked FPS
            BatterySaving.Mode = BatterySaving.FrameRateMode.None;

            // Detaches the kill handler from fighters that are still subscribed; killed fighters
            // were already detached in HandleOnKill.
            foreach (AbstractFighter fighter in myOwner.fighters)
            {
                fighter.MyLifeModule.OnKill -= HandleOnKill;
            }
        }

        /// <summary>
        /// Counts a death once, plays crowd feedback and records the death round by id. It moves to
        /// lastDeathState when a side reaches zero. Each call handles one death, so with three
        /// enemies the third enemy kill brings RemainingEnemyFighters to 0 and ends the round with
        /// gameOver false.
        /// </summary>
        void HandleOnKill(GameObject _who)
        {
            AbstractFighter killedFighter = _who.GetComponent<AbstractFighter>();
            // Unsubscribing here means a second OnKill from the same fighter is not counted twice.
            killedFighter.MyLifeModule.OnKill -= HandleOnKill;

            if (killedFighter.IsPlayer)
            {
                this.TotalPlayerKilledFighters++;
                this.RemainingPlayerFighters--;
                SoundManager.Instance.Play2DSound(crowdBoo, SoundManager.SoundMangerAudiomixers.UI_SFX);

                // The first recorded round is kept: a fighter id already present is not
                // overwritten.
                if (!myOwner.deadAttackerFighters.ContainsKey(killedFighter.GetFighterId()))
                {
                    myOwner.deadAttackerFighters.Add(killedFighter.GetFighterId(), CombatManager.Instance.RoundIndex);
                }
            }
            else
            {
                this.TotalEnemyKilledFighters++;
                this.RemainingEnemyFighters--;
                SoundManager.Instance.Play2DSound(crowdCheers, SoundManager.SoundMangerAudiomixers.UI_SFX);

                if (!myOwner.deadDefenderFighters.ContainsKey(killedFighter.GetFighterId()))
                {
                    myOwner.deadDefenderFighters.Add(killedFighter.GetFighterId(), CombatManager.Instance.RoundIndex);
                }

                AchievementCombats.AddEnemyDead(killedFighter);
            }

            // The enemy side is checked first, so a round in which the last enemy dies ends as a
            // win.
            if (this.RemainingEnemyFighters == 0)
            {
                ChangeState(myOwner.lastDeathState, new Hashtable() { { "gameOver", false } });
            }
            else if (this.RemainingPlayerFighters == 0)
            {
                ChangeState(myOwner.lastDeathState, new Hashtable() { { "gameOver", true } });
            }
        }
    }

    [Serializable]
    public class LastDeathState : FSM.FSMState
    {
        CombatManager myOwner;
        bool gameOver;
        bool surrender;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        /// <summary>
        /// Ends a round: it stops the AI, freezes camera state changes, forces normal time and
        /// blocks it, ends the ongoing match, tells listeners whether more rounds follow and
        /// schedules nextRoundState. "gameOver" is a required parameter; "surrender" defaults to
        /// false.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            gameOver = (bool)_parameters["gameOver"];
            surrender = false;
            if (_parameters.ContainsKey("surrender"))
            {
                surrender = (bool)_parameters["surrender"];
            }

            // AI stops first so that no skill fires during the death sequence.
            myOwner.skillsAIDirector.StopAllAndReset();
            // Camera state changes stay disabled until Exit re-enables them.
            myOwner.CombatCamera.Fsm.enabled = false;
            myOwner.CombatTimeController.GuaranteeNormalTimeAndBlock();
            OnGoingMatchController.Instance.EndOnGoingMatch();
            // A win offsets by one so the next round index is tested. With maxRounds 3 and
            // RoundIndex 2, a win gives 3 < 3, false, so no more rounds, while a loss gives 2 < 3,
            // true.
            bool thereAreMoreRounds = myOwner.ThereAreMoreRounds(!gameOver);
            if (myOwner.OnLastDeathState != null)
                myOwner.OnLastDeathState(gameOver, surrender, thereAreMoreRounds);

            // Waits 2.5 s when the match is ending or surrendered, and 1.5 s when another round
            // follows.
            float delayTime = 2.5f;
            if (surrender || !thereAreMoreRounds)
            {
                myOwner.StartCoroutine(DelayedStateChange(delayTime, surrender));
            }
            else
            {
                myOwner.StartCoroutine(DelayedStateChange(1.5f, surrender));
            }
            
            AbstractFighter[] survivors = null;

            // The winning side celebrates: enemies on gameOver, player-tagged fighters otherwise.
            // _ignoreConditions skips the state-dependent alive filter in FilterGladiatorsByTag,
            // and Celebration skips dead fighters itself.
            if (gameOver)
                survivors = CombatManager.Instance.GetFighters(false, null, true);
            else
                survivors = CombatManager.Instance.GetFighters(true, null, true);

            foreach (AbstractFighter survivor in survivors)
            {
                // A fighter with any active condition does not celebrate.
                bool someConditionActive = survivor.IsSomeConditionActive();
                if (!someConditionActive)
                    Celebration(survivor);
            }
        }

        public override void Exit(FSMState _nextState)
        {
            base.Exit(_nextState);

            myOwner.CombatCamera.Fsm.enabled = true;
        }

        /// <summary>
        /// Uses the gameOver field stored at Enter together with the surrender value passed in.
        /// </summary>
        IEnumerator DelayedStateChange(float _delay, bool _surrender)
        {
            yield return new WaitForSeconds(_delay);

            ChangeState(myOwner.nextRoundState, new Hashtable() { { NextRoundState.GAME_OVER_PARAM_KEY, gameOver }, { NextRoundState.SURRENDER_PARAM_KEY, _surrender } });
        }

        /// <summary>
        /// Fires the "win" animator trigger on a living fighter.
        /// </summary>
        private void Celebration(AbstractFighter _fighter)
        {
            if (!_fighter.IsDead())
            {
                if (_fighter.MyAnimator.GetCurrentAnimatorStateInfo(0).IsTag("IdleAnimationStateTag"))
                {
                    _fighter.MyAnimator.SetTrigger("win");
                }
                else
                {
                    _fighter.MyAnimator.SetTrigger("win");
                }
            }
        }
    }

    [Serializable]
    public class ShowingResultsState : FSM.FSMState
    {
        public string fighterPositionLeftAnchorTag = "ShowingResultsFighterPositionLeft";
        public string fighterPositionRightAnchorTag = "ShowingResultsFighterPositionRight";
        public ParticleSystem levelUpParticles;

        CombatManager myOwner;
        bool gameOver;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        /// <summary>
        /// Shows the match result: it stamps the end time, builds or reads the MatchResult, moves
        /// the camera, lines up the player's fighters between two tagged anchors, makes the enemies
        /// disappear, hides traps and locks normal time.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Freezes the end time that GetCombatLengthInSeconds uses while in this state or the
            // chest state.
            myOwner.combatEndDate = System.DateTime.Now;

            // Detached in Exit; it drives the level-up particles and animation.
            EndGameFighterInfo.OnLevelUp += HandleAnimationLevelUp;
            float musicVolume = SoundManager.Instance.GetMusicVolume();
            // Music is halved relative to its current volume on each entry.
            SoundManager.Instance.SetMusicVolume(musicVolume * 0.5f);
            gameOver = (bool)_parameters["gameOver"];

            bool surrender = false;
            if (_parameters.ContainsKey("surrender"))
            {
                surrender = (bool)_parameters["surrender"];
            }

            // Any running step is interrupted and the turns manager disabled, so no fighter acts
            // during results.
            if (myOwner.TurnsManager.StepTarget != null)
            {
                myOwner.TurnsManager.InterruptCurrentStep(myOwner.TurnsManager.StepTarget, "ShowingResultsState");
                myOwner.TurnsManager.enabled = false;
            }

            RecordVideoManager.Instance.RecordCombatFinish(CombatManager.EXIT_REASON.MATCH_ENDED);

            MatchResult result = null;
            // For a replay the stored result is used, and gameOver is recomputed from whether the
            // user won that result, not from the parameter.
            if (myOwner.IsReplayAvailable)
            {
                result = myOwner.ReplayMatchResult;
                myOwner.ReplayManager.StopReplay();
                if (result.IAmTheWinner())
                {
                    gameOver = false;
                }
                else
                {
                    gameOver = true;
                }
            }
            else
            {
                // For a live match the result comes from MatchsFactory.EndMatch. Its callback
                // stops replay recording with the final result only when RecordReplay is true.
                result = MatchsFactory.Instance.EndMatch(myOwner, myOwner.RoundResults, myOwner.MatchSnapshot, gameOver, surrender, (MatchResult _result) =>
                {
                    if (myOwner.RecordReplay())
                    {
                        myOwner.ReplayManager.StopRecording(_result);
                    }
                });
                GameFSM.Instance.combatState.lastCombatResult = result;
                EventTracker.Instance.CombatEnd(myOwner, result);
            }

            myOwner.MatchResults = result;

            // The camera transition time is handed to the OnShowingResults listeners.
            float time = myOwner.CombatCamera.GoToShowingResultsState();

            if (myOwner.OnShowingResults != null)
            {
                myOwner.OnShowingResults(result, time);
            }

            AbstractFighter[] playerSurvivors = myOwner.GetFighters(true);
            GameObject fighterPositionLeftAnchor = GameObject.FindGameObjectWithTag(fighterPositionLeftAnchorTag);
            GameObject fighterPositionRightAnchor = GameObject.FindGameObjectWithTag(fighterPositionRightAnchorTag);

            // If either anchor tag is missing, everything below is skipped: the lineup, the enemy
            // disappearance, the trap hiding and the time lock.
            if (fighterPositionLeftAnchor == null || fighterPositionRightAnchor == null)
                return;

            // distance points from the right anchor to the left one, so subtracting multiples of
            // its direction from the left anchor walks toward the right anchor.
            Vector3 distance = fighterPositionLeftAnchor.transform.position - fighterPositionRightAnchor.transform.position;
            float distanceMagnitude = distance.magnitude;
            // Spacing splits the anchor gap into count+1 parts. Anchors 6 apart with 2 survivors
            // give a spacing of 2, so fighters stand 2 and 4 units from the left anchor.
            float fighterDistance = distanceMagnitude / (playerSurvivors.Length + 1);
            int lastRoundResultIndex = myOwner.RoundResults.Count - 1;
            MatchResult.RoundResult lastResultResult = myOwner.RoundResults[lastRoundResultIndex];
            // Uses the last round's results for whichever side the user was on, winner or loser.
            var results = lastResultResult.IAmTheWinner(GameFSM.userSaveGame.GetUserInfo().GetUserId(false)) ? lastResultResult.winnerFightersResults : lastResultResult.loserFighterResults;

            int counter = 0;
            foreach (KeyValuePair<string, MatchResult.FighterResult> fighterResult in results)
            {
                // Dead fighters are included through deadPlayerFightersInThisRound; inactive
                // GameObjects are skipped without using a slot.
                AbstractFighter gladiator = CombatManager.Instance.GetFighter(fighterResult.Key, true);
                if (gladiator == null || !gladiator.gameObject.activeSelf)
                    continue;

                Vector3 newPosition = fighterPositionLeftAnchor.transform.position - (distance.normalized) * fighterDistance * (counter + 1);
                Quaternion newRotation = fighterPositionLeftAnchor.transform.rotation;

                gladiator.ToShowingResults(result.IAmTheWinner(), newPosition, newRotation);

                ++counter;
            }

            //Make Dissapear the Bad Guys ;)
            AbstractFighter[] fighters = myOwner.GetFighters(false);
            // Every enemy-tagged fighter is sent to the disappear state.
            foreach (AbstractFighter fighter in fighters)
            {
                fighter.ToDissapearState(true);
            }

            // All traps in the scene are stopped and hidden.
            TrapController[] traps = UnityEngine.Object.FindObjectsOfType<TrapController>();
            foreach (TrapController trap in traps)
            {
                trap.StopAndHideTrap(true);
            }

            myOwner.CombatTimeController.GuaranteeNormalTimeAndBlock();
        }

        public override void Exit(FSMState _nextState)
        {
            base.Exit(_nextState);

            EndGameFighterInfo.OnLevelUp -= HandleAnimationLevelUp;
        }

        /// <summary>
        /// Plays level-up particles at the fighter. The level-up animation trigger fires only when
        /// the match was won. GetFighter is called without dead fighters, so the fighter must still
        /// be in the roster.
        /// </summary>
        void HandleAnimationLevelUp(string _id)
        {
            AbstractFighter fighter = CombatManager.Instance.GetFighter(_id);
            ParticleSystemManager.Instance.Emit(levelUpParticles.gameObject, fighter.transform.position, true);

            if (!gameOver)
            {
                fighter.MyAnimator.SetTrigger("doLevelUp");
            }
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// True when the last gameOver value, the replay-adjusted one for replays, says the player
        /// won.
        /// </summary>
        public bool HasWon()
        {
            return !gameOver;
        }
    }

    [Serializable]
    public class ShowingChestState : FSM.FSMState
    {
        CombatManager myOwner;
        ChestController singleChest;

        public ChestController chestPrefab;
        public string chestPositionAnchorTag = "ShowingChestPositionAnchor";

        [Header("Multi Chest")]
        public float probabilityToShowMultiChests = 1;
        public MultiChestsAnchors MultiChestsAnchors { get; private set; }

        public float multichestRowSpace = 1.0f;
        public float multiChestColumnSpace = 1.0f;
        public int chestRowCount = 3;
        public int chestColumnCount = 3;
        public float rowExtraScaleMult = 0.2f;
        public float rowExtraZOffsets = 0.2f;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
            // Anchors are looked up once. When the scene has none, DelayedShowMultiChests spawns
            // nothing and raises no event.
            this.MultiChestsAnchors = UnityEngine.Object.FindObjectOfType<MultiChestsAnchors>();
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Replays exit straight away without any chest.
            if (myOwner.IsReplayAvailable)
            {
                myOwner.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
            }
            else if (myOwner.MatchResults.multiChests)
            {
                // When the result flags multi chests, that path is taken regardless of the winner
                // and reward checks below.
                EventTracker.Instance.MultiChestOpened(myOwner.MatchSnapshot);
                float time = myOwner.CombatCamera.GoToShowingChestState(true);
                // Chests appear at 70% of the camera transition; a 2 s move shows them after 1.4
                // s.
                myOwner.StartCoroutine(DelayedShowMultiChests(time * 0.7f));
            }
            else
            {
                // A single chest is shown only when there is at least one saveable reward and the
                // user won; otherwise the match exits.
                bool canShowChest = myOwner.MatchResults.randomRewardsRegistry.saveableRewards.Count > 0 && myOwner.MatchResults.IAmTheWinner();

                if (canShowChest)
                {
                    float time = myOwner.CombatCamera.GoToShowingChestState(false);
                    myOwner.StartCoroutine(DelayedShowChest(time * 0.7f));
                }
                else
                {
                    myOwner.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
                }
            }
        }

        IEnumerator DelayedShowChest(float _delay)
        {
            yield return new WaitForSeconds(_delay);

            // Without the anchor no chest is created and OnShowingChest is not raised.
            GameObject chestAnchor = GameObject.FindGameObjectWithTag(chestPositionAnchorTag);
            // chest instanciation
            if (chestAnchor != null)
            {
                ChestController newChest = UnityEngine.Object.Instantiate<ChestController>(chestPrefab);
                newChest.transform.position = chestAnchor.transform.position;
                newChest.transform.rotation = chestAnchor.transform.rotation;

                singleChest = newChest;

                if (myOwner.OnShowingChest != null)
                {
                    myOwner.OnShowingChest(myOwner.MatchResults, newChest, _delay);
                }
            }
        }

        /// <summary>
        /// Spawns one chest per anchor, row by row with a 0.3 s pause after each row, then hands
        /// the whole set to the multi chest controller and notifies listeners.
        /// </summary>
        IEnumerator DelayedShowMultiChests(float _delay)
        {
            yield return new WaitForSeconds(_delay);

            if(this.MultiChestsAnchors != null)
            {
                // The array is sized from GetAnchorsCount while the loops walk rows and columns,
                // so the two counts have to agree.
                ChestController[] chestsArray = new ChestController[this.MultiChestsAnchors.GetAnchorsCount()];
                int counter = 0;

                for (int row = 0; row < this.MultiChestsAnchors.rows.Length; row++)
                {
                    for (int column = 0; column < this.MultiChestsAnchors.rows[row].columns.Length; column++)
                    {
                        Transform anchor = this.MultiChestsAnchors.rows[row].columns[column];

                        var newChest = UnityEngine.Object.Instantiate<ChestController>(this.chestPrefab);
                        // Multi chests don't open on their own, play no idle sound and start in
                        // the wait animation.
                        newChest.openAutomatically = false;
                        newChest.idleSound = null;
                        newChest.Animator.SetBool("enableWait", true);
                        newChest.transform.SetParent(anchor, false);
                        newChest.transform.localPosition = Vector3.zero;
                        newChest.transform.rotation = anchor.rotation;
                        // Each chest turns off its own opening when it lands.
                        newChest.OnChestHitGround += (ChestController _chest) => 
                        {
                            _chest.ToggleCanBeOpened(false); 
                        };

                        chestsArray[counter] = newChest;
                        ++counter;
                    }
                    // Rows appear 0.3 s apart; a three-row layout takes 0.9 s after the initial
                    // delay.
                    yield return new WaitForSeconds(0.3f);
                }

                // The chests are handed over before listeners hear of them, so a listener can use
                // the controller at once.
                MatchsFactory.Instance.multiChestController.SetChests(chestsArray);

                if (myOwner.OnShowingMultiChests != null)
                {
                    myOwner.OnShowingMultiChests(myOwner.MatchResults, MatchsFactory.Instance.multiChestController, _delay);
                }
            }
        }
    }

    [Serializable]
    public class NextRoundState : FSM.FSMState
    {
        /// <summary>
        /// Parameter keys shared with LastDeathState.DelayedStateChange.
        /// </summary>
        public static readonly string GAME_OVER_PARAM_KEY = "gameOver";
        public static readonly string SURRENDER_PARAM_KEY = "surrender";

        CombatManager myOwner;

        public bool GameOver { get; private set; }
        public bool Surrender { get; private set; }

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        /// <summary>
        /// Settles a round. It decides whether the match finishes (all player fighters dead, no
        /// more rounds, or surrender), records the round result when required, and either goes to
        /// results or resets the arena for another round. IsRoundRetry is set to true when GameOver
        /// is true.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            const bool PLAYER_IS_WINNER = true;

            base.Enter(_parameters);

            // Both keys are required parameters.
            GameOver = (bool)_parameters[GAME_OVER_PARAM_KEY];
            Surrender = (bool)_parameters[SURRENDER_PARAM_KEY];

            bool allPlayerFightersAreDead = AreAllPlayerFightersDead();
            bool thereAreMoreRounds = myOwner.ThereAreMoreRounds(!GameOver);
            // For example, a surrender finishes the match even if rounds remain.
            bool finishMatch = allPlayerFightersAreDead || !thereAreMoreRounds || Surrender;

            // Make sure match end, when players loses all all living fighters
            if (!GameOver || finishMatch)
            {
                // A result is stored for every won round and for the final round. A lost round
                // that continues (a retry) adds no entry, so RoundResults only grows on wins or at
                // the end.
                MatchResult.RoundResult roundResult = MatchsFactory.Instance.EndRound(myOwner, myOwner.MatchSnapshot, GameOver, Surrender);
                myOwner.RoundResults.Add(roundResult);
            }

            if (finishMatch)
            {
                // Match ends
                ChangeState(myOwner.shwoingResultsState, new Hashtable() { { "gameOver", GameOver }, { "surrender", Surrender } });
            }
            else
            {
                // Match continue (new round)
                myOwner.IsRoundRetry = GameOver == PLAYER_IS_WINNER;

                bool playerWon = GameOver;

                // GetFighters() returns the whole roster of both sides. Dead fighters are kept for
                // GetFighter lookups and removed from the arena.
                AbstractFighter[] gladiators = myOwner.GetFighters();
                foreach (AbstractFighter gladiator in gladiators)
                {
                    // Gladiator is alive
                    if (gladiator.IsDead() == false)
                        continue;

                    // Gladiator was added to dead gladiators
                    myOwner.deadPlayerFightersInThisRound.Add(gladiator);

                    // Remove all dead gladiators from arena
                    gladiator.ToDissapearState(false);
                }

                // If the player survives on this round (gameOver=false), do the following...
                if (!GameOver)
                {
                    // Increase round count
                    myOwner.RoundIndex += 1;
                    // On a win the player's skill points grow for the new round index and the
                    // enemy's are reset.
                    myOwner.skillPointsManagerPlayer.IncreasePointsForNewRound(myOwner.RoundIndex);
                    myOwner.skillPointsManagerEnemy.ResetSkillPoints();

                    // Spawn the next set of enemies
                    List<Vector3> enemyPositions = new List<Vector3>();
                    bool playerIsAttacker = CombatManager.Instance.PlayerIsAttacker();
                    // Positions of the fighters from GetFighters(playerIsAttacker) are passed on
                    // to build the next round's snapshot.
                    AbstractFighter[] enemies = CombatManager.Instance.GetFighters(playerIsAttacker);

                    for (int i = 0; i < enemies.Length; i++)
                    {
                        enemyPositions.Add(enemies[i].GetPoint().Position3D());
                    }

                    // The round snapshot for the new RoundIndex is generated here, before
                    // FightersInitializationForNewRound reads it through InitializeFighters.
                    MatchsFactory.Instance.GenerateNewRoundSnapshot(myOwner.MatchSnapshot, myOwner.BaseMatch.GetCombatModeSO<RoundsCombatMode>(), myOwner.RoundIndex, enemyPositions);

                    // Reset dead gladiators
                    myOwner.deadPlayerFightersInThisRound.Clear();
                }

                myOwner.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.NORMAL, true);
                myOwner.TurnsManager.Reset();
                myOwner.Grid.ResetForNewRound();

                // Auto mode is switched off between rounds, and the fighter collections are then
                // emptied so that the new round rebuilds them.
                myOwner.ToggleAutoMode(false);

                // Reset fighters
                myOwner.ClearAllFighters();
                // GameOver is passed on, so new enemies are created only after a won round.
                myOwner.StartCoroutine(RoundInitialization(GameOver));
            }
        }

        /// <summary>
        /// Compares the kill total accumulated over all rounds with the number of the player's
        /// fighters that can fight. With 4 able fighters, 4 kills in total give true. A count of
        /// zero always gives false.
        /// </summary>
        bool AreAllPlayerFightersDead()
        {
            // The player's info is the snapshot's playerInfo when the player attacks, and
            // enemyInfo otherwise.
            bool playerIsAttacker = myOwner.PlayerIsAttacker();
            MatchSnapshot.MatchPlayerInfo playerInfo = playerIsAttacker ? myOwner.MatchSnapshot.playerInfo : myOwner.MatchSnapshot.enemyInfo;;
            return playerInfo.fightersCountThatCanCombat != 0 && myOwner.combatState.TotalPlayerKilledFighters == playerInfo.fightersCountThatCanCombat;
        }

        /// <summary>
        /// Waits for the camera reset, refreshes the drag area, rebuilds fighters (spawning new
        /// enemies only after a won round), raises OnNextRoundConfigured and returns to idle.
        /// </summary>
        IEnumerator RoundInitialization(bool _gameOver)
        {
            float time = myOwner.CombatCamera.ResetForNewRound();

            yield return new WaitForSeconds(time);

            myOwner.StartCoroutine(myOwner.UpdateVisibleMeshArea());
            // Yielding on the nested coroutine holds the event and the state change until all
            // fighters are ready.
            yield return myOwner.StartCoroutine(myOwner.FightersInitializationForNewRound(!_gameOver));

            if (myOwner.OnNextRoundConfigured != null)
                myOwner.OnNextRoundConfigured(_gameOver);
            ChangeState(myOwner.idleState);
        }
    }

    [Serializable]
    public class SelectPowerUpState : FSM.FSMState
    {
        CombatManager myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        /// <summary>
        /// Repeats the skill point setup that StartCombat does. On a normal round the player's
        /// first-round flag is true only at RoundIndex 0 and the enemy's is always true; on a retry
        /// only the player side is initialized again, with true.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if ( myOwner.IsRoundRetry == false)
            {
                myOwner.skillPointsManagerPlayer.Initialize( myOwner.FilterGladiatorsByTag("Player", myOwner.fighters), myOwner.FilterGladiatorsByTag("Enemy", myOwner.fighters),
                                                                myOwner.RoundIndex == 0, myOwner.RoundIndex);
                myOwner.skillPointsManagerEnemy.Initialize( myOwner.FilterGladiatorsByTag("Enemy", myOwner.fighters), myOwner.FilterGladiatorsByTag("Player", myOwner.fighters),
                                                                true, myOwner.RoundIndex);
            }
            else
            {
                myOwner.skillPointsManagerPlayer.Initialize( myOwner.FilterGladiatorsByTag("Player", myOwner.fighters), myOwner.FilterGladiatorsByTag("Enemy", myOwner.fighters),
                                                                true, myOwner.RoundIndex);

            }
        }
    }

    /// <summary>
    /// Delegate signatures for the match lifecycle events below.
    /// </summary>
    public delegate void HandleInitialization(CombatManager _combatManager);
    public delegate void HandleShowingResults(MatchResult _matchResult, float _animationTime);
    public delegate void HandleLastDeathState(bool _gameOver, bool _surrender, bool _thereAreMoreRounds);
    public delegate void HandleNextRound(bool _gameOver);
    public delegate void HandleShowingChest(MatchResult _matchResult, ChestController _chest, float _animationTime);
    public delegate void HandleShowingMultiChests(MatchResult _matchResult, MultiChestsController _multiChestController, float _animationTime);
    public delegate void HandleFighterAdded(AbstractFighter _fighter, bool _isPlayer);

    /// <summary>
    /// Static events survive the instance, so OnDestroy clears them to drop subscribers from a
    /// finished scene.
    /// </summary>
    public static event HandleInitialization OnCombatStarted;
    public static event HandleInitialization OnAllEnemiesInitialized;
    public event HandleShowingResults OnShowingResults;
    public event HandleLastDeathState OnLastDeathState;
    public event HandleNextRound OnNextRoundConfigured;
    public event HandleShowingChest OnShowingChest;
    public event HandleShowingMultiChests OnShowingMultiChests;
    /// <summary>
    /// Raised when a fighter joins the pre-combat list, after its arena-enter animation;
    /// OnFighterRemoved is raised from RemoveFighterFromTempList.
    /// </summary>
    public event HandleFighterAdded OnFighterAdded;
    public event HandleFighterAdded OnFighterRemoved;

    /// <summary>
    /// Read by SetControlMode. DEFINED_BY_STATE leaves the fighters' own modes, and PLAYER_MANUAL
    /// splits manual player fighters from fully automatic enemies.
    /// </summary>
    public enum AUTO_MODE
    {
        DEFINED_BY_STATE,
        MANUAL,
        SEMI_AUTO,
        FULL_AUTO,
        PLAYER_MANUAL,
        NONE,
    }

    public enum EXIT_REASON
    {
        SURRENDER_BEFORE_BATTLE,
        SURRENDER_DURING_BATTLE,
        TIME_OUT,
        CONNECTION_LOST,
        MATCH_ENDED,
        FIND_NEXT,
        REPLAY_EXIT,
        ERROR,
        EXIT,
        CHAINED_MATCH_GIVE_UP,
        CHAINED_MATCH_NEXT_COMBAT,
        MATCH_ENDED_BACK_TO_MAP,
        WIN
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the nested states and other classes go through it.
    /// </summary>
    [HideInInspector]
    public static CombatManager Instance;

    /// <summary>
    /// Indexes the per-round data in the snapshot; NextRoundState raises it only after a won round.
    /// </summary>
    public int RoundIndex { get; private set; }

    public GFFGrid Grid { get; private set; }

    public SkillsManager SkillsManager { get; private set; }

    public TurnsManager TurnsManager { get; private set; }

    public CombatTimeController CombatTimeController { get; private set; }

    public event Action<EXIT_REASON> OnExit;
    /// <summary>
    /// Loaded from the snapshot in Initialize; several paths assume it is non-null after that.
    /// </summary>
    public BaseMatch BaseMatch { get; private set; }
    public MatchSnapshot MatchSnapshot { get; private set; }
    public SerializableChainedMatch ChainedMatch { get; private set; }
    /// <summary>
    /// True after InitializeForChainedMatch.
    /// </summary>
    public bool IsChainedMatch { get { return ChainedMatch != null; } }
    public MatchResult MatchResults { get; private set; }
    public CombatDebugCamera CombatCamera { get; private set; }
    public bool ExploreMode { get; set; }
    public CombatStats Stats { get; set; }
    public List<FighterClassRestrictionsSV> ClassRestrictions { get; private set; }

    public ReplayManager ReplayManager { get; private set; }

    public event Action<bool> OnAutoModeModified;

    public MatchResult ReplayMatchResult { get; private set; }

    public bool CombatPaused { get; private set; }
    public MatchIntro MatchIntro { get; private set; }
    /// <summary>
    /// Created in Awake; it receives one entry per won round plus one for the final round (see
    /// NextRoundState).
    /// </summary>
    public List<MatchResult.RoundResult> RoundResults { get; private set; }

    /// <summary>
    /// True only after InitializeForReplay; many steps branch on it to skip saving, tracking and
    /// costs.
    /// </summary>
    public bool IsReplayAvailable { get { return ReplayMatchResult != null; } }
    /// <summary>
    /// Set by NextRoundState; StartCombat and SelectPowerUpState read it to re-initialize only the
    /// player's skill points.
    /// </summary>
    public bool IsRoundRetry { get; private set; }

    public SoftOrderSystem SoftOrderSystem { get; private set; }
    public FSM Fsm { get; private set; }
    /// <summary>
    /// Not stored here; SearchAndInitializeModule parents the module and initializes it directly.
    /// </summary>
    CombatModule CombatModule { get; set; }

    /// <summary>
    /// Set at the end of FightersInitialization, once both teams have loaded.
    /// </summary>
    public bool Initialized { get; set; }

    /// <summary>
    /// Publishes the singleton, builds the resolution changer, finds the scene services the states
    /// depend on and registers every state with a new FSM. Initialize is expected afterwards to
    /// load a match.
    /// </summary>
    void Awake()
    {
        Instance = this;
        RoundResults = new List<MatchResult.RoundResult>();

        // The serialized field is used as a prefab and a fresh instance is configured with the
        // main camera.
        ScreenResolutionChanger screeenChanger = Instantiate<ScreenResolutionChanger>(this.screenResolutionChanger);
        screeenChanger.Initialize(Camera.main, QualitySettingsConfigurator.Instance.resolutionMultiplier);

        Grid = FindObjectOfType<GFFGrid>();
        if (Grid == null)
        {
            Debug.LogError("Hay un Grid sin instanciar en la escena");
        }

        SkillsManager = FindObjectOfType<SkillsManager>();
        TurnsManager = FindObjectOfType<TurnsManager>();
        CombatCamera = FindObjectOfType<CombatDebugCamera>();
        CombatTimeController = GetComponent<CombatTimeController>();
        ReplayManager = GetComponent<ReplayManager>();
        newCombatHud = FindObjectOfType<NewCombatHud>();
        SoftOrderSystem = FindObjectOfType<SoftOrderSystem>();

        // All nine state objects are added; each one's Init resolves its owner.
        Fsm = FSM.CreateFSM(this);
        Fsm.AddFSMState(new FSM.FSMState[] {
            introState, idleState, placeFighterState, lastDeathState, shwoingResultsState, combatState, chestState,
            nextRoundState, selectPowerUpState
        });

        // The drag area is found once by tag; it may stay null, and the code that uses it checks
        // for that in most places.
        dragVisibleArea = GameObject.FindGameObjectWithTag(dragFighterAreaTag);

        Time.timeScale = defaultTimeScale;

        // Release builds never skip the intro.
        if (!Debug.isDebugBuild)
        {
            skipIntro = false;
        }
    }

    /// <summary>
    /// Depends on Awake having resolved ReplayManager and SoftOrderSystem; OnDisable undoes both
    /// subscriptions.
    /// </summary>
    void OnEnable()
    {
        this.ReplayManager.OnReplayVerificationFailed += HandleReplayVerificationFailed;


        SoftOrderSystem.RegisterNewOrder += SoftOrderSystemOnRegisterNewOrder;
        SoftOrderSystem.OrderRemoved += SoftOrderSystemOnOrderRemoved;
    }

    void OnDisable()
    {
        this.ReplayManager.OnReplayVerificationFailed -= HandleReplayVerificationFailed;

        SoftOrderSystem.RegisterNewOrder -= SoftOrderSystemOnRegisterNewOrder;
        SoftOrderSystem.OrderRemoved -= SoftOrderSystemOnOrderRemoved;
    }

    /// <summary>
    /// Space toggles game speed, but only during combat. With defaultTimeScale 1, a press at 1
    /// gives 0, clamped to 0.1; the next press gives 1 − 0.1 = 0.9.
    /// </summary>
    void Update()
    {
        if (Fsm.GetCurrentState() == combatState)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                Time.timeScale = defaultTimeScale - Time.timeScale;
                Time.timeScale = Mathf.Clamp(Time.timeScale, 0.1f, defaultTimeScale);
            }
        }
    }

    /// <summary>
    /// Clears the singleton and static events so nothing keeps a destroyed manager alive.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        OnAllEnemiesInitialized = null;
        OnCombatStarted = null;
    }

    /// <summary>
    /// Handles a replay that failed verification: it pauses and opens an error window. When the
    /// window is closed it unpauses and, outside debug and developer builds, applies the recorded
    /// first-round outcome to health: winners get their stored normalized health and losers get 0.
    /// </summary>
    public void HandleReplayVerificationFailed()
    {
        // Ignored while the game is already leaving the scene.
        if (GameFSM.Instance.IsExitting)
            return;

        if (IsReplayAvailable)
        {
            TogglePause(true);
            string title = RebornLocalization.Get(REPLAY_ERROR_TITLE_KEY);
            string msg = RebornLocalization.Get(REPLAY_ERROR_MSG_KEY);
            newCombatHud.OpenErrorWindow(title, msg, () =>
            {
                TogglePause(false);

                bool isDebug = Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled;
                // Only round 0 of the replay result is used.
                MatchResult.RoundResult result = ReplayMatchResult.GetRoundResult(0);

                if (isDebug == false)
                {
                    foreach (KeyValuePair<string, MatchResult.FighterResult> kvp in result.winnerFightersResults)
                    {
                        AbstractFighter fighter = CombatManager.Instance.GetFighter(kvp.Key);
                        if (fighter != null)
                        {
                            fighter.MyLifeModule.SetLifeProgress(kvp.Value.normalizedHealth);
                        }
                    }

                    foreach (KeyValuePair<string, MatchResult.FighterResult> kvp in result.loserFighterResults)
                    {
                        AbstractFighter fighter = CombatManager.Instance.GetFighter(kvp.Key);
                        if (fighter != null)
                        {
                            fighter.MyLifeModule.SetLifeProgress(0);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Only orders that target an enemy are forwarded to the fighter's FighterOrder component;
    /// other order types are ignored here.
    /// </summary>
    void SoftOrderSystemOnRegisterNewOrder(AbstractFighter fighter, SoftOrderSystem.OrderData order)
    {
        if (order.OrderType == OrderTargetType.Enemy)
        {
            FighterOrder fighterOrder = fighter.GetComponent<FighterOrder>();
            if (fighterOrder != null)
            {
                fighterOrder.GiveAttackEnemyOrder(order.Enemy);
            }
        }
    }

    /// <summary>
    /// Mirrors the registration handler: removal is forwarded only for enemy-target orders,
    /// together with whether another order replaced this one.
    /// </summary>
    void SoftOrderSystemOnOrderRemoved(SoftOrderSystem.OrderData order, bool otherOrderAdded)
    {
        if (order.OrderType == OrderTargetType.Enemy)
        {
            FighterOrder fighterOrder = order.Fighter.GetComponent<FighterOrder>();
            if (fighterOrder != null)
            {
                fighterOrder.RemoveAttackEnemyOrder(order.Enemy, otherOrderAdded);
            }
        }
    }

    /// <summary>
    /// Loads a match. It stores the snapshot and base match, picks music, loads traps, adds
    /// live-event decoration, sets up class restrictions and the intro, picks the order system
    /// mode, then starts the drag area refresh and the asynchronous fighter loading and attaches
    /// the combat module. It returns before the fighters exist; Initialized and
    /// OnAllEnemiesInitialized mark completion.
    /// </summary>
    public void Initialize(MatchSnapshot _match, bool _exploreMode)
    {
        MatchSnapshot = _match;
        ExploreMode = _exploreMode;
        // Other methods dereference BaseMatch without checking, although it is tested for null
        // further down.
        BaseMatch = MatchSnapshot.LoadBaseMatch<BaseMatch>();
        Stats = new CombatStats();

        // MULTIPLAYER_EVENT_CONFIG matches play the defensive-configuration music and stop the
        // crowd sound; every other type plays mainMusic.
        AudioClip musicToUse = null;
        if(_match.type != MatchTypes.MULTIPLAYER_EVENT_CONFIG)
        {
            musicToUse = mainMusic;
        }
        else
        {
            musicToUse = musicForDefensiveConfig;
        }
        SoundManager.Instance.PlayMusic(musicToUse);

        if(_match.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG)
        {
            BattleArenaSounds.Instance.StopCrowd();
        }

        // Traps come from the snapshot's preset before any fighter is placed.
        ScenarioTrapPreset.LoadPreset(MatchSnapshot.trapsConfis, true);

        bool thereAreActivesLiveEvents = LiveEventManager.Instance.ThereIsAnActiveLiveEvent();
        bool isRandomEvent = LiveEventManager.Instance.currentEvent.GetLiveMatchesType() == LiveMatchesType.RANDOM;
        bool isPartOfLiveEvent = MatchSnapshot.IsPartOfLiveEvent();
        // Decoration is added only when a live event is active, the event uses random matches and
        // this snapshot's event id equals the current event's id.
        if (thereAreActivesLiveEvents)
        {
            if (isRandomEvent)
            {
                if (isPartOfLiveEvent)
                {
                    string liveEventId = MatchSnapshot.liveEventId;
                    SerializableLiveEvent currentEvent = LiveEventManager.Instance.currentEvent;

                    if (currentEvent.GetEventDataID() == liveEventId)
                    {
                        GameObject decorationPrefab = Resources.Load<GameObject>(LiveEventManager.Instance.GetCombatDecorationPrefabPath());
                        if (decorationPrefab != null)
                        {
                            Instantiate(decorationPrefab, Vector3.zero, Quaternion.identity);
                        }
                    }
                }
            }
        }

        if (BaseMatch != null)
        {
            ClassRestrictions = BaseMatch.InitializeRestrictions();

            // Only campaign matches can carry an intro; without one, or for any other match type,
            // the arena jingle plays instead.
            CampaignMatch campaigMatch = BaseMatch as CampaignMatch;
            if (campaigMatch != null)
            {
                if (campaigMatch.intro != null)
                {
                    MatchIntro = Instantiate<MatchIntro>(campaigMatch.intro);
                    MatchIntro.transform.position = Vector3.zero;
                }
                else
                {
                    BattleArenaSounds.Instance.PlayArenaJingle();
                }
            }
            else
            {
                BattleArenaSounds.Instance.PlayArenaJingle();
            }
        }

        // Segment B selects drag-and-tap orders; any other segment disables soft orders.
        if (SegmentsBoard.Instance.OrderSystem == SegmentTypes.B)
            SoftOrderSystem.ChangeMode(SoftOrderSystem.OrderSystemMode.DragAndTap);
        else
            SoftOrderSystem.ChangeMode(SoftOrderSystem.OrderSystemMode.None);

        StartCoroutine(UpdateVisibleMeshArea());

        // Runs as a coroutine, so StartCombat must not be called until it has finished.
        StartCoroutine(FightersInitialization());

        SearchAndInitializeModule(MatchSnapshot);
    }

    /// <summary>
    /// The replay result is stored before Initialize so that IsReplayAvailable is already true
    /// during loading.
    /// </summary>
    public void InitializeForReplay(MatchResult _result)
    {
        ReplayMatchResult = _result;
        Initialize(_result.matchSnapshot, false);
    }

    /// <summary>
    /// The chained match is stored first so that IsChainedMatch holds throughout Initialize.
    /// </summary>
    public void InitializeForChainedMatch(SerializableChainedMatch _chainedMatch, MatchSnapshot _currentStageMatchSnapshot)
    {
        ChainedMatch = _chainedMatch;
        Initialize(_currentStageMatchSnapshot, false);
    }


    /// <summary>
    /// Collects fighters already in the scene, spawns both teams from the snapshot in parallel and
    /// polls once per frame until both finish. It then enters introState, ends the loading screen
    /// (now, or when the intro has initialized) and raises OnAllEnemiesInitialized.
    /// </summary>
    IEnumerator FightersInitialization()
    {
        bool enemyFightersInitialized = false;
        bool playerFightersInitialized = false;

        // Sorting by name gives a stable order to objects returned by FindObjectsOfType.
        AbstractFighter[] fightersInScene = FindObjectsOfType<AbstractFighter>();

        // Sort by name
        Array.Sort<AbstractFighter>(fightersInScene, (AbstractFighter fighter1, AbstractFighter fighter2) => fighter1.name.CompareTo(fighter2.name));

        // Banners are initialized below but kept out of tempFightersList.
        foreach (AbstractFighter fighter in fightersInScene)
        {
            if (fighter.IsBanner == true)
                continue;

            tempFightersList.Add(fighter);
            UpdateDraggingArea(fighter);
        }

        // The attacker flag of each InitializeFighters call decides the tag, so whichever info
        // belongs to the attacker ends up player-tagged.
        bool playerIsAttacker = PlayerIsAttacker();

        // Initialize always player fighters on Scene
        for (int i = 0; i < fightersInScene.Length; i++)
        {
            AbstractFighter gladiator = fightersInScene[i];

            if (gladiator.IsBanner == false)
            {
                // Fighters placed in the scene start at full health with a fixed stat setup.
                gladiator.Initialize(Grid, 1, false);
                gladiator.MyStats.Initialize(0,FighterManager.GetMaxMetalevel(false),0,0);
                SkillsManager.RegisterSkills(gladiator);
            }
            else
            {
                gladiator.InitializeAsBanner(Grid);
            }
        }

        // initialize enemies to be attacked
        InitializeFighters(MatchSnapshot.enemyInfo, !playerIsAttacker, (AbstractFighter[] _loadedFighters) =>
        {
            // Flags set from the spawn callbacks; the loop below waits on both.
            enemyFightersInitialized = true;
        });

        // initiliaze players to play
        InitializeFighters(MatchSnapshot.playerInfo, playerIsAttacker, (AbstractFighter[] _loadedFighters) =>
        {
            playerFightersInitialized = true;
        });

        // Each flag is set only after every fighter of that side has played its arena-enter
        // animation.
        while (!playerFightersInitialized || !enemyFightersInitialized)
        {
            yield return new WaitForEndOfFrame();
        }

        Fsm.ChangeState(introState);
        if (MatchIntro == null)
        {
            GameFSM.Instance.EndLoadingScreen();
            SoundManager.Instance.Play2DSound(mapJingleFx, SoundManager.SoundMangerAudiomixers.SFX);
        }
        else
        {
            // Ends the loading screen straight away if the intro is ready, otherwise when it
            // reports OnInitialized.
            if (MatchIntro.AlreadyInitialized)
            {
                GameFSM.Instance.EndLoadingScreen();
            }
            else
            {
                MatchIntro.OnInitialized += () =>
                {
                    GameFSM.Instance.EndLoadingScreen();
                };
            }
        }

        Initialized = true;

        if (OnAllEnemiesInitialized != null)
        {
            OnAllEnemiesInitialized(this);
        }

        // Mission-open tracking is skipped for replays.
        if (!IsReplayAvailable)
        {
            EventTracker.Instance.MissionOpened(MatchSnapshot);
        }
    }

    /// <summary>
    /// Rebuilds the roster for a new round. Living non-banner scene fighters are reset and
    /// re-listed. When _createNewEnemies is true, the enemy info for the current RoundIndex is
    /// spawned and both new and surviving fighters are turned toward their nearest enemy.
    /// OnAllEnemiesInitialized is raised in every case.
    /// </summary>
    IEnumerator FightersInitializationForNewRound(bool _createNewEnemies)
    {
        bool enemyFightersInitialized = false;

        // The scene is searched again because ClearAllFighters emptied both collections.
        AbstractFighter[] fightersInScene = FindObjectsOfType<AbstractFighter>();

        // Sort by name
        Array.Sort<AbstractFighter>(fightersInScene, (AbstractFighter fighter1, AbstractFighter fighter2) => fighter1.name.CompareTo(fighter2.name));

        foreach (AbstractFighter fighter in fightersInScene)
        {
            // Ignore dead fighters
            if(fighter.IsDead() || fighter.IsBanner == true)
            {
                continue;
            }
            // Survivors are reset before being listed so they enter the round fresh.
            fighter.ResetForNextRound();
            tempFightersList.Add(fighter);
            UpdateDraggingArea(fighter);
        }

        if (_createNewEnemies)
        {
            bool playerIsAttacker = PlayerIsAttacker();

            // initialize enemies to be attacked
            InitializeFighters(MatchSnapshot.enemyInfo, !playerIsAttacker, (AbstractFighter[] _loadedFighters) =>
            {
                enemyFightersInitialized = true;

                // Make sure new fighters are looking at each other :)
                for (int i = 0; i < _loadedFighters.Length; i++)
                {
                    AbstractFighter fighter = _loadedFighters[i];
                    // Newly loaded fighters snap instantly (true) toward their nearest enemy.
                    AbstractFighter directioningEnemy = Grid.GetNearestEnemy(fighter);
                    if (directioningEnemy != null)
                    {
                        fighter.FighterMovementRotation.LookAtPoint(directioningEnemy.GetPoint().Position3D(), true);
                        fighter.MyIk.SetTarget(directioningEnemy.MyTransform);
                    }
                }
            });

            // Waits one frame at a time until the new enemies have finished their arena-enter
            // animations.
            while (!enemyFightersInitialized)
            {
                yield return new WaitForEndOfFrame();
            }

            // Make sure surviving fighters are looking at each other :)
            foreach (AbstractFighter fighter in fightersInScene)
            {
                // Ignore dead fighters
                if (fighter.IsDead() || fighter.IsBanner == true)
                {
                    continue;
                }

                AbstractFighter directioningEnemy = Grid.GetNearestEnemy(fighter);
                if (directioningEnemy != null)
                {
                    // Survivors turn toward their nearest enemy without snapping (false), unlike
                    // new arrivals.
                    fighter.FighterMovementRotation.LookAtPoint(directioningEnemy.GetPoint().Position3D(), false);
                    fighter.MyIk.SetTarget(directioningEnemy.MyTransform);
                }
            }
        }

        if (OnAllEnemiesInitialized != null)
        {
            OnAllEnemiesInitialized(this);
        }
    }

    /// <summary>
    /// Seeds every named random stream used in combat from the same snapshot seed, so all of them
    /// start from values fixed by MatchSnapshot.randomSeed.
    /// </summary>
    void SetSeeds(uint _randomSeed)
    {
        string additionalInfo = "StartCombat";

        CombatRandom.SetSeed(seedID, _randomSeed, additionalInfo);

        CombatRandom.SetSeed(NewFighterAI.seedID, _randomSeed, additionalInfo);
        CombatRandom.SetSeed(SkillsAIDirector.AI_DIRECTOR_SEED_ID, _randomSeed, additionalInfo);
        CombatRandom.SetSeed(SkillsAIDirector.SEED_ID_DEFENDER_TIMER, _randomSeed, additionalInfo);
        CombatRandom.SetSeed(SkillsAIDirector.SEED_ID_ATTACKER_TIMER, _randomSeed, additionalInfo);
        CombatRandom.SetSeed(SkillsAIEvaluator.SEED_ID_FOR_ATTACKER, _randomSeed, additionalInfo);
        CombatRandom.SetSeed(SkillsAIEvaluator.SEED_ID_FOR_DEFENDER, _randomSeed, additionalInfo);
        CombatRandom.SetSeed(AbstractFighter.seedID, _randomSeed, additionalInfo);
        CombatRandom.SetSeed(DamageCondition.seedID, _randomSeed, additionalInfo);
        // The stream name is assigned before seeding so that DependentRandom draws from the stream
        // seeded on the next line.
        DependentRandom.seedID = "CombatManagerSeedId";
        CombatRandom.SetSeed(DependentRandom.seedID, _randomSeed, additionalInfo);
        CombatRandom.SetSeed(HitActionController.seedID, _randomSeed, additionalInfo);
        CombatRandom.SetSeed("DashAction", _randomSeed, additionalInfo);
    }

    /// <summary>
    /// With PLAYER_MANUAL, player fighters are manual and others fully automatic; with
    /// DEFINED_BY_STATE nothing is changed; any other value is applied to every fighter.
    /// </summary>
    void SetControlMode(AbstractFighter[] _fighters)
    {
        foreach (AbstractFighter fighter in _fighters)
        {
            if (autoMode == AUTO_MODE.PLAYER_MANUAL)
            {
                if (fighter.IsPlayer)
                {
                    fighter.SetAutoMode(AUTO_MODE.MANUAL);
                }
                else
                {
                    fighter.SetAutoMode(AUTO_MODE.FULL_AUTO);
                }
            }
            else if (autoMode != AUTO_MODE.DEFINED_BY_STATE)
            {
                fighter.SetAutoMode(autoMode);
            }
        }
    }

    /// <summary>
    /// Spawns one side's fighters for the current RoundIndex and calls _callback once all of them
    /// have finished their arena-enter animation. The array holds them in completion order, not
    /// snapshot order. With zero fighters the callback fires at once with an empty array.
    /// </summary>
    public void InitializeFighters(MatchSnapshot.MatchPlayerInfo _playerInfo, bool _isAttacker, Action<AbstractFighter[]> _callback)
    {
        // RoundIndex must have a matching entry in this player's rounds.
        RoundSnapshot currentRoundSnapshot = _playerInfo.rounds[RoundIndex];

        List<AbstractFighter> listOfFighters = new List<AbstractFighter>();
        int fightersToLoad = currentRoundSnapshot.fightersIds.Count;

        AbstractFighter[] currentFighters = GetFighters(_isAttacker);
        int alreadyLoadedFighters = currentFighters.Length;

        // Early return (Th numbers of fighters is 0)
        if (fightersToLoad == 0)
        {
            _callback.Invoke(listOfFighters.ToArray());
            return;
        }

        for (int i = 0; i < currentRoundSnapshot.fightersIds.Count; i++)
        {
            // The ids, positions, rotations and scales lists of the round snapshot are read with
            // the same index, so they must be the same length.
            FighterData fd = _playerInfo.GetFighter(currentRoundSnapshot.fightersIds[i]);
            // Defender-side fighters take the snapshot's elo modifier.
            if (!_isAttacker)
            {
                fd.m_eloModifier = MatchSnapshot.m_eloModifier;
            }

            Vector3 position = currentRoundSnapshot.positions[i];
            Quaternion orientation = currentRoundSnapshot.rotations[i];
            float scale = currentRoundSnapshot.scales[i];
            // MULTIPLAYER_EVENT_CONFIG matches spawn at full health with no max-health clamp;
            // other types use the stored normalized health.
            float lifeProgress = (MatchSnapshot.type != MatchTypes.MULTIPLAYER_EVENT_CONFIG) ? fd.normalizedHealth : 1;

            bool clampMaxHealth = MatchSnapshot.type != MatchTypes.MULTIPLAYER_EVENT_CONFIG;
            InstantiateAndInitializeFighter(fd, position, orientation, scale, _isAttacker, lifeProgress, clampMaxHealth, (AbstractFighter _fighter) =>
            {
                _fighter.ArenaEnterAnimation(() =>
            {
                listOfFighters.Add(_fighter);
                tempFightersList.Add(_fighter);

                if (OnFighterAdded != null)
                    OnFighterAdded(_fighter, _fighter.IsPlayer);

                // Completion is counted rather than tracked per index. With 3 ids, the callback
                // fires when the third animation ends, whichever fighter that is.
                if (listOfFighters.Count == fightersToLoad)
                    _callback.Invoke(listOfFighters.ToArray());
            });
            });
        }
    }

    /// <summary>
    /// Requests an asynchronous fighter build and, in its callback, positions the fighter, tags and
    /// layers it by side, initializes it as a fighter or a banner, applies scale to non-player
    /// fighters and adds a placement obstacle to defenders before passing the fighter on.
    /// </summary>
    void InstantiateAndInitializeFighter(FighterData _fightersData, Vector3 _position, Quaternion _orientation, float _scale,
                                            bool _isAttacker, float _lifeProgress, bool _clampMaxHealth, Action<AbstractFighter> _callback)
    {
        // Everything below runs when FighterManager has created the object, not when this method
        // returns.
        Action<GameObject, FighterData> createCallback = (GameObject newFighter, FighterData fighterData) =>
        {
            newFighter.transform.position = _position;
            newFighter.transform.rotation = _orientation;

            AbstractFighter fighter = newFighter.GetComponent<AbstractFighter>();

            // In debug or developer builds the test skill is added to every fighter unless video
            // mode is on.
            bool isDebug = DeveloperMenu.DeveloperMenuEnabled || Debug.isDebugBuild;

            if (isDebug && testTargetSkillForAllFighters != null && !DeveloperMenu.VideoMode)
            {
                fighter.activeSkills.Add(testTargetSkillForAllFighters);
            }

            if (fighter == null)
                return;

            // The attacker side receives playerTag and the player layer, and the defender side the
            // enemy ones, recursively through MoveToLayer.
            if (_isAttacker)
            {
                newFighter.tag = playerTag;
                newFighter.transform.MoveToLayer(LayerMask.NameToLayer(playerLayer));
            }
            else
            {
                newFighter.tag = enemyTag;
                newFighter.transform.MoveToLayer(LayerMask.NameToLayer(enemyLayer));
            }

            if (!fighter.IsBanner)
            {
                fighter.Initialize(Grid, _lifeProgress, _clampMaxHealth);
            }
            else
            {
                fighter.InitializeAsBanner(Grid);
            }

            // Scaling applies only to fighters for which IsPlayer is false.
            FighterScaleHelper scaleHelper = fighter.GetComponent<FighterScaleHelper>();

            if (scaleHelper != null && !fighter.IsPlayer)
            {
                // A snapshot scale of exactly 1 with useCombatFighterScales lets the helper choose
                // the scale; any other value, such as 1.2, is applied as given.
                bool useScaleBasedOnSetting = (_scale == 1 && BaseMatch.useCombatFighterScales);

                if (useScaleBasedOnSetting)
                {
                    scaleHelper.Initialize(fighter);
                }
                else
                {
                    scaleHelper.Initialize(fighter, _scale);
                }
            }

            // Defender fighters carve the placement area so the player cannot drop fighters next
            // to them.
            if (!_isAttacker)
            {
                UpdateDraggingArea(fighter);
            }

            _callback.Invoke(fighter);
        };

        // The stat bonus comes from the snapshot info matching the side, and the fighter is built
        // with the visual, stats and combat prefab parts.
        Dictionary<StatType, float> statBonus = null;

        if (_isAttacker)
            statBonus = MatchSnapshot.playerInfo.fighterStatBonus;
        else
            statBonus = MatchSnapshot.enemyInfo.fighterStatBonus;

        // Create fighter from server data
        FighterManager.Instance.InstantiateAsyncFighter(_fightersData.id, _fightersData, true, true, createCallback, statBonus,   FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.COMBAT);
    }

    //Called from place fighter state
    public void AddPlayerFighterManually(FighterData _fighterData, Vector3 _position, Quaternion _orientation, bool _isPlayer, Action<AbstractFighter> _fighterAddedCallback, bool _celebration = true)
    {
        // Works on a copy so the caller's FighterData is left as it is.
        FighterData copyOfFighterData = _fighterData.CreateCopy();
        // Starts at full health; only for match types other than MULTIPLAYER_EVENT_CONFIG is it
        // replaced by stored health.
        float lifeProgress = 1;

        if (MatchSnapshot.type != MatchTypes.MULTIPLAYER_EVENT_CONFIG)
        {
            // Update multiple fighter preview
            lifeProgress = _fighterData.normalizedHealth;

            // Scans round results from newest to oldest and takes the first entry for this
            // fighter. If rounds 0 and 1 both list it, round 1's originalNormalizedHealth is used.
            if (RoundResults.Count > 0)
            {
                for (int i = RoundResults.Count - 1; i >= 0; i--)
                {
                    MatchResult.RoundResult roundResult = RoundResults[i];
                    MatchResult.FighterResult fighterResult = roundResult.GetFighterResult(_fighterData.id, i, MatchSnapshot.playerInfo.id);

                    // Find FighterResult with that modified life
                    if (fighterResult != null)
                    {
                        // Update life to new (resulta index = last) result
                        lifeProgress = fighterResult.originalNormalizedHealth;
                        break;
                    }
                }
            }
        }

        AbstractFighter[] currentFighters = GetFighters(_isPlayer);
        int alreadyLoadedFighters = currentFighters.Length;

        bool clampMaxHealth = MatchSnapshot.type != MatchTypes.MULTIPLAYER_EVENT_CONFIG;
        // Blocks CanStartCombat until the arena-enter callback below clears it.
        instantiatingPlayerFighter = true;
        // Manually added fighters always use scale 1.
        InstantiateAndInitializeFighter(copyOfFighterData, _position, _orientation, 1, _isPlayer, lifeProgress, clampMaxHealth, (AbstractFighter _newFighter) =>
        {
            if (_fighterAddedCallback != null)
                _fighterAddedCallback(_newFighter);

            // The caller's callback runs before the fighter is listed and animated.
            tempFightersList.Add(_newFighter);

            // OnFighterAdded is raised, and instantiatingPlayerFighter cleared, only inside this
            // celebration branch.
            if (_celebration)
            {
                _newFighter.Fx.PlayEnterArenaFX();
                _newFighter.ArenaEnterAnimation(() =>
                {
                    if (OnFighterAdded != null)
                        OnFighterAdded(_newFighter, _newFighter.IsPlayer);
                    instantiatingPlayerFighter = false;
                }, true);
            }
        });
    }

    /// <summary>
    /// Removes the first pre-combat fighter with this data id, raises OnFighterRemoved, plays its
    /// exit animation, fades its shadows and destroys the object 0.9 s later so the animation has
    /// time to play.
    /// </summary>
    public void RemoveFighterFromTempList(string _id)
    {
        for (int i = 0; i < tempFightersList.Count; i++)
        {
            AbstractFighter fighter = tempFightersList[i];
            if (fighter.HasData() && fighter.Data.id == _id)
            {
                // Triggers a navmesh refresh for non-player fighters before the fighter leaves the
                // list.
                UpdateDraggingArea(fighter);
                tempFightersList.RemoveAt(i);

                if (OnFighterRemoved != null)
                    OnFighterRemoved(fighter, fighter.IsPlayer);

                fighter.MyAnimator.CrossFade("ExitArena", 0.2f);
                fighter.GetComponent<FloorMarksAndShadows>().FadeOutShadows();
                GameObject.Destroy(fighter.gameObject, 0.9f);
                break;
            }
        }
    }

    /// <summary>
    /// Adds a carving capsule obstacle to a non-player fighter and schedules a rebuild of the
    /// visible drag area. Player fighters and null are ignored.
    /// </summary>
    void UpdateDraggingArea(AbstractFighter _fighter)
    {
        if (_fighter != null && !_fighter.IsPlayer)
        {
            var obstacle = _fighter.gameObject.AddComponent<NavMeshObstacle>();

            updatingNavMesh = true;
            // Carving cuts the obstacle out of the navmesh that PlaceFighterState samples.
            obstacle.carving = true;
            obstacle.shape = NavMeshObstacleShape.Capsule;

            float fighterScale = _fighter.transform.localScale.x;
            // Obstacle radius is in local space, so dividing by the fighter's scale keeps the
            // world radius equal to the margin. Margin 5 at scale 1.25 gives 4 locally and 5 in
            // the world.
            obstacle.radius = placeFighterSecurityMargin / fighterScale;

            StartCoroutine(UpdateVisibleMeshArea());
        }
    }

    /// <summary>
    /// After a 0.35 s wait, rebuilds the drag-area mesh from the current navmesh triangulation,
    /// then clears updatingNavMesh even when there is no drag area.
    /// </summary>
    IEnumerator UpdateVisibleMeshArea()
    {
        yield return new WaitForSeconds(0.35f);
        // Stops quietly if the manager was destroyed during the wait.
        if (this == null) yield break;
        GameObject dragVisibleAreaGO = dragVisibleArea;
        if (dragVisibleAreaGO != null)
        {
            // The navmesh triangulation's vertices and indices are copied as-is into a new mesh.
            NavMeshTriangulation navMesh = NavMesh.CalculateTriangulation();
            Mesh mesh = new Mesh();

            mesh.vertices = navMesh.vertices;
            mesh.triangles = navMesh.indices;

            // false keeps the mesh data readable on the CPU after upload.
            mesh.UploadMeshData(false);

            dragVisibleAreaGO.GetComponent<MeshFilter>().mesh = mesh;
        }

        updatingNavMesh = false;
    }

    /// <summary>
    /// Hides the drag area and removes every placement obstacle from the combat roster, so it has
    /// to run after StartCombat has filled fighters.
    /// </summary>
    void HideDragArea()
    {
        var dragVisibleAreaGO = dragVisibleArea;
        if (dragVisibleAreaGO != null)
        {
            dragVisibleAreaGO.SetActive(false);
        }

        foreach (AbstractFighter fighter in fighters)
        {
            NavMeshObstacle navMesh = fighter.GetComponent<NavMeshObstacle>();
            if (navMesh != null)
            {
                Destroy(navMesh);
            }
        }
    }

    /// <summary>
    /// Leaves the combat scene. It notifies listeners, records the finish, clears static banner and
    /// step state, optionally refunds the match costs, saves, and then picks the next scene from
    /// the reason, the live event state, the developer menu and _toLastScene.
    /// </summary>
    public void Exit(EXIT_REASON _reason, bool _toLastScene = false, bool _returnMoney = false)
    {
        if (OnExit != null)
            OnExit(_reason);

        RecordVideoManager.Instance.RecordCombatFinish(_reason);

        //Clean up for danger training
        RestAction.ClearStepCont();

        // Static banner registrations would otherwise carry over into the next scene.
        TargetBanner.ClearBanners();

        // Each cost listed in the snapshot is added back to the player's resources.
        if (_returnMoney)
        {
            foreach (GFFResourcesCollection cost in MatchSnapshot.costs)
            {
                GFFResourcesManager.Instance.TryAdd(cost.type, cost.quantity, null, false, false, true);
            }
        }

        // Save-game work for the result runs only for real matches that produced a result, never
        // for replays.
        if (MatchResults != null)
        {
            if (!IsReplayAvailable)
            {
                BaseMatch.DoSaveGameOperationsBeforeExit(MatchResults);
            }
        }

        if (_reason == EXIT_REASON.REPLAY_EXIT)
        {
            EventTracker.Instance.ReplayAbandonedEvent(ReplayMatchResult, GetCombatLengthInSeconds());
        }

        // A save runs on every exit; MATCH_ENDED also performs a soft save with upload.
        SaveGameManager.Instance.SaveGame();

        if (_reason == EXIT_REASON.MATCH_ENDED)
            SaveGameManager.Instance.SaveGameSoftWithUpload("Match Ended");

        // Continuing a live-event chain needs the event to be active and its data present; the
        // next stage index is derived from the current stage and the HQ level recorded when the
        // player joined.
        if (MatchSnapshot.IsPartOfLiveEvent() && _reason == EXIT_REASON.CHAINED_MATCH_NEXT_COMBAT)
        {
            SerializableLiveEvent liveEvent = LiveEventManager.Instance.currentEvent;
            if (liveEvent != null && !liveEvent.HasFinished())
            {
                LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(liveEvent.GetEventDataID());
                MatchsFactory.GenerationDataForSnapshots generationData = null;
                if (liveEventData != null)
                {
                    generationData = liveEventData.generationDataForSnapshots;
                }
                // Without live event data the next stage cannot be worked out, so the scene exits
                // as it does when no event is running.
                if (liveEventData != null)
                {
                    int stageIndex = liveEvent.GetChainedMatch().GetNextStageIndex(MatchSnapshot.stageIndex, liveEventData.playerHqLevelWhenJoined);
                    GameFSM.Instance.GoToSinglePlayerEventCombat(liveEvent, stageIndex, generationData);
                }
                else if (_toLastScene)
                {
                    GameFSM.Instance.ReturnToPreviousScene();
                }
                else
                {
                    GameFSM.Instance.GoToCityScene();
                }
            }
            else
            {
                if (_toLastScene)
                {
                    GameFSM.Instance.ReturnToPreviousScene();
                }
                else
                {
                    GameFSM.Instance.GoToCityScene();
                }
            }
        }
        else if (_reason == EXIT_REASON.MATCH_ENDED_BACK_TO_MAP)
        {
            // Back-to-map exits upload a soft save and return to the previous scene.
            SaveGameManager.Instance.SaveGameSoftWithUpload("Match Ended");
            GameFSM.Instance.ReturnToPreviousScene();
        }
        else if (DeveloperMenu.DeveloperMenuEnabled && GameFSM.Instance.loadingState.PreviousScene == "DeveloperScene")
        {
            // When the game was entered from the developer scene with the developer menu on, exits
            // go back there.
            GameFSM.Instance.ReturnToPreviousScene();
        }
        else
        {
            // The default route goes to the previous scene when _toLastScene is set, and to the
            // city otherwise.
            if (_toLastScene)
            {
                GameFSM.Instance.ReturnToPreviousScene();
            }
            else
            {
                GameFSM.Instance.GoToCityScene();
            }
        }
    }

    public void ExitAndFindNextMultiplayerEnemy()
    {
        if (OnExit != null)
            OnExit(EXIT_REASON.FIND_NEXT);

        RecordVideoManager.Instance.RecordCombatFinish(EXIT_REASON.FIND_NEXT);

        // Requires BaseMatch to be a MultiplayerEvent; the next multiplayer combat keeps the
        // snapshot's difficulty.
        MultiplayerEvent currentEvent = (MultiplayerEvent)BaseMatch;
        GameFSM.Instance.GoToMultiplayerCombat(currentEvent, MatchSnapshot.difficulty);
    }

    public void ExitAndRevengeThisCombat(MatchResultSummary _summary)
    {
        if (OnExit != null)
            OnExit(EXIT_REASON.FIND_NEXT);

        RecordVideoManager.Instance.RecordCombatFinish(EXIT_REASON.FIND_NEXT);

        GameFSM.Instance.GoToRevengeCombat(_summary);
    }


    /// <summary>
    /// Reports a FIND_NEXT exit and reloads the active scene by build index, which restarts the
    /// combat from scratch.
    /// </summary>
    public void Retry()
    {
        if (OnExit != null)
            OnExit(EXIT_REASON.FIND_NEXT);

        RecordVideoManager.Instance.RecordCombatFinish(EXIT_REASON.FIND_NEXT);

        UnityEngine.SceneManagement.SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void GoToShowingChest()
    {
        Fsm.ChangeState(chestState);
    }

    public void GoToPlaceFighter(FighterData _fighterData)
    {
        Fsm.ChangeState(placeFighterState, new Hashtable() { { "FighterData", _fighterData } });
    }

    public void GoToIdleState()
    {
        Fsm.ChangeState(idleState);
    }

    public void GoToSelectPowerUpState()
    {
        Fsm.ChangeState(selectPowerUpState);
    }

    /// <summary>
    /// Every player-tagged fighter surrenders and is listed as dead for lookups, then
    /// lastDeathState runs with gameOver and surrender set, which ends the match through
    /// NextRoundState.
    /// </summary>
    public void Surrender()
    {
        AbstractFighter[] playerFighters = GetFighters(true);
        foreach (AbstractFighter fighter in playerFighters)
        {
            fighter.ChangeStatusToSurrender();
            deadPlayerFightersInThisRound.Add(fighter);
        }

        SoundManager.Instance.Play2DSound(surrenderSound, SoundManager.SoundMangerAudiomixers.UI_SFX);

        Fsm.ChangeState(lastDeathState, new Hashtable() { { "gameOver", true }, { "surrender", true } });
    }

    /// <summary>
    /// Replaces the snapshot's fighters and rounds with the current player-tagged fighters at the
    /// current RoundIndex, uploads it, and after the upload exits to the previous scene as
    /// MATCH_ENDED. The upload result is not checked.
    /// </summary>
    public void UploadDefensiveConfigurationAndExit()
    {
        MatchSnapshot.ClearFightersAndRounds();

        AbstractFighter[] playerFighters = GetFighters(true);

        foreach (AbstractFighter fighter in playerFighters)
        {
            if (!fighter.HasData())
                continue;

            MatchSnapshot.AddFighter(fighter.Data, fighter.transform.position, fighter.transform.rotation, 1, RoundIndex);
        }

        GameFSM.Instance.SaveAndUploadMultiplayerEventData(MatchSnapshot, (bool obj) => { Exit(EXIT_REASON.MATCH_ENDED, true); });
    }

    /// <summary>
    /// False while a manually placed fighter is still loading or animating.
    /// </summary>
    public bool CanStartCombat()
    {
        return !instantiatingPlayerFighter;
    }

    /// <summary>
    /// Starts a round. For live matches it first writes the pre-combat layout and power into the
    /// snapshot and starts match tracking and recording. It then seeds randomness, builds the
    /// roster, initializes the managers and skill points, hides the drag area, enters combatState,
    /// charges costs on the first round and raises OnCombatStarted. The pre-combat list is cleared
    /// last.
    /// </summary>
    public void StartCombat()
    {
        CombatLogger.Instance.ClearLog();

        Resources.UnloadUnusedAssets();

        // Only save on the first time
        if (!IsReplayAvailable)
        {
            // Power is the sum of InitialPower over fighters with data; banners and data-less
            // fighters are skipped.
            int player1Power = 0;

            AbstractFighter[] playerFighters = GetFighters(true);
            foreach (AbstractFighter fighter in playerFighters)
            {
                if (!fighter.HasData())
                    continue;

                MatchSnapshot.AddFighter(fighter.Data, fighter.transform.position, fighter.transform.rotation, 1, RoundIndex);
                player1Power += fighter.InitialPower;
            }

            MatchSnapshot.GetRoundSnapshot(RoundIndex).UpdatePower(player1Power);

            int player2Power = 0;

            AbstractFighter[] enemyFighters = GetFighters(false);
            foreach (AbstractFighter fighter in enemyFighters)
            {
                if (!fighter.HasData())
                    continue;

                // Enemy fighters are already in the snapshot, so only their positions are updated.
                MatchSnapshot.UpdateFighterPosition(fighter.Data.id, fighter.transform.position, fighter.transform.rotation, RoundIndex);
                player2Power += fighter.InitialPower;
            }

            // totalPower is set from enemy power only while it is still zero, so later rounds keep
            // the first value.
            if (MatchSnapshot.totalPower == 0)
            {
                MatchSnapshot.totalPower = player2Power;
            }

            OnGoingMatchController.Instance.InitializeOnGoingMatch(this);
            if (RecordReplay())
            {
                ReplayManager.StartRecording(this);
            }
        }

        // Seeding has to run before any combat system draws a random number.
        SetSeeds((uint)MatchSnapshot.randomSeed);
        // From here on, lookups use this array instead of tempFightersList.
        fighters = tempFightersList.ToArray();
        SetControlMode(fighters);
        SkillsManager.Initialize(fighters);
        TurnsManager.Initialize(fighters);

        // On a retry only the player's skill points are set up again, always with the first-round
        // flag true; otherwise the player's flag is true only at RoundIndex 0 and the enemy's
        // always.
        if (!IsRoundRetry)
        {
            skillPointsManagerPlayer.Initialize(FilterGladiatorsByTag("Player", fighters), FilterGladiatorsByTag("Enemy", fighters),
                                                    RoundIndex == 0, RoundIndex);
            skillPointsManagerEnemy.Initialize(FilterGladiatorsByTag("Enemy", fighters), FilterGladiatorsByTag("Player", fighters),
                                                    true, RoundIndex);
        }
        else
        {
            skillPointsManagerPlayer.Initialize(FilterGladiatorsByTag("Player", fighters), FilterGladiatorsByTag("Enemy", fighters),
                                                    true, RoundIndex);
        }

        HideDragArea();

        // Order counters are always reset, and their step reset is skipped during replays.
        bool resetStep = !IsReplayAvailable;
        SoftOrderSystem.ResetOrderCounters(resetStep);

        // CombatState.Enter reads fighters, so the roster must already be assigned.
        Fsm.ChangeState(combatState);

        // The entry cost is charged once per match, on round 0 of a non-replay match, and only the
        // first listed cost is charged.
        if (!IsReplayAvailable && RoundIndex == 0)
        {
            if (Instance.MatchSnapshot.costs != null && Instance.MatchSnapshot.costs.Length > 0)
            {
                GFFResourcesCollection cost = Instance.MatchSnapshot.costs[0];
                GFFResourcesManager.Instance.TrySubstract(cost);
                EventTracker.Instance.RemoveResource(cost.type, cost.quantity, EventTracker.ResourcesEventsTypes.Combat, "Start");
            }

            EventTracker.Instance.CombatStarted(MatchSnapshot, BaseMatch, this);
        }

        combatStartedDate = System.DateTime.Now;

        if (OnCombatStarted != null)
        {
            OnCombatStarted(this);
        }

        // Cleared after the state change so that nothing before it falls back to an empty list.
        tempFightersList.Clear();
    }

    /// <summary>
    /// Does nothing without a replay result; playback is started before StartCombat so it is active
    /// as combat begins.
    /// </summary>
    public void StartReplay()
    {
        if (!IsReplayAvailable)
            return;

        ReplayManager.StartReplay(ReplayMatchResult.replayInfo);
        StartCombat();
    }

    public void StartCombatInARMode()
    {
        StartCombat();
        // Auto mode is switched on after StartCombat, because that call has just initialized the
        // AI director.
        ToggleAutoMode(true);
    }

    /// <summary>
    /// Decides whether a hit becomes a memorable death. Skill attacks and grounded targets never
    /// do. A roll in [0,1) must be below memorableDeathDebugProbability, and the damage must be at
    /// least the target's current life. On success the camera, both fighters' marks, the target's
    /// position and rotation, and its animation are set up, and true is returned.
    /// </summary>
    public bool CheckMemorableDeath(AbstractFighter.AttackResult _attackResult)
    {
        bool memorableDeathTriggered = false;

        if (_attackResult.attackType == AttackTypes.SKILL)
        {
            return false;
        }

        if (_attackResult.target.IsGrounded())
        {
            return false;
        }

        // Drawn from this class's seeded stream, so the outcome follows the combat seed.
        float randomValue = CombatRandom.Range(seedID, 0, 1, "CheckMemorableDeath");

        if (randomValue >= memorableDeathDebugProbability)
        {
            return false;
        }

        // Damage equal to the remaining life counts as lethal: 50 damage against 50 life
        // qualifies.
        bool isLethal = _attackResult.damage >= _attackResult.target.MyLifeModule.GetCurrentLife();

        // We are going to do a memorable death!
        if (isLethal)
        {
            CombatCamera.combatState.MemorableDeathCamera(_attackResult.attacker, _attackResult.target);

            _attackResult.attacker.MarkForMemorableDeath(true, _attackResult);
            _attackResult.target.MarkForMemorableDeath(false, _attackResult);

            memorableDeathTriggered = true;

            _attackResult.attacker.FighterMovementRotation.LookAtPoint(_attackResult.target.transform.position, true);
            // The target is placed on the attacker's position and rotation so the paired animation
            // lines up; snapping to a desired position is then turned off for both.
            _attackResult.target.transform.position = _attackResult.attacker.transform.position;
            _attackResult.target.transform.rotation = _attackResult.attacker.transform.rotation;

            _attackResult.attacker.ToggleSnapToDesiredPosition(false, default(Vector3));
            _attackResult.target.ToggleSnapToDesiredPosition(false, default(Vector3));

            // The animator selector is set before the trigger so the chosen variant plays.
            _attackResult.target.MyAnimator.SetInteger(_attackResult.target.animationSelectorParameter, (int)_attackResult.target.MemorableDeathReceiver);
            _attackResult.target.MyAnimator.SetTrigger(_attackResult.target.animationMemorableDeathParameter);
        }

        return memorableDeathTriggered;
    }
	
	
    /// <summary>
    /// Trap damage is 40% of the health stat's minimum value at the snapshot's loot meta level; a
    /// minValue of 500 gives 200. The level must be a valid index into levels.
    /// </summary>
    public float GetTrapsDamage()
    {
        float trapsDamage = 0;

        int lootMeta = MatchSnapshot.lootMetaLevel;
        trapsDamage = healthStat.levels[lootMeta].minValue * 0.4f;

        return trapsDamage;
    }

    /// <summary>
    /// Returns the first restriction whose fighter type matches, or null after logging an error
    /// when none does.
    /// </summary>
    public FighterClassRestrictionsSV GetFighterClassRestriction(FighterTypes _fighter)
    {
        FighterClassRestrictionsSV result = null;
		foreach(var match in ClassRestrictions)
            if(match.fighterType == _fighter)
            {
				result = match;
				break;
			}

		if(result == null) Debug.LogError("No hay match en las restricciones para : " + _fighter.ToString());
		return result;
    }


    /// <summary>
    /// Seconds from combat start to now, or to the frozen end stamp while showing results or
    /// chests, rounded to the nearest integer: 95.6 s gives 96.
    /// </summary>
    public int GetCombatLengthInSeconds()
    {
        DateTime startTime = combatStartedDate;
        DateTime endTime = System.DateTime.Now;
        if (Fsm.GetCurrentState() == shwoingResultsState || Fsm.GetCurrentState() == chestState)
        {
            endTime = combatEndDate;
        }

        return Mathf.RoundToInt((float)(endTime - startTime).TotalSeconds);
    }

    /// <summary>
    /// Uses the snapshot's stored total power; only when that is zero is the current power of
    /// enemy-tagged fighters summed.
    /// </summary>
    public int GetCombatPower()
    {
        int power = MatchSnapshot.totalPower;

        if (power == 0)
        {
            foreach (AbstractFighter fighter in GetFighters(false))
            {
                power += fighter.MyStats.GetPower(false);
            }
        }

        return power;
    }

    /// <summary>
    /// Flips auto mode based on whether the attacker evaluator is currently enabled.
    /// </summary>
    public void SwitchAutoMode()
    {
        if (skillsAIDirector.attackerEvaluator.IsEnabled() == false)
        {
            ToggleAutoMode(true);
        }
        else
        {
            ToggleAutoMode(false);
        }
    }

    /// <summary>
    /// Enabling resumes the attacker evaluator and marks auto mode as used in the stats; disabling
    /// stops it. OnAutoModeModified fires only when the state actually changed, so repeated calls
    /// with the same value raise nothing.
    /// </summary>
    public void ToggleAutoMode(bool _toggle)
    {
        bool autoModeChanged = false;
        if (_toggle && !skillsAIDirector.attackerEvaluator.IsEnabled())
        {
            CombatManager.Instance.Stats.autoModeUsed = true;
            skillsAIDirector.attackerEvaluator.Resume(1);
            autoModeChanged = true;
        }
        else if (!_toggle && skillsAIDirector.attackerEvaluator.IsEnabled())
        {
            skillsAIDirector.attackerEvaluator.Stop();
            autoModeChanged = true;
        }

        if (autoModeChanged && OnAutoModeModified != null)
        {
            OnAutoModeModified(skillsAIDirector.attackerEvaluator.IsEnabled());
        }
    }

    public bool IsAutoModeEnabled()
    {
        return skillsAIDirector.attackerEvaluator.IsEnabled();
    }

    /// <summary>
    /// Team health as the sum of current life over the sum of max life, clamped to 0..1. Lives of
    /// 100 and 50 with maxima of 200 each give 150/400 = 0.375.
    /// </summary>
    public float GetTeamNormalizeLife(bool _isPlayer)
    {
        AbstractFighter[] fighters = GetFighters(_isPlayer);

        float totalLife = 0;
        float totalMaxLife = 0;

        for (int i = 0; i < fighters.Length; i++)
        {
            totalLife += fighters[i].MyLifeModule.GetCurrentLife();
            totalMaxLife += fighters[i].MyLifeModule.maxLife;
        }

        return Mathf.Clamp01(totalLife / totalMaxLife);
    }

    /// <summary>
    /// The flag and the time controller are kept in step.
    /// </summary>
    public void TogglePause(bool _pause)
    {
        CombatPaused = _pause;
        CombatTimeController.Pause(CombatPaused);
    }

    public NewCombatHud GetCombatHud()
    {
        return newCombatHud;
    }

    /// <summary>
    /// True only in round-based modes. Horde mode always allows another round; the others need
    /// RoundIndex + offset &lt; maxRounds.
    /// </summary>
    public bool ThereAreMoreRounds(bool _offset)
    {
        int offset = _offset ? 1 : 0;

        bool rounds = MatchSnapshot.mode == MatchMode.ROUNDS ||
            MatchSnapshot.mode == MatchMode.ROUNDS_HORDE ||
            MatchSnapshot.mode == MatchMode.ROUNDS_SURVIVAL;

        bool nextRoundIsPossible = RoundIndex + offset < MatchSnapshot.maxRounds || MatchSnapshot.mode == MatchMode.ROUNDS_HORDE;
        return rounds && nextRoundIsPossible;
    }

    /// <summary>
    /// Narrows a side's fighters to one fighter type; FighterTypes.ALL keeps every fighter.
    /// </summary>
    public AbstractFighter[] GetFighters(bool _isPlayer, FighterTypes _type)
    {
        AbstractFighter[] teamFighters = GetFighters(_isPlayer);
        List<AbstractFighter> result = new List<AbstractFighter>();

        foreach (AbstractFighter fighter in teamFighters)
        {
            if (fighter.type == _type || _type == FighterTypes.ALL)
            {
                result.Add(fighter);
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Returns one side's fighters. While the cache is on, the cached array comes back regardless
    /// of the other arguments. Otherwise the roster, or tempFightersList before combat, is filtered
    /// by tag, state, exclusion and banners.
    /// </summary>
    public AbstractFighter[] GetFighters(bool _isPlayer, AbstractFighter _excludeFighter = null, bool _ignoreConditions = false, bool includeBanners = false)
    {
        AbstractFighter[] fightersToFilter = null;

        // CACHED PLAYER AND ENEMY FIGHTERS ARRAYS
        if (fightersCacheEnabled)
        {
            return _isPlayer ? playerFightersCache : enemyFightersCache;
        }

        // The tag decides the side: playerTag for true, enemyTag for false.
        string tag = (!_isPlayer) ? enemyTag : playerTag;

        // IF the combat has not started, or if there are no fighters yet initialized, look for all the healthy fighters
        if (fighters == null || fighters.Length == 0)
        {
            fightersToFilter = tempFightersList.ToArray();
        }
        else
        {
            fightersToFilter = fighters;
        }

        // AND FILTER THE ONES WE NEED
        return FilterGladiatorsByTag(tag, fightersToFilter, _excludeFighter, _ignoreConditions, includeBanners);
    }

    /// <summary>
    /// A single list reused by every filter call; each call copies it into a new array, so earlier
    /// results are not overwritten.
    /// </summary>
    List<AbstractFighter> filteredFightersCache = new List<AbstractFighter>();
    /// <summary>
    /// Keeps non-null fighters with the tag that pass the state rule and are not the excluded one,
    /// then optionally appends that side's banners.
    /// </summary>
    public AbstractFighter[] FilterGladiatorsByTag(string _tag, AbstractFighter[] _fighters, AbstractFighter _excludeFighter = null, bool _ignoreConditions = false, bool includeBanners = false)
    {
        filteredFightersCache.Clear();
        for (int i = 0; i < _fighters.Length; i++)
        {
            AbstractFighter fighter = _fighters[i];
            if (fighter == null)
                continue;

            // State rule: always pass with _ignoreConditions. During combat only living fighters
            // pass. In any state other than combat and last death everyone passes, dead or alive.
            // In lastDeathState nobody passes.
            bool cStateIsCorrect = _ignoreConditions || (Fsm.GetCurrentState() == combatState && !fighter.IsDead()) || Fsm.GetCurrentState() != combatState && Fsm.GetCurrentState() != lastDeathState;

            if (cStateIsCorrect && (fighter.CompareTag(_tag)))
            {
                if (_excludeFighter == null || ((_excludeFighter != null) && (fighter != _excludeFighter)))
                {
                    filteredFightersCache.Add(_fighters[i]);
                }
            }
        }

        // Banners are appended without the state or exclusion checks; the side is playerTag versus
        // anything else.
        if (includeBanners)
        {
            bool playerBanners = _tag == playerTag;
            List<TargetBanner> banners = TargetBanner.GetBanners(playerBanners);
            foreach (TargetBanner banner in banners)
            {
                if (banner == null)
                    continue;

                filteredFightersCache.Add(banner.Fighter);
            }
        }

        return filteredFightersCache.ToArray();
    }

    /// <summary>
    /// Whole roster of both sides with no filtering; before combat it is a copy of the pre-combat
    /// list.
    /// </summary>
    public AbstractFighter[] GetFighters()
    {
        return fighters.Length > 0 ? fighters : tempFightersList.ToArray();
    }

    /// <summary>
    /// Finds a fighter by data id in the roster, or in tempFightersList before combat, and then, if
    /// asked, among fighters that died or surrendered in rounds not yet cleared. It returns null
    /// when nothing matches.
    /// </summary>
    public AbstractFighter GetFighter(string _id, bool _includeDeadFighters = false)
    {
        AbstractFighter result = null;

        AbstractFighter[] fightersToSearchOn = null;

        if (fighters == null || fighters.Length == 0)
        {
            fightersToSearchOn = tempFightersList.ToArray();
        }
        else
        {
            fightersToSearchOn = fighters;
        }

        foreach (AbstractFighter fighter in fightersToSearchOn)
        {
            if (fighter.HasData() && fighter.Data.id == _id)
            {
                result = fighter;
                break;
            }
        }

        // Also search on dead gladiators
        if (result == null)
        {
            if (_includeDeadFighters)
            {
                if (deadPlayerFightersInThisRound.Count > 0)
                {
                    foreach (AbstractFighter fighter in deadPlayerFightersInThisRound)
                    {
                        if (fighter.HasData() && fighter.Data.id == _id)
                        {
                            result = fighter;
                            break;
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Empties both collections and drops the cache, so the next lookups see no fighters until the
    /// round is rebuilt.
    /// </summary>
    public void ClearAllFighters()
    {
        fightersCacheEnabled = false;
        enemyFightersCache = null;
        playerFightersCache = null;

        tempFightersList.Clear();

        fighters = new AbstractFighter[0];
    }

    /// <summary>
    /// True if the id was recorded as killed on that side in any round; the stored round index is
    /// not checked.
    /// </summary>
    public bool IsFighterDead(string _fighterId, bool _isAttacker)
    {
        Dictionary<string, int> dict = (_isAttacker) ? deadAttackerFighters : deadDefenderFighters;
        return dict.ContainsKey(_fighterId);
    }

    /// <summary>
    /// The arrays are built before the flag is set, because while the flag is on GetFighters
    /// returns the cache itself. The cached arrays include banners and apply the state rule at the
    /// moment of caching.
    /// </summary>
    public void ToggleCachePlayerAndEnemyFighters(bool _toggle)
    {
        if (_toggle)
        {
            playerFightersCache = GetFighters(true, null, false, true);
            enemyFightersCache = GetFighters(false, null, false, true);
        }
        else
        {
            playerFightersCache = null;
            enemyFightersCache = null;
        }

        fightersCacheEnabled = _toggle;
    }

    /// <summary>
    /// If previous fighters were created by this user, or by nobody, the user is attacker
    /// If previous fighters were created by the opponent, the user is defender
    /// </summary>
    public bool PlayerIsAttacker()
    {
        // If both infos match the user, the first check wins and the result is true.
        bool previousFightersCreatedByMe = MatchSnapshot.playerInfo.ItsMe(GameFSM.userSaveGame.GetUserInfo());
        bool previousFightersCreatedByOpponent = MatchSnapshot.enemyInfo.ItsMe(GameFSM.userSaveGame.GetUserInfo());
        bool previousFightersCreatedByDefault = !previousFightersCreatedByMe && !previousFightersCreatedByOpponent;
        return previousFightersCreatedByMe ? true : previousFightersCreatedByDefault;
    }

    /// <summary>
    /// The ReplayManager debug flag forces recording; otherwise the base match setting decides.
    /// </summary>
    bool RecordReplay()
    {
        bool recordReplay = false;
        if (this.ReplayManager.debugSaveReplay)
        {
            recordReplay = true;
        }
        else
        {
            recordReplay = BaseMatch.recordReplay;
        }

        return recordReplay;
    }


    /// <summary>
    /// Instantiates the first module whose type matches the snapshot's match type, or defaultModule
    /// when none does, parents it under this manager keeping local coordinates and initializes it
    /// with this manager.
    /// </summary>
    public void SearchAndInitializeModule(MatchSnapshot _matchSnapshot)
    {
        ModuleTypeAndPrefab foundModule = null;
        foreach (ModuleTypeAndPrefab maybeModule in this.moduleTypesAndPrefabs)
        {
            if (maybeModule.type == _matchSnapshot.type)
            {
                foundModule = maybeModule;
                break;
            }
        }

        CombatModule newModule = null;
        if (foundModule != null)
        {
            newModule = Instantiate<CombatModule>(foundModule.modulePrefab);
        }
        else
        {
            newModule = Instantiate<CombatModule>(defaultModule);
        }

        newModule.transform.SetParent(this.transform, false);
        newModule.Initialize(this);
    }

}
