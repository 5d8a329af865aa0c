/*
 * Drives a developer-only combat HUD that removes itself outside debug or developer-menu builds,
 * and in video mode. Otherwise it waits for combat to start, then binds to that CombatManager's
 * skill-point events and to the turn manager's step events. Each frame it polls the skills AI
 * director for both sides' timers and trigger counts and writes them into text fields. At combat
 * start it clones a hidden template label once per turn target, and each turn step recolors those
 * clones so the acting target shows green. Buttons and toggles wired in OnEnable call debug
 * actions such as instant win or lose, adding skill points, pausing and grid display.
 */
using UnityEngine;
using UnityEngine.UI;
using Sabresaurus.SaveSystemDemo;

public class GFFDebugHud : MonoBehaviour
{
    public Text text;
    public Toggle showGridToggle;
    public Toggle placeEnemies;
    public Button hideButton;
    public Button hideSkillsButton;
    public Button pauseButton;
    public Text enemyPoints;
    public Text playerPoints;
    public Text playerSkillsTimer;
    public Text enemySkillsTimer;
    public Text playerSkillTriggerTimers;
    public Text enemySkillTriggerTimers;
    public Button addPlayerPoints;
    public Button addEnemyPoints;
    public Text turnTargetTemplate;

    public Text pauseLabel;

    private CombatManager subscribedCombatManager;

    void Awake()
    {
        // The HUD survives only in debug builds or with the developer menu on, and never in video
        // mode. The early return keeps a doomed object from subscribing to combat start.
        if ((!Debug.isDebugBuild && !DeveloperMenu.DeveloperMenuEnabled) || DeveloperMenu.VideoMode)
        {
            Destroy(gameObject);
            return;
        }

        // This is a static event, so the handler outlives this scene object unless it is removed;
        // OnDisable takes it off again.
        CombatManager.OnCombatStarted += HandleOnInitialize;
    }

    void Start()
    {
        // The match name is shown only when a base match is set; otherwise the label keeps its
        // prefab text.
        if (CombatManager.Instance.BaseMatch != null)
        {
            text.text = CombatManager.Instance.BaseMatch.name;
            text.ArabicFix();
        }
   }

    /// <summary>
    /// Each AddListener here is paired with a RemoveListener in OnDisable, so disabling and
    /// re-enabling the HUD never stacks duplicate handlers.
    /// </summary>
    void OnEnable()
    {
        hideButton.onClick.AddListener(HideDebugHud);
        showGridToggle.onValueChanged.AddListener(ShowGrid);
        placeEnemies.onValueChanged.AddListener(PlaceEnemies);
        addPlayerPoints.onClick.AddListener(AddPlayerPoints);
        addEnemyPoints.onClick.AddListener(AddEnemyPoints);
        hideSkillsButton.onClick.AddListener(HideSkills);
        pauseButton.onClick.AddListener(PauseGame);
    }

    void OnDisable()
    {
        hideButton.onClick.RemoveListener(HideDebugHud);
        showGridToggle.onValueChanged.RemoveListener(ShowGrid);
        CombatManager.OnCombatStarted -= HandleOnInitialize;
        placeEnemies.onValueChanged.RemoveListener(PlaceEnemies);
        addPlayerPoints.onClick.RemoveListener(AddPlayerPoints);
        addEnemyPoints.onClick.RemoveListener(AddEnemyPoints);
        hideSkillsButton.onClick.RemoveListener(HideSkills);
        pauseButton.onClick.RemoveListener(PauseGame);
    }

    void OnDestroy()
    {
        UnsubscribeCombatEvents();
    }

    /// <summary>
    /// OnDestroy and HandleOnInitialize both call this. Removing a handler that was never added
    /// does nothing for C# events, so it can run before any subscription exists. The skill-point
    /// events belong to one specific CombatManager, so that instance is remembered in
    /// subscribedCombatManager and detached here.
    /// </summary>
    private void UnsubscribeCombatEvents()
    {
        TurnsManager.OnTurnStepStarts -= HandleOnTurnStep;
        TurnsManager.OnTurnStepStarts -= HandleOnTurnStepEnds;
        if (subscribedCombatManager != null)
        {
            subscribedCombatManager.skillPointsManagerEnemy.OnPointsModified -= _combatManager_skillPointsManagerEnemy_OnPointsModified;
            subscribedCombatManager.skillPointsManagerPlayer.OnPointsModified -= _combatManager_skillPointsManagerPlayer_OnPointsModified;
        }
        subscribedCombatManager = null;
    }

