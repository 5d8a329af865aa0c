/*
 * Runs the combat screen's heads-up display. Its own finite state machine follows the combat
 * manager's state machine, so each combat phase (intro, fighter placement, multiplayer setup,
 * combat, skill targeting, replay, next round, power-up choice, game over) shows its own panels
 * and buttons. Event handlers registered in OnEnable turn fighter additions, removals and kills,
 * skill applications, skill point changes and resource changes into world markers, name labels,
 * skill feedback icons, connecting lines and floating numbers. Per-fighter UI objects live in
 * dictionaries keyed by fighter, which the nested state classes read through their owner
 * reference. Several states subscribe to events in Enter and unsubscribe in Exit, so those
 * handlers act only while their state is current.
 */
using GladiatorManager.Enums;
using UnityEngine;
using UnityEngine.UI;
using Zalrinix.Hexagons;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine.EventSystems;
using Reborn;

/// <summary>
/// Must sit on a GameObject that also carries a Canvas, which GameOverState reads, and a
/// DragToGiveOrderController, which Awake fetches and several states' Update methods use. An
/// OrderSystemLinesController is optional and is initialized once the scene is ready.
/// </summary>
public class NewCombatHud : MonoBehaviour
{
    /// <summary>
    /// Vertical offset given to every skills feedback group once combat starts, replacing the
    /// prefab's own y. Groups created outside combat keep the prefab's y until
    /// SetupFightersUIWhenCombatStarts overwrites it.
    /// </summary>
    private static readonly float SKILLS_UI_FEEDBACK_GROUP_Y_OFFSET_COMBAT = 1.25f;

    /// <summary>
    /// Awake replaces the window fields (end game, chest, multi chest, buy, error and power-up
    /// windows, plus the boss presentation) with child instances, so after Awake they point to live
    /// objects. The marker, name info and icon fields stay as prefabs that are cloned per fighter
    /// or per use.
    /// </summary>
    [Header("Combat UI Prefabs")]
    public EndGameWindow endGameWindow = null;
    public CombatChestRewardsWindow chestRewardsWindow = null;
    public MultiChestsRewardsWindow multiChestsRewardsWindow = null;
    public FighterWorldMarker fighterWorldMarkerPrefab = null;
    public FighterNameInfo fighterNameInfoPrefab = null;
    public ActionWorldIcon actionWorldIconPrefab = null;
    public GFFBuyHardWindow buyHardWindow = null;
    public ErrorInfoWindow errorInfoWindow = null;
    public SelectPowerUpWindow selectPowerUpWindow;

    [Header("UI References")]
    public FighterSkillsInfo fighterReferenceSkillsInfo = null;
    public RebornButton speedButton = null;
    public RebornButton autoButton = null;
    public CombatToggle speedButtonToggle = null;
    public RebornButton surrenderButton = null;
    public RebornButton addHardCoinsButton = null;
    public CustomLocalization surrenderButtonText = null;
    public Text skillPointsText = null;
    public GameObject skillPointsParent = null;
    public GameObject combatPanel = null;
    public GameObject fightersInfoPanel = null;
    public CombatStartAnimation startAnimation;
    public BossPresentation bossPresentation;
    public Color bonusColor;
    public AudioClip skillPointsAdded;
    public SkillsUiFeedbackGroup skillsUIFeedbackGroupPrefab;
    public SkillLineController skillLineControllerPrefab;
    public bool showPassiveSkillNegativeFeedback = true;
    public FighterTooltip fighterTooltip;
    public LeagueEvent leagueEvent;
    public Color skillPointsAddedColor = Color.green;
    public Color skillPointsRemovedColor = Color.red;
    public TacticTextController tacticViewText;
    public GFFAchievementUnlocked achievementUnlockedPrefab;

    /// <summary>
    /// Resource bar for the hard coin count. It is filled in Awake and again whenever the resources
    /// manager reports a hard coin change.
    /// </summary>
    [SerializeField]private GFFResourcesBar hardCoinsBar = null;

    /// <summary>
    /// HUD states set up in the inspector and registered with Fsm in Awake. Most of them cache the
    /// HUD as myOwner in Init and reach back into its fields and pools.
    /// </summary>
    public IntroState introState = null;
    public ExploringState exploringState = null;
    public PlaceFightersState placeFightersState = null;
    public MultiplayerEventConfigState multiplayerEventConfigState = null;
    public MultiplayerState multiplayerState = null;
    public CombatState combatState = null;
    public ApplyingSkillState applyingSkillState = null;
    public GameOverState gameOverState = null;
    public ReplayIdleState replayIdleState = null;
    public ReplayState replayState = null;
    public NextRoundState nextRoundState;
    public SelectPowerUpState selectpowerUpState;
    public EmptyState emptyState = null;

    /// <summary>
    /// HUD state machine, created in Awake with this component as owner. ListenCombatStateChanges
    /// drives most of its transitions from the combat manager's own state machine.
    /// </summary>
    public FSM Fsm = null;

    /// <summary>
    /// Drag-to-order controller fetched from the same GameObject. PlaceFightersState, CombatState
    /// and ApplyingSkillState poll it in every Update to start drags, and the combat and skill
    /// states stop any drag when they exit.
    /// </summary>
    private DragToGiveOrderController m_giveOrderControllerUi;

    /// <summary>
    /// One world marker per fighter. CreateOrInitializeMarker adds entries and RemoveMarker removes
    /// them, destroying the marker object as well. ApplyingSkillState and IntroState iterate this
    /// dictionary directly.
    /// </summary>
    private Dictionary<AbstractFighter, FighterWorldMarker> worldMarkersPool = new Dictionary<AbstractFighter, FighterWorldMarker>();
    /// <summary>
    /// Name labels per fighter. They are created only when a fighter is added in round 0 and
    /// destroyed when the fighter is removed or killed.
    /// </summary>
    private Dictionary<AbstractFighter, FighterNameInfo> fighterNameInfoPool = new Dictionary<AbstractFighter, FighterNameInfo>();
    /// <summary>
    /// Skills feedback groups per fighter; banners never get one. Removing a group only deactivates
    /// its object and drops the entry.
    /// </summary>
    private Dictionary<AbstractFighter, SkillsUiFeedbackGroup> skillsUiFeedbackGroups = new Dictionary<AbstractFighter, SkillsUiFeedbackGroup>();
    /// <summary>
    /// Skill info panels cloned from fighterReferenceSkillsInfo, one per player fighter. They are
    /// rebuilt each time live combat starts and hidden when it ends.
    /// </summary>
    private List<FighterSkillsInfo> fighterSkillInfoCopies = new List<FighterSkillsInfo>();

    /// <summary>
    /// Turns the window prefabs into children of the HUD before OnEnable runs, so OnEnable and the
    /// states can call methods on the live instances. The state machine must be created and filled
    /// before the first combat state change arrives through the subscription made in OnEnable.
    /// </summary>
    private void Awake()
    {
        endGameWindow = InstantiateUIPrefab(endGameWindow);
        chestRewardsWindow = InstantiateUIPrefab(chestRewardsWindow);
        multiChestsRewardsWindow = InstantiateUIPrefab(multiChestsRewardsWindow);
        
        bossPresentation = InstantiateUIPrefab(bossPresentation);

        buyHardWindow = InstantiateUIPrefab(buyHardWindow);
        errorInfoWindow = InstantiateUIPrefab(errorInfoWindow);
        selectPowerUpWindow = InstantiateUIPrefab(selectPowerUpWindow);

        m_giveOrderControllerUi = GetComponent<DragToGiveOrderController>();

        // AddFSMState receives every state field. A state left out of this list could not be
        // entered through ChangeState.
        Fsm = FSM.CreateFSM(this);
        Fsm.AddFSMState(exploringState,placeFightersState, multiplayerEventConfigState, multiplayerState
            , combatState, applyingSkillState, gameOverState, introState, replayIdleState, replayState, nextRoundState,selectpowerUpState, emptyState);

        // Initialize unsubscribes itself on its first call, so it runs once per scene
        // initialization.
        GameFSM.SceneInitialized += Initialize;

        // The speed button stays hidden until a combat, skill or replay state calls
        // ToggleSpeedButton(true). The tactic text is shown only through ToogleTacticView.
        speedButton.gameObject.SetActive(false);
        tacticViewText.gameObject.SetActive(false);

        UpdateHardCoins();

        // The achievement popup field is overwritten by its instance, which is reparented with its
        // local layout kept. HandleOnUnlockedAchievement then reuses this one instance for every
        // unlocked achievement.
        achievementUnlockedPrefab = Instantiate(achievementUnlockedPrefab);
        achievementUnlockedPrefab.gameObject.transform.SetParent(transform, false);
    }

    /// <summary>
    /// Clones a prefab and parents it to the HUD. Passing false to SetParent keeps the prefab's
    /// local position, rotation and scale instead of preserving its world placement.
    /// </summary>
    private T InstantiateUIPrefab<T>(T _originalPrefab) where T: MonoBehaviour
    {
        T newInstance = Instantiate(_originalPrefab);
        newInstance.transform.SetParent(this.transform, false);
        return newInstance;
    }

    /// <summary>
    /// Starts with every phase panel hidden and connects the HUD to the combat manager singleton,
    /// its state machine, skills manager and player skill point manager. Each subscription here has
    /// a matching removal in OnDisable.
    /// </summary>
    public void OnEnable()
    {
        ToggleCombatPanel(false,false);
        fightersInfoPanel.gameObject.SetActive(false);
        surrenderButton.gameObject.SetActive(false);
        placeFightersState.recordCombatButton.gameObject.SetActive(false);
        placeFightersState.arButton.gameObject.SetActive(false);

        // These lines need CombatManager.Instance and its Fsm, SkillsManager and
        // skillPointsManagerPlayer to exist when the HUD is enabled. A missing one raises a
        // NullReferenceException that stops the rest of OnEnable.
        CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
        CombatManager.Instance.OnFighterRemoved += HandleOnFighterRemoved;
        CombatManager.Instance.OnShowingResults += HandleOnGameFinishes;
        CombatManager.Instance.OnShowingChest += HandleOnShowingChest;
        CombatManager.Instance.OnShowingMultiChests += HandleOnShowingMultiChests;
        CombatManager.Instance.Fsm.OnStateChange += ListenCombatStateChanges;
        CombatManager.Instance.SkillsManager.OnSkillApplied += HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnPassiveSkillApplied += HandleOnPassiveSkillApplied;
        CombatManager.Instance.skillPointsManagerPlayer.OnPointsModified += HandleOnPointsModified;
        CombatManager.Instance.OnExit += HandleOnCombatExit;

        speedButton.OnClickEvent += SpeedButtonClicked;
        surrenderButton.OnClickEvent += SurrenderButtonCliked;
        addHardCoinsButton.OnClickEvent += OpenBuyDiamondsWindow;

        GFFResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;

        AchievementsManager.Instance.AchievementUnlockedEvent += HandleOnUnlockedAchievement;
    }

    /// <summary>
    /// Mirrors OnEnable. The combat manager and achievements manager removals sit behind null
    /// checks, so disabling still completes when those singletons are no longer available.
    /// </summary>
    public void OnDisable()
    {
        // Removing a handler that is not attached does nothing for C# events, so this line is
        // harmless after Initialize has already run.
        GameFSM.SceneInitialized -= Initialize;

        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
            CombatManager.Instance.OnFighterRemoved -= HandleOnFighterRemoved;
            CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
            CombatManager.Instance.OnShowingChest -= HandleOnShowingChest;
            CombatManager.Instance.OnShowingMultiChests -= HandleOnShowingMultiChests;
            CombatManager.Instance.skillPointsManagerPlayer.OnPointsModified -= HandleOnPointsModified;
            CombatManager.Instance.Fsm.OnStateChange -= ListenCombatStateChanges;
            CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
            CombatManager.Instance.SkillsManager.OnPassiveSkillApplied -= HandleOnPassiveSkillApplied;
            CombatManager.Instance.OnExit -= HandleOnCombatExit;
        }

        speedButton.OnClickEvent -= SpeedButtonClicked;
        surrenderButton.OnClickEvent -= SurrenderButtonCliked;
        addHardCoinsButton.OnClickEvent -= OpenBuyDiamondsWindow;

        GFFResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;

