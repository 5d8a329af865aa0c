/*
 * Shows one city fighter in a detail panel and routes its buttons to healing, training, selling,
 * promotion, renaming, sharing, customization and AR. Open binds the fighter, subscribes to
 * task-manager events and fills every section: stats, slots, health, XP, training, tasks and the
 * 3D render. Close removes those task subscriptions and tears the panel down through CommonRemove.
 * Equipping goes through OnEquipItem, which moves items between fighter and armory and swaps the
 * model's item through SmartCoroutines kept in coroutinesDict. Consumable events refresh the
 * matching bar and mirror it into the consumables overlay, while Update polls cached tasks for
 * countdown text.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.AI;
using DG.Tweening;
using System;
using Reborn.TaskManaging;

public class FighterDetailView : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every instance; ConsumableUsedHandler raises it after any
	/// consumable reaches the fighter shown here.
	/// </summary>
	public static OnConsumableUsed onConsumableUsed;
    public FighterDetailSlot helmetItem;
    public FighterDetailSlot leftItem;
    public FighterDetailSlot rightItem;
    public FighterDetailSlot utility0Item;
    public FighterDetailSlot utility1Item;

    public RenderTextureImage fighterImg;
	public Text powerTxt;
    public Text attackTxt;
    public Text armorTxt;
    public Text defenseTxt;
    public Text movementTxt;
    public Text healthTxt;
	public Text damageTxt;
	public Text addAttackTxt;
    public Text addArmorTxt;
    public Text addDefenseTxt;
    public Text addMovementTxt;
    public Text addHealthTxt;
	public Text addDamageTxt;
	public Image classImg;
	public Text nameTxt;
    public Text rankTxt;
    public Text levelTxt;


    public Slider healthSlider;
    public Slider expSlider;
    public TrainingProgressSlider trainingSlider;
    public Text sliderHealthTxt;
    public Text sliderExperienceTxt;
    public Text promoteTxt;
    public Text cantPromoteError;
    public Text maxLevelReached;
    public SkillsRevealController skillsRevealController;
    /// <summary>
    /// CleanSkills destroys the GameObject of each entry and then clears the list.
    /// </summary>
    private List<SkillTooltipButton> skillsList = new List<SkillTooltipButton>();
    /// <summary>
    /// Pending async item loads, keyed by "&lt;fighter id&gt; &lt;slot&gt;". A load callback checks
    /// whether its key is still present to decide if its result is still wanted.
    /// </summary>
    private Dictionary<string, SmartCoroutine> coroutinesDict = new Dictionary<string, SmartCoroutine>();
    /// <summary>
    /// Only Setup assigns this, and only with a non-null value. Many methods dereference it without
    /// a check, so Setup must run before Open.
    /// </summary>
    private FighterWindow parent;
    public RebornButton moreStatsBtn;
    public RebornButton promoteBtn;
    public RebornButton evolutionBtn;
    public RebornButton skillsInfoBtn;
    public RebornButton healBtn;
    public RebornButton trainBtn;
    public RebornButton sellBtn;
    public RebornButton statisticsBtn;
    public RebornButton leftBtn;
    public RebornButton rightBtn;
    public RebornButton shareFighterButton;
    public RebornButton inputName;
    /// <summary>
    /// Cached in Open from the fighter type; SetUnlocks reads it to decide which weapon slots are
    /// shown.
    /// </summary>
    private WeaponCatchingTypes fighterCatching;
    /// <summary>
    /// Last power value shown. SetStats uses it as the "before" value for the power delta, and
    /// OnSlotTouch passes it to the items overlay.
    /// </summary>
    private float currentPower;
    public FighterDetailItemsOverlay itemsOverlay;
    public FighterDetailConsumablesOverlay consumableOverlay;
    public CityFighter CurrentFighter { get; private set; }
    public GameObject skillsGrp;
    public ScrollFitter scrollFitter;
    public AudioClip weaponsSound;
    public AudioClip shieldsSound;
    public AudioClip utilsSound;
    /// <summary>
    /// Looping scale pulse on the promote button. RefreshFighterXP creates it lazily and then only
    /// plays, restarts or pauses it, so one tween serves every fighter shown.
    /// </summary>
    Tweener levelUpTweener;
    public Text healTaskTime;
    public Text trainTaskTime;
    public Text levelUpTaskTime;
    public Text healTaskMsg;
    public Text trainTaskMsg;
    public Text levelUpTaskMsg;
    /// <summary>
    /// RefreshTasks assigns these and Update polls them each frame. They are set to null once a
    /// task reaches WAITING_MANUAL_COMPLETE, so its message is written once.
    /// </summary>
    Task<TaskTypes> trainingTask;
    Task<TaskTypes> levelingUpTask;
    public BetterWeaponAvailableBadge betterHelmet;
    public BetterWeaponAvailableBadge betterLeft;
    public BetterWeaponAvailableBadge betterRight;
    public BetterWeaponAvailableBadge betterUtility0;
    public BetterWeaponAvailableBadge betterUtility1;
    public RarityStars rarityStars;
    public GradientV2 trainingGradient;
    public GameObject gladiatorTraining;
    public GameObject heroTraining;
    public RebornButton arButton;
    /// <summary>
    /// Looked up from the parent's model only when a healing consumable is used.
    /// </summary>
    private Renderer currentFighterRenderer;
    /// <summary>
    /// Replaced on each Open. SetStatWithBonus checks only whether a stat type is a key here, not
    /// its value.
    /// </summary>
    private Dictionary<StatType, float> fighterStatsBonuses = new Dictionary<StatType, float>();

	[Header("CONSUMABLES")]

	public CanvasGroup statsGroup;
	public CanvasGroup consumablesGroup;
	public RebornButton consumablesBtn;
	public bool useAnimations;
	/// <summary>
	/// When false, every fade that reads this flag uses a duration of 0 and snaps instantly.
	/// </summary>
	public bool consumablesIntroAnimation = true;
	public float animationFadeTime = 0.5f;
	public Ease animationsEase;
	private string prevText;

	[Header("Consumables Health Bar")]

	public CanvasGroup consumableHealth;
	public Slider consumableHealthSlider;
	public Text consumableSliderHealthTxt;
	public GameObject consumableHealthParticles;
	public AudioClip consumableHealthClip;

	[Header("Consumables Training Bar")]

	public CanvasGroup consumableTraining;
	public TrainingProgressSlider consumablesTrainingSlider;
	public GameObject consumableTrainingParticles;
	public AudioClip consumableTrainingClip;

	[Header("Consumables XP Bar")]

	public CanvasGroup consumableXP;
	public Slider consumableXPSlider;
	public Text consumableSliderXPTxt;
	public GameObject consumableXPParticles;
	public AudioClip consumableXPClip;	

    public RebornButton debugFillExp;

    /// <summary>
    /// Closes both overlays so the panel starts without them. The button handlers bound here stay
    /// for the object's lifetime, unlike the OnEnable ones, which are removed on disable.
    /// </summary>
    void Awake()
    {
        itemsOverlay.Close(false);
		consumableOverlay.Close();
        leftBtn.OnClickEvent += OnChangeGladiator;
        rightBtn.OnClickEvent += OnChangeGladiator;
        healBtn.OnClickEvent += OnHealTouch;
        trainBtn.OnClickEvent += OnTrainTouch;
        sellBtn.OnClickEvent += OnSellTouch;
        promoteBtn.OnClickEvent += OnPromoteOrLevelUp;
        consumablesBtn.OnClickEvent += OnCosumablesSelect;
    }

	/// <summary>
	/// Overlay bars are refreshed only when Open reports true.
	/// </summary>
	void OnCosumablesSelect(GameObject go)
    {
		if (consumableOverlay.Open(CurrentFighter, false))
		{
		    RefreshConsumablesBar();
		}
        
        // Tests the overlay's active state rather than the Open result, so the stats fade out
        // whenever the overlay is up.
        if (consumableOverlay.isActiveAndEnabled)
        {
            statsGroup.DOFade(0f, consumablesIntroAnimation ? animationFadeTime : 0f);
        }

        // Closes the items overlay so only one overlay shows at a time.
        if (itemsOverlay.isActiveAndEnabled)
        {
            itemsOverlay.Close(true);
        }
    }

    /// <summary>
    /// Static and cross-object events are bound here and removed in OnDisable, so a disabled panel
    /// gets no callbacks.
    /// </summary>
    void OnEnable()
    {
        shareFighterButton.OnClickEvent += ShareFighterButton_OnClickEvent;
        inputName.OnClickEvent += HandleChangeNameClick;
        FighterDetailSlot.onSlotTouch += OnSlotTouch;
        FighterDetailItemSelect.onSelectItem += OnEquipItemWrapper;
        FighterDetailItemsOverlay.onOpenClose += OnOpenCloseOverlay;
		FighterDetailConsumablesOverlay.onOpenClose += OnConsumablesWindowClosed;
		ConsumableItemPrefab.OnConsumableUsed += ConsumableUsedHandler;
        arButton.OnClickEvent += OnARTouch;
        
        // The fill-exp button is wired only with the developer menu or in debug builds; otherwise
        // it is hidden.
        if (DeveloperMenu.DeveloperMenuEnabled || Debug.isDebugBuild)
        {
            debugFillExp.OnClickEvent += OnDebugFillExpClicked;
        }
        else
        {
            debugFillExp.gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        inputName.OnClickEvent -= HandleChangeNameClick;
        shareFighterButton.OnClickEvent -= ShareFighterButton_OnClickEvent;
        FighterDetailSlot.onSlotTouch -= OnSlotTouch;
        FighterDetailItemSelect.onSelectItem -= OnEquipItemWrapper;
        FighterDetailItemsOverlay.onOpenClose -= OnOpenCloseOverlay;
		ConsumableItemPrefab.OnConsumableUsed -= ConsumableUsedHandler;
		FighterDetailConsumablesOverlay.onOpenClose -= OnConsumablesWindowClosed;
        arButton.OnClickEvent -= OnARTouch;

        // Uses the same condition as OnEnable, so removal matches what was added.
        if (DeveloperMenu.DeveloperMenuEnabled || Debug.isDebugBuild)
        {
            debugFillExp.OnClickEvent -= OnDebugFillExpClicked;
        }
    }

	/// <summary>
	/// A null argument is ignored and any earlier parent is kept. The parent hides the statistics
	/// button through ToggleButton with false.
	/// </summary>
	public void Setup(FighterWindow _parent)
    {
        if (_parent != null)
        {
            parent = _parent;
            parent.ToggleButton(statisticsBtn.gameObject, false);
        }
    }

    /// <summary>
    /// Fills every section for the given fighter. It is also called from OnChangeGladiator after
    /// CommonRemove, without Close in between.
    /// </summary>
    public void Open(CityFighter _fighter)
    {
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete += GFFTaskManager_Instance_OnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnTaskCancel += GFFTaskManager_Instance_OnTaskCancel;
        }
        gameObject.SetActive(true);
        CurrentFighter = _fighter;
        // Loaded before SetStats, which colors each stat label by these bonuses.
        fighterStatsBonuses = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(CurrentFighter.GladiatorStats);
        parent.SetCurrentFighter(CurrentFighter);
        fighterCatching = FighterManager.Instance.GetCatchingType(CurrentFighter.Data.type);
        

        // Hero names are localization keys; other fighters' names are shown as stored.
        if(CurrentFighter.Data.type != FighterTypes.HERO)
        {
            nameTxt.text = CurrentFighter.Data.name;
        }
        else
        {
            nameTxt.text = RebornLocalization.Get(CurrentFighter.Data.name);
        }
        nameTxt.ArabicFix();
        rankTxt.text = CurrentFighter.GetRank().ToString();
        levelTxt.text = "LVL " + CurrentFighter.GetLevel().ToString();
        classImg.sprite = FighterManager.Instance.GetClassSprite(CurrentFighter.Data.type);

        // Stats are recomputed before SetStats reads the totals.
        CurrentFighter.RefreshStats();
        SetStats();

        RefreshFighterHealth();
        RefreshFighterXP();
        CleanSkills();
        SetUnlocks();

        skillsRevealController.ConfigSkills(skillsGrp, _fighter.Data);
        skillsRevealController.Initialize(_fighter.Data);

        // RefreshFighterHealth and RefreshFighterTraining also call RefreshTasks. Each call first
        // resets every task label, so the repeated calls give the same result.
        RefreshTasks();

        rarityStars.SetRarity(_fighter.Data.rarity);
        ToggleArrows();
        RefreshFighterTraining();
        // Heroes cannot be renamed or sold. Both kinds show the evolution button, and the training
        // panel is chosen by type.
        if (CurrentFighter.Data.type != FighterTypes.HERO)
        {
            inputName.gameObject.SetActive(true);
            sellBtn.gameObject.SetActive(true);
            evolutionBtn.gameObject.SetActive(true);
            gladiatorTraining.SetActive(true);
            heroTraining.SetActive(false);
        }
        else
        {
            inputName.gameObject.SetActive(false);
            sellBtn.gameObject.SetActive(false);
            evolutionBtn.gameObject.SetActive(true);
            gladiatorTraining.SetActive(false);
            heroTraining.SetActive(true);
        }
        // ReOpen renders the model and sets whether selling is allowed.
        ReOpen();

        if (!ElmeNex.ARController.IsSupported())
            arButton.gameObject.SetActive(false);

        // Spectator mode locks the interactive buttons; otherwise the buttons it locks here are
        // made interactable again.
        if (GameFSM.Instance.isSpectator)
        {
            ConfigureForSpectartorMode();
        }
        else
        {
            moreStatsBtn.interactable = true;
            evolutionBtn.interactable = true;
            shareFighterButton.interactable = true;
            consumablesBtn.interactable = true;
            if (parent != null)
            {

                if ((_fighter.Data.type == FighterTypes.HERO))
                {
                    parent.customizationButton.gameObject.SetActive(false);
                }
                else
                {
                    parent.customizationButton.gameObject.SetActive(true);
                }
                // The customization button is set interactable only once that tutorial is done;
                // otherwise its state is left as it was.
                if (Tutorial.Instance.isTutorialDone<CustomizationTutorial>()) parent.customizationButton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Refreshes the training and level-up countdown text every frame from the cached tasks. When a
    /// task waits for manual completion, its timer is hidden, a localized message is shown and the
    /// reference is dropped.
    /// </summary>
    void Update()
    {
        if (trainingTask != null)
        {
            trainTaskTime.text = trainingTask.GetAutoFormatedDate();
            if (trainingTask.status == Status.WAITING_MANUAL_COMPLETE)
            {
                trainTaskTime.gameObject.SetActive(false);
                trainTaskMsg.text = RebornLocalization.Get("WAITING_MANUAL_COMPLETE");
                trainTaskMsg.ArabicFix();
                trainingTask = null;
            }
        }
        if (levelingUpTask != null)
        {
            levelUpTaskTime.text = levelingUpTask.GetAutoFormatedDate();
            if (levelingUpTask.status == Status.WAITING_MANUAL_COMPLETE)
            {
                levelUpTaskTime.gameObject.SetActive(false);
                levelUpTaskMsg.text = RebornLocalization.Get("WAITING_MANUAL_COMPLETE");
                levelUpTaskMsg.ArabicFix();
                levelingUpTask = null;
            }
        }
    }

	/// <summary>
	/// Removes the task-manager handlers added in Open, closes slots and skills without animation,
	/// then hides the panel.
	/// </summary>
	public void Close(bool _closeOverlay)
    {
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= GFFTaskManager_Instance_OnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnTaskCancel -= GFFTaskManager_Instance_OnTaskCancel;
        }
        CommonRemove(_closeOverlay, false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fades stats back in and the consumables group out. It deactivates the overlay object
    /// directly instead of calling its Close.
    /// </summary>
    private void ResetConsumablesScreen()
    {
		statsGroup.DOFade(1f, consumablesIntroAnimation ? animationFadeTime : 0f);
		consumablesGroup.DOFade(0f, consumablesIntroAnimation ? animationFadeTime : 0f);
		consumableOverlay.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts non-hero fighters in game data, so selling is disabled when exactly one remains. For
    /// example, fighters [HERO, G1] give a count of 1 and disable sell, while [G1, G2] enable it.
    /// </summary>
    public void ReOpen()
    {
        ShowGladiator();

        List<FighterData> listOfFighters = new List<FighterData>();
        for (int i = 0; i < GameFSM.gameData.fighters.Count; i++)
        {
            if (GameFSM.gameData.fighters[i].type != FighterTypes.HERO)
            {
                listOfFighters.Add(GameFSM.gameData.fighters[i]);
            }
        }
        if (listOfFighters.Count == 1)
        {
            sellBtn.interactable = false;
        }
        else
        {
            sellBtn.interactable = true;
        }
    }

    private void ConfigureForSpectartorMode()
    {
        moreStatsBtn.interactable = false;
        evolutionBtn.interactable = false;
        promoteBtn.interactable = false;
        helmetItem.btn.interactable = false;
        leftItem.btn.interactable = false;
        rightItem.btn.interactable = false;
        utility0Item.btn.interactable = false;
        utility1Item.btn.interactable = false;
        healBtn.interactable = false;
        trainBtn.interactable = false;
        sellBtn.interactable = false;
        shareFighterButton.interactable = false;
        inputName.interactable = false;
        arButton.interactable = false;
        consumablesBtn.interactable = false;
        if (parent != null)
        {
            parent.customizationButton.interactable = false;
        }
    }

    /// <summary>
    /// Hands the fighter data to the AR scene operations before starting AR. The "as" cast gives
    /// null if the operations are of another type.
    /// </summary>
    private void OnARTouch(GameObject _source)
    {
        ARFighterCustomSceneOperations operations = CityManager.Instance.arFsm.customSceneOperations as ARFighterCustomSceneOperations;
        operations.fighterData = CurrentFighter.Data;
        CityManager.Instance.arFsm.StartAr();
    }

    /// <summary>
    /// Opens the items overlay with the slot's current item, the stats and the last shown power.
    /// The consumables overlay is then closed so the two never show together.
    /// </summary>
    private void OnSlotTouch(SlotType _slot)
    {
        EventTracker.Instance.UIInteraction("Button", _slot.ToString(), "Fighter");
        itemsOverlay.Open(CurrentFighter.Data.type, _slot, CurrentFighter.Data.GetItem(_slot), CurrentFighter.GladiatorStats, CurrentFighter.Data, currentPower);
        if (consumableOverlay.gameObject.activeSelf)
        {
            consumableOverlay.Close();
        }
    }

    /// <summary>
    /// Both arrow buttons share this handler: only leftBtn steps back, and any other source steps
    /// forward. Heroes cycle among heroes and gladiators among gladiators.
    /// </summary>
    private void OnChangeGladiator(GameObject _source)
    {
        int fightidx = -1;
        List<CityFighter> fightersToIterate = new List<CityFighter>();
        
        if (CurrentFighter.Data.type != FighterTypes.HERO)
        {
            fightersToIterate = CityManager.Instance.GetAllGladiators();
        }
        else
        {
            fightersToIterate = CityManager.Instance.GetAllHeros();
        }

        for (int i = 0; i < fightersToIterate.Count; i++)
        {
            if (fightersToIterate[i].Data.id == CurrentFighter.Data.id)
            {
                fightidx = i;
                break;
            }
        }
        // If the current fighter is not in the list, nothing changes.
        if (fightidx == -1) return;
        //Troca de gladiador
        if (_source == leftBtn.gameObject)
        {
            // Wraps around. With 3 fighters, left from index 0 goes to 2, and right from index 2
            // (the next branch) goes to 0.
            fightidx--;
            if (fightidx < 0)
            {
                fightidx = fightersToIterate.Count - 1;
            }
        }
        else
        {
            fightidx++;
            if (fightidx >= fightersToIterate.Count)
            {
                fightidx = 0;
            }
        }
        // Closes overlays with animation and kills the previous fighter's pending item loads
        // before the new fighter is opened.
        CommonRemove(true, true);
        Open(fightersToIterate[fightidx]);
        ShowGladiator();

        // If the consumables overlay is still active, its bars are refilled from the new fighter
        // and it is reopened for that fighter.
        if(consumableOverlay.isActiveAndEnabled)
        {
			RefreshConsumablesBar();
			consumableOverlay.Open(CurrentFighter, true);	
        }


    }

    /// <summary>
    /// Does nothing when the fighter cannot be healed. Otherwise every window is closed and the
    /// infirmary's window is opened.
    /// </summary>
    private void OnHealTouch(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Button", "Heal", "Fighter");
        if (CityManager.Instance.CanHealGladiator(CurrentFighter))
        {
            GFFWindow.CloseAll();
            CityHud.Instance.OpenSpecialBuildingWindow(CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY), _context: "Fighter Detail View");
        }
    }

    /// <summary>
    /// Checks three conditions in order. A fighter found in a multiplayer event whose CanBePlayed
    /// returns null cannot be sold. A fighter with any current task cannot be sold. Only then is
    /// the sell dialog opened.
    /// </summary>
    private void OnSellTouch(GameObject _source)
    {
        List<MultiplayerEventData> multiplayerEventsDatas = GameFSM.gameData.SearchFighterFromMultiplayerEvents(CurrentFighter.Data);
        DateTime? _currentTime = TimeManager.Instance.GetServerTime();
        for (int i = 0; i < multiplayerEventsDatas.Count; i++)
        {
            MultiplayerEvent _multiplayerEvent = MultiplayerEventsController.Instance.SearchInLocalAndCachedMultiplayerEventsFromData(multiplayerEventsDatas[i]);
            if (_multiplayerEvent != null && _multiplayerEvent.CanBePlayed(_currentTime) == null)
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FIGHTER_SELL_ERROR_BECAUSE_MULTIPLAYER"), true);
                return;
            }
        }

        TaskTypes type = FighterManager.Instance.GetFighterCurrentTask(CurrentFighter.Data);

        if (type != TaskTypes.NONE)
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FIGHTER_SELL_ERROR_BECAUSE_BUSY"), true);
            return;
        }
        EventTracker.Instance.UIInteraction("Button", "Sell", "Fighter");

        // Uses the first entry of the price list, so that list must not be empty.
        GFFResourcesCollection price = FighterManager.Instance.GetFighterPrice(CurrentFighter.Data, true)[0];

        GFFBuySellWindow.Instance.Open(RebornLocalization.Get("SELL_GLADIATOR"), RebornLocalization.Get("SELL_GLADIATOR_DESCRITIPTION", CurrentFighter.Data.name), "Sell Gladiator", price, OnFighterSold, false);
    }

    /// <summary>
    /// Acts only on a confirmed sale and does not use _hardCoinsCost. The whole parent window
    /// closes, since the shown fighter no longer exists.
    /// </summary>
    private void OnFighterSold(bool _sold, int _hardCoinsCost)
    {
        if (_sold)
        {
            CityManager.Instance.SellGladiator(CurrentFighter);
            parent.Close(true);
        }
    }

    private void OnTrainTouch(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Button", "Train", "Fighter");
        TrainingBuilding trainingBuilding;
        // FindFreeTrainingBuilding returns an error text and a building through out. The branch is
        // chosen by the building being non-null, and the error is shown otherwise.
        string errorMessage = CityManager.Instance.FindFreeTrainingBuilding(CurrentFighter, out trainingBuilding);
        if (trainingBuilding != null)
        {
            GFFWindow.CloseAll();
            CityHud.Instance.OpenSpecialBuildingWindow(trainingBuilding, _context: "Fighter Detail View");
        }
        else
        {
            ErrorMessageManager.Instance.ShowError(errorMessage, true);
        }
    }

    /// <summary>
    /// Uses the same building lookup as training but shows no error when none is found.
    /// RefreshFighterXP already shows that error and disables this button.
    /// </summary>
    private void OnPromoteOrLevelUp(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Button", "LevelUp", "Fighter");
        TrainingBuilding trainingBuilding;
        string errorMessage = CityManager.Instance.FindFreeTrainingBuilding(CurrentFighter, out trainingBuilding);
        if (trainingBuilding != null)
        {
            parent.OpenPromoteFighter(CurrentFighter, false, trainingBuilding, true, "Fighter Detail View");
        }
    }

    /// <summary>
    /// Highlights the slot matching the overlay that opened, and clears it when the overlay closes.
    /// </summary>
    private void OnOpenCloseOverlay(bool _isOpened, SlotType _slot)
    {
        GetDetailSlot(_slot).Select(_isOpened);
    }

    /// <summary>
    /// Item selections from the overlay always do armory bookkeeping and stat animation.
    /// </summary>
    private void OnEquipItemWrapper(EquipableItemData _item, SlotType _slot)
    {
        OnEquipItem(_item, _slot, true);
    }

    private void HandleChangeNameClick(GameObject _source)
    {
        // The name label is passed so the rename view can update it.
        parent.OpenFighterWriteNameView(CurrentFighter.Data, new Text[]{nameTxt});
    }

    /// <summary>
    /// Only healing tasks for this fighter trigger a refresh. The target is compared by reference
    /// with CurrentFighter.
    /// </summary>
    void GFFTaskManager_Instance_OnTaskComplete(Task<TaskTypes> _task)
    {
        if (_task.GetTarget() == CurrentFighter && _task.type == TaskTypes.HEALING)
        {
            RefreshFighterHealth();
        }
    }

    void GFFTaskManager_Instance_OnTaskCancel(Task<TaskTypes> _task)
    {
        if (_task.GetTarget() == CurrentFighter && _task.type == TaskTypes.HEALING)
        {
            RefreshFighterHealth();
        }
    }

	/// <summary>
	/// Matches the fighter by id rather than by reference. The consumable flag makes the refresh
	/// also animate the overlay bar. The static event fires for any consumable type once the id
	/// matches.
	/// </summary>
	private void ConsumableUsedHandler(ConsumableType _consumableType, CityFighter _cityFighter)
	{
		if (_cityFighter.Data.id.Equals(CurrentFighter.Data.id))
		{
			if (_consumableType == ConsumableType.HEALING)
			{
                RefreshFighterHealth(true);
			}
			else if (_consumableType == ConsumableType.TRAINING)
			{
				RefreshFighterTraining(true);
			}
			else if (_consumableType == ConsumableType.XP)
			{
				RefreshFighterXP(true);
			}
			
			if (onConsumableUsed != null) {
				onConsumableUsed();
			}
		}
	}

	private void OnConsumablesWindowClosed()
	{
		ResetConsumablesScreen();
	}

	/// <summary>
	/// Adds exactly the total XP to the next level, with no UI refresh here.
	/// </summary>
	private void OnDebugFillExpClicked(GameObject _source)
	{
		CurrentFighter.Data.ModifyXp(CurrentFighter.Data.GetTotalExpToNextLevel());
	}

    public void OnCustomizationButton()
    {
        if (CityHud.Instance != null)
            CityHud.Instance.customizationWindow.OpenWithFighter(CurrentFighter.Data, false, CustomizationWindow.UIMode.None);
    }

    private void ShareFighterButton_OnClickEvent(GameObject _source)
    {
        CityHud.Instance.OpenGladiatorPresentationWindow(CurrentFighter.Data, true, null, true, false);
    }

    /// <summary>
    /// Removes the previous render before the parent creates the new model. The callback links the
    /// model's OrbitalObject to the image's DragButton and shows the rendered texture.
    /// </summary>
    private void ShowGladiator()
    {
		fighterImg.Remove();
        parent.InstantiateAndRenderFighter(CurrentFighter.Data, fighterImg.transform as RectTransform, (go, tex) =>
        {
            fighterImg.gameObject.SetActive(true);
            go.GetComponent<OrbitalObject>().Btn = fighterImg.GetComponent<DragButton>();
            fighterImg.SetTexture(tex);
        });
    }

    /// <summary>
    /// The arrows show only when more than one fighter of the same kind (hero or gladiator) exists.
    /// </summary>
    private void ToggleArrows()
    {
        bool _onOff = false;
        if (CurrentFighter.Data.type != FighterTypes.HERO)
        {
            _onOff = CityManager.Instance.GetAllGladiators().Count > 1;
        }
        else
        {
            _onOff = CityManager.Instance.GetAllHeros().Count > 1;
        }
        leftBtn.gameObject.SetActive(_onOff);
        rightBtn.gameObject.SetActive(_onOff);
    }

    /// <summary>
    /// Closes the slots and destroys the skill buttons, and closes the overlays only when asked.
    /// Every pending item load is killed, and the dictionary is replaced with an empty one. A
    /// callback that still arrives then finds no key and destroys its object.
    /// </summary>
    private void CommonRemove(bool _closeOverlay, bool _animate)
    {
        helmetItem.Close();
        leftItem.Close();
        rightItem.Close();
        utility0Item.Close();
        utility1Item.Close();
        CleanSkills();
        if (_closeOverlay)
        {
            itemsOverlay.Close(_animate);
			consumableOverlay.Close();
            ResetConsumablesScreen();
        }
        foreach (SmartCoroutine coroutine in coroutinesDict.Values)
        {
            coroutine.Kill();
        }
        coroutinesDict = new Dictionary<string, SmartCoroutine>();
    }

    /// <summary>
    /// Utility1 maps to utility0Item and Utility2 to utility1Item. Any other slot, such as None,
    /// gives null.
    /// </summary>
    private FighterDetailSlot GetDetailSlot(SlotType _slot)
    {
        switch (_slot)
        {
            case SlotType.Head:
                return helmetItem;
			case SlotType.LeftWeapon:
                return leftItem;
            case SlotType.RightWeapon:
                return rightItem;
            case SlotType.Utility1:
                return utility0Item;
            case SlotType.Utility2:
                return utility1Item;
        }
        return null;
    }

    /// <summary>
    /// A null _item only unequips. The old item goes back to the armory and the new one leaves it
    /// only when _registerModifiers is set. Stats are recomputed before the model and labels are
    /// updated.
    /// </summary>
    private void OnEquipItem(EquipableItemData _item, SlotType _slot, bool _registerModifiers)
    {
        if (CurrentFighter == null)
        {
            return;
        }

        EquipableItemData currentItem = CurrentFighter.Data.GetItem(_slot);
        EventTracker.Instance.UIInteraction("Button", "Equip", "Fighter");
        if (currentItem != null)
        {
            if (_registerModifiers)
            {
                GameFSM.gameData.AddArmoryItem(currentItem);
            }
            CurrentFighter.Data.RemoveItem(currentItem);
        }
        if (_item != null)
        {
            if (_registerModifiers)
            {
                EquipableItemDefinition itemDefinition = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath).equipmentInfo;
                GameFSM.gameData.RemoveArmoryItem(_item);
                EventTracker.Instance.GladiatorEquip(CurrentFighter.Data, itemDefinition);
            }
            CurrentFighter.Data.AddItem(_item, _slot);
        }
        CurrentFighter.RefreshStats();
        // Utility slots and None skip the model update entirely.
        if(_slot != SlotType.None && _slot != SlotType.Utility1 && _slot != SlotType.Utility2) //Caso seja um utility nao troca a visual do personagem para garantir mais performance
		{
            FighterEquipment equipment = parent.FighterGO.GetComponent<FighterEquipment>();
            equipment.RemoveItem(_slot);
            // A dual-weapon fighter shows the right weapon in both hands, so both visuals are
            // removed.
            if (CurrentFighter.Data.type == FighterTypes.DUAL_WEAPON && _slot == SlotType.RightWeapon)
            {
                equipment.RemoveItem(SlotType.LeftWeapon);
            }
            else if (_slot == SlotType.Head)
            {
                var skinConfig = CurrentFighter.Data.savableSkinConfig.GetSkinConfig();
                parent.FighterGO.GetComponent<FighterVisualAspectConfigurator>().ApplyHelmetSkinConfig(skinConfig, null); 
            }
            ///1. Ir buscar o object que esta em cima da char
            ///2. Matar a corotina daquele objeto de equipamento
            ///caso nao tenha corotina do de cima nao acontece nada
			///mas caso tenha temos de remover o anteriormente corotinado
            string coroutineId = CurrentFighter.Data.id + " " + _slot.ToString();
            string newItemPath = FighterManager.Instance.GetDefaultItem(CurrentFighter.Data.type, _slot);
            if (coroutinesDict.ContainsKey(coroutineId))
            {
                coroutinesDict[coroutineId].Kill();
                coroutinesDict.Remove(coroutineId);
            }
            SmartCoroutine smartCoroutine = FighterManager.Instance.InstantiateAsyncFighterItem(newItemPath,
                (_equipableItem) =>
                {
                    // If the key is gone, for example because CommonRemove cleared the dictionary,
                    // the loaded object is destroyed instead of equipped. Otherwise the key is
                    // removed to mark the load as finished.
                    if (!coroutinesDict.ContainsKey(coroutineId))
                    {
                        Destroy(_equipableItem);
                        return;
                    }
                    else
                    {
                        coroutinesDict.Remove(coroutineId);
                    }
                    equipment.EquipItem(_equipableItem, _slot, false);
                    if (CurrentFighter.Data.type == FighterTypes.DUAL_WEAPON && _slot == SlotType.RightWeapon)
                    {
                        // Dual-weapon fighters get a separate instance for the left hand, since
                        // one object cannot be equipped twice.
                        EquipableItem copyItem = Instantiate(_equipableItem);
                        equipment.EquipItem(copyItem, SlotType.LeftWeapon, false);
                    }
                    else if (_slot == SlotType.Head)
                    {
                        var skinConfig = CurrentFighter.Data.savableSkinConfig.GetSkinConfig();
                        parent.FighterGO.GetComponent<FighterVisualAspectConfigurator>().ApplyHelmetSkinConfig(skinConfig, _equipableItem); 
                    }
                },
				_item,
				CurrentFighter.Data.visualPrefab);
            // Added after any earlier entry was removed, so Add cannot hit a duplicate key.
            // Started only after registering, so a callback that finishes at once still finds its
            // key.
            coroutinesDict.Add(coroutineId, smartCoroutine);
            smartCoroutine.Start();
        }
        // Stat deltas are animated only for equips that did armory bookkeeping.
        if (_registerModifiers)
        {
            SetStats(true);
        }
        GetDetailSlot(_slot).Initialize(_item);
        parent.FighterGO.GetComponent<CityFighter>().EquipAnimation();
        // The right weapon plays the weapon sound and the left plays the shield sound. Every other
        // slot, head included, plays the utility sound.
        if (_slot == SlotType.RightWeapon)
        {
            SoundManager.Instance.Play2DSound(weaponsSound, SoundManager.SoundMangerAudiomixers.SFX);
        }
        else if (_slot == SlotType.LeftWeapon)
        {
            SoundManager.Instance.Play2DSound(shieldsSound, SoundManager.SoundMangerAudiomixers.SFX);
        }
        else
        {
            SoundManager.Instance.Play2DSound(utilsSound, SoundManager.SoundMangerAudiomixers.SFX);
        }

        // All five badges are re-evaluated, because a new item can change which items count as
        // better in any slot.
        betterHelmet.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Head);
        betterLeft.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.LeftWeapon);
        betterRight.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.RightWeapon);
        betterUtility0.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Utility1);
        betterUtility1.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Utility2);

        //Atualização rarities apos mudanças no inventario
        FighterManager.Instance.UpdatePlayerItemsRaritiesForBotsGeneration();

        SaveGameManager.Instance.SaveGameSoftWithUpload("Equip");
    }

    /// <summary>
    /// Each "before" value is parsed from the label's current text, so every stat label must
    /// already hold integer text or int.Parse throws. For example, attack showing "12" with a new
    /// total of 15 writes "15" and animates +3.
    /// </summary>
    private void SetStats(bool _animate = false)
    {
        // Power uses the stored float rather than the label, because the label holds only the
        // rounded value.
        float powerBeforeStatChange = currentPower;
        currentPower = CurrentFighter.GladiatorStats.GetPowerFloat();
        powerTxt.text = Mathf.RoundToInt(currentPower).ToString();
        if (_animate)
        {
            StatAnimation(powerTxt, currentPower - powerBeforeStatChange, true);
        }
        int attackBefore = int.Parse(attackTxt.text);
        FighterStats.StatEntry attackStat = CurrentFighter.GladiatorStats.GetStat(StatType.ATTACK);
        int attack = attackStat.GetTotalIntValue();
        attackTxt.text = attack.ToString();
        SetStatWithBonus(attackStat, attackTxt);
        if (_animate)
        {
            StatAnimation(attackTxt, attack - attackBefore);
        }

        int armorBefore = int.Parse(armorTxt.text);
        FighterStats.StatEntry armorStat = CurrentFighter.GladiatorStats.GetStat(StatType.ARMOR);
        int armor = armorStat.GetTotalIntValue();
        armorTxt.text = armor.ToString();
        SetStatWithBonus(armorStat, armorTxt);
        if (_animate)
        {
            StatAnimation(armorTxt, armor - armorBefore);
        }

        int defenseBefore = int.Parse(defenseTxt.text);
        FighterStats.StatEntry defenseStat = CurrentFighter.GladiatorStats.GetStat(StatType.DEFENSE);
        int defense = defenseStat.GetTotalIntValue();
        defenseTxt.text = defense.ToString();
        SetStatWithBonus(defenseStat, defenseTxt);
        if (_animate)
        {
            StatAnimation(defenseTxt, defense - defenseBefore);
        }

        int movementBefore = int.Parse(movementTxt.text);
        FighterStats.StatEntry movementStat = CurrentFighter.GladiatorStats.GetStat(StatType.MOVEMENT_POINTS);
        int movement = movementStat.GetTotalIntValue();
        movementTxt.text = movement.ToString();
        SetStatWithBonus(movementStat, movementTxt);
        if (_animate)
        {
            StatAnimation(movementTxt, movement - movementBefore);
        }

        int healthBefore = int.Parse(healthTxt.text);
        FighterStats.StatEntry healthStat = CurrentFighter.GladiatorStats.GetStat(StatType.HEALTH);
        int health = healthStat.GetTotalIntValue();
        healthTxt.text = health.ToString();
        SetStatWithBonus(healthStat, healthTxt);
        if (_animate)
        {
            StatAnimation(healthTxt, health - healthBefore);
        }

        int damageBefore = int.Parse(damageTxt.text);
        FighterStats.StatEntry damageStat = CurrentFighter.GladiatorStats.GetStat(StatType.DAMAGE);
        int damage = damageStat.GetTotalIntValue();
        damageTxt.text = damage.ToString();
        SetStatWithBonus(damageStat, damageTxt);
        if (_animate)
        {
            StatAnimation(damageTxt, damage - damageBefore);
        }
    }

    /// <summary>
    /// The bonus color is applied when the stat type has any entry in the bonuses, whatever its
    /// value; otherwise the label is white.
    /// </summary>
    private void SetStatWithBonus(FighterStats.StatEntry _statEntry, Text _statText)
    {
        if (fighterStatsBonuses.ContainsKey(_statEntry.Stat.statType))
        {
            _statText.color = CityHud.Instance.bonusTextColor;
        }
        else
        {
            _statText.color = Color.white;
        }
    }

	/// <summary>
	/// Rounds the delta, and a delta of zero does nothing. A positive delta such as 2.6 becomes 3
	/// and shows "+3.0" in green moving up. A delta of -2.4 becomes -2 and shows "-2.0" in red
	/// moving down.
	/// </summary>
	private void StatAnimation(Text _text, float _diff, bool _isPower = false)
	{
		_diff = Mathf.RoundToInt(_diff);

		if(_diff > 0 || _diff < 0)
		{
			Color clr = Color.clear;
			Vector3 dir = Vector3.zero;
			string prefix = string.Empty;
			if(_diff > 0)
			{
				clr = Color.green;
				dir = Vector3.up;
				prefix = "+" + _diff.ToString("0.0");
			}
			else if(_diff < 0)
			{
				clr = Color.red;
				dir = Vector3.down;
				prefix = _diff.ToString("0.0");
			}

			// The floating text is a clone of the stat label, so it keeps that label's font and
			// layout.
			Text newText = Instantiate(_text);
			newText.text = prefix;
			newText.color = clr;

			// Stat clones sit beside their label. The power clone goes one level higher and copies
			// the label's world position and size.
			if(!_isPower)
			{
				newText.transform.SetParent(_text.transform.parent, false);
			}
			else
			{
				newText.transform.SetParent(_text.transform.parent.parent, false);
				newText.transform.position = _text.transform.position;
				newText.GetComponent<RectTransform>().sizeDelta = _text.GetComponent<RectTransform>().sizeDelta;
			}

			float time = 1.3f;

			// Over 1.3 seconds the clone moves 0.55 units relative to its start, fades out and
			// grows to scale 1.3. It is destroyed when the move ends.
			newText.transform.DOMove(dir * 0.55f, time).SetRelative().SetEase(Ease.OutQuint).OnComplete(() =>
				{
					Destroy(newText.gameObject);
				});
			newText.DOFade(0f, time).SetEase(Ease.OutCubic);
			newText.transform.DOScale(1.3f, time).SetEase(Ease.OutCubic);
		}
	}

    private void CleanSkills()
    {
        foreach (SkillTooltipButton skill in skillsList)
        {
			Destroy(skill.gameObject);
        }
        skillsList.Clear();
    }

    /// <summary>
    /// At zero health the slider is hidden and set to 0; otherwise it shows the health progress.
    /// The text reads current/max health.
    /// </summary>
    private void RefreshFighterHealth(bool consumable = false)
	{
        int health = CurrentFighter.GetCurrentHealth();
        if (health == 0)
        {
            healthSlider.gameObject.SetActive(false);
            healthSlider.value = 0;
        }
        else
        {
            healthSlider.gameObject.SetActive(true);
            var previousHealth = healthSlider.value;
            healthSlider.value = CurrentFighter.GetHealthProgress();
        }
		sliderHealthTxt.text = health + "/" + CurrentFighter.GetMaxHealth().ToString();
		if (consumable)
		{
			// Mirrors the new value into the overlay health bar, shown as a percentage.
			BarAnimation(consumableSliderHealthTxt, consumableHealthSlider, healthSlider.value, sliderHealthTxt.text, useAnimations, consumableHealthParticles, consumableHealthClip, true);
			currentFighterRenderer = parent.FighterGO.GetComponentInChildren<SkinnedMeshRenderer>();
			if (currentFighterRenderer != null)
			{
				// Sets the shader's _DamageRange on the fighter's material to the current health
				// progress.
				currentFighterRenderer.material.SetFloat("_DamageRange", CurrentFighter.GetHealthProgress());	
			}
			
		}

        // The heal button is on while the slider is below 1, which includes zero health, since the
        // slider is then set to 0.
        parent.ToggleButton(healBtn.gameObject, healthSlider.value < 1f);

        RefreshTasks();

    }



    /// <summary>
    /// Always refreshes the main training slider. The consumables copy is re-initialized with
    /// animation settings only for a consumable.
    /// </summary>
    private void RefreshFighterTraining(bool consumable = false)
    {
        trainingSlider.Initialize(CurrentFighter, false);

		if (consumable)
		{
			consumablesTrainingSlider.Initialize(CurrentFighter, useAnimations, animationsEase, consumableTrainingParticles, consumableTrainingClip);	
		}
        RefreshTasks();
    }

    /// <summary>
    /// With nothing needed to the next level the slider is hidden, but max level forces it visible
    /// and full with the text "MAX.". Otherwise the label shows the needed value over the relative
    /// value.
    /// </summary>
    private void RefreshFighterXP(bool consumable = false)
    {
        int expToNextLevel = CurrentFighter.Data.GetNeededExpToNextLevel();
        int totalExp = CurrentFighter.Data.GetRelativeExpToNextLevel();

        bool canPromote = CurrentFighter.Data.CanLevelUp() || CurrentFighter.Data.CanPromote();
        if (expToNextLevel == 0)
        {
            expSlider.gameObject.SetActive(false);
        }
        else
        {
            expSlider.gameObject.SetActive(true);
            expSlider.value = CurrentFighter.Data.GetExpProgress();
        }
        if (CurrentFighter.Data.IsMaxLevelReached())
        {
            sliderExperienceTxt.text = "MAX.";
            expSlider.gameObject.SetActive(true);
            expSlider.value = 1;

        }
        else
        {
            sliderExperienceTxt.text = expToNextLevel + "/" + totalExp;
        }

		if (consumable)
		{
			// Copies the main XP bar's value and text into the overlay bar.
			BarAnimation(consumableSliderXPTxt, consumableXPSlider, expSlider.value, sliderExperienceTxt.text, useAnimations, consumableXPParticles, consumableXPClip, false);
		}
        
        // A free training building is looked up only when the fighter can level up or promote.
        // Otherwise promoteError stays null and no error is shown.
        string promoteError = null;
        TrainingBuilding trainingBuilding = null;
        if (canPromote && CityManager.Instance != null)
        {
            promoteError = CityManager.Instance.FindFreeTrainingBuilding(CurrentFighter, out trainingBuilding);
        }

        if (!string.IsNullOrEmpty(promoteError))
        {
            cantPromoteError.transform.parent.gameObject.SetActive(true);
            cantPromoteError.text = promoteError;
            cantPromoteError.ArabicFix();
        }
        else
        {
            cantPromoteError.transform.parent.gameObject.SetActive(false);
        }
        if (CurrentFighter.Data.IsMaxLevelReached())
        {
            maxLevelReached.gameObject.SetActive(true);
            promoteBtn.gameObject.SetActive(false);
        }
        else
        {
            maxLevelReached.gameObject.SetActive(false);
            promoteBtn.gameObject.SetActive(true);
            // The promote button is on only when promotion or level-up is possible and a free
            // building was found.
            parent.ToggleButton(promoteBtn.gameObject, canPromote && string.IsNullOrEmpty(promoteError));
        }
        // The pulse runs while the promote button is interactable. When it is not, Restart then
        // Pause puts the scale back to its start value and stops it.
        if (promoteBtn.interactable)
        {
            if (levelUpTweener == null)
            {
                levelUpTweener = DOTween.To(() => promoteBtn.transform.localScale, x => promoteBtn.transform.localScale = x, Vector3.one * 1.1f, 0.8f).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                levelUpTweener.Play();
            }
        }
        else
        {
            if (levelUpTweener != null)
            {
                levelUpTweener.Restart(true);
                levelUpTweener.Pause();
            }
        }
        //Se nao houver erro no Promote e o fighter nao estiver no treino maximo entao tera o botao de treino disponivel
        bool trainingCondition = String.IsNullOrEmpty(promoteError) && !(CurrentFighter.Data.training == FighterManager.Instance.maxTraining);
        parent.ToggleButton(trainBtn.gameObject, trainingCondition);

        // The label uses the "_PROMOTE" key when the rank and meta level allow promotion, and
        // "LEVEL_UP" otherwise.
        string promoteText = FighterManager.Instance.CanPromote(CurrentFighter.Data.GetCurrentRank(), CurrentFighter.Data.GetMetaLevel()) ? "_PROMOTE" : "LEVEL_UP";
        promoteTxt.text = RebornLocalization.Get(promoteText);
        promoteTxt.ArabicFix();
    }

    /// <summary>
    /// Unlock levels come from the fighter's initial rank, not its current one. Heroes get every
    /// equipment slot hidden.
    /// </summary>
    private void SetUnlocks()
    {
        scrollFitter.UpdateBounds();
        int rank = CurrentFighter.Data.initialRank;

        ///Helmet
        int helmetLevel = FighterManager.Instance.GetUnlockLevel(rank, UnlockTypes.Helmet);
        bool helmetUnlocked = CurrentFighter.Data.HasUnlock(UnlockTypes.Helmet, 0);
        helmetItem.Initialize(CurrentFighter.Data.GetItem(SlotType.Head), helmetLevel, helmetUnlocked);
        betterHelmet.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Head);

        ///Utilities 1
        int utilitiesLevel = FighterManager.Instance.GetUnlockLevel(rank, UnlockTypes.UtilSlot, 0);
        bool utiliesUnlocked = CurrentFighter.Data.HasUnlock(UnlockTypes.UtilSlot, -1);
        utility0Item.Initialize(CurrentFighter.Data.GetItem(SlotType.Utility1), utilitiesLevel, utiliesUnlocked);

        betterUtility0.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Utility1);

        ///Utilities 2
        utilitiesLevel = FighterManager.Instance.GetUnlockLevel(rank, UnlockTypes.UtilSlot, 1);
        utiliesUnlocked = CurrentFighter.Data.HasUnlock(UnlockTypes.UtilSlot, 1);
        utility1Item.Initialize(CurrentFighter.Data.GetItem(SlotType.Utility2), utilitiesLevel, utiliesUnlocked);

        betterUtility1.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Utility2);

        if (CurrentFighter.Data.type != FighterTypes.HERO)
        {
            helmetItem.gameObject.SetActive(true);
            leftItem.gameObject.SetActive(true);
            rightItem.gameObject.SetActive(true);
            utility1Item.gameObject.SetActive(true);
            utility0Item.gameObject.SetActive(true);
            // NO_WEAPONS hides both weapon slots, RIGHT_ONLY hides the left and LEFT_ONLY hides
            // the right. Any other catching type shows both, each initialized with its current
            // item and badge.
            if (fighterCatching == WeaponCatchingTypes.NO_WEAPONS)
            {
                leftItem.gameObject.SetActive(false);
                rightItem.gameObject.SetActive(false);
            }
            else
            {
                if (fighterCatching == WeaponCatchingTypes.RIGHT_ONLY)
                {
                    leftItem.gameObject.SetActive(false);
                }
                else
                {
                    leftItem.gameObject.SetActive(true);
                    leftItem.Initialize(CurrentFighter.Data.GetItem(SlotType.LeftWeapon));
                    betterLeft.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.LeftWeapon);
                }
                if (fighterCatching == WeaponCatchingTypes.LEFT_ONLY)
                {
                    rightItem.gameObject.SetActive(false);
                }
                else
                {
                    rightItem.gameObject.SetActive(true);
                    rightItem.Initialize(CurrentFighter.Data.GetItem(SlotType.RightWeapon));
                    betterRight.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.RightWeapon);
                }
            }
        }
        else
        {
            helmetItem.gameObject.SetActive(false);
            leftItem.gameObject.SetActive(false);
            rightItem.gameObject.SetActive(false);
            utility1Item.gameObject.SetActive(false);
            utility0Item.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Copies the main bars into the overlay, so it must run after they are refreshed. Each copy's
	/// visibility follows its main slider. Health is shown as a truncated percentage: 0.734 becomes
	/// "73 %".
	/// </summary>
	private void RefreshConsumablesBar()
	{
		// Barras de sumário
		consumableHealthSlider.gameObject.SetActive(healthSlider.isActiveAndEnabled);
		consumableXPSlider.gameObject.SetActive(expSlider.isActiveAndEnabled);

		// Popular Slider de Health
		consumableHealthSlider.value = healthSlider.value;
		consumableSliderHealthTxt.text = string.Format("{0} %", (int)(healthSlider.value * 100f));

		// Popular Slider de Training
		consumablesTrainingSlider.Initialize(CurrentFighter, false);

		// Popular Slider de XP
		consumableXPSlider.value = expSlider.value;
		consumableSliderXPTxt.text = sliderExperienceTxt.text;

		consumablesGroup.DOFade(1f, consumablesIntroAnimation ? animationFadeTime : 0f);
	}

    /// <summary>
    /// Hides every task label and drops the cached tasks, then shows labels for each active task of
    /// the fighter. Healing disables the heal button and training disables the train button, but
    /// level-up only shows its labels. The training and level-up countdowns are then written by
    /// Update.
    /// </summary>
    private void RefreshTasks()
    {
        healTaskTime.gameObject.SetActive(false);
        healTaskMsg.gameObject.SetActive(false);
        trainTaskTime.gameObject.SetActive(false);
        trainTaskMsg.gameObject.SetActive(false);
        levelUpTaskTime.gameObject.SetActive(false);
        levelUpTaskMsg.gameObject.SetActive(false);

        trainingTask = levelingUpTask = null;

        List<Task<TaskTypes>> tasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(CurrentFighter);
        foreach (Task<TaskTypes> task in tasks)
        {
            switch (task.type)
            {
                case TaskTypes.HEALING:
                    healTaskTime.gameObject.SetActive(true);
                    healTaskTime.text = task.GetAutoFormatedDate();
                    healTaskMsg.gameObject.SetActive(true);
                    healBtn.interactable = false;
                    break;
                case TaskTypes.TRAINING:
                    trainingTask = task;
                    trainTaskTime.gameObject.SetActive(true);
                    trainTaskMsg.gameObject.SetActive(true);
                    trainTaskMsg.text = RebornLocalization.Get("GLADIATOR_TRAINING_STATUS");
                    trainTaskMsg.ArabicFix();
                    trainBtn.interactable = false;
                    break;
                case TaskTypes.LEVELING_UP:
                    levelingUpTask = task;
                    levelUpTaskTime.gameObject.SetActive(true);
                    levelUpTaskMsg.gameObject.SetActive(true);
                    break;
            }
        }
        // With no training task running, a pending training loss shows its own countdown and
        // message.
        if (trainingTask == null && CurrentFighter.Data.HasTrainingLost())
        {
            trainTaskTime.gameObject.SetActive(true);
            trainTaskTime.text = Task<TaskTypes>.GetFormatedDate(CurrentFighter.GetTrainingLostReaiminngSeconds());
            trainTaskMsg.gameObject.SetActive(true);
            trainTaskMsg.text = RebornLocalization.Get("GLADIATOR_TRAINING_LOSS_STATUS");
            trainTaskMsg.ArabicFix();
        }
    }

	/// <summary>
	/// A hidden bar is reset to 0 and shown before it takes the final value. A healing bar shows a
	/// percentage without a space, for example "80%". Any other bar copies the given text. Sound
	/// and particles play only when they are provided.
	/// </summary>
	private void BarAnimation(Text sliderText, Slider sliderBar, float finalValue, string finalValueText, bool animation, GameObject particles, AudioClip sound, bool _healingBar)
	{
		if (!sliderBar.isActiveAndEnabled)
		{
			sliderBar.value = 0;
			sliderBar.gameObject.SetActive(true);
		}
        
		sliderBar.value = finalValue;

        if (_healingBar)
        {
            sliderText.text = string.Format("{0}%", (int)(sliderBar.value * 100f));
        }
        else
        {
            sliderText.text = finalValueText;
        }

		if(sound != null)
		{
			SoundManager.Instance.Play2DSound(sound, SoundManager.SoundMangerAudiomixers.SFX);
		}

        if (particles != null)
        {
            ParticleSystemManager.Instance.Emit(particles, sliderBar.transform.position, true);
        }
	}

    /// <summary>
    /// Carries no arguments, so listeners must read any state they need from elsewhere.
    /// </summary>
    public delegate void OnConsumableUsed();

}