    /// <summary>
    /// This polls every frame instead of using events. Timers print with the format 00.00, so 3.5
    /// becomes 03.50.
    /// </summary>
    void Update()
    {
        playerSkillsTimer.text = CombatManager.Instance.skillsAIDirector.attackerTimer.Counter.ToString("00.00");
        enemySkillsTimer.text = CombatManager.Instance.skillsAIDirector.defenderTimer.Counter.ToString("00.00");
        string text = string.Empty;
        // GetTriggerDates(true) feeds the player label and GetTriggerDates(false) feeds the enemy
        // label, in the same way that attackerTimer and defenderTimer are split above.
        foreach (var trigger in CombatManager.Instance.skillsAIDirector.GetTriggerDates(true))
        {
            // Each pair becomes one newline-terminated line; a key K with value 3 gives "K Ticks:
            // 3 " followed by a line break.
            text += string.Format("{0} Ticks: {1} \n", trigger.Key, trigger.Value);
        }

        playerSkillTriggerTimers.text = text;

        text = string.Empty;
        foreach (var trigger in CombatManager.Instance.skillsAIDirector.GetTriggerDates(false))
        {
            text += string.Format("{0} Ticks: {1} \n", trigger.Key, trigger.Value);
        }

        enemySkillTriggerTimers.text = text;
    }