        if(AchievementsManager.Instance != null)
        {
            AchievementsManager.Instance.AchievementUnlockedEvent -= HandleOnUnlockedAchievement;
        }
    }

    /// <summary>
    /// Called once with the initialized user, whose value is not read here. It detaches itself
    /// first and then hands the HUD to an optional OrderSystemLinesController on the same object.
    /// </summary>
    private void Initialize(UserInfo _user)
    {
        GameFSM.SceneInitialized -= Initialize;

        OrderSystemLinesController sysController = GetComponent<OrderSystemLinesController>();
        if(sysController != null)
        {
            sysController.Initialize(this);
        }
    }

    /// <summary>
    /// Translates the combat manager's state changes into HUD states. Intro, next round and
    /// power-up selection map one to one. Entering idle picks exploring, replay idle, multiplayer
    /// event config, multiplayer or placement in that priority, but only when the HUD is not
    /// already placing fighters, so an idle re-entry during placement does not run placement's
    /// Enter again. Entering combat builds fighter UI for a live fight or a replay, and the last
    /// death state tears it down and hides the buttons. Any other combat state leaves the HUD state
    /// as it is.
    /// </summary>
    private void ListenCombatStateChanges(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if (_newState == CombatManager.Instance.introState)
        {
            Fsm.ChangeState(introState);
        }
        else if(_newState == CombatManager.Instance.nextRoundState)
        {
            Fsm.ChangeState(nextRoundState);
        }
        else if(_newState == CombatManager.Instance.selectPowerUpState)
        {
            Fsm.ChangeState(selectpowerUpState);
        }
        else if (Fsm.GetCurrentState() != placeFightersState && _newState == CombatManager.Instance.idleState)
        {
            // Example: a replay of an adventure match, with ExploreMode false and
            // IsReplayAvailable true, goes to replayIdleState. The replay check comes before the
            // match type checks.
            if (CombatManager.Instance.ExploreMode)
            {
                Fsm.ChangeState(exploringState);
            }
            else if(CombatManager.Instance.IsReplayAvailable)
			{
				Fsm.ChangeState(replayIdleState);
            }
            else if (CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG)
            {
                Fsm.ChangeState(multiplayerEventConfigState);
            }
            else if(CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER)
            {
                Fsm.ChangeState(multiplayerState);
            }
            else
            {
                Fsm.ChangeState(placeFightersState);
            }
        }
        else if (_newState == CombatManager.Instance.combatState)
        {
            // Fighter UI is built before the state change because CombatState.Enter and
            // ReplayState.Enter immediately look up the marker of the current turn target.
            if (CombatManager.Instance.IsReplayAvailable)
            {
                SetupFightersUIWhenCombatStartsForReplay();
                Fsm.ChangeState(replayState);
            }
            else
            { 
                SetupFightersUIWhenCombatStarts();
                Fsm.ChangeState(combatState);
            }
        }
        else if (_newState == CombatManager.Instance.lastDeathState)
        {
            // The last death state hides the skill panels, the HUD groups and both combat buttons
            // as soon as the fight is decided.
            SetupFightersUIWhenCombatEnds();
            DisableAll();
            ToggleAutoButton(false);
            ToggleSpeedButton(false);
        }
    }

    /// <summary>
    /// Forwards to the single error window instance created in Awake. _whenClosed is passed on
    /// unchanged.
    /// </summary>
    public void OpenErrorWindow(string _localizedTitle, string _localizedBody, Action _whenClosed)
    {
        errorInfoWindow.Open(_localizedTitle, _localizedBody, _whenClosed);
    }

    /// <summary>
    /// Reads the current hard coin total from the resources manager and pushes it to the bar.
    /// HandleOnResourcesModified calls the overload below directly with the new quantity it already
    /// has.
    /// </summary>
    public void UpdateHardCoins()
    {
       UpdateHardCoins(GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
    }

    public void UpdateHardCoins(int quantity)
    {
        hardCoinsBar.ManualUpdate(quantity);
    }

    /// <summary>
    /// Click handler form of StartCombat with AR mode off. The clicked object is ignored.
    /// </summary>
    private void ToCombatClickHandler(GameObject _source)
    {
        StartCombat();
    }

    /// <summary>
    /// Starts the fight through the combat manager after hiding the HUD panels. The intro animation
    /// plays only in the first round, when the intro is not skipped and this is not a retry.
    /// Example: RoundIndex 0, skipIntro false and IsRoundRetry false play the animation and start
    /// combat from its callback. RoundIndex 2 only plays the battle start sound and starts at once.
    /// _arMode chooses StartCombatInARMode over StartCombat in both paths.
    /// </summary>
    public void StartCombat(bool _arMode = false)
    {
        // Returns before hiding anything, so a refused start leaves the placement UI usable.
        if (!CombatManager.Instance.CanStartCombat())
        {
            return;
        }

        DisableAll();

        if(!CombatManager.Instance.skipIntro && CombatManager.Instance.RoundIndex == 0 && !CombatManager.Instance.IsRoundRetry)
        {
            // The combat manager is started from the animation's callback, so combat does not
            // begin until the animation calls back.
            startAnimation.DoAnimation(()=> {
                if (!_arMode )
                {
                    CombatManager.Instance.StartCombat();
                }
                else
                {
                    CombatManager.Instance.StartCombatInARMode();
                }
            });
        }
        else
        {
            SoundManager.Instance.Play2DSound(startAnimation.battleStart);
            if (!_arMode)
            {
                CombatManager.Instance.StartCombat();
            }
            else
            {
                CombatManager.Instance.StartCombatInARMode();
            }
        }
    }

    /// <summary>
    /// Replay counterpart of StartCombat, called from ReplayIdleState's start button. Unlike
    /// StartCombat it ignores the round index and retry flag, and plays the intro animation
    /// whenever skipIntro is false.
    /// </summary>
    private void StartCombatReplay()
    {
        DisableAll();

        if (!CombatManager.Instance.skipIntro )
        {
            startAnimation.DoAnimation(() => {

                CombatManager.Instance.StartReplay();
            });
        }
        else
        {
            CombatManager.Instance.StartReplay();
        }
    }

    /// <summary>
    /// Creates the UI for a newly added fighter. In round 0 the fighter gets a name label and its
    /// marker's life bar starts hidden. In later rounds no label is made and the life bar starts
    /// visible. Non-player fighters also get a click handler that opens the shared fighter tooltip,
    /// but only while the combat manager is idle or placing fighters.
    /// </summary>
    private void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        bool toggleLife = false;
        if(CombatManager.Instance.RoundIndex == 0)
        {
            CreateFighterNameInfoCopy(_fighter);
        }
        else
        {
            toggleLife = true;
        }

        // With _create true, CreateOrInitializeMarker calls Dictionary.Add, which throws
        // ArgumentException if the fighter already has a marker. A fighter therefore has to be
        // removed before it can be added again.
        CreateOrInitializeMarker(_fighter,true,toggleLife);

           if(!_fighter.IsPlayer)
           {
                // The lambda receives the clicked fighter as _who, and the lookups below use it
                // rather than the captured _fighter.
                _fighter.OnClickedUp += (_who)=>
                {
                    if(CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState ||
                       CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.placeFighterState)
                    {
                        RectTransform tooltipRectTransform = null;

                        // The tooltip is anchored to the fighter's name label when one exists
                        // (round 0 fighters), otherwise to its marker's life bar. If neither
                        // exists the tooltip is shown with a null anchor.
                        if(fighterNameInfoPool.ContainsKey(_who))
                        {
                            tooltipRectTransform = fighterNameInfoPool[_who].GetComponent<RectTransform>();
                        }
                        else
                        {
                            FighterWorldMarker marker = GetFighterMarker(_who, false);
                            if (marker != null)
                            {
                                tooltipRectTransform = marker.lifeBar.GetComponent<RectTransform>();
                            }
                        }

                        // The tooltip manager is checked through Unity's implicit bool conversion,
                        // so a destroyed or missing manager skips the tooltip.
                        if(ToolTipManager.Instance)
                        {  
                            ToolTipManager.Instance.ShowToolTip(fighterTooltip, tooltipRectTransform, Vector2.zero,ToolTipManager.TOOLTIP_POSITION.MiddleLeft);
                        }
                    }
                };
           }
    }

    /// <summary>
    /// Undoes HandleOnFighterAdded. It destroys the name label if there is one, then destroys the
    /// marker and hides the feedback group. Each step accepts a fighter that never had that piece
    /// of UI.
    /// </summary>
    private void HandleOnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
    {
        if (fighterNameInfoPool.ContainsKey(_fighter))
        {
            Destroy(fighterNameInfoPool[_fighter].gameObject);
            fighterNameInfoPool.Remove(_fighter);
        }

        RemoveMarker(_fighter);
        RemoveUiSkillsFeedbackGroup(_fighter);
    }

    /// <summary>
    /// Moves the HUD to game over, passing the result and delay under the keys "MatchResult" and
    /// "Delay" that GameOverState.Enter reads. The delay must stay a float because Enter unboxes it
    /// with a float cast.
    /// </summary>
    private void HandleOnGameFinishes(MatchResult _matchResult, float _time)
    {
        Fsm.ChangeState(gameOverState,
                       new System.Collections.Hashtable() {
                            { "MatchResult", _matchResult },
                            { "Delay", _time }
                        });
    }

    /// <summary>
    /// The rewards window is not opened now. A handler is attached to the chest so that opening it
    /// starts a coroutine that waits _time seconds and then shows the rewards. Each call adds one
    /// more handler to the chest's event.
    /// </summary>
    private void HandleOnShowingChest(MatchResult _matchResult, ChestController _chest, float _time)
    {
        _chest.OnChestOpened += (_chest1) =>
        {
            this.StartCoroutine(HandleOnShowingChestCoroutine(_matchResult, _chest, _time));
        };
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so a slowed or sped-up clock stretches or shortens this
    /// delay.
    /// </summary>
    private System.Collections.IEnumerator HandleOnShowingChestCoroutine(MatchResult _matchResult, ChestController _chest, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        chestRewardsWindow.Open(_matchResult);
    }

    /// <summary>
    /// Unlike the single chest, the multi chest window opens after the delay without waiting for
    /// the player to open anything.
    /// </summary>
    private void HandleOnShowingMultiChests(MatchResult _matchResult, MultiChestsController _multiChests, float _time)
    {
        this.StartCoroutine(HandleOnShowingMultiChestsCoroutine(_matchResult, _multiChests, _time));
    }

    private System.Collections.IEnumerator HandleOnShowingMultiChestsCoroutine(MatchResult _matchResult, MultiChestsController _multiChestController, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        multiChestsRewardsWindow.Open(_matchResult, _multiChestController);
    }

    /// <summary>
    /// Decides what the surrender button means in the current combat manager state. During combat
    /// it leaves a replay or surrenders the live fight. While idle or placing fighters it
    /// surrenders if a round has been played or this is a retry, otherwise it leaves a replay, or
    /// else leaves before battle with the match's returnMoney. Any other state exits with
    /// SURRENDER_DURING_BATTLE. Example: round 0, no retry, no replay, idle state gives
    /// SURRENDER_BEFORE_BATTLE.
    /// </summary>
    private void SurrenderButtonCliked(GameObject _source)
    {
        // Ends the handler quietly when the combat manager, its state machine or its current state
        // is not available.
        if(CombatManager.Instance == null || CombatManager.Instance.Fsm == null)
        {
            return;
        }

        FSM.FSMState currentState = CombatManager.Instance.Fsm.GetCurrentState();

        if (currentState == null)
        {
            return;
        }

        if (currentState == CombatManager.Instance.combatState)
        {
            if(CombatManager.Instance.IsReplayAvailable)
            {
                CombatManager.Instance.Exit(CombatManager.EXIT_REASON.REPLAY_EXIT);
            }
            else
            {
                CombatManager.Instance.Surrender();
            }
        }
        else if(currentState == CombatManager.Instance.idleState ||
                currentState == CombatManager.Instance.placeFighterState)
        {
            // The round and retry check comes before the replay check, so while idle a replay with
            // RoundIndex above 0 surrenders instead of leaving the replay.
            if(CombatManager.Instance.RoundIndex > 0 || CombatManager.Instance.IsRoundRetry)
            {
                CombatManager.Instance.Surrender();
            }
            else if(CombatManager.Instance.IsReplayAvailable)
            {
                CombatManager.Instance.Exit(CombatManager.EXIT_REASON.REPLAY_EXIT);
            }
            else
            {
                CombatManager.Instance.Exit(CombatManager.EXIT_REASON.SURRENDER_BEFORE_BATTLE, true, CombatManager.Instance.BaseMatch.returnMoney);
            }
        }
        else
        {
            CombatManager.Instance.Exit(CombatManager.EXIT_REASON.SURRENDER_DURING_BATTLE, false);
        }
    }

    /// <summary>
    /// Opens the regular shop from the hard coin plus button. The click is ignored while the
    /// tutorial is active. The string is passed through to the shop as the opening source.
    /// </summary>
    private void OpenBuyDiamondsWindow(GameObject _source)
    {
        if(!GameFSM.Instance.IsTutorialActive())
        {
            ShopManager.Instance.OpenShopWindows(ShopOpenModes.REGULAR, "CombatHud Add HardCoins Button", null, null);
        }
    }

    /// <summary>
    /// Toggles the combat clock between NORMAL and X2 and flips the button visual to match. In any
    /// other clock state, such as the tactic view slow motion, the click does nothing. Switching to
    /// X2 records in the combat stats that speed mode was used; switching back does not clear that
    /// record.
    /// </summary>
    private void SpeedButtonClicked(GameObject _source)
    {
        CombatTimeController combatTimeController = CombatManager.Instance.CombatTimeController;

        CombatTimeController.CombatTimeControllerStates state = combatTimeController.GetCurrentState();

        if (state == CombatTimeController.CombatTimeControllerStates.NORMAL)
        {
            CombatManager.Instance.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.X2);
            CombatManager.Instance.Stats.speedModeUsed = true;
            speedButtonToggle.ToggleOn();
        }
        else if (state == CombatTimeController.CombatTimeControllerStates.X2)
        {
            CombatManager.Instance.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.NORMAL);
            speedButtonToggle.ToggleOff();
        }
    }

    /// <summary>
    /// Shows the new skill point total at once. Unless _silently is set, it also pulses the counter
    /// and spawns a floating label with the change. Example: _old 4 and _new 7 give difference 3
    /// and a "+3" in the added color that rises 75 units. _old 5 and _new 2 give "-3" in the
    /// removed color that rises 50 units while the counter flashes. A zero difference only pulses
    /// the counter.
    /// </summary>
    private void HandleOnPointsModified(int _new, int _old, bool _silently)
    {
        int difference = _new - _old;

        skillPointsText.text = _new.ToString();

        if (_silently)
        {
            return;
        }

        // DOKill stops any earlier pulse on the parent first, so rapid changes restart the pulse
        // instead of stacking tweens. Two yoyo loops of 0.2 seconds scale up to 1.2 and back in
        // 0.4 seconds.
        skillPointsParent.transform.DOKill();
        skillPointsParent.transform.DOScale(1.2f,0.2f).SetLoops(2,LoopType.Yoyo);

        if (difference > 0)
        {
            // The floating label is a clone of the counter text under the same parent, so it
            // inherits the counter's font and layout. It is destroyed when its sequence completes.
            Text newText = Instantiate(skillPointsText);
            newText.transform.SetParent(skillPointsText.transform.parent, false);

            newText.text = string.Format("+{0}", difference);
            newText.color = skillPointsAddedColor;

            var sequence = DOTween.Sequence();
            // With auto kill off, the sequence object is kept after it finishes. OnComplete below
            // still destroys the label when the one-second sequence ends.
            sequence.SetAutoKill(false);

            float time = 1f;

            Tweener translationTween = newText.transform.DOLocalMoveY(newText.transform.localPosition.y + 75f, time)
                         .SetEase(Ease.OutExpo);
            sequence.Append(translationTween);

            // The fade starts at half time and lasts half the time. With time 1 the label stays
            // fully visible for 0.5 seconds, then fades during the last 0.5 seconds while it keeps
            // rising.
            Tweener colorTween = newText.DOFade(0f, time / 2f)
                 .SetEase(Ease.InExpo).SetDelay(time / 2f);
            sequence.Join(colorTween);


            // From() makes the label start at scale 2 and shrink to its own scale over the same
            // second.
            sequence.Join(newText.transform.DOScale(2f, time).From());

            sequence.Play();

            sequence.OnComplete(() => {
                Destroy(newText.gameObject);
            });
        }
        else if (difference < 0)
        {
            Text newText = Instantiate(skillPointsText);
            newText.transform.SetParent(skillPointsText.transform.parent, false);

            // No sign is added because a negative difference already formats with its minus sign.
            newText.text = string.Format("{0}", difference);
            newText.color = skillPointsRemovedColor;

            var sequence = DOTween.Sequence();

            float time = 1f;

            // DOKill(true) completes any earlier color flash before the new one starts, so the
            // counter returns to its base color instead of stopping mid-flash.
            skillPointsText.DOKill(true);
            skillPointsText.DOColor(skillPointsRemovedColor,0.2f).SetLoops(2,LoopType.Yoyo);

            Tweener translationTween = newText.transform.DOLocalMoveY(newText.transform.localPosition.y + 50f, time)
                         .SetEase(Ease.OutExpo);
            sequence.Append(translationTween);

            Tweener colorTween = newText.DOFade(0f, time)
                 .SetEase(Ease.OutExpo);
            sequence.Join(colorTween);

            sequence.Play();

            sequence.OnComplete(() => {
                Destroy(newText.gameObject);
            });
        }
    }

    /// <summary>
    /// Handler for a fighter's life module kill event, attached when combat or a replay starts. It
    /// receives the fighter's GameObject and reads the AbstractFighter from it. It then hides and
    /// destroys the marker, hides the feedback group and destroys the name label. The null check on
    /// the label covers an entry whose object was already destroyed.
    /// </summary>
    private void HandleFighterKilled(GameObject _who)
    {
        AbstractFighter fighter = _who.GetComponent<AbstractFighter>();

        FighterWorldMarker worlMarker = GetFighterMarker(fighter, false);
        RemoveUiSkillsFeedbackGroup(fighter);

        if (worlMarker != null)
        {
            worlMarker.ToggleOff();
            worlMarker.ToggleLifeBar(false);

            RemoveMarker(fighter);
        }

        if (fighterNameInfoPool.ContainsKey(fighter))
        {
            if (fighterNameInfoPool[fighter] != null)
            {
                Destroy(fighterNameInfoPool[fighter].gameObject);
            }
            fighterNameInfoPool.Remove(fighter);
        }
    }

    /// <summary>
    /// Shows feedback when the skills manager applies an active skill. A skill that needs UI
    /// feedback and is not a duplicate gets an icon on the target's feedback group with the parsed
    /// effect value, updated whenever the action refreshes. Other skills show their icon over the
    /// executer only for an enemy skill on another fighter, or an ally skill with no area on
    /// another fighter. Enemy and ally skills also draw a line from executer to target.
    /// </summary>
    private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate)
    {
        if (_skill.requireSkillUiFeedback && !_duplicated)
        {
            // float.Parse uses the current culture and throws FormatException on text that is not
            // a number, so GetReadableEffect(true) must return a plain number here.
            float value = float.Parse(_action.GetReadableEffect(true));

            SkillUiFeedback feedback = CreateSkillUiFeedback(_skill, _action.Target, _action.Executer, value, true, false);

            if (feedback != null)
            {
                _action.OnRefresh += (_skillConctroller, _positive) =>
                {
                    // The lambda captures the feedback. The check turns a refresh that arrives
                    // after the feedback object was destroyed into a no-op, since a destroyed
                    // Unity object compares equal to null.
                    if (feedback == null)
                    {
                        return;
                    }

                    float val = float.Parse(_skillConctroller.GetReadableEffect(_positive));
                    feedback.Refresh(val, _positive);
                };
            }
        }
        else
        {
            // Example: an ENEMY skill cast by A on B shows the icon. A SOME_ALLY skill from A on B
            // shows it only when GetArea() is 0 or less. A skill whose executer is also its target
            // shows nothing.
            bool executerCanSeeValue = (_action.Executer != _action.Target && _skill.skillTarget == SkillTarget.ENEMY);
            bool alwaysShowItCasue = (_action.Executer != _action.Target && _skill.skillTarget == SkillTarget.SOME_ALLY &&  _skill.GetArea() <= 0f);

            bool showValue = executerCanSeeValue || alwaysShowItCasue; 

            if (showValue)
            {
                GFFLabelManager.Instance.ShowIcon(_action.Executer.transform, _skill.spriteIcon);
            }
        }

        // Runs after both branches above. An ally or enemy skill that needs feedback and has an
        // area above 1 therefore gets two lines: one from CreateSkillUiFeedback and one from here.
        if (_skill.skillTarget == SkillTarget.SOME_ALLY || _skill.skillTarget == SkillTarget.ENEMY)
        {
            CreateLineFeedback(_skill, _action.Target, _action.Executer, true);
        }
    }

    /// <summary>
    /// Shows feedback for passive skills that are not silent. Values below 1 are treated as
    /// percentages, so 0.25 counts as a percentage and 5 does not. The feedback is handed to the
    /// action and refreshed with the action's later values. When the action finishes, the feedback
    /// is hidden if the target died and refreshed otherwise, and a line is drawn for skills whose
    /// area is above 1.
    /// </summary>
    private void HandleOnPassiveSkillApplied(PassiveSkillSO _skill, PassiveActionController _action, AbstractFighter _executer, AbstractFighter _target, bool _positive, string readableEffect)
    {
        if (!_skill.silently)
        {
            if (_skill.requireSkillUiFeedback)
            {
                string val = _action.GetReadableEffect(_positive);
                float value = float.Parse(val);

                bool isPercentage = value < 1f;

                SkillUiFeedback feedback = CreateSkillUiFeedback(_skill, _action.Target, _action.Executer, value, _positive, isPercentage);

                // The action receives the feedback even when it is null, which happens for banner
                // targets.
                _action.SetUIFeedback(feedback);

                if(feedback != null)
                {

                    _action.OnActionFinishes += (_skillConctroller) =>
                    {

                        // A dead target's feedback is hidden rather than updated, so no stale
                        // value stays over the fighter.
                        if(_skillConctroller.Target.IsDead())
                        {
                            feedback.gameObject.SetActive(false);
                        }
                        else
                        {
                            float val2 = float.Parse(_skillConctroller.GetReadableEffect(false));
                            feedback.Refresh(val2, false, true);
                        }

                        if (_skill.GetArea() > 1f)
                        {
                            CreateLineFeedback(_skill, _action.Target, _action.Executer, false);
                        }
                    };

                    // The percentage choice on refresh is taken from value, the number parsed when
                    // the skill was first applied.
                    _action.OnRefresh += (_refreshedAction, _isRefreshPositive) =>
                    {
                        float val3 = float.Parse(_refreshedAction.GetReadableEffect(_isRefreshPositive));

                        isPercentage = value < 1f;
                        feedback.Refresh(val3, _isRefreshPositive, isPercentage);
                    };
                }
            }
        }
    }

    /// <summary>
    /// Shows a damage condition on its target's feedback group when a fighter gains one, using the
    /// condition's remaining time as the value. Later updates refresh that time, and removal sets
    /// it to 0. Attached for every fighter when live combat starts and removed when it ends.
    /// </summary>
    private void Fighter_OnConditionAdded(ConditionController _condition, int _quantity)
    {
        SkillUiFeedback uiFeedback = CreateDamageConditionUiFeedback(_condition, _condition.GetTime(), true);

        if(uiFeedback != null)
        {
            _condition.OnUpdated += (_condition1, _added) => 
            {
                uiFeedback.Refresh(_condition1.GetTime(), _added);
            };

            _condition.OnRemoved += (_condition2) =>
            {
                uiFeedback.Refresh(0f,false);
            };
        }
    }

    /// <summary>
    /// Any combat exit sends the HUD to the empty state, so the current state's Exit runs and hides
    /// its panels.
    /// </summary>
    private void HandleOnCombatExit(CombatManager.EXIT_REASON _reason)
    {
        Fsm.ChangeState(emptyState);
    }

    /// <summary>
    /// Only hard coin changes reach the HUD bar. The other resource bars are filled by
    /// MultiplayerState when it is entered.
    /// </summary>
    private void HandleOnResourcesModified(ResourceTypes resource, int oldQuantity, int newQuantity, Transform source)
    {
        if(resource != ResourceTypes.HARD_COIN)
        {
            return;
        }

        UpdateHardCoins(newQuantity);
    }

    /// <summary>
    /// Builds the live fight UI in a set order. First come skill panels, then markers for every
    /// fighter (reusing existing ones), then kill handlers and feedback groups, then the combat
    /// panel. Groups created earlier outside combat still have the prefab's height, so the loop
    /// after the panel moves every group to the combat y offset. Condition handlers are attached
    /// last.
    /// </summary>
    private void SetupFightersUIWhenCombatStarts()
    {
        CreateSkillCombatInfoCopies();

        // Existing markers are reinitialized with their life bars on. A fighter without a marker
        // gets a new one.
        CreateMarkersPoolWhenCombatStart(CombatManager.Instance.GetFighters());

        foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters())
        {
            fighter.MyLifeModule.OnKill += HandleFighterKilled;
            CreateSkillsUiFeedbackGroup(fighter,true);
        }

        ToggleCombatPanel(true,true);

        foreach(var skillsFeedBackGroup in skillsUiFeedbackGroups)
        {
            Vector3 offset = skillsFeedBackGroup.Value.offset;
            offset.y = SKILLS_UI_FEEDBACK_GROUP_Y_OFFSET_COMBAT;
            skillsFeedBackGroup.Value.offset = offset;
        }

        foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters())
        {
            fighter.OnConditionAdded += Fighter_OnConditionAdded;
        }
    }

    /// <summary>
    /// Reverses the combat start subscriptions, then stops and hides every skill panel. The panels
    /// stay in fighterSkillInfoCopies until CreateSkillCombatInfoCopies destroys them at the next
    /// start.
    /// </summary>
    private void SetupFightersUIWhenCombatEnds()
    {
        foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters())
        {
            fighter.MyLifeModule.OnKill -= HandleFighterKilled;
        }

        for (int i = 0; i < fighterSkillInfoCopies.Count; i++)
        {                
            fighterSkillInfoCopies[i].StopAll();
            fighterSkillInfoCopies[i].gameObject.SetActive(false);
        }

        // Skips entries that compare equal to null, such as destroyed fighters.
        foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters())
        {
            if(fighter == null)
            {
                continue;
            }

            fighter.OnConditionAdded -= Fighter_OnConditionAdded;    
        }
    }

    /// <summary>
    /// Replay version of the combat start setup: markers, kill handlers, feedback groups and the
    /// combat height offset. It builds no skill panels, combat panel or condition handlers;
    /// ReplayState.Enter attaches its own condition handler.
    /// </summary>
    private void SetupFightersUIWhenCombatStartsForReplay()
    {
        CreateMarkersPoolWhenCombatStart(CombatManager.Instance.GetFighters());

        foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters())
        {
            fighter.MyLifeModule.OnKill += HandleFighterKilled;
            CreateSkillsUiFeedbackGroup(fighter,true);
        }

        foreach (var skillsFeedBackGroup in skillsUiFeedbackGroups)
        {
            Vector3 offset = skillsFeedBackGroup.Value.offset;
            offset.y = SKILLS_UI_FEEDBACK_GROUP_Y_OFFSET_COMBAT;
            skillsFeedBackGroup.Value.offset = offset;
        }
    }

    /// <summary>
    /// Looks up a fighter's marker, creating one with its life bar hidden when createIfDontExist is
    /// set and there is no pool entry. A null _who makes ContainsKey throw ArgumentNullException,
    /// so callers must pass a fighter.
    /// </summary>
    public FighterWorldMarker GetFighterMarker(AbstractFighter _who, bool createIfDontExist = false)
    {
        var marker = worldMarkersPool.ContainsKey(_who) ? worldMarkersPool[_who] : null;

        if(marker == null)
        {
            if(createIfDontExist)
            {
                marker = CreateOrInitializeMarker(_who,true,false);
            }
        }

        return marker;
    }

    /// <summary>
    /// Shows or hides the combat panel and the skill point counter together. The recording and AR
    /// placement buttons are hidden in both cases.
    /// </summary>
    public void ToggleCombatPanel(bool _toggle, bool _animation = false)
    {
        combatPanel.SetActive(_toggle);

        placeFightersState.recordCombatButton.gameObject.SetActive(false);
        placeFightersState.arButton.gameObject.SetActive(false);

        skillPointsParent.gameObject.SetActive(_toggle);
    }

    /// <summary>
    /// Hides every HUD group tied to a phase: the combat panel, surrender button, fighters info
    /// panel and multiplayer panel. Called before starting a fight, on game over and when saving a
    /// multiplayer configuration.
    /// </summary>
    public void DisableAll()
    {
        ToggleCombatPanel(false);
        surrenderButton.gameObject.SetActive(false);
        fightersInfoPanel.SetActive(false);
        multiplayerState.multiplayerParent.SetActive(false);
    }

    /// <summary>
    /// Entering AR mode parks the HUD in the empty state. Leaving it returns to placement only when
    /// the combat manager is idle; in any other combat state the HUD stays empty until the next
    /// state change arrives.
    /// </summary>
    public void ToggleARMode(bool _toggle)
    {
        if (_toggle)
        {
            Fsm.ChangeState(emptyState);
        }
        else
        {
            var currentState = CombatManager.Instance.Fsm.GetCurrentState();
            if (currentState == CombatManager.Instance.idleState)
            {
                Fsm.ChangeState(placeFightersState);
            }
        }
    }

    /// <summary>
    /// Casts a ray from the render camera through the pointer position, up to 100 units, against
    /// the "Floor" layer only. The hit counts only when the object hit is named "Grid". On a miss,
    /// _hitPosition stays Vector3.zero and false is returned.
    /// </summary>
    public bool RaycastGrid(out Vector3 _hitPosition)
    {
        bool _onGrid = false;
        _hitPosition = Vector3.zero;

        Ray ray = ScreenResolutionChanger.RtCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();

        if (Physics.Raycast(ray,out hit,100f,1 << LayerMask.NameToLayer("Floor")) && hit.transform.name == "Grid")
        {
            _onGrid = true;
            _hitPosition = hit.point;
        }

        return _onGrid;
    }

    #region Markers

    /// <summary>
    /// Initializes, or creates when missing, a marker for each fighter in the array with its life
    /// bar shown. Used when combat or a replay starts.
    /// </summary>
    private void CreateMarkersPoolWhenCombatStart(AbstractFighter[] _allFighters)
    {
        foreach (var element in _allFighters)
        {
            CreateOrInitializeMarker(element, false, true);
        }
    }

    /// <summary>
    /// With _create true a new marker is always instantiated and added, so the fighter must not be
    /// in the pool yet. With false an existing marker is reused and one is created only if missing.
    /// Either way the marker gets the friend scheme for player fighters or the enemy scheme for the
    /// rest, and its life bar is set to _toggleLife.
    /// </summary>
    private FighterWorldMarker CreateOrInitializeMarker(AbstractFighter _fighter, bool _create, bool _toggleLife)
    {
        FighterWorldMarker marker = null;

        if (_create)
        {
            marker = Instantiate(fighterWorldMarkerPrefab);
            worldMarkersPool.Add(_fighter, marker);
        }
        else
        {
            marker = GetFighterMarker(_fighter, false);

            if (marker == null)
            {
                marker = Instantiate(fighterWorldMarkerPrefab);
                worldMarkersPool.Add(_fighter, marker);
            }
        }

        // The Neutral starting value is always replaced, because each fighter either is a player
        // or is not.
        FighterWorldMarker.ColorScheme colorScheme = FighterWorldMarker.ColorScheme.Neutral;

        if (_fighter.IsPlayer)
        {
            colorScheme = FighterWorldMarker.ColorScheme.Friend;
        }
        else
        {
            colorScheme = FighterWorldMarker.ColorScheme.Enemy;
        }

        marker.Initialize(this, colorScheme, _fighter);
        marker.ToggleLifeBar(_toggleLife);

        return marker;
    }

    /// <summary>
    /// Destroys the marker's object and drops the pool entry. The null check on the value covers a
    /// marker already destroyed, whose key still needs removing.
    /// </summary>
    public void RemoveMarker(AbstractFighter _who)
    {
        if(_who == null)
        {
            return;
        }

        if (worldMarkersPool.ContainsKey(_who))
        {
            if (worldMarkersPool[_who] != null)
            {
                Destroy(worldMarkersPool[_who].gameObject);
            }
            worldMarkersPool.Remove(_who);
        }
    }

    #endregion Markers

    #region UI_Methods

    /// <summary>
    /// Rebuilds the skill panels for player fighters in the order they were added. Example:
    /// AddedIndex values 3, 1 and 2 sort to 1, 2, 3, because the comparer returns a negative number
    /// when the first index is smaller. Old panels are destroyed first. The reference panel is
    /// active only while it is being cloned, so the clones start active. When no clone's Initialize
    /// returns true, the skill point counter is hidden here.
    /// </summary>
    private void CreateSkillCombatInfoCopies()
    {
        AbstractFighter[] playerFighters = CombatManager.Instance.GetFighters(true);

        // Sorting a copy leaves the array returned by the combat manager untouched.
        AbstractFighter[] sortedCopy = new AbstractFighter[playerFighters.Length];

        Array.Copy(playerFighters, sortedCopy, playerFighters.Length); 

        Array.Sort(sortedCopy, (_fighter1, _fighter2) =>
        {
            return _fighter1.AddedIndex - _fighter2.AddedIndex;
        });

        for (int i = 0; i < fighterSkillInfoCopies.Count; i++)
        {
            Destroy(fighterSkillInfoCopies[i].gameObject);
        }

        fighterSkillInfoCopies.Clear();

        fighterReferenceSkillsInfo.gameObject.SetActive(true);

        int numberOfCopiedSkillInfo = 0;

        foreach (var player in sortedCopy)
        {
            FighterSkillsInfo skillInfoCopy = Instantiate(fighterReferenceSkillsInfo);
            skillInfoCopy.transform.SetParent(fighterReferenceSkillsInfo.transform.parent, false);

            fighterSkillInfoCopies.Add(skillInfoCopy);
            // The clone stays in the list even when Initialize returns false, so
            // SetupFightersUIWhenCombatEnds still stops and hides it.
            bool created = skillInfoCopy.Initialize(player);

            if(created == true)
            {
                numberOfCopiedSkillInfo++;
            }
        }

        if(numberOfCopiedSkillInfo == 0)
        {
            skillPointsParent.gameObject.SetActive(false);
        }

        fighterReferenceSkillsInfo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Name labels are children of the HUD. The pool is keyed by fighter, so adding a label twice
    /// for the same fighter throws.
    /// </summary>
    private void CreateFighterNameInfoCopy(AbstractFighter _target)
    {
        FighterNameInfo nameInfo = InstantiateUIPrefab(fighterNameInfoPrefab);
        nameInfo.Initialize(_target);

        fighterNameInfoPool.Add(_target, nameInfo);
    }

    #endregion

    /// <summary>
    /// Shows or hides the name labels of living fighters, filtered by side: _player covers player
    /// fighters and _enemy the rest. Example: ToggleNames(true, false, true) shows only enemy
    /// labels. For each label it touches, it also hides that fighter's marker life bar, whatever
    /// _toggle is.
    /// </summary>
    public void ToggleNames(bool _toggle, bool _player, bool _enemy)
    {
        foreach (var element in fighterNameInfoPool)
        {
            //Do not toggle if is dead
            if (element.Key.IsDead())
            {
                continue;
            }

            if (element.Key.IsPlayer && !_player)
            {
                continue;
            }

            if (!element.Key.IsPlayer && !_enemy)
            {
                continue;
            }

            element.Value.gameObject.SetActive(_toggle);
            hardCoinsBar.gameObject.SetActive(_toggle);

            FighterWorldMarker marker = GetFighterMarker(element.Key, false);

            if(marker != null)
            {
                marker.ToggleLifeBar(false);
            }
        }
    }

    /// <summary>
    /// Opens the boss presentation instance created in Awake and returns it to the caller.
    /// </summary>
    public BossPresentation OpenBossPresentation(string _bossName)
    {
        bossPresentation.Open(_bossName);
        return bossPresentation;
    }

    /// <summary>
    /// The speed button appears only when asked and when the match allows changing combat speed.
    /// Example: _toggle true with canChangeCombatSpeed false hides it.
    /// </summary>
    public void ToggleSpeedButton(bool _toggle)
    {
        bool combatCanBeSped = CombatManager.Instance.BaseMatch.canChangeCombatSpeed;

        speedButton.gameObject.SetActive(_toggle ? combatCanBeSped : false);
    }

    public void ToggleAutoButton(bool _toggle)
    {
        autoButton.gameObject.SetActive(_toggle);
    }

    #region UIFedbackMethods

    /// <summary>
    /// Creates at most one feedback group per fighter and none for banners. The offset copies the
    /// prefab's offset and, when _combatOffset is set, replaces its y with the combat value: a
    /// prefab offset of (0, 2, 0) becomes (0, 1.25, 0).
    /// </summary>
    public void CreateSkillsUiFeedbackGroup(AbstractFighter _fighter, bool _combatOffset)
    {
        if(_fighter.IsBanner)
        {
            return;
        }

        bool containsKey = skillsUiFeedbackGroups.ContainsKey(_fighter);

        if (!containsKey)
        {
            SkillsUiFeedbackGroup group = Instantiate(skillsUIFeedbackGroupPrefab);
            group.transform.SetAsLastSibling();
            Vector3 offset = skillsUIFeedbackGroupPrefab.offset;
            offset.y = _combatOffset ? SKILLS_UI_FEEDBACK_GROUP_Y_OFFSET_COMBAT : skillsUIFeedbackGroupPrefab.offset.y;
            group.Init(_fighter, offset);
            skillsUiFeedbackGroups.Add(_fighter, group);
        }
    }

    /// <summary>
    /// Hides the group and forgets it without destroying the object. A later
    /// CreateSkillsUiFeedbackGroup for the same fighter instantiates a new one.
    /// </summary>
    public void RemoveUiSkillsFeedbackGroup(AbstractFighter _fighter)
    {
        bool containsKey = skillsUiFeedbackGroups.ContainsKey(_fighter);

        if (containsKey)
        {
            skillsUiFeedbackGroups[_fighter].gameObject.SetActive(false);
            skillsUiFeedbackGroups.Remove(_fighter);
        }
    }

    /// <summary>
    /// Finds or creates the target's feedback group and gets the group's feedback slot for this
    /// skill ID. The slot is initialized with the skill icon the first time, then refreshed with
    /// the value. Returns null for banner targets. A group created here gets the combat offset only
    /// if the HUD is in its combat state, so during skill targeting or a replay it gets the prefab
    /// height. Positive skills with an area above 1 also draw a line.
    /// </summary>
    public SkillUiFeedback CreateSkillUiFeedback(SkillScriptableObject _skill, AbstractFighter _target, AbstractFighter _executer, float _value, bool _positive,bool _isPercentage)
    {
        AbstractFighter actionTarget = _target;

        if (actionTarget.IsBanner)
        {
            return null;
        }

        SkillsUiFeedbackGroup skillsUiFeedbackGroup = null;

        if (!skillsUiFeedbackGroups.ContainsKey(actionTarget))
        {
            CreateSkillsUiFeedbackGroup(actionTarget, Fsm.GetCurrentState() == combatState);
        }

        skillsUiFeedbackGroup = skillsUiFeedbackGroups[actionTarget];

        // The IsInitialized check lets a slot returned again for the same skill ID keep its first
        // initialization.
        SkillUiFeedback uiFeedback = skillsUiFeedbackGroup.GetExistingSkillUiFeedback(_skill.ID());

        if (!uiFeedback.IsInitialized())
        {
            uiFeedback.Initialize(_skill.ID(), _skill.spriteIcon);
        }

        if (_skill.GetArea() > 1f)
        {
            if (_positive)
            {
                CreateLineFeedback(_skill, _target,_executer, _positive);
            }
        }

        uiFeedback.Refresh(_value, _positive, _isPercentage);

        return uiFeedback;
    }

    /// <summary>
    /// Colors the line with the marker prefab's enemy color for enemy skills and its friendly color
    /// for every other target type. The line runs from the executer's marker to the target's
    /// marker.
    /// </summary>
    public SkillLineController CreateLineFeedback(SkillScriptableObject _skill, AbstractFighter _target, AbstractFighter _executer, bool _positive)
    {
        FighterWorldMarker fighterWorldMarker = GetFighterMarker(_target, false);

        Color lineColor = Color.white;

        if (_skill.skillTarget == SkillTarget.ENEMY)
        {
            lineColor = fighterWorldMarkerPrefab.enemyVars.color;
        }
        else
        {
            lineColor = fighterWorldMarkerPrefab.friendlyVars.color;
        }

        return CreateLineFeedback(fighterWorldMarker, _executer, lineColor, _positive);
    }

    /// <summary>
    /// Creates a line only when both markers exist; otherwise it returns null. Positive effects
    /// pass an Enable delay of 0.3 seconds and an AutoDestroy delay of 1.5; other effects pass 0
    /// and 0.5.
    /// </summary>
    public SkillLineController CreateLineFeedback(FighterWorldMarker _target, AbstractFighter _executer, Color _color, bool _positive)
    {
        FighterWorldMarker executerMarker = GetFighterMarker(_executer, false);

        FighterWorldMarker targetMarker = _target;

        SkillLineController lineController = null;

        if (executerMarker != null && targetMarker != null)
        {
            lineController = Instantiate(skillLineControllerPrefab);

            float delay = _positive ? 0.3f : 0f;

            lineController.Enable(executerMarker, targetMarker, delay);
            lineController.SetCustomColor(_color);

            float destroyDelay = _positive ? 1.5f : 0.5f;

            lineController.AutoDestroy(destroyDelay);
        }

        return lineController;
    }

    /// <summary>
    /// Same as the marker overload but aimed at any Transform, so only the executer's marker has to
    /// exist.
    /// </summary>
    public SkillLineController CreateLineFeedback(Transform _target, AbstractFighter _executer, Color _color, bool _positive)
    {
        FighterWorldMarker executerMarker = GetFighterMarker(_executer, false);

        SkillLineController lineController = null;

        if (executerMarker != null)
        {
            lineController = Instantiate(skillLineControllerPrefab);

            float delay = _positive ? 0.3f : 0f;

            lineController.Enable(executerMarker, _target, delay);
            lineController.SetCustomColor(_color);

            float destroyDelay = _positive ? 1.5f : 0.5f;

            lineController.AutoDestroy(destroyDelay);
        }

        return lineController;
    }

    /// <summary>
    /// Works like CreateSkillUiFeedback, but the slot is keyed by the damage condition asset's name
    /// instead of a skill ID and uses the condition's icon. A missing group is always created with
    /// the combat offset.
    /// </summary>
    public SkillUiFeedback CreateDamageConditionUiFeedback(ConditionController _conditionController, float _value, bool _positive)
     {
        AbstractFighter actionTarget = _conditionController.Target;

        SkillsUiFeedbackGroup skillsUiFeedbackGroup = null;

        if (!skillsUiFeedbackGroups.ContainsKey(actionTarget))
        {
            CreateSkillsUiFeedbackGroup(actionTarget, true);
        }

        skillsUiFeedbackGroup = skillsUiFeedbackGroups[actionTarget];

        //Custom ID management
        string id = _conditionController.damageModifierValuePair.damageCondition.name;

        SkillUiFeedback uiFeedback = skillsUiFeedbackGroup.GetExistingSkillUiFeedback(id);

        //Custom initialization
        if (!uiFeedback.IsInitialized())
        {
            uiFeedback.Initialize(id, _conditionController.damageModifierValuePair.damageCondition.icon);
        }
        
        uiFeedback.Refresh(_value, _positive);

        return uiFeedback;
    }
    #endregion

    /// <summary>
    /// Shows the tactic text object and forwards the option to it. The object stays active after
    /// the first call; only its own Toggle reflects _option.
    /// </summary>
    public void ToogleTacticView(bool _option)
    {
        tacticViewText.gameObject.SetActive(true);
        tacticViewText.Toggle(_option);
    }

    /// <summary>
    /// Reinitializes the single popup instance from Awake under the HUD. The unlocked mission is
    /// not passed on.
    /// </summary>
    private void HandleOnUnlockedAchievement(AchievementMission _mission)
    {
        achievementUnlockedPrefab.Initialize(transform);
    }

    /* New FSM states */ 
    [System.Serializable]
    public class BasePlaceFightersState : FSM.FSMState
    {
        /// <summary>
        /// Shared placement screen for the placement, multiplayer event config and multiplayer
        /// states. The fighter list, class counters and stat bonuses are built on the first Enter
        /// and only refreshed on later entries. Templates are hidden in Init and shown only while
        /// they are being cloned.
        /// </summary>
        public CombatFighterInfo referenceFighterInfo = null;
        public GameObject emptyFighterSlotTemplate = null;
        /// <summary>
        /// Target number of entries in the fighter scroll. On the first Enter, fewer fighters are
        /// padded with empty slots up to this count.
        /// </summary>
        public int fillWithEmptySlotsQuantity = 6;
        [HideInInspector]
        public List<CombatFighterInfo> fightersScroll;
        public RectTransform scrollContent = null;
        public FighterQuantityCounter referenceFighterCounter = null;
        public FighterQuantityCounter generalFighterCounter = null;
        public GameObject fighterCountersParent = null;
        public GameObject statBonusesParent = null;
        public GameObject background = null;
        public GameObject clanDonationActive;
        public Image clanDonationIcon;
        public FighterStatBonus statBonusesTemplate;

        /// <summary>
        /// Set to false at the end of every Enter. It alone decides between building and refreshing
        /// the scroll, so later entries only refresh what the first one built.
        /// </summary>
        protected bool firstTime = true;

        /// <summary>
        /// Counters created by CreateFighterClassCounters, refreshed on every Enter after the
        /// first.
        /// </summary>
        protected List<FighterQuantityCounter> fighterQuantitiesCounters = new List<FighterQuantityCounter>();
        protected NewCombatHud myOwner;

        public override void Init()
        {
            base.Init();

            // owner is the object passed to FSM.CreateFSM, which is the HUD itself.
            myOwner = owner as NewCombatHud;

            fightersScroll = new List<CombatFighterInfo>();
            referenceFighterInfo.gameObject.SetActive(false);
            fighterCountersParent.SetActive(false);
            statBonusesParent.gameObject.SetActive(false);
            emptyFighterSlotTemplate.gameObject.SetActive(false);
            background.SetActive(false);
            clanDonationActive.SetActive(false);
        }

        /// <summary>
        /// Shows the placement panels and gathers the fighters to list: the saved game's fighters,
        /// or a generated set of AI fighter data when there are none. The first entry builds the
        /// list and later ones refresh it. A fresh first round then shows enemy names. Otherwise
        /// life bars are turned on for player fighters, and in a retry for enemies too.
        /// </summary>
        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            // These subscriptions route to the concrete state's OnFighterAdded and
            // OnFighterRemoved overrides and are removed in Exit.
            CombatManager.Instance.OnFighterAdded += OnFighterAdded;
            CombatManager.Instance.OnFighterRemoved += OnFighterRemoved;


            background.SetActive(true);
            myOwner.startAnimation.gameObject.SetActive(false);
            myOwner.fightersInfoPanel.SetActive(true);
            referenceFighterCounter.transform.parent.gameObject.SetActive(true);
            statBonusesParent.gameObject.SetActive(true);
            // Without a base match, the surrender button keeps whatever visibility it had.
            if (CombatManager.Instance.BaseMatch != null)
            {
                if (CombatManager.Instance.BaseMatch.canSurrender)
                {
                    myOwner.surrenderButton.gameObject.SetActive(true);
                }
                else
                {
                    myOwner.surrenderButton.gameObject.SetActive(false);
                }
            }

            GameData gameData = GameFSM.gameData;
            List<FighterData> fightersInTheMatch = null;

            if (gameData.fighters != null && gameData.fighters.Count > 0)
            {
                fightersInTheMatch = gameData.fighters;
            }
            else
            {
                // Example: totalPower 900 with an ALL class restriction of quantity 3 asks for AI
                // fighters of power 300 each. With the default of 3 and a power of 1000, integer
                // division gives 333.
                int power = CombatManager.Instance.MatchSnapshot.totalPower;
                int metaLootLevel = CombatManager.Instance.MatchSnapshot.lootMetaLevel;

                int averageQuantity = 3;

                // The restriction is read from the game state's example match, not from the
                // snapshot. When several ALL restrictions exist, the last one found wins.
                if (GameFSM.Instance.combatState.exampleMatch.fighterClassRestrictions != null && GameFSM.Instance.combatState.exampleMatch.fighterClassRestrictions.Length > 0)
                {
                    foreach (FighterClassRestrictionsSV fighterRestric in GameFSM.Instance.combatState.exampleMatch.fighterClassRestrictions)
                    {
                        if (fighterRestric.fighterType == FighterTypes.ALL)
                        {
                            averageQuantity = fighterRestric.quantity;
                        }
                    }
                }

                // power / averageQuantity throws DivideByZeroException when an ALL restriction has
                // quantity 0.
                fightersInTheMatch = FighterManager.Instance.GenerateBunchOfAIFighterData(FighterTypes.ALL, power / averageQuantity, 9, metaLootLevel);
            }

            if (firstTime)
            {
                CreateFighterClassCounters();
                CreateFighterStatBonuses();
                fightersInTheMatch = GetOrderedFighters(fightersInTheMatch);
                referenceFighterInfo.gameObject.SetActive(true);

                // Example: 4 fighters with the default of 6 give 2 empty slots. 8 fighters give
                // -2, and no empty slots are made.
                int emptySlotQuantity = fillWithEmptySlotsQuantity - fightersInTheMatch.Count;

                for (int i = 0; i < fightersInTheMatch.Count; i++)
                {
                    CombatFighterInfo newFighter = Instantiate(referenceFighterInfo);
                    newFighter.transform.SetParent(scrollContent, false);
                    fightersScroll.Add(newFighter);
                }

                // The layout is rebuilt after all clones exist and before Initialize runs, so each
                // entry initializes at its final size and position in the scroll.
                LayoutRebuilder.ForceRebuildLayoutImmediate(scrollContent);

                for (int i = 0; i < fightersInTheMatch.Count; i++)
                {
                    FighterData element = fightersInTheMatch[i];

                    fightersScroll[i].Initialize(element);
                }

                if (emptySlotQuantity > 0)
                {
                    emptyFighterSlotTemplate.SetActive(true);
                    for (int i = 0; i < emptySlotQuantity; i++)
                    {
                        CreateEmptySlot();
                    }
                    
                }

                // The template and the reference entry are hidden again so they do not appear as
                // extra rows.
                emptyFighterSlotTemplate.SetActive(false);
                referenceFighterInfo.gameObject.SetActive(false);

            }
            else
            {
                for (int i = 0; i < fightersScroll.Count; i++)
                {
                    fightersScroll[i].Refresh();
                }

                for (int i = 0; i < fighterQuantitiesCounters.Count; i++)
                {
                    fighterQuantitiesCounters[i].Refresh();
                }
            }


            // Example: RoundIndex 0 with no retry shows only enemy names. RoundIndex 1, or a
            // retry, skips names and shows life bars.
            if (CombatManager.Instance.RoundIndex == 0 && !CombatManager.Instance.IsRoundRetry)
            {
                myOwner.ToggleNames(true, false, true);
            }
            else
            {
                foreach(AbstractFighter fighter in CombatManager.Instance.GetFighters())
                {
                    FighterWorldMarker worldMarker = myOwner.GetFighterMarker(fighter);

                    if (worldMarker != null)
                    {
                        // showIt is true for player fighters, and for enemies only in a retry. An
                        // enemy in round 2 without a retry stays without its life bar.
                        bool enemyAndRetryMode = !fighter.IsPlayer && CombatManager.Instance.IsRoundRetry;
                        bool friendly = fighter.IsPlayer;

                        bool showIt = enemyAndRetryMode? true : friendly;

                        if (showIt)
                        {
                            worldMarker.ToggleLifeBar(true);
                        }
                    }
                }
            }
            firstTime = false;
        }

        /// <summary>
        /// Reverses Enter's subscriptions and hides the shared placement panels and the surrender
        /// button. The scroll entries stay built for the next entry.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            CombatManager.Instance.OnFighterAdded -= OnFighterAdded;
            CombatManager.Instance.OnFighterRemoved -= OnFighterRemoved;

            myOwner.fightersInfoPanel.SetActive(false);
            referenceFighterCounter.transform.parent.gameObject.SetActive(false);
            statBonusesParent.gameObject.SetActive(false);
            myOwner.surrenderButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hook for subclasses, called only while the state is current; the base version does
        /// nothing.
        /// </summary>
        protected virtual void OnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
        {
            
        }

        protected virtual void OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
        {
        }

        private void CreateEmptySlot()
        {
            GameObject newEmptySlot = Instantiate(emptyFighterSlotTemplate);
            newEmptySlot.transform.SetParent(scrollContent, false);
        }

        /// <summary>
        /// Creates one counter per class restriction with a positive quantity and uses the general
        /// counter for the ALL restriction. quantityOfCounters counts every restriction, including
        /// those with quantity 0 that get no counter, so the parent is shown whenever the match has
        /// any restriction. Each new counter is moved to the front of its siblings, so later
        /// restrictions end up before earlier ones.
        /// </summary>
        private void CreateFighterClassCounters()
        {
            int quantityOfCounters = 0;

            referenceFighterCounter.gameObject.SetActive(true);

            foreach (FighterClassRestrictionsSV fighterClassRestrictionsSV in CombatManager.Instance.ClassRestrictions)
            {
                if(fighterClassRestrictionsSV.fighterType == FighterTypes.ALL)
                {
                    generalFighterCounter.Initialize(fighterClassRestrictionsSV);
                    fighterQuantitiesCounters.Add(generalFighterCounter);
                }
                else if (fighterClassRestrictionsSV.quantity > 0)
                {
                    FighterQuantityCounter newCounter = Instantiate(referenceFighterCounter);
                    newCounter.transform.SetParent(referenceFighterCounter.transform.parent, false);

                    newCounter.transform.SetAsFirstSibling();

                    newCounter.Initialize(fighterClassRestrictionsSV);

                    fighterQuantitiesCounters.Add(newCounter);
                }


                quantityOfCounters++;
            }

            if(quantityOfCounters == 0)
            {
                fighterCountersParent.SetActive(false);
            }
            else
            {
                fighterCountersParent.SetActive(true);
            }

            referenceFighterCounter.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sorts fighter data by power from highest to lowest, then moves fighters with no task and
        /// a met class restriction ahead of the rest. The availability of position i is read once
        /// before its inner loop, so every later available fighter, scanned from the end, is
        /// swapped into i. Example: A 50 (busy), B 40 and C 30 (free, restrictions met). At i 0, A
        /// swaps with C and then with B, giving B, C, A. At i 1, C is available and stays. The list
        /// passed in is changed in place and returned.
        /// </summary>
        private List<FighterData> GetOrderedFighters(List<FighterData> _fightersData)
        {
            // The base match is loaded from the snapshot once for the whole pass, since every
            // comparison needs its class restrictions.
            BaseMatch bm = CombatManager.Instance.MatchSnapshot.LoadBaseMatch<BaseMatch>();
            //Order from the highest power to the lowest
            _fightersData.Sort((x, y) => { return y.power - x.power; });

            for (int i = 0; i < _fightersData.Count; i++)
            {
                FighterData fighter = _fightersData[i];
                TaskTypes task = FighterManager.Instance.GetFighterCurrentTask(fighter);
                FighterClassRestrictionsSV restric = bm.GetFighterClassRestriction(fighter.type);

                //Order by task and order as well. We will get a first part with not working fighters our of order and stablish an order in this order from the highest to the lowest by fighter class
                for (int j = _fightersData.Count - 1; j > i; j--)
                {
                    FighterData otherFighter = _fightersData[j];
                    TaskTypes otherTask = FighterManager.Instance.GetFighterCurrentTask(otherFighter);
                    FighterClassRestrictionsSV otherRestric = bm.GetFighterClassRestriction(otherFighter.type);

                    // A fighter counts as available only with no current task and a class
                    // restriction that exists and is met. A class without a restriction is never
                    // available.
                    bool areFighterAvailable = task == TaskTypes.NONE;
                    bool areFighterClassMeetingRestrictions = restric != null && restric.IsMeetingRestriction();

                    areFighterAvailable = areFighterAvailable && areFighterClassMeetingRestrictions;

                    bool isOtherFighterAvailable = otherTask == TaskTypes.NONE;
                    bool isOtherFighterClassMeetingRestrictions = otherRestric != null && otherRestric.IsMeetingRestriction();

                    isOtherFighterAvailable = isOtherFighterAvailable && isOtherFighterClassMeetingRestrictions;

                    //If first is available, doesn't matter
                    if (!areFighterAvailable)
                    {
                        //If second is available, swap
                        if (isOtherFighterAvailable)
                        {
                            FighterData aux = _fightersData[j];
                            _fightersData[j] = _fightersData[i];
                            _fightersData[i] = aux;
                        }
                    }
                }
            }

            return _fightersData;
        }

        /// <summary>
        /// Adds a bonus row for each base stat of the SWORD_SHIELD fighter type whose player bonus
        /// is not 0, so that type's stats set the list. Then the clan donation icon is shown when a
        /// donation is active and its resource is neither orb type.
        /// </summary>
        private void CreateFighterStatBonuses()
        {
            statBonusesTemplate.gameObject.SetActive(true);

            FighterStats source = FighterManager.Instance.GetFighterStats(FighterTypes.SWORD_SHIELD).
                                    GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats;

            MatchSnapshot.MatchPlayerInfo playerInfo = CombatManager.Instance.MatchSnapshot.playerInfo;

            foreach(FighterStatSO.SerializableFighterStat fighterStat in source.baseStats)
            {
                float bonus = playerInfo.GetStatBonus(fighterStat.stat.statType);

                if(bonus == 0)
                {
                    continue;
                }

                FighterStatBonus newStatBonus = Instantiate(statBonusesTemplate);
                newStatBonus.transform.SetParent(statBonusesTemplate.transform.parent, false);
                newStatBonus.transform.SetAsFirstSibling();

                newStatBonus.Initialize(fighterStat.stat,bonus);
            }

            statBonusesTemplate.gameObject.SetActive(false);

            // When the donation is active but its resource is one of the two orbs, the indicator
            // keeps its previous visibility, which Init set to hidden.
            if (playerInfo.HasClanDonationActive())
            {
                if (playerInfo.clanDonationResource != ResourceTypes.CLAN_BLUE_ORB && playerInfo.clanDonationResource != ResourceTypes.CLAN_PINK_ORB)
                {
                    clanDonationActive.SetActive(true);
                    GFFResourcesIcons resourceIcon = GFFResourcesManager.Instance.GetResourceIcon(playerInfo.clanDonationResource);
                    if (resourceIcon != null) {
                        clanDonationIcon.sprite = resourceIcon.sprite;
                    }
                }
            }
            else
            {
                clanDonationActive.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Pre-combat exploring phase that shows a pay button with the match's entry costs. Paying
    /// while still in explore mode ends explore mode and moves to fighter placement. A failed
    /// payment shows an error.
    /// </summary>
    [System.Serializable]
    public class ExploringState : FSM.FSMState
    {
        public GFFMultiResourceButton toCombatButtonWithCosts = null;

        private NewCombatHud myOwner = null;

        public override void Init()
        {
            base.Init();

            toCombatButtonWithCosts.gameObject.SetActive(false);

            myOwner = owner as NewCombatHud;
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            toCombatButtonWithCosts.gameObject.SetActive(true);

            GFFResourcesCollection[] costsToEnterCombat = CombatManager.Instance.MatchSnapshot.costs;

            // The button calls PayButtonHandler with whether the payment succeeded. 0f and
            // "TO_COMBAT" go to the button unchanged.
            toCombatButtonWithCosts.Initialize(costsToEnterCombat,0f,PayButtonHandler, "TO_COMBAT");
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            
            toCombatButtonWithCosts.gameObject.SetActive(false);
        }

        /// <summary>
        /// Both branches require ExploreMode, so a payment result that arrives after explore mode
        /// has ended does nothing.
        /// </summary>
        private void PayButtonHandler(bool _paid)
        {
            if (_paid && CombatManager.Instance.ExploreMode)
            {
                CombatManager.Instance.ExploreMode = false;
                ChangeState(myOwner.placeFightersState);
            }
            else if(!_paid && CombatManager.Instance.ExploreMode)
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("NEED_RESOURCES_COMBAT_ERROR"),true);
            }
        }
    }

    /// <summary>
    /// Standard placement phase built on the shared placement screen. It adds the fight, record and
    /// AR buttons, a difficulty bar and the skill point label. The fight and AR buttons are
    /// disabled while no player fighter is placed and enabled again as soon as one is added.
    /// </summary>
    [System.Serializable]
    public class PlaceFightersState : BasePlaceFightersState
    {
        public DifficultyBar difficultybar = null;
        public RebornButton toCombatButton = null;
        public RebornButton recordCombatButton = null;
        public RebornButton arButton = null;
        public GameObject skillPointsParent = null;
        public Text skillPointsLabel = null;

        public override void Init()
        {
            base.Init();

            recordCombatButton.gameObject.SetActive(false);
            toCombatButton.gameObject.SetActive(false);
            difficultybar.gameObject.SetActive(false);
            arButton.gameObject.SetActive(false);
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            difficultybar.gameObject.SetActive(false);
            toCombatButton.gameObject.SetActive(true);

            // The recording availability check below overrides this setting and decides the
            // button's final visibility in every round.
            if (CombatManager.Instance.RoundIndex == 0)
            {
                recordCombatButton.gameObject.SetActive(true);
            }

            EnableARButtonIfPossible();

            // Handlers are attached on each Enter and removed in Exit, so the buttons do nothing
            // after the state is left.
            toCombatButton.OnClickEvent += ToCombatButton_OnClickEvent;
            arButton.OnClickEvent += ArButton_OnClickEvent;
            recordCombatButton.OnClickEvent += RecordCombatButton_OnClickEvent;

            recordCombatButton.gameObject.SetActive(RecordVideoManager.Instance.IsRecordVideoAvilable());

            if (CombatManager.Instance.RoundIndex == 0)
            {
                skillPointsParent.gameObject.SetActive(false);
            }
            else
            {
                skillPointsParent.gameObject.SetActive(true);
                skillPointsLabel.text = CombatManager.Instance.skillPointsManagerPlayer.SkillPoints.ToString();
            }

            // Counts living, non-banner fighters tagged "Player" in the scene. Example: two player
            // fighters with one dead gives 1, and the buttons are left as they are.
            GameObject[] playerTags = GameObject.FindGameObjectsWithTag("Player");

            int numberOfFighters = 0;

            for (int i = 0; i < playerTags.Length; i++)
            {
                GameObject element = playerTags[i];

                AbstractFighter fighter = element.GetComponent<AbstractFighter>();


                if (fighter != null && !fighter.IsDead() && !fighter.IsBanner)
                {
                    numberOfFighters++;
                }
            }

            // In explore mode the buttons stay usable even with no fighters.
            if (numberOfFighters == 0 && !CombatManager.Instance.ExploreMode)
            {
                toCombatButton.interactable = false;
                arButton.interactable = false;
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            toCombatButton.OnClickEvent -= ToCombatButton_OnClickEvent;
            arButton.OnClickEvent -= ArButton_OnClickEvent;
            recordCombatButton.OnClickEvent -= RecordCombatButton_OnClickEvent;

            skillPointsParent.gameObject.SetActive(false);

            recordCombatButton.gameObject.SetActive(false);
            arButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// In every frame, lets the player start dragging from a fighter to give it a move order
        /// during placement.
        /// </summary>
        public override void Update()
        {
            base.Update();

            AbstractFighter fighterToGiveMoveOrder = null;
            HexCoord coordWhereOrderWillBeGiven = HexCoord.origin;

            if(myOwner.m_giveOrderControllerUi.CheckDragFromFighter(out fighterToGiveMoveOrder))
            {
                myOwner.m_giveOrderControllerUi.StartDraggingToGiveOrder(fighterToGiveMoveOrder);
            }
        }

        /// <summary>
        /// Runs while this state is current through the base class subscription. It recalculates
        /// the difficulty and enables fighting once any player fighter exists.
        /// </summary>
        protected override void OnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
        {
            base.OnFighterAdded(_fighter, _isPlayer);
            RecalculateDifficultyBar();

            AbstractFighter[] allFighters = CombatManager.Instance.GetFighters(true);

            if (allFighters.Length > 0)
            {
                toCombatButton.interactable = true;
                arButton.interactable = true;
            }
        }

        protected override void OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
        {
            base.OnFighterRemoved(_fighter, _isPlayer);
            RecalculateDifficultyBar();

            AbstractFighter[] allFighters = CombatManager.Instance.GetFighters(true);

            if (allFighters.Length == 0)
            {
                toCombatButton.interactable = false;
                arButton.interactable = false;
            }
        }

        /// <summary>
        /// Compares the enemy combat power with the summed power of the player fighters. With no
        /// player power the bar is hidden and given float.MaxValue; otherwise the bar shows the XP
        /// multiplier for the two powers. Example: enemy 500 and player fighters of 200 and 150
        /// pass 500 and 350 to the factory.
        /// </summary>
        private void RecalculateDifficultyBar()
        {
            difficultybar.gameObject.SetActive(true);

            int enemyTotalPower = CombatManager.Instance.GetCombatPower();
            int playerTotalPower = 0;

            AbstractFighter[] fighters = CombatManager.Instance.GetFighters(true, FighterTypes.ALL);
            foreach (AbstractFighter element in fighters)
            {
                playerTotalPower += element.MyStats.GetPower();
            }

            float difficulty = float.MaxValue;

            if (playerTotalPower != 0)
            {
                difficultybar.Toggle(true);
                difficulty = MatchsFactory.Instance.GetXpMultiplierBasedOnDifficulty(enemyTotalPower, playerTotalPower, CombatManager.Instance.BaseMatch);
            }
            else
            {
                difficultybar.Toggle(false);
            }

            difficultybar.UpdateBar(difficulty);
        }

        /// <summary>
        /// The AR button appears only for adventure or challenge matches in single match or random
        /// mode, on a device where the AR controller reports support. Otherwise it keeps the hidden
        /// state set in Init and Exit.
        /// </summary>
        private void EnableARButtonIfPossible()
        {
            MatchMode matchMode = CombatManager.Instance.MatchSnapshot.mode;
            MatchTypes matchType = CombatManager.Instance.MatchSnapshot.type;

            bool matchTypeCanShowAR = matchType == MatchTypes.ADVENTURE || matchType == MatchTypes.CHALLENGE;

            bool matchModeCanShowAR = matchMode == MatchMode.SINGLE_MATCH || matchMode == MatchMode.RANDOM;

            if (matchTypeCanShowAR)
            {
                if (matchModeCanShowAR)
                {
                    if (ElmeNex.ARController.IsSupported())
                    {
                        arButton.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// After round 0, a round that is not a retry goes through power-up selection first, and
        /// SelectPowerUpState then starts the fight. Round 0 or a retry starts at once. Example:
        /// RoundIndex 1 without a retry asks the combat manager for the power-up state.
        /// </summary>
        private void ToCombatButton_OnClickEvent(GameObject _source)
        {
            if (!CombatManager.Instance.CanStartCombat())
            {
                return;
            }

            if(CombatManager.Instance.RoundIndex > 0 && !CombatManager.Instance.IsRoundRetry)
            {
                CombatManager.Instance.GoToSelectPowerUpState();
            }
            else
            {
                myOwner.StartCombat(false);
            }
        }

        /// <summary>
        /// One-shot handler: it hides the button and detaches itself before recording starts, so a
        /// second click cannot start another recording.
        /// </summary>
        public void RecordCombatButton_OnClickEvent(GameObject _source)
        {
            _source.SetActive(false);
            recordCombatButton.OnClickEvent -= RecordCombatButton_OnClickEvent;
            RecordVideoManager.Instance.StartRecord();
        }

        private void ArButton_OnClickEvent(GameObject _source)
        {
            ArFsm.Instance.StartAr();
        }
    }

    /// <summary>
    /// Placement for setting up a defensive team for a multiplayer event. The save button is
    /// interactable only while at least one player fighter is placed. OnSaveButtonActive is raised
    /// on Enter and on each addition while that holds. Saving hides the HUD groups and asks the
    /// combat manager to upload the setup and exit.
    /// </summary>
    [System.Serializable]
    public class MultiplayerEventConfigState : BasePlaceFightersState
    {
        public delegate void EnableSanveConfigButton();
        public event EnableSanveConfigButton OnSaveButtonActive;

        public RebornButton saveConfigButton = null;
        public Text eventName = null;
        public Text eventDetail = null;

        private static readonly string CONFIGURE_EVENT_TITLE_KEY = "CONFIGURE_EVENT_TITLE_KEY";

        public override void Init()
        {
            base.Init();
            this.saveConfigButton.gameObject.SetActive(false);
            this.eventName.gameObject.SetActive(false);
            this.eventDetail.gameObject.SetActive(false);
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);
            this.saveConfigButton.gameObject.SetActive(true);
            this.eventName.gameObject.SetActive(true);
            // base.Enter may have shown the surrender button, so it is hidden again after the base
            // call.
            myOwner.surrenderButton.gameObject.SetActive(false);

            eventName.text = RebornLocalization.Get(CONFIGURE_EVENT_TITLE_KEY);
            RebornLocalizationExt.ArabicFix(eventName);
            saveConfigButton.OnClickEvent += SaveConfigButton_OnClickEvent;
            AbstractFighter[] allFighters = CombatManager.Instance.GetFighters(true);
            if (allFighters.Length > 0) {
                saveConfigButton.interactable = true;
                if (OnSaveButtonActive != null) {
                    OnSaveButtonActive();
                }
            }
            else {
                saveConfigButton.interactable = false;
            }
        }
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            this.saveConfigButton.gameObject.SetActive(false);
            this.eventName.gameObject.SetActive(false);
            this.eventDetail.gameObject.SetActive(false);
            saveConfigButton.OnClickEvent -= SaveConfigButton_OnClickEvent;
        }

        protected override void OnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
        {
            base.OnFighterAdded(_fighter, _isPlayer);
            AbstractFighter[] allFighters = CombatManager.Instance.GetFighters(true);

            if (allFighters.Length > 0) {
                saveConfigButton.interactable = true;
                if (OnSaveButtonActive != null) {
                    OnSaveButtonActive();
                }
            }
        }

        protected override void OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
        {
            base.OnFighterRemoved(_fighter, _isPlayer);
            AbstractFighter[] allFighters = CombatManager.Instance.GetFighters(true);

            if (allFighters.Length == 0) {
                saveConfigButton.interactable = false;
            }
        }

        private void SaveConfigButton_OnClickEvent(GameObject _source)
        {
            myOwner.DisableAll();
            CombatManager.Instance.UploadDefensiveConfigurationAndExit();
        }
    }

    /// <summary>
    /// Multiplayer placement on top of the standard placement screen. It shows the opponent's name,
    /// division, fame, city level and clan, the fixed victory rewards, the player's matching
    /// resource bars, the chest quality and the cost of finding another enemy. The next enemy
    /// button is hidden for revenge matches and whenever a player fighter is added. It is offered
    /// again when the last one is removed, if the event allows changing enemy.
    /// </summary>
    [System.Serializable]
    public class MultiplayerState : PlaceFightersState
    {
        public GameObject multiplayerParent = null;
        public DivisionLogo divisionIcon = null;
        public UIClanBanner uiClanBanner;
        public Text enemyNameLabel = null;
        public Text eventName = null;
        public Text goldCostLabel = null;
        public Text enemyCityLevel = null;
        public Text enemyFame = null;
        public Text nextButtonLabel = null;
        public Text enemyClanName = null;
        public GFFResourceIconPair victoryRewardTemplate;
        public GFFResourcesBar woodBar = null;
        public GFFResourcesBar goldBar = null;
        public GFFResourcesBar stoneBar = null;
        public GFFResourcesBar ironBar = null;
        public RebornButton nextButton = null;
        public GameObject chestReward = null;
        public GameObject clanInfoParent;
        public RectTransform topRightButtonsParent;

        private MatchSnapshot matchSnapshot;

        public RebornButton nextButtonLimitReached;
        public Text nextButtonLimitReachedLabel;

        public override void Init()
        {
            base.Init();
            this.multiplayerParent.gameObject.SetActive(false);
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Moves the top-right button container to an anchored y of -200 on each entry, keeping
            // its x.
            RectTransform copyTransform = this.topRightButtonsParent;
            copyTransform.anchoredPosition = new Vector2(copyTransform.anchoredPosition.x, -200);

            // These handlers run alongside the base class's OnFighterAdded and OnFighterRemoved,
            // which still update the fight buttons and difficulty bar.
            CombatManager.Instance.OnFighterAdded += CombatManager_Instance_OnFighterAdded;
            CombatManager.Instance.OnFighterRemoved += CombatManager_Instance_OnFighterRemoved;

            matchSnapshot = CombatManager.Instance.MatchSnapshot;

            multiplayerParent.gameObject.SetActive(true);
            enemyNameLabel.text = matchSnapshot.enemyInfo.name;
            RebornLocalizationExt.ArabicFix(enemyNameLabel);
            eventName.text = RebornLocalization.Get(matchSnapshot.missionNameKey);
            RebornLocalizationExt.ArabicFix(eventName);
            this.divisionIcon.Initialize(myOwner.leagueEvent, matchSnapshot.enemyInfo.division);
            
            this.enemyFame.text = matchSnapshot.enemyInfo.fame.ToString();
            // The stored city level is shown plus one, so a cityLevel of 4 displays as 5.
            this.enemyCityLevel.text = (matchSnapshot.enemyInfo.cityLevel + 1).ToString();

            if (matchSnapshot.enemyInfo.HasClan()) {
                this.clanInfoParent.SetActive(true);
                this.uiClanBanner.RefreshContent(matchSnapshot.enemyInfo.clanBanner, Clan.CalculateLevel(matchSnapshot.enemyInfo.clanXP));
                
                this.enemyClanName.text = matchSnapshot.enemyInfo.clanName;
                RebornLocalizationExt.ArabicFix(this.enemyClanName);
            }
            else {
                this.clanInfoParent.SetActive(false);
            }

            victoryRewardTemplate.gameObject.SetActive(true);

            // Each flag becomes true once a fixed reward of that resource type is found and then
            // stays true. The flags decide which resource bars are shown.
            bool havePlayerWood = false;
            bool havePlayerGold = false;
            bool havePlayerStone = false;
            bool havePlayerIron = false;

            //Fixed matches
            foreach (KeyValuePair<ResourceReward, RewardCollection> kvp in matchSnapshot.fixedRewardsRegistry.LoadRegistry().GetRegisteredRewardIfExist<ResourceReward>())
            {
                GFFResourceIconPair newReward = Instantiate(victoryRewardTemplate);
                newReward.transform.SetParent(victoryRewardTemplate.transform.parent, false);
                newReward.Initialize();
                newReward.SetReward(kvp.Value);

                if(!havePlayerWood)
                {
                    havePlayerWood = kvp.Key.resourceType == ResourceTypes.WOOD;
                }

                if (!havePlayerGold)
                {
                    havePlayerGold = kvp.Key.resourceType == ResourceTypes.GOLD;
                }

                if (!havePlayerStone)
                {
                    havePlayerStone = kvp.Key.resourceType == ResourceTypes.STONE;
                }

                if (!havePlayerIron)
                {
                    havePlayerIron = kvp.Key.resourceType == ResourceTypes.IRON;
                }
            }

            victoryRewardTemplate.gameObject.SetActive(false);


            // Moves the chest reward to the end of its parent's children.
            chestReward.transform.SetAsLastSibling();

            string quality = myOwner.leagueEvent.GetLootMetaLevelQuality(matchSnapshot);
            Text qualityText = chestReward.GetComponentInChildren<Text>();
            qualityText.text = quality;
            RebornLocalizationExt.ArabicFix(qualityText);

            woodBar.gameObject.SetActive(havePlayerWood);
            goldBar.gameObject.SetActive(havePlayerGold);
            stoneBar.gameObject.SetActive(havePlayerStone);
            ironBar.gameObject.SetActive(havePlayerIron);

            woodBar.ManualUpdate(GFFResourcesManager.Instance.GetResource(ResourceTypes.WOOD));
            goldBar.ManualUpdate(GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
            stoneBar.ManualUpdate(GFFResourcesManager.Instance.GetResource(ResourceTypes.STONE));
            ironBar.ManualUpdate(GFFResourcesManager.Instance.GetResource(ResourceTypes.IRON));

            // Reads the first entry of the NORMAL difficulty costs, so at least one cost entry is
            // needed.
            goldCostLabel.text = myOwner.leagueEvent.GetCosts(MatchDifficulties.NORMAL)[0].quantity.ToString();

            if (matchSnapshot.IsRevenge())
            {
                nextButton.gameObject.SetActive(false);
            }
            else
            {
                ConfigureNextButton();
                nextButton.OnClickEvent += NextButton_OnClickEvent;
            }
        }

        private void CombatManager_Instance_OnFighterAdded(AbstractFighter _fighter, bool _isPlayer) {
            int fightersAlive = CombatManager.Instance.GetFighters(true).Length;
            if(fightersAlive > 0)
            {
                nextButton.gameObject.SetActive(false);
            }
        }
        private void CombatManager_Instance_OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
        {
            int fightersAlive = CombatManager.Instance.GetFighters(true).Length;
            MultiplayerEvent multiEvent = CombatManager.Instance.BaseMatch as MultiplayerEvent;

            // Requires the base match to be a MultiplayerEvent.
            if (fightersAlive == 0 && multiEvent.canChangeEnemy)
            {
                nextButton.gameObject.SetActive(true);
            }
        }


        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            
            multiplayerParent.gameObject.SetActive(false);

            nextButton.OnClickEvent -= NextButton_OnClickEvent;

            CombatManager.Instance.OnFighterAdded -= CombatManager_Instance_OnFighterAdded;
            CombatManager.Instance.OnFighterRemoved -= CombatManager_Instance_OnFighterRemoved;

        }

        /// <summary>
        /// Logs the click, then looks for a new enemy. On the last allowed search no cost check is
        /// made. Otherwise the NORMAL costs are compared with the owned resources. When
        /// AllPositives fails for the difference, the buy window opens with it, and the search runs
        /// only if the purchase succeeds.
        /// </summary>
        private void NextButton_OnClickEvent(GameObject _source)
        {
            EventTracker.Instance.UIInteraction("Button", "FindNewEnemy", "Multiplayer");
            
            if(IsLastCandidate())
            {
                FindNextEnemy();
            }
            else
            {
                GFFResourcesCollection[] costOfNextEnemy = myOwner.leagueEvent.GetCosts(MatchDifficulties.NORMAL);

                ResourcesCollection<ResourceTypes>[] difference = GFFResourcesManager.Instance.GetResourcesDiff(costOfNextEnemy);

                if(ResourcesCollection<ResourceTypes>.AllPositives(difference))
                {
                    FindNextEnemy();
                }
                else
                {
                    GFFBuyHardWindow.Instance.Open("BUY_RESOURCES_TO_COMBAT", (_paid)=>{

                        if(_paid)
                        {
                            FindNextEnemy();
                        }
                    }, null, difference);
                }
            }
        }

        private void FindNextEnemy()
        {
            CombatManager.Instance.ExitAndFindNextMultiplayerEnemy();
        }

        /// <summary>
        /// Hides both next buttons when the event cannot change enemy. With a search limit for the
        /// current difficulty, it appends the count to the label, counting the upcoming search.
        /// Example: 2 searches done and a limit of 3 show " 3/3". Since 3 reaches the limit, the
        /// normal button is replaced by a disabled limit-reached button showing the same count.
        /// </summary>
        private void ConfigureNextButton()
        {
            MultiplayerEvent evt = CombatManager.Instance.BaseMatch as MultiplayerEvent;

            if(!evt.canChangeEnemy)
            {
                nextButton.gameObject.SetActive(false);
                nextButtonLimitReached.gameObject.SetActive(false);
                return;
            }

            nextButton.gameObject.SetActive(true);

            MatchDifficulties diff = CombatManager.Instance.MatchSnapshot.difficulty;

            if(evt.HasOpponentSearchLimit(diff))
            {
                int searchLimit = evt.GetOpponentSearchLimit(diff);
                int actualSearchCounter = GameFSM.Instance.multiplayerCombatHandshakeState.GetNewOpponentCounter();

                nextButtonLabel.text += string.Format(" {0}/{1}", actualSearchCounter + 1, searchLimit);

                if(actualSearchCounter + 1 >= searchLimit)
                {
                    nextButton.gameObject.SetActive(false);
                    nextButtonLimitReached.gameObject.SetActive(true);
                    nextButtonLimitReachedLabel.text += string.Format(" {0}/{1}", actualSearchCounter + 1, searchLimit);
                    nextButtonLimitReached.interactable = false;
                }
            }
        }

        /// <summary>
        /// True only when the difficulty has a search limit and the next search would reach it,
        /// using the same count as ConfigureNextButton. A counter of 2 with a limit of 3 gives
        /// true; a counter of 1 with a limit of 3 gives false.
        /// </summary>
        public bool IsLastCandidate()
        {
            bool lastCandidate = false;

            MultiplayerEvent evt = CombatManager.Instance.BaseMatch as MultiplayerEvent;
            MatchDifficulties diff = CombatManager.Instance.MatchSnapshot.difficulty;


            if (evt.HasOpponentSearchLimit(diff))
            {
                int searchLimit = evt.GetOpponentSearchLimit(diff);
                int actualSearchCounter = GameFSM.Instance.multiplayerCombatHandshakeState.GetNewOpponentCounter();

                if (actualSearchCounter + 1 >= searchLimit)
                {
                    lastCandidate = true;
                }
            }

            return lastCandidate;

        }
    }

    /// <summary>
    /// Live combat phase. It shows the surrender, auto and speed buttons, highlights the current
    /// turn's fighter, and turns pointer input into drag orders or tap orders on the grid.
    /// Selecting a skill moves to ApplyingSkillState with the skill and its info. The auto button,
    /// auto mode and skill selection handlers are attached once in Init and are not removed by
    /// Exit.
    /// </summary>
    [System.Serializable]
    public class CombatState : FSM.FSMState
    {
        public FighterWorldMarker skillAreaMarker = null;
        public CombatToggle combatToggleForAutoButton = null;
        public GameObject m_tapGroundParticles = null;
        public AudioClip m_tapGroundSound = null;

        private NewCombatHud myOwner = null;

        public override void Init()
        {
            base.Init();

            myOwner = owner as NewCombatHud;
            myOwner.ToggleAutoButton(false);
            myOwner.autoButton.OnClickEvent += AutoButtonClicked;

            // Attached in Init, so selecting any skill turns auto mode off even outside this
            // state.
            SkillCombatInfo.OnSkillStatusChanged += SkillCombatInfo_OnSkillStatusChanged;
            CombatManager.Instance.OnAutoModeModified += CombatManager_Instance_OnAutoModeModified;
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            myOwner.introState.ToggleCombatModeLogo(false);
            
            // Separate from the handler attached in Init. This one changes state and is removed in
            // Exit.
            SkillCombatInfo.OnSkillStatusChanged += HandleOnSkillStatusChanged;
            TurnsManager.OnTurnStepStarts += HandleOnTurnStepStarts;
            TurnsManager.OnTurnStepStarts += HandleOnTurnStepEnds;

            // Highlights the fighter whose turn step is already running when the state is entered.
            HandleOnTurnStepStarts(CombatManager.Instance.TurnsManager.StepTarget);

            if (CombatManager.Instance.BaseMatch.canSurrender)
            {
                myOwner.surrenderButton.gameObject.SetActive(true);
            }
            else
            {
                myOwner.surrenderButton.gameObject.SetActive(false);
            }

            // Sets the surrender button text back to its surrender key, which ReplayIdleState
            // changes.
            myOwner.surrenderButtonText.SetKey("_SURRENDER");

            UpdateAutoModeStatus(CombatManager.Instance.IsAutoModeEnabled());

            myOwner.ToggleAutoButton(true);
            myOwner.ToggleSpeedButton(true);
            myOwner.skillPointsParent.gameObject.SetActive(true);


            // Caches the tap particle system with the particle manager before any tap plays it.
            ParticleSystemManager.Instance.CacheParticleSystem(m_tapGroundParticles);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            SkillCombatInfo.OnSkillStatusChanged -= HandleOnSkillStatusChanged;
            TurnsManager.OnTurnStepStarts -= HandleOnTurnStepStarts;
            TurnsManager.OnTurnStepStarts -= HandleOnTurnStepEnds;

            myOwner.ToggleSpeedButton(false);
            myOwner.ToggleAutoButton(false);

            myOwner.m_giveOrderControllerUi.StopDrag();
        }

        /// <summary>
        /// In every frame, a drag from a fighter starts a drag order. Otherwise a valid tap either
        /// cancels the order of a fighter on the tapped cell or tries to register an enemy-targeted
        /// tap order. When that registration returns false on an accessible normal cell, particles
        /// and a sound play at the cell, unless the current UI selection is on the "UI" layer.
        /// </summary>
        public override void Update()
        {
            base.Update();

            AbstractFighter fighterToGiveMoveOrder = null;
            HexCoord coordWhereOrderWillBeGiven = HexCoord.origin;

            SoftOrderSystem softOrderSystem = CombatManager.Instance.SoftOrderSystem;
            if (myOwner.m_giveOrderControllerUi.CheckDragFromFighter(out fighterToGiveMoveOrder))
            {
                myOwner.m_giveOrderControllerUi.StartDraggingToGiveOrder(fighterToGiveMoveOrder);
            }
            //Touch version of giving orders.
            else if(CheckTapForOrder(out coordWhereOrderWillBeGiven))
            {
                
                GFFGridCell hitCell = CombatManager.Instance.Grid.GetCell(coordWhereOrderWillBeGiven);
                AbstractFighter fighter = hitCell.GetFighterIfAny();
                SoftOrderSystem.OrderData fighterOrder;
                if((fighter != null) && softOrderSystem.HasOrder(fighter, out fighterOrder))
                {
                    softOrderSystem.RemoveOrder(fighterOrder);
                }
                else if(softOrderSystem.RegisterTapOrder(OrderTargetType.Enemy, coordWhereOrderWillBeGiven) == false
                        && hitCell.IsAccessible() && hitCell.celltype == GFFGridCell.CellTypes.NORMAL)
                {
                    if (EventSystem.current != null)
                    {
                        GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
                        if (currentSelected != null && currentSelected.layer == LayerMask.NameToLayer("UI"))
                        { //Touch is for UI elements!
                            return;
                        }
                    }
                    
                    // The effect is raised 0.2 units above the hex center.
                    Vector3 worldSpotOfOrder = coordWhereOrderWillBeGiven.Position3D() + (Vector3.up * 0.2f);
                    ParticleSystemManager.Instance.Play(m_tapGroundParticles, worldSpotOfOrder);
                    SoundManager.Instance.Play2DSound(m_tapGroundSound);
                }
            }
        }

        /// <summary>
        /// The keys must match ApplyingSkillState.Enter, which reads "skill" and "skillCombatInfo"
        /// from the table.
        /// </summary>
        private void HandleOnSkillStatusChanged(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected)
        {
            if (_selected)
            {
                ChangeState(myOwner.applyingSkillState, new System.Collections.Hashtable()
                            {
                                {"skill", _activeSkill },
                                {"skillCombatInfo", _skillInfo}
                            });
            }
        }

        /// <summary>
        /// Highlights the fighter whose step starts with a full-alpha default marker.
        /// </summary>
        private void HandleOnTurnStepStarts(ITurnTarget _target)
        {
            if (_target == null)
            {
                return;
            }

            AbstractFighter fighter = _target as AbstractFighter;

            FighterWorldMarker marker = myOwner.GetFighterMarker(fighter);

            if (marker != null)
            {
                marker.DefaultMarker(1f);
            }
        }

        /// <summary>
        /// Dims the step's fighter marker to half alpha and leaves dead fighters alone.
        /// </summary>
        private void HandleOnTurnStepEnds(ITurnTarget _target)
        {
            if (_target == null)
            {
                return;
            }

            AbstractFighter fighter = _target as AbstractFighter;

            FighterWorldMarker marker = myOwner.GetFighterMarker(fighter);

            if (marker != null && !fighter.IsDead())
            {
                marker.DefaultMarker(0.5f);
            }
        }

        private void AutoButtonClicked(GameObject _source)
        {
            CombatManager.Instance.SwitchAutoMode();
        }

        private void SkillCombatInfo_OnSkillStatusChanged(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected)
        {
            if (_selected)
            {
                CombatManager.Instance.ToggleAutoMode(false);
            }
        }

        private void CombatManager_Instance_OnAutoModeModified(bool _enabled)
        {
            UpdateAutoModeStatus(_enabled);
        }

        /// <summary>
        /// Syncs the auto button visual with the given mode. Called on Enter and whenever the
        /// combat manager reports a change.
        /// </summary>
        public void UpdateAutoModeStatus(bool _enabled)
        {
            if (_enabled)
            {
                combatToggleForAutoButton.ToggleOn();
            }
            else
            {
                combatToggleForAutoButton.ToggleOff();
            }

        }

        /// <summary>
        /// Accepts a tap only when all of these hold: tap orders are enabled, the primary button
        /// was released this frame, no skill is being applied, and the drag controller reports
        /// neither Dragging nor DragDone. The pointer ray must also hit the grid at a hex inside
        /// it. tapCord is the origin whenever false is returned.
        /// </summary>
        bool CheckTapForOrder(out HexCoord tapCord)
        {
            tapCord = HexCoord.origin;
            //Only if the mode is an available orders type.
            if(!CombatManager.Instance.SoftOrderSystem.IsEnabled(SoftOrderSystem.OrderSystemMode.Tap))
            {
                return false;
            }

            //And, if the button is pressed
            if(!Input.GetMouseButtonUp(0))
            {
                return false;
            }
            //If we're in the middle of a skill?  No order...
            if(SkillsManager.SkillApplied)
            {
                return false;
            }
            
            //If we were doing a drag and drop, we shouldn't also be registering a tap...
            if(DragToGiveOrderController.Dragging || DragToGiveOrderController.DragDone)
            {
                return false;
            }
            
            //Hitting a true hex on the grid, and ignoring clicks on the UI.
            bool orderValid = false;
            Vector3 rawRaycastHit = Vector3.zero;
            
            if(myOwner.RaycastGrid(out rawRaycastHit))
            {
                HexCoord hit = HexCoord.AtPosition(rawRaycastHit);
                if (CombatManager.Instance.Grid.IsInsideGrid(hit))
                {
                    tapCord = hit;
                    orderValid = true;
                }
                else
                {
                    orderValid = false;
                }
            }
            else
            {
                orderValid = false;
            }
            
            return orderValid;
        }
    }

    /// <summary>
    /// Skill targeting phase entered from CombatState with the selected skill. It waits for an
    /// executer and highlights candidate executers. It then shows target candidates, a finger
    /// marker that follows the pointer or the chosen target, and, during slow motion, a line from
    /// executer to finger. Applying, cancelling or deselecting the skill, or the executer's death,
    /// returns to combat. Selecting another skill requests this same state with the new skill.
    /// </summary>
    [System.Serializable]
    public class ApplyingSkillState : FSM.FSMState
    {
        /// <summary>
        /// After Init this holds the scene instance created there, not the assigned prefab; the
        /// same holds for lineController.
        /// </summary>
        public FighterWorldMarker fingerMarker = null;
        public SkillLineController lineController = null;
        public AudioClip targetSelectedSound = null;
        public AudioClip slomotionEnterSound = null;
        public GameObject executerSelectedParticles = null;


        private SkillScriptableObject skill = null;
        private SkillCombatInfo skillCombatInfo = null;

        private SkillsManager skillsManager = null;
        private NewCombatHud myOwner = null;

        public float timeScaleWhenDrag = 0.1f;

        /// <summary>
        /// Set once an executer is known, either from the event or from Update finding
        /// SelectedExecuter set. Update switches from executer highlighting to target display on
        /// it.
        /// </summary>
        private bool executerSelected = false;

        private float originalLineYScale;

        private int skillArea;
        /// <summary>
        /// Area of the skill at the executer's level, computed when the executer is selected. A
        /// value of 0 or less means a single-target marker instead of an area.
        /// </summary>
        private float area;

        /// <summary>
        /// Seconds the pointer has been held while the executer is chosen. Reaching
        /// timeTouchingUmbral (0.5) enters slow motion; at a time scale of 1 and 60 frames per
        /// second that takes about 30 frames.
        /// </summary>
        private float timeTouchingCounter = 0f;
        private float timeTouchingUmbral = 0.5f;

        /// <summary>
        /// True while the combat clock is in the tactic view started by Slowmotion. Reset restores
        /// the clock only in that case.
        /// </summary>
        private bool slowMotion = false;

        public override void Init()
        {
            base.Init();

            myOwner = owner as NewCombatHud;

            fingerMarker = Instantiate(fingerMarker);
            fingerMarker.name = "Finger Marker";
            fingerMarker.Initialize(myOwner, FighterWorldMarker.ColorScheme.Neutral, null);

            lineController = Instantiate(lineController);

            fingerMarker.gameObject.SetActive(false);

        }

        /// <summary>
        /// Requires a table holding "skill" and "skillCombatInfo"; a null table throws before any
        /// handler is attached. Self-targeted skills do not subscribe to executer selection. Floor
        /// skills move the camera to the skill application view.
        /// </summary>
        public override void Enter(System.Collections.Hashtable _parameters)
        {
            this.skill = _parameters["skill"] as SkillScriptableObject;
            this.skillCombatInfo = _parameters["skillCombatInfo"] as SkillCombatInfo;

            skillsManager = CombatManager.Instance.SkillsManager;

            if (skill.skillTarget != SkillTarget.SELF)
            {
                skillsManager.OnExecuterSelected += HandleOnExecuterSelected;
            }

            myOwner.ToggleSpeedButton(true);
            myOwner.ToggleAutoButton(true);

            SkillCombatInfo.OnSkillStatusChanged += HandleOnSkillStatusChanged;

            skillsManager.OnSkillApplied += HandleOnSkillApplied;
            skillsManager.OnSkillCancelled += HandleOnSkillCancelled;
            skillsManager.OnSkillTargetChange += HandleOnSkillTargetChange;

            // Cleared on each entry so a new skill starts in executer selection, even if the
            // previous skill already had an executer.
            executerSelected = false;

            AbstractFighter.OnKilled += HandleOnKilled;

            if(skill.skillTarget == SkillTarget.FLOOR)
            {
                CombatManager.Instance.CombatCamera.GoToApplySkill();
            }
        }

        /// <summary>
        /// Removes every handler attached in Enter, hides the finger and restores the markers of
        /// living fighters without custom management. It then leaves slow motion and stops any
        /// drag. For floor skills the camera returns to combat only when the next state is combat
        /// or this state again.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            SkillCombatInfo.OnSkillStatusChanged -= HandleOnSkillStatusChanged;

            skillsManager.OnSkillApplied -= HandleOnSkillApplied;
            skillsManager.OnSkillCancelled -= HandleOnSkillCancelled;
            skillsManager.OnSkillTargetChange -= HandleOnSkillTargetChange;
            skillsManager.OnExecuterSelected -= HandleOnExecuterSelected;

            fingerMarker.gameObject.SetActive(false);

            myOwner.ToggleSpeedButton(false);
            myOwner.ToggleAutoButton(false);

            ResetMarkers();

            AbstractFighter.OnKilled -= HandleOnKilled;
            // Reset also disables the line, so no line outlives the state.
            Reset();

            myOwner.m_giveOrderControllerUi.StopDrag();

            if (skill.skillTarget == SkillTarget.FLOOR)
            {
                if(_nextState == myOwner.combatState || _nextState == myOwner.applyingSkillState)
                {
                    CombatManager.Instance.CombatCamera.GoToCombat();
                }
            }
        }

        /// <summary>
        /// A null fighter clears the selection. Otherwise the finger marker is shown with the
        /// skill's color scheme, either as an area for the skill's level or as a default marker
        /// with alpha 1 for floor skills and 0.5 for others. Particles then burst at the executer's
        /// feet. Fighters without data use skill level 0.
        /// </summary>
        private void HandleOnExecuterSelected(AbstractFighter _fighter)
        {
            if (_fighter != null)
            {
                fingerMarker.gameObject.SetActive(true);


                float defaultAlphaMarker = 0.5f;

                if (skill.skillTarget == SkillTarget.FLOOR)
                {
                    defaultAlphaMarker = 1f;
                }

                executerSelected = true;

                int areaLevel = 0;

                if(_fighter.HasData())
                {
                    areaLevel = _fighter.Data.GetSkillLevel(skill.ID(),false,false);
                }

                area = skill.GetArea(areaLevel);
                FighterWorldMarker.ColorScheme colorScheme = GetColorScheme(skill.skillTarget);
                fingerMarker.Initialize(myOwner, colorScheme,null);

                if (area > 0)
                {
                    fingerMarker.SetArea(area, colorScheme);

                }
                else
                {
                    fingerMarker.DefaultMarker(defaultAlphaMarker);
                }

                ParticleSystemManager.Instance.Emit(executerSelectedParticles, _fighter.transform.position + Vector3.up * 0.1f);
            }
            else
            {
                executerSelected = false;
            }
        }

        /// <summary>
        /// Maps the current skill's target type to a color scheme: enemy skills get the enemy
        /// scheme, self and ally skills the friend scheme, and floor skills the neutral one. Any
        /// other type leaves NoChange.
        /// </summary>
        private FighterWorldMarker.ColorScheme GetColorScheme(SkillTarget _skillTargetType)
        {
            FighterWorldMarker.ColorScheme colorScheme = FighterWorldMarker.ColorScheme.NoChange;

            if (skill.skillTarget == SkillTarget.ENEMY)
            {
                colorScheme = FighterWorldMarker.ColorScheme.Enemy;
            }
            else if (skill.skillTarget == SkillTarget.SELF || skill.skillTarget == SkillTarget.SOME_ALLY)
            {
                colorScheme = FighterWorldMarker.ColorScheme.Friend;
            }
            else if (skill.skillTarget == SkillTarget.FLOOR)
            {
                colorScheme = FighterWorldMarker.ColorScheme.Neutral;
            }

            return colorScheme;
        }

        /// <summary>
        /// Selecting any skill requests this state again with that skill. Deselecting the skill
        /// being applied returns to combat; deselecting a different skill is ignored.
        /// </summary>
        private void HandleOnSkillStatusChanged(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected)
        {
            if (_selected)
            {
                ChangeState(myOwner.applyingSkillState, new System.Collections.Hashtable()
                            {
                                {"skill", _activeSkill },
                                {"skillCombatInfo", _skillInfo}
                            });
            }
            else if (_skillInfo.GetId() == skillCombatInfo.GetId())
            {
                ChangeState(myOwner.combatState, null);
            }
        }

        /// <summary>
        /// Only an application by a player executer ends targeting, so enemy skill applications
        /// during targeting leave it open.
        /// </summary>
        private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate)
        {
            if (_action.Executer.IsPlayer)
            {
                ChangeState(myOwner.combatState, null);
            }
        }

        private void HandleOnSkillCancelled(SkillScriptableObject _skill, ActionController _action)
        {
            if (_action.Executer.IsPlayer)
            {
                ChangeState(myOwner.combatState, null);
            }
        }

        /// <summary>
        /// Leaves targeting when the chosen executer dies.
        /// </summary>
        private void HandleOnKilled(AbstractFighter obj)
        {
            if (obj == skillsManager.SelectedExecuter)
            {
                ChangeState(myOwner.combatState, null);
            }
        }

        /// <summary>
        /// Plays a sound when a new target is chosen and restores the previous target's marker.
        /// </summary>
        private void HandleOnSkillTargetChange(AbstractFighter _new, AbstractFighter _old)
        {
            if (_new != null)
            {
                SoundManager.Instance.Play2DSound(targetSelectedSound);
            }

            if (_old != null)
            {
                ResetMarker(_old, myOwner.GetFighterMarker(_old));
            }
        }

        /// <summary>
        /// Before an executer is chosen, every living executer candidate gets the selected marker.
        /// Afterwards, markers of fighters that are neither target candidates, the executer nor the
        /// target are reset, and the executer's marker shows whether targets exist. While no target
        /// is chosen, candidates are marked and the finger follows the floor under the pointer,
        /// colored by whether the skill can be used there. A chosen target pins the finger to it.
        /// Holding the pointer 0.5 seconds enters slow motion, and releasing it leaves slow motion.
        /// </summary>
        public override void Update()
        {
            base.Update();

            AbstractFighter fighterToGiveMoveOrder = null;
            HexCoord coordWhereOrderWillBeGiven = HexCoord.origin;

            if (myOwner.m_giveOrderControllerUi.CheckDragFromFighter(out fighterToGiveMoveOrder))
            {
                myOwner.m_giveOrderControllerUi.StartDraggingToGiveOrder(fighterToGiveMoveOrder);
            }

            // Covers an executer set on the skills manager without the event reaching this state,
            // which includes self-targeted skills, since Enter does not subscribe for them.
            if (!executerSelected && skillsManager.SelectedExecuter != null)
            {
                HandleOnExecuterSelected(skillsManager.SelectedExecuter);
            }

            if (!executerSelected)
            {
                foreach (AbstractFighter fighter in skillsManager.SkillExecuterCandidates)
                {
                    //Show if fighter can be selected
                    if (fighter.IsDead())
                    {
                        continue;
                    }

                    FighterWorldMarker marker = myOwner.GetFighterMarker(fighter);

                    if (marker != null)
                    {
                        marker.SelectedMarker();
                    }

                }
            }
            else
            {
                foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters())
                {
                    if (!skillsManager.SkillTargetCandidates.Contains(fighter) && fighter != skillsManager.SelectedExecuter &&
                       fighter != skillsManager.SelectedSkillTarget)
                    {
                        if(fighter.IsDead())
                        {
                            continue;
                        }

                        ResetMarker(fighter, myOwner.GetFighterMarker(fighter));
                    }
                }

                // For SOME_ALLY skills the executer's marker is not updated here. For floor skills
                // the marker is told that targets exist.
                if (skill.skillTarget != SkillTarget.SOME_ALLY)
                {
                    UpdateExecuterMarker(skillsManager.SkillTargetCandidates.Count > 0 || skill.skillTarget == SkillTarget.FLOOR);
                }

                // While a drag order is in progress, the finger is hidden and the rest of the
                // frame, including slow motion handling, is skipped.
                if (DragToGiveOrderController.Dragging)
                {
                    fingerMarker.ToggleOff();

                    return;
                }

                if (skillsManager.SelectedSkillTarget == null)
                {
                    foreach (AbstractFighter potentialTarget in skillsManager.SkillTargetCandidates)
                    {
                        if(potentialTarget.IsDead())
                        {
                            continue;
                        }

                        FighterWorldMarker fighterMarker = myOwner.GetFighterMarker(potentialTarget);

                        if (fighterMarker == null)
                        {
                            continue;
                        }

                        // With showAreaInExecuter, an executer that is its own target candidate
                        // shows the skill area instead of the plain selectable marker.
                        if(skill.showAreaInExecuter && potentialTarget == skillsManager.SelectedExecuter)
                        {
                            fighterMarker.CanBeSelectedMarker(area);
                        }
                        else
                        {
                            fighterMarker.CanBeSelectedMarker();
                        }

                    }

                    RaycastHit hit = skillsManager.GetSkillHit(SkillTarget.FLOOR);

                    bool hitIsValid = false;

                    // Non-floor skills check the floor point as a position for the executer and
                    // show a half-alpha marker when it is valid. Floor skills ask CanApplySkill,
                    // where a null or empty message means the skill can be cast there.
                    if (skill.skillTarget != SkillTarget.FLOOR)
                    {
                        hitIsValid = skillsManager.CheckSkillValidPosition(skill, hit.point, skillsManager.SelectedExecuter);

                        if (hitIsValid)
                        {
                            fingerMarker.DefaultMarker(0.5f);
                        }
                        else
                        {
                            fingerMarker.NegativeMarker();
                        }
                    }
                    else
                    {
                        string canbeCasted = skillsManager.CanApplySkill(skill, hit.point);
                    
                        hitIsValid = string.IsNullOrEmpty(canbeCasted);

                        if(hitIsValid == true)
                        {
                            fingerMarker.SelectedMarker();
                        }
                        else
                        {
                            fingerMarker.NegativeMarker();
                        }
                    }

                    fingerMarker.UpdatePosition(hit.point + Vector3.up * 0.1f);
                }
                else
                {
                    // A dead target freezes the finger and skips slow motion handling for this
                    // frame.
                    if(skillsManager.SelectedSkillTarget.IsDead())
                    {
                        return;
                    }

                    fingerMarker.SelectedMarker();

                    fingerMarker.UpdatePosition(skillsManager.SelectedSkillTarget.MyTransform.position);
                }

                //Modify Timescale
                bool beingTouched = Input.GetMouseButton(0);

                // Example: holding for 0.3 seconds and releasing resets the counter to 0 without
                // slow motion. Holding for 0.6 seconds enters slow motion once; it lasts until
                // release, when Reset restores the clock.
                if(beingTouched && !slowMotion)
                {
                    timeTouchingCounter += Time.deltaTime;

                    if(timeTouchingCounter >= timeTouchingUmbral)
                    {
                        Slowmotion();
                    }
                }
                else if(!beingTouched)
                {
                    timeTouchingCounter = 0f;

                    if(slowMotion)
                    {
                        Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a skill or a line. For every skill except self skills it enables
        /// the line from the executer's marker to the finger. It then switches the combat clock to
        /// the tactic view and plays the entry sound.
        /// </summary>
        private void Slowmotion()
        {
            if (skill == null || lineController == null)
            {
                return;
            }

            slowMotion = true;

            if (skill.skillTarget != SkillTarget.SELF)
            {
                lineController.Enable(myOwner.GetFighterMarker(skillsManager.SelectedExecuter), fingerMarker);
            }

            CombatManager.Instance.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW);
            SoundManager.Instance.Play2DSound(slomotionEnterSound);
        }

        /// <summary>
        /// Restores the combat clock only if slow motion was entered, so a plain exit leaves the
        /// clock untouched.
        /// </summary>
        private void Reset()
        {
            if (slowMotion)
            {
                CombatManager.Instance.CombatTimeController.Restore();
                slowMotion = false;
            }

            lineController.Disable();
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
        }

        /// <summary>
        /// Returns early for a dead executer or one without a marker. Area skills show the area,
        /// using the target scheme when targets exist and the Disabled scheme when none do.
        /// Single-target skills show the selected marker with the friend scheme.
        /// </summary>
        private void UpdateExecuterMarker(bool _thereAreTargets)
        {
            AbstractFighter executer = skillsManager.SelectedExecuter;

            if (executer.IsDead())
            {
                return;
            }

            FighterWorldMarker marker = myOwner.GetFighterMarker(executer);

            if (marker == null)
            {
                return;
            }

            FighterWorldMarker.ColorScheme colorScheme = FighterWorldMarker.ColorScheme.Friend;

            if (area > 0)
            {
                colorScheme = _thereAreTargets ? GetColorScheme(skill.skillTarget) : FighterWorldMarker.ColorScheme.Disabled;

                marker.SetArea(area, FighterWorldMarker.ColorScheme.NoChange);
            }
            else
            {
                marker.SelectedMarker();
            }

            marker.SetScheme(colorScheme);
        }

        /// <summary>
        /// Iterates the HUD's marker pool directly and leaves markers with custom management
        /// untouched.
        /// </summary>
        private void ResetMarkers()
        {
            foreach (KeyValuePair<AbstractFighter, FighterWorldMarker> element in myOwner.worldMarkersPool)
            {
                if (element.Value.HasCustommanagement())
                {
                    continue;
                }

                ResetMarker(element.Key, element.Value);
            }
        }

        /// <summary>
        /// Returns a marker to its side's scheme at half alpha. Missing markers, dead fighters and
        /// custom-managed markers are skipped.
        /// </summary>
        private void ResetMarker(AbstractFighter _fighter, FighterWorldMarker _marker)
        {
            if (_marker == null)
            {
                return;
            }

            if (_fighter.IsDead())
            {
                return;
            }

            if (_marker.HasCustommanagement())
            {
                return;
            }

            FighterWorldMarker.ColorScheme marketColorScheme = _fighter.IsPlayer ? FighterWorldMarker.ColorScheme.Friend : FighterWorldMarker.ColorScheme.Enemy;

            _marker.SetScheme(marketColorScheme);
            _marker.DefaultMarker(0.5f);
        }
    }

    /// <summary>
    /// Shown after the match ends. It hides the HUD groups, removes feedback groups, hides the auto
    /// and speed buttons, and opens the end game window after the delay passed in.
    /// </summary>
    [System.Serializable]
    public class GameOverState : FSM.FSMState
    {
        private NewCombatHud myOwner = null;

        public override void Init()
        {
            base.Init();
            myOwner = owner as NewCombatHud;
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            MatchResult result = _parameters["MatchResult"] as MatchResult;
            // The value is unboxed, so it must have been stored as a float; any other boxed type
            // throws InvalidCastException.
            float delay = (float)_parameters["Delay"];

            myOwner.DisableAll();

            myOwner.GetComponent<Canvas>().pixelPerfect = true;

            // The coroutine is started on the HUD component. Example: a Delay of 2 opens the
            // window two seconds of scaled time later.
            myOwner.StartCoroutine(DelayedEnter(result,delay));

            //Erase in case of forced exits like crash of surrender of a wild match
            foreach(AbstractFighter fighter in CombatManager.Instance.GetFighters())
            {
                myOwner.RemoveUiSkillsFeedbackGroup(fighter);
            }

            myOwner.ToggleAutoButton(false);
            myOwner.ToggleSpeedButton(false);

        }

        private System.Collections.IEnumerator DelayedEnter(MatchResult _matchResult, float _delay)
        {
            yield return new WaitForSeconds(_delay);

            myOwner.endGameWindow.Open(_matchResult, CombatManager.Instance.IsReplayAvailable);
        }
    }

    /// <summary>
    /// Pre-fight intro. It hides names and markers, keeps fighters added during the intro hidden,
    /// and shows the combat mode logo. With a match intro the logo appears without animation when
    /// that intro ends; without one it animates at once.
    /// </summary>
    [System.Serializable]
    public class IntroState : FSM.FSMState
    {
        public RectTransform combatModeLogoParent = null;
        public RectTransform combatModeLogoFinalPosition = null;
        public CombatModeInfo comabtModeInfo = null;

        private NewCombatHud myOwner = null;
        private Sequence typeCombatTitleSequence;

        public override void Init()
        {
            base.Init();

            myOwner = owner as NewCombatHud;

            combatModeLogoParent.gameObject.SetActive(false);
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.ToggleNames(false, true, true);

            // Iterates the HUD's marker pool directly to hide every marker and life bar.
            foreach (KeyValuePair<AbstractFighter, FighterWorldMarker> element in myOwner.worldMarkersPool)
            {
                element.Value.ToggleOff();
                element.Value.ToggleLifeBar(false);
            }

            CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;

            if(CombatManager.Instance.MatchIntro != null)
            {
                CombatManager.Instance.MatchIntro.OnIntroEnds += HandleOnIntroEnds;
            }
            else
            {
                CombatModeIntro(true);
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
        }

        private void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
        {
            // Indexing needs the name label that the HUD's own OnFighterAdded handler creates for
            // round 0 fighters. That handler was subscribed earlier in OnEnable, so it runs first.
            // A missing key throws KeyNotFoundException. The marker is fetched without creating
            // one.
            myOwner.fighterNameInfoPool[_fighter].gameObject.SetActive(false);
            FighterWorldMarker fighterWorldMarker = myOwner.GetFighterMarker(_fighter);
            fighterWorldMarker.ToggleOff();
            fighterWorldMarker.ToggleLifeBar(false);
        }

        private void HandleOnIntroEnds()
        {
            CombatManager.Instance.MatchIntro.OnIntroEnds -= HandleOnIntroEnds;

            CombatModeIntro(false);
        }

        /// <summary>
        /// Example: an enter time of 1 and an out time of 0.5 call OutAnimation at 1 second. At 1.5
        /// seconds the logo moves to its final place at half scale and InAnimation is called.
        /// Without animation the logo goes straight to its final place. A snapshot that cannot show
        /// the logo hides it.
        /// </summary>
        private void CombatModeIntro(bool _withAnimation)
        {

            MatchSnapshot snapshot = CombatManager.Instance.MatchSnapshot;

            if (comabtModeInfo.CanBeToggled(snapshot))
            {
                ToggleCombatModeLogo(true);

                comabtModeInfo.Initialize(snapshot, _withAnimation, CombatManager.Instance.ChainedMatch, CombatManager.Instance.MatchSnapshot.stageIndex);

                if (_withAnimation)
                {
                    float enterTime = comabtModeInfo.GetEnterAnimationTime();
                    float outTime = comabtModeInfo.GetOutAnimationTime();

                    typeCombatTitleSequence = DOTween.Sequence();

                    typeCombatTitleSequence.AppendInterval(enterTime);
                    typeCombatTitleSequence.AppendCallback(() =>
                    {
                        comabtModeInfo.OutAnimation();
                    });

                    typeCombatTitleSequence.AppendInterval(outTime);
                    typeCombatTitleSequence.AppendCallback(() =>
                    {
                        PlaceLogoInFinalPosition();
                        comabtModeInfo.InAnimation();
                    });
                }
                else
                {
                    PlaceLogoInFinalPosition();
                }

            }
            else
            {
                ToggleCombatModeLogo(false);
            }
        }

        /// <summary>
        /// Moves the logo in world space to the final position marker and halves its scale.
        /// </summary>
        private void PlaceLogoInFinalPosition()
        {
            combatModeLogoParent.transform.position = combatModeLogoFinalPosition.position;
            combatModeLogoParent.transform.localScale = Vector3.one * 0.5f;
        }

        public void ToggleCombatModeLogo(bool _toggle)
        {
            combatModeLogoParent.gameObject.SetActive(_toggle);
        }
    }

    /// <summary>
    /// Pre-replay screen. The replay panel shows both players' names, fame, city level, division
    /// and clan, plus a cup for the winner. It also shows a start replay button and the surrender
    /// button relabeled to go back, which SurrenderButtonCliked turns into a replay exit.
    /// </summary>
    [System.Serializable]
    public class ReplayIdleState : FSM.FSMState
    {
        public RebornButton startReplay = null;
        public GameObject replayPanel = null;
        public GameObject playerWinnerCup;
        public GameObject enemyWinnerCup;
        public GameObject enemyClanInfo;
        public DivisionLogo enemyDivisionIcon;
        public DivisionLogo playerDivisionIcon;
        public UIClanBanner enemyUiClanBanner;
        public Text enemyNameLabel = null;
        public Text playerNameLabel = null;
        public Text eventName = null;
        public Text enemyCityLevel = null;
        public Text playerCityLevel = null;
        public Text enemyFame = null;
        public Text playerFame = null;
        public Text enemyClanName = null;

        private MatchSnapshot matchSnapshot;
        private MatchResult matchResult;

        private NewCombatHud myOwner = null;

        public override void Init()
        {
            base.Init();
            
            replayPanel.gameObject.SetActive(false);

            myOwner = owner as NewCombatHud;
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            startReplay.OnClickEvent += StartReplay_OnClickEvent;

            replayPanel.gameObject.SetActive(true);

            // The replay match result must be set before this state is entered; its snapshot
            // supplies all shown data.
            matchResult = CombatManager.Instance.ReplayMatchResult;
            matchSnapshot = CombatManager.Instance.ReplayMatchResult.matchSnapshot;

            eventName.text = RebornLocalization.Get(matchSnapshot.missionNameKey);
            RebornLocalizationExt.ArabicFix(eventName);
            ConfigurePlayerAndEnemyInfo();

            startReplay.gameObject.SetActive(true);
            myOwner.surrenderButton.gameObject.SetActive(true);

            myOwner.surrenderButtonText.SetKey("GO_BACK");
            myOwner.ToggleNames(true, true, true);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            startReplay.OnClickEvent -= StartReplay_OnClickEvent;
            replayPanel.gameObject.SetActive(false);

            startReplay.gameObject.SetActive(false);
            myOwner.surrenderButton.gameObject.SetActive(false);
        }

        private void StartReplay_OnClickEvent(GameObject _source)
        {
            startReplay.gameObject.SetActive(false);

            myOwner.StartCombatReplay();
        }

        /// <summary>
        /// The player-side labels show the snapshot's enemy entry when the local user was the
        /// enemy, and its player entry otherwise. The other entry goes to the enemy-side labels.
        /// Each side's cup is shown when its id matches the result's winner id, and city levels are
        /// shown plus one.
        /// </summary>
        public void ConfigurePlayerAndEnemyInfo()
        {
            MatchSnapshot.MatchPlayerInfo winner;
            MatchSnapshot.MatchPlayerInfo loser = null;

            if (matchSnapshot.enemyInfo.ItsMe(GameFSM.userSaveGame.GetUserInfo()))
            {
                winner = matchSnapshot.enemyInfo;
                loser = matchSnapshot.playerInfo;
            }
            else
            {
                winner = matchSnapshot.playerInfo;
                loser = matchSnapshot.enemyInfo;
            }

            //Enemy config
            enemyNameLabel.text = loser.name;
            RebornLocalizationExt.ArabicFix(enemyNameLabel);
            enemyFame.text = loser.fame.ToString();
            enemyCityLevel.text = (loser.cityLevel + 1).ToString();
            this.enemyDivisionIcon.Initialize(myOwner.leagueEvent, loser.division);

            if(loser.HasClan())
            {
                enemyClanInfo.gameObject.SetActive(true);
                enemyClanName.text = loser.clanName;
                RebornLocalizationExt.ArabicFix(enemyClanName);
                this.enemyUiClanBanner.RefreshContent(loser.clanBanner, Clan.CalculateLevel(matchSnapshot.enemyInfo.clanXP));
            }
            else
            {
                enemyClanInfo.gameObject.SetActive(false);
            }

            if (loser.id == matchResult.winner.id)
            {
                enemyWinnerCup.gameObject.SetActive(true);
            }
            else
            {
                enemyWinnerCup.gameObject.SetActive(false);
            }

            //Player config
            playerNameLabel.text = winner.name;
            RebornLocalizationExt.ArabicFix(playerNameLabel);
            playerFame.text = winner.fame.ToString();
            playerCityLevel.text = (winner.cityLevel + 1).ToString();
            this.playerDivisionIcon.Initialize(myOwner.leagueEvent, winner.division);

            if (winner.id == matchResult.winner.id)
            {
                playerWinnerCup.gameObject.SetActive(true);
            }
            else
            {
                playerWinnerCup.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replay playback. It shows the speed button but not auto, the replay panel and the surrender
    /// button. It highlights turn steps and shows damage conditions as live combat does.
    /// </summary>
    [System.Serializable]
    public class ReplayState : FSM.FSMState
    {
        public GameObject replayPanel = null;

        private NewCombatHud myOwner = null;

        public override void Init()
        {
            base.Init();
            myOwner = owner as NewCombatHud;
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.ToggleSpeedButton(true);
            myOwner.ToggleAutoButton(false);

            replayPanel.gameObject.SetActive(true);

            // Here the surrender button leaves the replay, because SurrenderButtonCliked checks
            // IsReplayAvailable in the combat state.
            myOwner.surrenderButton.gameObject.SetActive(true);
            TurnsManager.OnTurnStepStarts += HandleOnTurnStepStarts;
            TurnsManager.OnTurnStepStarts += HandleOnTurnStepEnds;

            HandleOnTurnStepStarts(CombatManager.Instance.TurnsManager.StepTarget);

            // Condition handlers are attached here because
            // SetupFightersUIWhenCombatStartsForReplay does not attach them.
            foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters())
            {
                fighter.OnConditionAdded += Fighter_OnConditionAdded;
            }
        }

        private void HandleOnTurnStepStarts(ITurnTarget _target)
        {
            if (_target == null)
            {
                return;
            }

            AbstractFighter fighter = _target as AbstractFighter;

            FighterWorldMarker marker = myOwner.GetFighterMarker(fighter);

            if (marker != null)
            {
                marker.DefaultMarker(1f);
            }
        }

        private void HandleOnTurnStepEnds(ITurnTarget _target)
        {
            if (_target == null)
            {
                return;
            }

            AbstractFighter fighter = _target as AbstractFighter;

            FighterWorldMarker marker = myOwner.GetFighterMarker(fighter);

            if (marker != null && !fighter.IsDead())
            {
                marker.DefaultMarker(0.5f);
            }
        }

        /// <summary>
        /// Same handling as the HUD's Fighter_OnConditionAdded: it creates condition feedback,
        /// refreshes it on updates and sets it to 0 on removal.
        /// </summary>
        private void Fighter_OnConditionAdded(ConditionController _condition, int _quantity)
        {
            SkillUiFeedback uiFeedback = myOwner.CreateDamageConditionUiFeedback(_condition, _condition.GetTime(), true);

            if (uiFeedback != null)
            {
                _condition.OnUpdated += (_condition1, _added) =>
                {
                    uiFeedback.Refresh(_condition1.GetTime(), _added);
                };

                _condition.OnRemoved += (_condition2) =>
                {
                    uiFeedback.Refresh(0f, false);
                };
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            myOwner.ToggleSpeedButton(false);
            myOwner.ToggleAutoButton(false);

            replayPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Between rounds. Unless the combat manager's next round state reports game over, it plays the
    /// next round animation with the round index. It shows the combat mode logo again with
    /// animation and resets the speed button visual to off.
    /// </summary>
    [System.Serializable]
    public class NextRoundState : FSM.FSMState
    {
        public NextRoundAnimatedUI nextRoundAnimatedUI;

        private NewCombatHud myOwner = null;

        public override void Init()
        {
            base.Init();

            myOwner = owner as NewCombatHud;
            nextRoundAnimatedUI.Toggle(false);
        }


        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            int roundNumber = CombatManager.Instance.RoundIndex;
            // The game over flag comes from the combat manager's next round state, not from this
            // HUD state.
            bool gameOver = CombatManager.Instance.nextRoundState.GameOver;

            if (!gameOver)
            {
                nextRoundAnimatedUI.NextRoundAnimation(roundNumber);
                myOwner.skillPointsParent.gameObject.SetActive(true);
            }

            myOwner.introState.ToggleCombatModeLogo(true);
            myOwner.introState.comabtModeInfo.Initialize(CombatManager.Instance.MatchSnapshot, true, CombatManager.Instance.ChainedMatch, CombatManager.Instance.MatchSnapshot.stageIndex);

            // Only the toggle visual is reset; the combat clock itself is not changed here.
            myOwner.speedButtonToggle.ToggleOff();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            myOwner.skillPointsParent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Power-up choice before a later round. It shows skill points and opens the power-up window
    /// for the current round; the window's combat button closes it and starts the fight.
    /// </summary>
    [System.Serializable]
    public class SelectPowerUpState : FSM.FSMState
    {
        private NewCombatHud myOwner = null;

        public override void Init()
        {
            base.Init();

            myOwner = owner as NewCombatHud;
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.skillPointsParent.gameObject.SetActive(true);

            // The handler is removed in Exit, so the window's combat button starts combat only
            // while this state is current.
            myOwner.selectPowerUpWindow.OnCombatButtonClicked += MyOwner_selectPowerUpWindow_OnCombatButtonClicked;

            CombatPowerUpManager combatPowerUpManager = CombatManager.Instance.GetComponent<CombatPowerUpManager>();

            myOwner.selectPowerUpWindow.Open(combatPowerUpManager, CombatManager.Instance.RoundIndex);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            myOwner.skillPointsParent.gameObject.SetActive(false);

            myOwner.selectPowerUpWindow.OnCombatButtonClicked -= MyOwner_selectPowerUpWindow_OnCombatButtonClicked;

        }

        private void MyOwner_selectPowerUpWindow_OnCombatButtonClicked()
        {
            myOwner.selectPowerUpWindow.Close();

            myOwner.StartCombat(false);
        }
    }

    /// <summary>
    /// HUD state with no UI of its own, entered when combat exits and while AR mode runs. Entering
    /// it only runs the previous state's Exit.
    /// </summary>
    [System.Serializable]
    public class EmptyState : FSM.FSMState
    {
        public override void Init()
        {
            base.Init();
        }
    }
}
