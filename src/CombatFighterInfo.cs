/*
 * Drives one fighter card in the pre-combat selection list. Initialize fills the card from a
 * FighterData, and a private STATE value then decides what a click does. Clicks, CombatManager's
 * fighter-placed and fighter-added events, and the class restriction refresh events all move the
 * card between states. The card shows each state by darkening its graphics, switching them to
 * grayscale, or tinting the class icon. A static CurrentSelected is shared by every card, so
 * clicking one card cancels another card that is waiting. Initialize must run first, because it
 * sets fighterData, the color snapshot, the async request key and the click handler.
 */
using GladiatorManager.Enums;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombatFighterInfo : MonoBehaviour
{
    public Image classIcon;
    public Text fighterName;
    public Text power;
    public SkillPreviewInfo skillPreviewSlot1;
    public SkillPreviewInfo skillPreviewSlot2;
    public Thumbnail fighterThumbnail;
    public Slider life;
    public Slider maxClampedLife;
    public GameObject alreadyPlacedMarker;
    public RebornButton button;
    public FighterStatusUI status;
    public MaskableGraphic[] graphicsToDisableIfBusy;
    public FighterTooltipButton tooltipButton;
    public GameObject healthAndPower;
    public Material blackAndWhiteMaterial;
    public GameObject backgroundWhenPlaced;
    public GameObject lockIcon;
    public GameObject deadIcon;
    public GFFBuyHardButton hardButton;
    [SerializeField] private Infirmary m_infirmaryBuild;

    static private readonly string THUMBNAIL_CONFIG_ID = "COMBAT";

    /// <summary>
    /// Placement state of the card. NON_PLACED is zero, so a new card starts there until Initialize
    /// or an event moves it.
    /// </summary>
    private enum STATE
    {
        NON_PLACED = 0,
        WAITING_TO_BE_PLACED = 1,
        BEING_PLACED = 2,
        ALREADY_PLACED = 3,
        NOT_AVAILABLE = 4,
        MAXIMUM_REACHED = 5,
        DEAD = 6,
    }

    private FighterData fighterData;
    private FighterClassRestrictionsSV quantityRestriction;
    private FighterClassRestrictionsSV generalQuantityRestriction;
    private bool isBusy;
    private STATE state;
    /// <summary>
    /// Shared by all cards. It holds the card that is waiting for or going through placement, and
    /// is cleared by cancel, remove and AlreadyPlaced.
    /// </summary>
    private static CombatFighterInfo CurrentSelected;
    public Color maxCapacityColor = Color.red;
    /// <summary>
    /// Snapshot of the graphicsToDisableIfBusy colors. It is also the set of graphics that
    /// ToggleSelected and ToggleBW walk, so both do nothing until SetOriginalColors has filled it.
    /// </summary>
    private Dictionary<MaskableGraphic, Color> originalColors = new Dictionary<MaskableGraphic, Color>();
    private AbstractFighter alreadyAddedFighter;

    /// <summary>
    /// Maps fighter ids to their cards. Initialize fills it, and destroying any card sets it back
    /// to null.
    /// </summary>
    static public Dictionary<string, CombatFighterInfo> CombatFighterInfos { get; private set; }

    public Infirmary InfirmaryBuild { get { return m_infirmaryBuild; } }

    /// <summary>
    /// Key for this card's thumbnail draw request. It stays empty until late in Initialize, so an
    /// OnDisable before that point removes the empty key.
    /// </summary>
    private string asyncRequest = string.Empty;

    private void OnEnable()
    {
        CombatManager.Instance.placeFighterState.OnFighterPlaced += HandleOnFighterPlaced;
        CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
    }

   

    private void OnDisable()
    {
        // The null check lets teardown go ahead when the manager instance is already gone, and
        // skips the unsubscribe in that case.
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.placeFighterState.OnFighterPlaced -= HandleOnFighterPlaced;
            CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
        }
        if (alreadyAddedFighter != null)
        {
            alreadyAddedFighter.OnClickedUp -= PlacedFighterClicked;
        }

        // Drops any pending thumbnail draw that was queued under this card's key.
        FighterManager.Instance.RemoveAsyncRequest(asyncRequest);

        if (fighterThumbnail != null)
        {
            fighterThumbnail.onShow -= FighterThumbnailOnOnShow;
        }

        
    }

    private void OnDestroy()
    {
        fighterThumbnail.DestroyThumbnail();
        // Clears the whole shared map, not only this card's entry. The next Initialize creates a
        // new map.
        CombatFighterInfos = null;
    }

    public void Initialize(FighterData _fighter)
    {
        fighterData = _fighter;
        if (CombatFighterInfos == null)
        {
            CombatFighterInfos = new Dictionary<string, CombatFighterInfo>();
        }
        // Dictionary.Add throws on a duplicate key, so each fighter id can be registered only once
        // while the map exists.
        CombatFighterInfos.Add(_fighter.id, this);
        
        
        // Resets the placed visuals before the on-field check below decides whether they should
        // come back on.
        SetAsPlaced(false);
        deadIcon.gameObject.SetActive(false);

        quantityRestriction = CombatManager.Instance.GetFighterClassRestriction(_fighter.type);
        generalQuantityRestriction = CombatManager.Instance.GetFighterClassRestriction(FighterTypes.ALL);

        if (quantityRestriction != null)
        {
            quantityRestriction.OnRefresh += OnQuantityRestrictionRefresh;
        }
        if (generalQuantityRestriction != null)
        {
            generalQuantityRestriction.OnRefresh += OnGeneralQuantityRestrictionRefresh;
        }

        Sprite classSprite = FighterManager.Instance.GetClassSprite(_fighter.type);
        classIcon.sprite = classSprite;
        if (_fighter.type != FighterTypes.HERO)
            fighterName.text = _fighter.name;
        else
            fighterName.text = RebornLocalization.Get(_fighter.name);
        fighterName.ArabicFix();


        life.normalizedValue = _fighter.normalizedHealth;

        // The color snapshot must be taken before ToggleAvailable and SetAsDead run further down,
        // because their recoloring only reaches graphics in this map.
        SetOriginalColors();

        int skillCounter = 0;
        foreach (KeyValuePair<string, int> skill in _fighter.activeSkills)
        {
            SkillScriptableObject _skillScriptableObject = FighterManager.Instance.LoadSkill(skill.Key, false);

            if (_skillScriptableObject == null) continue;
            SkillPreviewInfo currentSkillPreview = null;
            // Loaded skills alternate between the two slots. With three skills, skill 0 goes to
            // slot1, skill 1 to slot2, and skill 2 initializes slot1 again. Skills whose asset
            // fails to load do not advance the counter.
            if (skillCounter % 2 == 0) currentSkillPreview = skillPreviewSlot1;
            else currentSkillPreview = skillPreviewSlot2;

            currentSkillPreview.Initialize(_skillScriptableObject as ActiveSkillSO, _fighter);
            ++skillCounter;
        }
        // Hides each slot that received no skill: both when the count is 0, and slot2 when it is
        // 1.
        if (skillCounter == 0)
        {
            skillPreviewSlot1.ToggleOff();
            skillPreviewSlot2.ToggleOff();
        }
        else if (skillCounter == 1)
        {
            skillPreviewSlot2.ToggleOff();
        }

        if (tooltipButton == null)
        {
            tooltipButton = GetComponent<FighterTooltipButton>();
        }

        //Is Fighter already placed?
        AbstractFighter fighter = CombatManager.Instance.GetFighter(_fighter.id, false);
        // A fighter already on the field sets the card to ALREADY_PLACED and hooks clicks on that
        // field instance.
        if (fighter != null)
        {
            AlreadyPlaced(fighter);
        }

        bool eventMode = CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG;
        // In event-config matches the status check is skipped and the card is never busy.
        // Otherwise status.Initialize returning true marks the card busy.
        isBusy = !eventMode && status.Initialize(_fighter, this);
        if (isBusy)
        {
            ToggleAvailable(false);
            healthAndPower.gameObject.SetActive(false);
            status.gameObject.SetActive(true);
        }
        else
        {
            healthAndPower.gameObject.SetActive(true);
            status.gameObject.SetActive(false);
            // Applies the capacity check now that isBusy is known; the handler returns early while
            // the card is busy.
            OnQuantityRestrictionRefresh();
            OnGeneralQuantityRestrictionRefresh();
            if (eventMode)
                life.gameObject.SetActive(false);
        }

        //EXTRA LOGIC, check if card quantity is 0, and show the lock icon
        if (quantityRestriction != null && quantityRestriction.quantity == 0)
            SetAsLocked(true);
        else
            SetAsLocked(false);

        

        //JUST FOR DEAD FIGHTERS

        if (_fighter.IsDead() && !isBusy && !eventMode)
        {
            //let's find the first infirmary we have
            BuildingData _infirmaryBuilding = null;
            // Takes the first building whose key contains "Infirmary". If there are several,
            // dictionary order decides which one is used.
            foreach (var building in GameFSM.gameData.buildings)
            {
                if (building.Key.Contains("Infirmary"))
                {
                    _infirmaryBuilding = building.Value;
                    break;
                }
            }
            if (_infirmaryBuilding != null)
            {
                hardButton.gameObject.SetActive(true);
                float healTime = m_infirmaryBuild.GetHealingTime(_fighter, _infirmaryBuilding);
                //EXTRA LOGIC FOR FTUE
                if ((SegmentsBoard.Instance.CityFTUE == SegmentTypes.B) && InfirmaryBuild.GetHealingTime(_fighter, _infirmaryBuilding) <= SegmentsBoard.Instance.SecondsToSkipSegmentB)
                {
                    // In segment B, when the healing time is within the skip threshold, the button
                    // uses the other Initialize overload, which ends with 0 and has no healing
                    // time.
                    hardButton.Initialize(string.Empty,"Infirmary", HardButtonPush, 0);
                }
                else
                {
                    hardButton.Initialize(healTime, string.Empty, "Infirmary", HardButtonPush);
                }
                //EXTRA LOGIC FOR TRANSLATING RESURRECTION TO REVIVE
                status.SetDeadType();


            }
            else
            {
                hardButton.gameObject.SetActive(false);
            }


            // Runs after the button setup. DEAD has no branch in HandleOnClickEvent, so clicking
            // the card itself does nothing.
            SetAsDead();
        }

        power.text = fighterData.power.ToString();
        power.ArabicFix();

        //Updates fighter tooltip
        UpdateToolTip();

        // Set before SetThumbnail, which passes this key to the thumbnail drawer.
        asyncRequest = "CombatFighterInfo" + fighterData.id;

        button.OnClickEvent += HandleOnClickEvent;

        // Passing true also forces a refresh of the auto-hide element and subscribes to onShow.
        SetThumbnail(true);
    }

    /// <summary>
    /// Creates a temporary fighter only to read its computed stats for the tooltip, then destroys
    /// it. Unity's Destroy takes effect at the end of the frame.
    /// </summary>
    public void UpdateToolTip()
    {
        tooltipButton.fighterData = fighterData;
        tooltipButton.power = fighterData.power;
        tooltipButton.fighterStatBonus = CombatManager.Instance.MatchSnapshot.playerInfo.fighterStatBonus;
       var fighter = FighterManager.Instance.InstantiateFighter(fighterData,false, tooltipButton.fighterStatBonus, new FIGHTER_PREFABS[1]);
        tooltipButton.fighterStats= fighter.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats;
        Destroy(fighter);

    }

    /// <summary>
    /// Callback from the hard-currency button. When _paid is false, only the UI interaction is
    /// tracked.
    /// </summary>
    private void HardButtonPush(bool _paid)
    {


        EventTracker.Instance.UIInteraction("FinishNow", "COMBAT_RESURRECTION", "Fighter");
        if (_paid)
        {
            // Records the spend using the button's TotalHardCost, then revives the fighter at full
            // life and hides the button.
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, hardButton.TotalHardCost, EventTracker.ResourcesEventsTypes.SpeedUp, TaskTypes.HEALING.ToString());
            SetLifeFull();
            SetAsLive();
            hardButton.gameObject.SetActive(false);
        }
    }

    public void SetLifeFull()
    {
        // Sets 1 on both the data and the slider. Refresh(true) then skips the thumbnail redraw.
        life.value = fighterData.normalizedHealth = 1f;
        SetOriginalColors();
        Refresh(true);
    }

    public void SetOriginalColors()
    {
        // Clearing first keeps Add from throwing when this runs again. A graphic listed twice in
        // the array would still throw.
        originalColors.Clear();
        foreach (MaskableGraphic graphic in graphicsToDisableIfBusy)
        {
            originalColors.Add(graphic, graphic.color);
        }
    }

    /// <summary>
    /// When initialization is true, the auto-hide element is refreshed and onShow is subscribed.
    /// The false path comes from onShow and only redraws.
    /// </summary>
    private void SetThumbnail(bool initialization)
    {
        if (initialization)
        {
            fighterThumbnail.GetComponent<ScrollAutoHideElement>().ForceRefresh();
        }

        //Only Re draw if thumbnail is enable. Performance optimization
        if (fighterThumbnail.enabled)
            FighterThumbnailsDrawerHelper.DrawThumbnail(fighterThumbnail, fighterData,asyncRequest);

        if (initialization)
        {
            fighterThumbnail.onShow += FighterThumbnailOnOnShow;
        }
    }

    public void Refresh(bool healthModified = false)
    {
        // The fighter counts as dead if either the saved data or the instance on the field is
        // dead.
        bool isDead = fighterData.IsDead() || (alreadyAddedFighter != null && alreadyAddedFighter.IsDead());

        if (!healthModified)
        {
            SetThumbnail(true);
        }
        
        if (isDead)
        {
            SetAsDead();
            return;
        }

        // If the fighter is on the field, the slider shows the live percentage from that
        // instance's life module.
        AbstractFighter fighter = CombatManager.Instance.GetFighter(fighterData.id, false);
        if (fighter != null)
        {
            AlreadyPlaced(fighter);
            life.value = fighter.MyLifeModule.GetPercentage();
        }
        else
        {
            bool eventMode = CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG;
            // If the fighter is off the field, the busy check runs again. A card that is no longer
            // busy goes back to NON_PLACED through ToggleAvailable and PlacingCancelled, which
            // also sends CombatManager to idle.
            isBusy = !eventMode && status.Initialize(fighterData, this);
            if (!isBusy)
            {
                healthAndPower.gameObject.SetActive(true);
                status.gameObject.SetActive(false);
                ToggleAvailable(true);

                power.text = fighterData.power.ToString();

                PlacingCancelled();
            }
        }

        // Reapplies the capacity check after any state reset above.
        OnGeneralQuantityRestrictionRefresh();
    }

    /// <summary>
    /// Example: card A is waiting and card B is clicked, so A is cancelled and B starts waiting. If
    /// A is clicked while it is waiting, it cancels itself and toggleMe is false, so the click
    /// toggles it off. DEAD has no branch here.
    /// </summary>
    void HandleOnClickEvent(GameObject _source)
    {
        // Clicks are ignored while this fighter's placement is in progress.
        if (state == STATE.BEING_PLACED)
        {
            return;
        }
        bool toggleMe = true;
        if (CurrentSelected != null)
        {
            toggleMe = CurrentSelected != this;
            if (CurrentSelected.state != STATE.BEING_PLACED)
            {
                CurrentSelected.PlacingCancelled();
            }
        }

        if (toggleMe)
        {
            if (state == STATE.NON_PLACED)
            {
                WaitingTobePlaced();
            }
            else if (state == STATE.WAITING_TO_BE_PLACED)
            {
                
                PlacingCancelled();
            }
            else if (state == STATE.ALREADY_PLACED)
            {
                RemoveFighter(fighterData);
            }
            else if (state == STATE.NOT_AVAILABLE)
            {

                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FIGHTER_NOT_AVAILABLE"));
            }
            else if (state == STATE.MAXIMUM_REACHED)
            {
                // A visible lock icon means the class quantity is 0, so the card shows the locked
                // message instead of the capacity message.
                if (lockIcon.activeSelf)
                {
                    string msg = RebornLocalization.Get("FIGHTER_TYPE_LOCKED");
                    ErrorMessageManager.Instance.ShowError(msg);
                    return;
                }
                string error = string.Empty;
                if (fighterData.type != FighterTypes.HERO)
                {
                    string type = RebornLocalization.Get(fighterData.type.ToString());
                    error = RebornLocalization.Get("MAX_FIGHTERS_CAPACITY", type);
                }
                else
                {
                    error = RebornLocalization.Get("MAX_HEROES_CAPACITY");
                }
                ErrorMessageManager.Instance.ShowError(error);
            }
        }
    }

    void HandleOnFighterPlaced(FighterData _fighter, bool _isPlayer)
    {
        // Compares FighterData by reference and reacts only to the player's side.
        if (_fighter == fighterData)
        {
            if (_isPlayer)
            {
                BeingPlaced();
            }
        }
    }

    void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        // HasData is checked before Data is read, and fighters are matched by id.
        if (_fighter.HasData() && _fighter.Data.id == fighterData.id)
        {
            if (_isPlayer)
            {
                AlreadyPlaced(_fighter);
            }
        }
    }

    /// <summary>
    /// A click on the fighter on the field removes it, but only when no card is selected.
    /// </summary>
    void PlacedFighterClicked(AbstractFighter _who)
    {
        //Fighter Panel is closed, this will not be called again
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (CurrentSelected == null)
        {
            RemoveFighter(_who.Data);
        }
    }

    void OnQuantityRestrictionRefresh()
    {
        //Is busy
        if (isBusy || quantityRestriction == null)
        {
            return;
        }

        //If fighter is selected, we don't do anything
        if (CurrentSelected == this)
        {
            return;
        }

        // Both limits must be met; a null general restriction counts as met. If either is unmet, a
        // NON_PLACED card moves to MAXIMUM_REACHED and a waiting card is cancelled.
        // ALREADY_PLACED, DEAD and NOT_AVAILABLE are left as they are.
        bool toggle = quantityRestriction.IsMeetingRestriction() && (generalQuantityRestriction == null || generalQuantityRestriction.IsMeetingRestriction());
        if (!toggle)
        {
            if (state == STATE.NON_PLACED)
            {
                ToggleBecauseMaxCapapacity(true);
            }
            else if (state == STATE.WAITING_TO_BE_PLACED)
            {
                PlacingCancelled();
            }
        }
        else
        {
            // Once capacity frees up, only cards that were blocked by capacity return to
            // NON_PLACED.
            if (state == STATE.MAXIMUM_REACHED)
            {
                ToggleBecauseMaxCapapacity(false);
            }
        }
    }

    void OnGeneralQuantityRestrictionRefresh()
    {
        // The shared check already tests both restrictions, so a general change reuses it.
        OnQuantityRestrictionRefresh();
    }

    void FighterThumbnailOnOnShow()
    {
        SetThumbnail(false);
    }


    void WaitingTobePlaced()
    {
        state = STATE.WAITING_TO_BE_PLACED;
        CurrentSelected = this;
        ToggleSelected(true);
        ToggleBW(false);
        // Asks CombatManager to start placing this fighter.
        CombatManager.Instance.GoToPlaceFighter(fighterData);
        RefreshQuantityIcon();
    }

    void PlacingCancelled()
    {
        // The async request keyed by fighter id is dropped only when the card was actually
        // waiting.
        if (state == STATE.WAITING_TO_BE_PLACED)
        {
            FighterManager.Instance.RemoveAsyncRequest(fighterData.id);
        }

        state = STATE.NON_PLACED;
        CurrentSelected = null;
        // Sends CombatManager to idle even when called from another state, such as from Refresh.
        CombatManager.Instance.GoToIdleState();
        ToggleSelected(false);
        ToggleBW(false);
        // Also clears grayscale and the red icon tint, and sets the state to NON_PLACED again.
        ToggleBecauseMaxCapapacity(false);
        RefreshQuantityIcon();
    }

    void RemoveFighter(FighterData _fighter)
    {
        if (_fighter == null)
        {
            return;
        }

        // Needs alreadyAddedFighter to be set. Callers reach this from ALREADY_PLACED or from the
        // placed instance's click, where AlreadyPlaced has set it.
        alreadyAddedFighter.OnClickedUp -= PlacedFighterClicked;
        alreadyAddedFighter = null;
        state = STATE.NON_PLACED;
        CurrentSelected = null;
        ToggleSelected(false);
        ToggleBW(false);
        SetAsPlaced(false);
        RefreshQuantityIcon();
        // Removes the fighter from CombatManager's temporary list by id.
        CombatManager.Instance.RemoveFighterFromTempList(_fighter.id);
    }

    void BeingPlaced()
    {
        state = STATE.BEING_PLACED;
        ToggleSelected(true);
        ToggleBW(false);
    }

    void AlreadyPlaced(AbstractFighter _fighter)
    {
        state = STATE.ALREADY_PLACED;
        // Clears the shared selection so another card can be clicked next.
        CurrentSelected = null;
        alreadyAddedFighter = _fighter;
        // Removes any earlier handler first, so repeated calls for the same fighter keep a single
        // handler.
        _fighter.OnClickedUp -= PlacedFighterClicked;
        _fighter.OnClickedUp += PlacedFighterClicked;
        SetAsPlaced(true);
    }

    void ToggleBecauseMaxCapapacity(bool _maxCapacity)
    {
        if (_maxCapacity)
        {
            state = STATE.MAXIMUM_REACHED;
        }
        else
        {
            state = STATE.NON_PLACED;
        }
        ToggleBW(_maxCapacity);
        RefreshQuantityIcon();
    }

    /// <summary>
    /// Hides life and power and shows the dead icon; SetAsLive reverses each of these steps.
    /// </summary>
    void SetAsDead()
    {
        state = STATE.DEAD;
        SetAsPlaced(false);
        ToggleSelected(false);
        ToggleBW(true);
        life.gameObject.SetActive(false);
        deadIcon.gameObject.SetActive(true);
        power.gameObject.SetActive(false);
    }

    void SetAsLive()
    {
        state = STATE.NON_PLACED;
        SetAsPlaced(false);
        ToggleSelected(false);
        ToggleBW(false);
        life.gameObject.SetActive(true);
        deadIcon.gameObject.SetActive(false);
        power.gameObject.SetActive(true);
    }

    void SetAsPlaced(bool _selected)
    {
        alreadyPlacedMarker.gameObject.SetActive(_selected);
        backgroundWhenPlaced.gameObject.SetActive(_selected);
    }

    /// <summary>
    /// Unavailable means darkened, grayscale, life hidden and NOT_AVAILABLE. Available reverses all
    /// of these and returns the card to NON_PLACED.
    /// </summary>
    void ToggleAvailable(bool _toggle)
    {
        ToggleSelected(!_toggle);
        ToggleBW(!_toggle);
        if (!_toggle)
        {
            state = STATE.NOT_AVAILABLE;
            life.gameObject.SetActive(false);
        }
        else
        {
            state = STATE.NON_PLACED;
            life.gameObject.SetActive(true);
        }
    }

    void ToggleSelected(bool _toggle)
    {
        //Highlighting
        foreach (KeyValuePair<MaskableGraphic, Color> graphic in originalColors)
        {
            // Unity's null check is also true for destroyed graphics, so destroyed ones are
            // skipped.
            if (graphic.Key == null)
            {
                continue;
            }

            if (_toggle)
            {
                // Changes only brightness, to 0.5, so hue and saturation stay the same.
                // Deselecting restores the color from the snapshot.
                HSBColor newColor = new HSBColor(graphic.Value);
                newColor.b = 0.5f;
                graphic.Key.color = newColor.ToColor();
            }
            else
            {
                graphic.Key.color = graphic.Value; 
            }
           
        }
    }

    public void ToggleBW(bool _toggle)
    {
        foreach (KeyValuePair<MaskableGraphic, Color> graphic in originalColors)
        {
            if (graphic.Key == null)
            {
                continue;
            }
            if (_toggle)
            {
                graphic.Key.material = blackAndWhiteMaterial;
            }
            else
            {
                // A null material makes the graphic fall back to the default UI material.
                graphic.Key.material = null;
            }
        }
    }

    public void SetAsLocked(bool _toggle)
    {
        lockIcon.SetActive(_toggle);
    }

    void RefreshQuantityIcon()
    {
        if (classIcon != null)
        {
            // The class icon turns maxCapacityColor only in MAXIMUM_REACHED; every other state
            // uses white.
            if (state == STATE.MAXIMUM_REACHED)
            {
                classIcon.color = maxCapacityColor;
            }
            else
            {
                classIcon.color = Color.white;
            }
           
        }
    }
}