    /// <summary>
    /// This runs on every combat start. It clears the old subscriptions first, so a second combat
    /// neither leaves handlers on the previous CombatManager nor subscribes the turn events twice.
    /// </summary>
    void HandleOnInitialize(CombatManager _combatManager)
    {
        UnsubscribeCombatEvents();
        subscribedCombatManager = _combatManager;
        TurnsManager.OnTurnStepStarts += HandleOnTurnStep;
        TurnsManager.OnTurnStepStarts += HandleOnTurnStepEnds;
        _combatManager.skillPointsManagerEnemy.OnPointsModified += _combatManager_skillPointsManagerEnemy_OnPointsModified;
        _combatManager.skillPointsManagerPlayer.OnPointsModified += _combatManager_skillPointsManagerPlayer_OnPointsModified;

        // Only the enemy label is refreshed here; the player label changes on its first
        // points-modified event.
        UpdateEnemySkillPoints();

        // The template is activated so that the clones copy an active state, then hidden again
        // afterwards so that only the clones show.
        turnTargetTemplate.gameObject.SetActive(true);
        foreach (ITurnTarget _target in CombatManager.Instance.TurnsManager.GetListOfTurnTargets())
        {
            var textInstance = Instantiate(turnTargetTemplate);
            // Passing false keeps the template's local layout values instead of its world
            // position, so the clone sits in the same list as its siblings.
            textInstance.transform.SetParent(turnTargetTemplate.transform.parent, false);
            // The label text is the target's GameObject name, and HandleOnTurnStep matches on that
            // text to find the row to highlight.
            textInstance.name = _target.GetGameObject().name;
            textInstance.text = _target.GetGameObject().name;
        }

        turnTargetTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// The arguments are ignored: the label rereads the current total from CombatManager.Instance
    /// instead of using _newQuantity.
    /// </summary>
    private void _combatManager_skillPointsManagerEnemy_OnPointsModified(int _newQuantity, int _oldQuantity, bool _silently)
    {
        UpdateEnemySkillPoints();
    }

    private void _combatManager_skillPointsManagerPlayer_OnPointsModified(int _newQuantity, int _oldQuantity, bool _silently)
    {
        UpdatePlayerSkillPoints();
    }

    /// <summary>
    /// This walks every child of the template's parent, including the hidden template, and compares
    /// each child's text with the acting target's name. The matching row turns green and all others
    /// turn white, so two targets sharing a name would both turn green. Every child is expected to
    /// carry a Text component.
    /// </summary>
    void HandleOnTurnStep(ITurnTarget _target)
    {
        for (int i = 0; i < turnTargetTemplate.transform.parent.childCount; i++)
        {
            var child = turnTargetTemplate.transform.parent.GetChild(i);
            var text = child.GetComponent<Text>();
            if (text.text == _target.GetGameObject().name)
            {
                text.color = Color.green;
            }
            else {
                text.color = Color.white;
            }
        }
    }

    void HandleOnTurnStepEnds(ITurnTarget _target)
    {
    }

    public void Exit()
    {
        CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
    }

    public void Retry()
    {
        GameFSM.Instance.RetryCombatOnlyForDevelopment();
    }

    /// <summary>
    /// If the FSM is not already in combat, this starts combat, then deals float.MaxValue damage to
    /// each fighter from GetFighters(false). The lastDeathState check is reread for every fighter,
    /// so once a death moves the FSM into that state the remaining fighters are skipped. The HUD
    /// hides itself when no round remains.
    /// </summary>
    public void InstantWin()
    {
        if (CombatManager.Instance.Fsm.GetCurrentState() != CombatManager.Instance.combatState)
        {
            CombatManager.Instance.StartCombat();
        }

        foreach (AbstractFighter _fighter in CombatManager.Instance.GetFighters(false))
        {
            if (CombatManager.Instance.Fsm.GetCurrentState() != CombatManager.Instance.lastDeathState)
            {
                _fighter.MyLifeModule.DoDamage(float.MaxValue);
            }
        }

        if (!CombatManager.Instance.ThereAreMoreRounds(true))
        {
            HideDebugHud();
        }
    }

    /// <summary>
    /// This mirrors InstantWin, but damages the side returned by GetFighters(true).
    /// </summary>
    public void InstantLose()
    {
        if (CombatManager.Instance.Fsm.GetCurrentState() != CombatManager.Instance.combatState)
        {
            CombatManager.Instance.StartCombat();
        }

        foreach (AbstractFighter _fighter in CombatManager.Instance.GetFighters(true))
        {
            if (CombatManager.Instance.Fsm.GetCurrentState() != CombatManager.Instance.lastDeathState)
            {
                _fighter.MyLifeModule.DoDamage(float.MaxValue);
            }
        }

        if (!CombatManager.Instance.ThereAreMoreRounds(true))
        {
            HideDebugHud();
        }
    }

    public void HideDebugHud()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// This hides the whole parent panel of the add-player-points button, including any sibling
    /// controls on that panel.
    /// </summary>
    public void HideSkills()
    {
        addPlayerPoints.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// It both stores the flag on the grid and calls ToggleGrid, so the stored value and the
    /// visible grid agree.
    /// </summary>
    public void ShowGrid(bool _value)
    {
        CombatManager.Instance.Grid.showGrid = _value;
        CombatManager.Instance.Grid.ToggleGrid(_value);
    }

    /// <summary>
    /// The toggle acts only in placement or idle state, where a checked toggle sets isPlayer to
    /// false so that placement goes to the enemy side. In any other state it changes nothing.
    /// </summary>
    public void PlaceEnemies(bool _value)
    {
        if (CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.placeFighterState || CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState)
        {
            CombatManager.Instance.placeFighterState.isPlayer = !_value;
        }
    }

    void UpdatePlayerSkillPoints()
    {
        playerPoints.text = CombatManager.Instance.skillPointsManagerPlayer.SkillPoints.ToString();
    }

    void UpdateEnemySkillPoints()
    {
        enemyPoints.text = CombatManager.Instance.skillPointsManagerEnemy.SkillPoints.ToString();
    }

    /// <summary>
    /// This adds a fixed 100 points. The label is not set here; it refreshes through the
    /// OnPointsModified handler that is subscribed at combat start.
    /// </summary>
    public void AddPlayerPoints()
    {
        CombatManager.Instance.skillPointsManagerPlayer.AddSkillPoints(100);
    }

    public void AddEnemyPoints()
    {
        CombatManager.Instance.skillPointsManagerEnemy.AddSkillPoints(100);
    }

    /// <summary>
    /// The pause state is flipped, then CombatPaused is read back instead of trusting the requested
    /// value, so the label reflects what TogglePause actually did.
    /// </summary>
    void PauseGame()
    {
        CombatManager.Instance.TogglePause(!CombatManager.Instance.CombatPaused);

        if (CombatManager.Instance.CombatPaused)
        {
            pauseLabel.text = "Resume";
        }
        else
        {
            pauseLabel.text = "Pause";
        }
    }
}
