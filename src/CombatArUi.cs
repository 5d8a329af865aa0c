/*
 * AR combat screen controls layered on the shared AR UI. Each AR state method sets which buttons
 * and tutorial panels are visible. The go-to-combat button starts combat in both the HUD and the
 * AR scene. It turns the back button into a surrender button that reappears once combat has
 * started, while the record button starts video capture.
 */
using Reborn;
using UnityEngine;
using UnityEngine.UI;

public class CombatArUi : ArUi
{
    public const string SURRENDER_KEY = "_SURRENDER";

    public RebornButton recordCombatButton;
    public RebornButton toCombatButton;

    public GameObject   arPositionTutorialParent;
    public GameObject   arScaleTutorialParent;

    public CustomLocalization backButtonLocalization;

    private bool recordVideoIsAvailable;

    protected override void Awake()
    {
        base.Awake();
        // Availability is read once here and reused each time the running state is entered.
        recordVideoIsAvailable = RecordVideoManager.Instance.IsRecordVideoAvilable();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Paired with the removals in OnDisable.
        toCombatButton.OnClickEvent += ToCombatButton_OnClickEvent;
        recordCombatButton.OnClickEvent += RecordCombatButton_OnClickEvent;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        toCombatButton.OnClickEvent -= ToCombatButton_OnClickEvent;
        recordCombatButton.OnClickEvent -= RecordCombatButton_OnClickEvent;
    }

    protected override void BackButton_OnClickEvent(GameObject _source)
    { 
        // During combat, back means surrender. Outside it, the base back behaviour runs and any
        // recording in progress is discarded.
        if(CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.combatState)
        {
            CombatManager.Instance.Surrender();
        }
        else
        {
            base.BackButton_OnClickEvent(_source);
            if(RecordVideoManager.Instance.IsRecording())
            {
                RecordVideoManager.Instance.Discard();
            }
        }
    }

    private void ToCombatButton_OnClickEvent(GameObject _source)
    {
        var combatHud = FindObjectOfType<NewCombatHud>();
        combatHud.StartCombat(true);
        
        (arFsm.customSceneOperations as ARCombatCustomSceneOperations).StartCombat();

        toCombatButton.gameObject.SetActive(false);

        // Relabels the back button for surrender and hides it until the combat-started event shows
        // it again.
        backButtonLocalization.SetKey(SURRENDER_KEY);
        backButton.gameObject.SetActive(false);
        
        CombatManager.OnCombatStarted += CombatManager_OnCombatStarted;
    }

    private void CombatManager_OnCombatStarted(CombatManager _combatManager)
    {
        // Unsubscribes first so this runs once per start, then hides the record button once combat
        // is under way.
        CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
        backButton.gameObject.SetActive(true);
        recordCombatButton.gameObject.SetActive(false);
    }

    private void RecordCombatButton_OnClickEvent(GameObject _source)
    {
        // Hides the clicked button before starting the recording.
        _source.SetActive(false);
        RecordVideoManager.Instance.StartRecord();
    }

    public override void InitState()
    {
        base.InitState();
        toCombatButton.gameObject.SetActive(false);
        recordCombatButton.gameObject.SetActive(false);
        arPositionTutorialParent.gameObject.SetActive(false);
        arScaleTutorialParent.gameObject.SetActive(false);
    }

    public override void CreatingPlanesState()
    {
        base.CreatingPlanesState();
        toCombatButton.gameObject.SetActive(false);
        recordCombatButton.gameObject.SetActive(false);
        arPositionTutorialParent.gameObject.SetActive(false);
        arScaleTutorialParent.gameObject.SetActive(false);
    }

    public override void RunningState()
    {
        base.RunningState();
        toCombatButton.gameObject.SetActive(true);
        // Leaves the record button as it is while recording; otherwise shows it only if recording
        // was available at Awake.
        if (!RecordVideoManager.Instance.IsRecording())
            recordCombatButton.gameObject.SetActive(recordVideoIsAvailable);
        arPositionTutorialParent.gameObject.SetActive(false);
        arScaleTutorialParent.gameObject.SetActive(false);
    }

    public void ShowPositionTutorial()
    {
        // Each tutorial panel hides the other panel and the action buttons.
        arPositionTutorialParent.gameObject.SetActive(true);
        toCombatButton.gameObject.SetActive(false);
        recordCombatButton.gameObject.SetActive(false);
        arScaleTutorialParent.gameObject.SetActive(false);
    }

    public void ShowScaleTutorial()
    {
        arScaleTutorialParent.gameObject.SetActive(true);
        arPositionTutorialParent.gameObject.SetActive(false);
        toCombatButton.gameObject.SetActive(false);
        recordCombatButton.gameObject.SetActive(false);
    }
}
