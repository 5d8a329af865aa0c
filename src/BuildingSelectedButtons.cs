/*
 * Drives the floating action panel shown over a selected city building. Open binds the panel to a
 * building and fills its name and its level or bonus label; ConfigureButtons then picks the action
 * buttons, special icon and task progress bar from the building's components, its active tasks,
 * the HQ level and spectator mode. Most button clicks hand the building to a CityHud window, while
 * the hard-coin button quick-completes the task selected in the bar. Task events and gladiator
 * hires rebuild the buttons only while the panel is enabled, because the subscriptions live in
 * OnEnable and OnDisable. A separate statue flow keeps a statue list, an index and an optional new
 * statue, so the player can cycle with the arrows and then claim, replace or remove a statue.
 */
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;

using UnityEngine.UI;
using System;

/// <summary>
/// File to set buttons for building buttons, icons should be set in gamecode, that can take a lot of time to set it in 3D editor.
/// </summary>
public class BuildingSelectedButtons : MonoBehaviour
{
    /// <summary>
    /// Localization keys for the four clan orb colour titles. Setlevel picks one by matching the
    /// active donation's bonus id, and the chosen title is inserted into the
    /// CLAN_DONATION_ACTIVE_KEY text.
    /// </summary>
    private const string ORBS_CLAN_BLUE_KEY = "_ORBS_CLAN_TITLE_BLUE";
    private const string ORBS_CLAN_ORANGE_KEY = "_ORBS_CLAN_TITLE_ORANGE";
    private const string ORBS_CLAN_PINK_KEY = "_ORBS_CLAN_TITLE_PINK";
    private const string ORBS_CLAN_GREEN_KEY = "_ORBS_CLAN_TITLE_GREEN";
    private const string CLAN_DONATION_ACTIVE_KEY = "CLAN_ORB_ACTIVE";

    /// <summary>
    /// Scene references to the panel's labels. buildingLevel shows the plain level, the clan
    /// donation text or the statue bonus, depending on the building category.
    /// </summary>
    public Text buildingName;
    public Text buildingLevel;
    public Text hqRequiredText;
    public RebornText newBonusStatue;
    public HarvestIcon IconHarvest;
    public Text costHardCoin;
    /// <summary>
    /// top and bottom float over the selected building, each shifted by the building's own 3D
    /// offset, which Open sets before opening them.
    /// </summary>
    public RectTransform topGrid;
    public GFFUIFloat top;
    public GFFUIFloat bottom;


    /// <summary>
    /// Each visible button is switched on or off per building by ConfigureButtons,
    /// ConfigureButtonsForSpectatorMode or the statue flow. DisableAllActiveIcons hides all of them
    /// except hireGladiatorButton.
    /// </summary>
    public RebornButton leftButton        ;
    public RebornButton rightButton       ;
    public RebornButton infoButton        ;
    public RebornButton specialButton     ;
    public RebornButton cancelButton      ;
    public RebornButton upgradeButton     ;
    public RebornButton replaceButton     ;
    public RebornButton hireGladiatorButton;
    public RebornButton placeStatueButton;
    public RebornButton claimStatueButton;
    public Image claimStatueSprite;

    /// <summary>
    /// Sprites swapped into specialIcon according to which building component is present on the
    /// selected building.
    /// </summary>
    public Image specialIcon;
    public Sprite specialInfirmary;
    public Sprite specialArmory;
    public Sprite specialSculptor;
    public Sprite specialForge;
    public Sprite specialMerchant;
    public Sprite specialSeasonMerchant;
    public Sprite specialSeasonMinigame;
    public Sprite specialTraining;
    public Sprite specialGladiatorHouse;
    public Sprite specialStoreHouse;
    public Sprite specialClanBuilding;
    public Sprite specialHeroesResidence;
    public Sprite specialCustomization;
    public Sprite specialAlchemist;

    /// <summary>
    /// Parent object of the progress bar. Hiding it hides the bar together with its frame.
    /// </summary>
    public GameObject barGO;
    public GFFBuyHardButton hardCoinButton;
    public GFFProgressBar bar;

    /// <summary>
    /// Localization key for the level prefix. SetDefaultLevel puts it in front of the level number.
    /// </summary>
    public string levelKey;

    protected void Awake()
    {
        // If the inspector leaves barGO empty, the bar's direct parent is used instead, so bar
        // must be assigned.
        if (barGO == null)
        {
            barGO = bar.transform.parent.gameObject;
        }
        // The panel starts hidden. It only appears through Open, and activating it there is what
        // runs OnEnable.
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // infoButton and upgradeButton share the same handler, which opens the building window.
        // The window can tell the two cases apart from the building's state.
        infoButton.OnClickEvent      += OnClickEventedInfo;
        cancelButton.OnClickEvent    += OnClickEventCancel;
        upgradeButton.OnClickEvent   += OnClickEventedInfo;
        hireGladiatorButton.OnClickEvent += OnHireTouch;
        placeStatueButton.OnClickEvent += OnPlaceStatueButton;
        specialButton.OnClickEvent   += OnClickEventedSpecial;

        bar.OnTaskSwitch += OnTaskSwitch;

        claimStatueButton.OnClickEvent += ClaimStatueButton_OnClickEvent;
        replaceButton.OnClickEvent += OnReplaceButton;
        leftButton.OnClickEvent += OnLeftButtonClicked;
        rightButton.OnClickEvent += OnRightButtonClicked;

        // If the task manager does not exist yet when the panel is enabled, no task events are
        // received until the panel is disabled and enabled again.
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;
            TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
        }
    }

    void Update()
    {
        // Refreshes the hard-coin countdown every frame with the remaining seconds of the task
        // selected in the bar, and only while a task is running.
        if (bar.HasAnActiveTask())
        {
            hardCoinButton.RefreshTime(bar.GetSelectedTask().GetRemainingSeconds());
        }
    }

    private void SubscribeBuildingEvents()
    {
        // Only gladiator residences listen for hires. A hire changes whether the special button is
        // usable, so the buttons are rebuilt.
        if (myBuilding != null && myBuilding.GetComponent<GladiatorResidence>())
        {
            CityManager.Instance.OnGladiatorHired += this.UpdateButtonResidence;
        }
    }

    private void DeSubscribeBuildingEvents()
    {
        // Also checks CityManager.Instance, because this also runs from OnDisable, when the
        // manager may already be gone.
        if (myBuilding != null && myBuilding.GetComponent<GladiatorResidence>() && CityManager.Instance != null)
        {
            CityManager.Instance.OnGladiatorHired -= this.UpdateButtonResidence;
        }
    }

    void OnDisable()
    {
        infoButton.OnClickEvent      -= OnClickEventedInfo;
        cancelButton.OnClickEvent    -= OnClickEventCancel;
        upgradeButton.OnClickEvent   -= OnClickEventedInfo;
        hireGladiatorButton.OnClickEvent -= OnHireTouch;
        placeStatueButton.OnClickEvent -= OnPlaceStatueButton;
        specialButton.OnClickEvent   -= OnClickEventedSpecial;

        bar.OnTaskSwitch -= OnTaskSwitch;

        claimStatueButton.OnClickEvent -= ClaimStatueButton_OnClickEvent;
        replaceButton.OnClickEvent -= OnReplaceButton;
        leftButton.OnClickEvent -= OnLeftButtonClicked;
        rightButton.OnClickEvent -= OnRightButtonClicked;

        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
        }

        // Drops the hire subscription made by Open, based on the building that is selected when
        // the panel is disabled.
        DeSubscribeBuildingEvents();
    }

    /// <summary>
    /// The building this panel is bound to. Open sets it from the transform, and every click
    /// handler acts on it.
    /// </summary>
    Building myBuilding;

    /// <summary>
    /// The transform must carry a Building component; the rest of Open reads it without a null
    /// check.
    /// </summary>
    public void Open(Transform _building)
    {
        newBonusStatue.text = string.Empty;
        // Sets a short click guard of 0.25 seconds of unscaled time for the floating UI, so the
        // tap that selected the building cannot also press a button.
        GFFUIFloat.NextClick = Time.unscaledTime + 0.25f;
        // Activated before anything else so that OnEnable subscribes to the button and task events
        // before any configuration runs.
        gameObject.SetActive(true);
        myBuilding = _building.GetComponent<Building>();
        buildingName.text = RebornLocalization.Get(myBuilding.nameKey);

        RebornLocalizationExt.ArabicFix(buildingName);

        // Setlevel needs myBuilding, so it comes after the assignment above.
        Setlevel();
        DisableAllActiveIcons();
        ConfigureButtons(myBuilding);
        SubscribeBuildingEvents();

        // The offsets must be set before top.Open and bottom.Open so the panels are placed with
        // this building's values.
        top.offset3D = myBuilding.selectedButtonsTopOffset;
        bottom.offset3D = myBuilding.selectedButtonsBottomOffset;

        top.Open(_building);
        bottom.Open(_building);
    }

    public void Close()
    {
        GFFUIFloat.NextClick = Time.unscaledTime + 0.25f;
        DisableAllActiveIcons();

        // Leaves upgradeButton active, undoing the DisableAllActiveIcons call just above.
        // Deactivating the object on the next lines runs OnDisable, which removes every
        // subscription.
        upgradeButton.gameObject.SetActive(true);

        bar.Close();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called when a gladiator is hired, so the residence's special button reflects the new fighter
    /// count.
    /// </summary>
    private void UpdateButtonResidence(CityFighter _gladiator)
    {
        ConfigureButtons(myBuilding);
    }

    /// <summary>
    /// Rebuilds all buttons for the building. It always starts from hidden icons, and the task
    /// lists gathered here drive both the button choice and what the bar shows.
    /// </summary>
    public void ConfigureButtons(Building _building)
    {
        hqRequiredText.enabled = false;
        DisableAllActiveIcons();
        if (GameFSM.Instance.isSpectator)
        {
            // Spectators only get view buttons, and no tasks are read in that mode.
            ConfigureButtonsForSpectatorMode(_building);
        }
        else
        {
            barGO.SetActive(true);
            List<Reborn.TaskManaging.Task<TaskTypes>> constructionTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_building, TaskTypes.UPGRADE);
            List<Reborn.TaskManaging.Task<TaskTypes>> healingTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_building, TaskTypes.HEALING);
            List<Reborn.TaskManaging.Task<TaskTypes>> trainingTask = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_building, TaskTypes.TRAINING);
            List<Reborn.TaskManaging.Task<TaskTypes>> fighterLevelUpTask = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_building, TaskTypes.LEVELING_UP);
            List<Reborn.TaskManaging.Task<TaskTypes>> statueTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_building, TaskTypes.BUILDING_STATUE);

            // Healing or training counts as a fight task. Such a task hides the upgrade button
            // unless the building allows actions while upgrading.
            bool hasFightTask = healingTasks.Count > 0 || trainingTask.Count > 0;
            if (constructionTasks.Count > 0 || (hasFightTask && !_building.canDoActionsWhileUpgrading))
            {
                upgradeButton.gameObject.SetActive(false);
            }
            else if (_building.IsAtMaxLevel() && !_building.showOnlyWindowButton)
            {
                // A building at max level shows the info button instead of the upgrade button.
                // With showOnlyWindowButton set, neither one is shown.
                infoButton.gameObject.SetActive(true);
            }
            else if(!_building.showOnlyWindowButton)
            {
                upgradeButton.gameObject.SetActive(true);
            }

            // Picks the task lists given to the bar. The infirmary pairs construction with
            // healing. Training buildings use training tasks if there are any and otherwise
            // fighter level-ups. Other buildings show construction only, or the bar is reset when
            // nothing is running.
            if (_building.GetComponent<Infirmary>())
            {
                bar.InitBar(_building, constructionTasks, healingTasks);
            }
            else if(_building.GetComponent<TrainingBuilding>())
            {
                if (trainingTask.Count > 0)
                {
                    bar.InitBar(_building, constructionTasks, trainingTask);
                }
                else
                {
                    bar.InitBar(_building, constructionTasks, fighterLevelUpTask);
                }
            }
            else if (constructionTasks.Count > 0)
            {
                bar.InitBar(_building, constructionTasks, null);
            }
            else
            {
                bar.Reset();
            }

            // Runs the task-switch handler once by hand, so the hard-coin and cancel buttons match
            // the task the bar selected.
            if (bar.HasAnActiveTask())
            {
                OnTaskSwitch(bar.GetSelectedTask());
            }

            if (myBuilding == null)
                return;


            // Harvest production is shown only when no construction task is running.
            if (constructionTasks.Count == 0)
                IconHarvest.Setup(myBuilding.GetProduction());


            specialButton.interactable = true;


            // Example: minHQLevelToUse 5 with HQ level 3 makes canUse false, disables the special
            // button and shows HQ_LEVEL_REQUIRED with [VALUE] replaced by 5.
            int currentHqLevel = CityManager.GetHqLevel();

            bool canUse = true;

            if (currentHqLevel < myBuilding.minHQLevelToUse)
            {
                canUse = false;
                specialButton.interactable = false;
                hqRequiredText.text = RebornLocalization.GetAndReplace("HQ_LEVEL_REQUIRED", "[VALUE]" ,myBuilding.minHQLevelToUse.ToString() );
                hqRequiredText.enabled = true;
            }


            // The special button appears for special buildings with no construction. During
            // construction it appears only if the building allows actions while upgrading and
            // already has a level above 0, so its first build never qualifies.
            if (_building.isSpecial &&
               (constructionTasks.Count == 0 || (constructionTasks.Count > 0 && _building.canDoActionsWhileUpgrading && _building.GetLevel() > 0)))
            {
                specialButton.gameObject.SetActive(true);

                // These checks are separate ifs, so if a building has several of these components,
                // the last matching one sets the sprite.
                if (_building.GetComponent<Armory>())
                {
                    specialIcon.sprite = specialArmory;
                }
                if (_building.GetComponent<Forge>())
                {
                    specialIcon.sprite = specialForge;
                }
                if (_building.GetComponent<Merchant>())
                {
                    specialIcon.sprite = specialMerchant;
                }
                if (_building.GetComponent<CustomizationBuilding>())
                {
                    specialIcon.sprite = specialCustomization;
                }
                if (_building.GetComponent<SeasonEventMerchant>())
                {
                    specialIcon.sprite = specialSeasonMerchant;
                }
                if (_building.GetComponent<SeasonEventSpin>())
                {
                    specialIcon.sprite = specialSeasonMinigame;
                }
                if (_building.GetComponent<Infirmary>())
                {
                    specialIcon.sprite = specialInfirmary;
                }
                if (_building.GetComponent<HeroResidence>())
                {
                    specialIcon.sprite = specialHeroesResidence;
                }
                else if (_building.GetComponent<TrainingBuilding>())
                {
                    // The training building's special button can only be pressed if at least one
                    // city gladiator has the same type as the building.
                    specialButton.interactable = CityManager.Instance.GetAllGladiators().FindAll(x => x.Data.type == _building.GetComponent<TrainingBuilding>().type).Count > 0;
                    specialIcon.sprite = specialTraining;
                }

                if (_building.gameObject.GetComponent<ClanBuilding>())
                {
                    // Clan buildings need both the HQ level requirement and the online manager to
                    // be ready.
                    specialButton.interactable = canUse && GFFOnlineManager.Instance.IsReady();
                    specialIcon.sprite = specialClanBuilding;
                }

                if (_building.gameObject.GetComponent<Storehouse>())
                {
                    specialIcon.sprite = specialStoreHouse;
                }

                if (_building.gameObject.GetComponent<Sculptor>())
                {
                    // The sculptor always shows the place-statue button, which can only be pressed
                    // while a statue-building task is running. That task then replaces the bar's
                    // earlier setup.
                    bool someTask = statueTasks.Count > 0;
                    specialIcon.sprite = specialSculptor;
                    placeStatueButton.gameObject.SetActive(true);
                    placeStatueButton.interactable = someTask;

                    if (someTask)
                        bar.InitBar(_building, constructionTasks, statueTasks);
                }
                else placeStatueButton.gameObject.SetActive(false);

                if (_building.gameObject.GetComponent<Alchemist>())
                {
                    specialIcon.sprite = specialAlchemist;
                }


                if (_building.GetComponent<GladiatorResidence>())
                {
                    // The residence's special button needs a non-null, non-empty fighter list. The
                    // hire button is shown either way.
                    specialButton.interactable = GameFSM.gameData.fighters != null && GameFSM.gameData.fighters.Count > 0;
                    specialIcon.sprite = specialGladiatorHouse;
                    hireGladiatorButton.gameObject.SetActive(true);
                }
                else
                {
                    hireGladiatorButton.gameObject.SetActive(false);
                }
            }
            else
            {
                specialButton.gameObject.SetActive(false);
                hireGladiatorButton.gameObject.SetActive(false);
                placeStatueButton.gameObject.SetActive(false);
            }

            //Botones para estatuas
            SculptorStatue sculptorStatue = myBuilding as SculptorStatue;
            // A statue can be claimed only when it has no construction task. The button sprite
            // shows the orb colour and size that claiming returns.
            if (sculptorStatue != null)
            {
                if (constructionTasks.Count == 0)
                {
                    claimStatueButton.gameObject.SetActive(true);
                    var toClaim = sculptorStatue.GetClaimOrbs();
                    claimStatueSprite.sprite = OrbManager.Instance.GetSprite(toClaim.orbColor, toClaim.orbSize);
                }
                else
                    claimStatueButton.gameObject.SetActive(false);
            }
            else
                claimStatueButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Spectator view: the info button shows by default, and the residence, storehouse and armory
    /// special buttons show only if the visited city allows viewing them. Shop-like buildings hide
    /// both the info button and the bar.
    /// </summary>
    public void ConfigureButtonsForSpectatorMode(Building _building)
    {
        DisableAllActiveIcons();
        bar.Reset();

        infoButton.gameObject.SetActive(true);
        if (_building.GetComponent<GladiatorResidence>() && VisitCityManager.instance.viewFighters)
        {
            specialIcon.sprite = specialGladiatorHouse;
            specialButton.gameObject.SetActive(true);
        }

        if (_building.gameObject.GetComponent<Storehouse>() && VisitCityManager.instance.viewStorehouse)
        {
            specialIcon.sprite = specialStoreHouse;
            specialButton.gameObject.SetActive(true);
        }

        if (_building.GetComponent<Armory>() && VisitCityManager.instance.viewArmory)
        {
            specialIcon.sprite = specialArmory;
            specialButton.gameObject.SetActive(true);
        }

        if (_building.GetComponent<Merchant>())
        {
            infoButton.gameObject.SetActive(false);
            barGO.SetActive(false);
        }

        if (_building.GetComponent<SeasonEventMerchant>())
        {
            infoButton.gameObject.SetActive(false);
            barGO.SetActive(false);
        }

        if (_building.GetComponent<SeasonEventSpin>())
        {
            infoButton.gameObject.SetActive(false);
            barGO.SetActive(false);
        }

        if (_building.GetComponent<CustomizationBuilding>())
        {
            infoButton.gameObject.SetActive(false);
            barGO.SetActive(false);
        }

        // Claim and hire are owner actions, so they are always hidden for spectators.
        hireGladiatorButton.gameObject.SetActive(false);
        claimStatueButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows exactly one of info or upgrade, chosen by max level, and hides cancel.
    /// </summary>
    public void ActiveIconsWithIdleState(Building _building)
    {
        bool buildingMaxLevel = _building.IsAtMaxLevel();
        infoButton.gameObject.SetActive(buildingMaxLevel);
        upgradeButton.gameObject.SetActive(!buildingMaxLevel);
        cancelButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Common reset before every rebuild. hireGladiatorButton is not in this list, so its callers
    /// set it explicitly.
    /// </summary>
    public void DisableAllActiveIcons()
    {
        barGO.SetActive(false);
        infoButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        hardCoinButton.gameObject.SetActive(false);
        upgradeButton.gameObject.SetActive(false);
        IconHarvest.gameObject.SetActive(false);
        specialButton.gameObject.SetActive(false);
        placeStatueButton.gameObject.SetActive(false);
        replaceButton.gameObject.SetActive(false);
        claimStatueButton.gameObject.SetActive(false);
        rightButton.gameObject.SetActive(false);
        leftButton.gameObject.SetActive(false);
    }

    public Building GetBuilding()
    {
        return myBuilding;
    }

    #region OnClickEvents
    /// <summary>
    /// Chooses what the level label shows. Non-buildable buildings hide it, sculptor statues show
    /// their bonus, clan buildings with an active donation show the donation, and all others show
    /// the plain level.
    /// </summary>
    private void Setlevel()
    {
        int level = myBuilding.GetLevel();

        if(myBuilding.category != BuildingCategories.NO_CONSTRUIBLE)
        {
            if (myBuilding.category != BuildingCategories.SCULPTOR_STATUE)
            {
                // Compares the exact type, so a subclass of ClanBuilding gets the plain level
                // text.
                bool isClanBuilding = myBuilding.GetType() == typeof(ClanBuilding);
                if (!isClanBuilding)
                {
                    SetDefaultLevel(level);
                }
                else
                {
                    ClanBuilding clanBuilding = myBuilding as ClanBuilding;
                    if (clanBuilding.IsSomeDonationActive())
                    {
                        BonusData bonus = clanBuilding.GetFirstActiveDonation();
                        var blue = clanBuilding.SearchDonationParameters(ResourceTypes.CLAN_BLUE_ORB);
                        var green = clanBuilding.SearchDonationParameters(ResourceTypes.CLAN_GREEN_ORB);
                        var orange = clanBuilding.SearchDonationParameters(ResourceTypes.CLAN_ORANGE_ORB);
                        var pink = clanBuilding.SearchDonationParameters(ResourceTypes.CLAN_PINK_ORB);

                        string orbKeyName = null;

                        // Colours are tried in the order blue, green, orange, pink. The first
                        // colour whose generated id equals the active donation's bonus id supplies
                        // the title key.
                        if (blue.GenerateFakeIdForBonusData() == bonus.bonusId)
                        {
                            orbKeyName = ORBS_CLAN_BLUE_KEY;
                        }
                        else if (green.GenerateFakeIdForBonusData() == bonus.bonusId)
                        {
                            orbKeyName = ORBS_CLAN_GREEN_KEY;
                        }
                        else if (orange.GenerateFakeIdForBonusData() == bonus.bonusId)
                        {
                            orbKeyName = ORBS_CLAN_ORANGE_KEY;
                        }
                        else if (pink.GenerateFakeIdForBonusData() == bonus.bonusId)
                        {
                            orbKeyName = ORBS_CLAN_PINK_KEY;
                        }

                        // If no colour matches, orbKeyName stays null and the plain level is shown
                        // instead.
                        if (!string.IsNullOrEmpty(orbKeyName))
                        {
                            string orbName = RebornLocalization.Get(orbKeyName);
                            string fullText = RebornLocalization.Get(CLAN_DONATION_ACTIVE_KEY, orbName);
                            buildingLevel.gameObject.SetActive(true);
                            buildingLevel.color = CityHud.Instance.bonusTextColor;
                            buildingLevel.text = fullText;
                            RebornLocalizationExt.ArabicFix(buildingLevel);
                        }
                        else
                        {
                            SetDefaultLevel(level);
                        }

                    }
                    else
                    {
                        SetDefaultLevel(level);
                    }
                }
            }
            else
            {
                SculptorStatue sculptorStatue = myBuilding as SculptorStatue;
                SetBonus(level, sculptorStatue);
            }

        }
        else
        {
            buildingLevel.gameObject.SetActive(false);
        }

        
    }

    /// <summary>
    /// A null statue leaves the label untouched. Level 0 hides the label.
    /// </summary>
    private void SetBonus(int lvl, SculptorStatue statue)
    {
        if (statue != null)
        {
            if (lvl > 0 && statue.bonusType == BonusTypes.FIGHTER_STATS)
            {
                buildingLevel.gameObject.SetActive(true);
                // For a stat bonus, the label shows the stat name and the bonus as a whole
                // percentage. For example, a bonus value of 0.137 gives 13.7, which rounds to 14.
                string prop = statue.GetStatueRandomProperty();

                if (!string.IsNullOrEmpty(prop))
                {
                    FighterStatSO stat = FighterStatSO.LoadStat(prop);
                    string statName = RebornLocalization.Get("STAT_" + stat.statType.ToString());
                    string bonusValue = RebornLocalization.Get("_BONUS", ((Mathf.RoundToInt(statue.GetBonusValue() * 100f))).ToString());
                    buildingLevel.text = string.Format("{0} {1}", statName, bonusValue);
                    RebornLocalizationExt.ArabicFix(buildingLevel);
                    buildingLevel.color = CityHud.Instance.bonusTextColor;
                }
                else
                {
                    // With no stat property, the label stays active but empty.
                    buildingLevel.text = string.Empty;
                }
            }
            else if(lvl > 0 && statue.bonusType != BonusTypes.FIGHTER_STATS)
            {
                buildingLevel.color = CityHud.Instance.bonusTextColor;
                buildingLevel.gameObject.SetActive(true);
                // Other bonus types show a short description, made by swapping LONG for SHORT in
                // the description key, so a key ending in _LONG becomes one ending in _SHORT.
                buildingLevel.text = RebornLocalization.Get(statue.descriptionKey.Replace("LONG", "SHORT"));
                RebornLocalizationExt.ArabicFix(buildingLevel);
            }
            else
            {
                buildingLevel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Level 0 hides the label. Otherwise the text is the localized prefix, a space and the number,
    /// for example the prefix followed by " 3" at level 3.
    /// </summary>
    private void SetDefaultLevel(int _level)
    {
        buildingLevel.color = Color.white;
        buildingLevel.gameObject.SetActive(_level > 0);
        buildingLevel.text = RebornLocalization.Get(levelKey) + " " + _level;
        RebornLocalizationExt.ArabicFix(buildingLevel);
    }

    public void OnClickEventedInfo(GameObject _source)
    {
        CityHud.Instance.OpenSelectedBuildingWindow(myBuilding);
    }

    void OnHireTouch(GameObject _source)
    {
        CityHud.Instance.OpenHireGladiator(myBuilding);
    }

    void OnPlaceStatueButton(GameObject _source)
    {
        CityHud.Instance.OpenDeployStatueWindow(myBuilding, null);
    }

    public void OnClickEventedSpecial(GameObject _source)
    {
        CityHud.Instance.OpenSpecialBuildingWindow(myBuilding, null, "Building");
    }



    /// <summary>
    /// Statue flow state: the statues to cycle through, the focused index, the statue waiting to be
    /// placed (null in claim or remove mode) and the callback run after a statue is removed.
    /// </summary>
    List<SculptorStatue> m_statuesInCity;
    int m_statueIndex;
    SculptorStatue m_newStatue;
    Action m_onRemove;

    /// <summary>
    /// Remove mode uses the same cycling as replace mode, but with no new statue, so the claim
    /// button is shown instead of replace.
    /// </summary>
    public void UpdateButtonForRemoveStatue(List<SculptorStatue> statuesInCity, Action onRemove)
    {
        m_onRemove = onRemove;
        UpdateButtonForReplaceStatue(statuesInCity, null);
    }

    public void UpdateButtonForReplaceStatue(List<SculptorStatue> statuesInCity, SculptorStatue newStatue)
    {
        m_newStatue = newStatue;
        m_statuesInCity = statuesInCity;
        // Direction 0 keeps m_statueIndex, which is not reset here; it only wraps it into the new
        // list's range.
        ChangeStatueFocus(0);
    }

    /// <summary>
    /// Has three modes. Inside the statue flow it confirms reclaiming a statue. On a statue
    /// building it confirms cancelling its task with the orb cost shown. Anywhere else it asks
    /// whether to cancel the running task.
    /// </summary>
    public void OnClickEventCancel(GameObject _source)
    {
        if (m_statuesInCity != null && m_statuesInCity.Count > 0)
        {
            if (m_newStatue == null)
            {
                // With no pending new statue, the focused building is used if it is a statue.
                // Otherwise m_newStatue stays null.
                m_newStatue = myBuilding as SculptorStatue ?? m_newStatue;
            }

            CityHud.Instance.claimStatueWindow.SetClaimOrbs(m_newStatue);
            CityHud.Instance.claimStatueWindow.Open((bool yes) =>
            {
                if (yes)
                {
                    m_newStatue.AddExtraOrbClaim();
                    // Closes the panel before the flow state is cleared and the remove callback
                    // runs.
                    Close();
                    m_newStatue = null;
                    m_statuesInCity = null;
                    GameFSM.tutorialHelper.RestoreButtons();
                    if(m_onRemove != null)
                    {
                        m_onRemove();
                    }
                }
            }, "RECLAIM_SCULPTOR_STATUE_TITLE",
            "RECLAIM_SCULPTOR_STATUE_DESCRIPTION");
        }
        else if (myBuilding.category == BuildingCategories.SCULPTOR_STATUE)
        {
            SculptorStatue sculptorStatue = myBuilding as SculptorStatue;
            CityHud.Instance.claimStatueWindow.SetClaimOrbs(sculptorStatue.statueTaskProperty.orbCost);
            CityHud.Instance.claimStatueWindow.Open(CancelTask, "ARE_YOU_SURE",
            "RECLAIM_SCULPTOR_STATUE_DESCRIPTION");
        }
        else
        {
            CityHud.Instance.yesNoWindow.Open(CancelTask, "ARE_YOU_SURE",
                "CANCEL_TASK_RECOVER_ALL");
        }
    }

    /// <summary>
    /// Runs when the bar changes its selected task. It shows the hard-coin button and sets it up to
    /// complete that task at once.
    /// </summary>
    private void OnTaskSwitch(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        if (bar.HasAnActiveTask())
        {
            hardCoinButton.gameObject.SetActive(true);

            if (_task.type == TaskTypes.UPGRADE)
            {
                Building building = _task.GetTarget() as Building;
                if (building == null)
                    return;

                // Only an upgrade whose target is still at level 0, meaning its first
                // construction, gets a cancel button. A target that is not a Building returns
                // before the hard-coin button is set up.
                if (building.GetLevel() == 0)
                    cancelButton.gameObject.SetActive(true);
            }


            int remainingSeconds = _task.GetRemainingSeconds();

            // In FTUE segment B, tasks no longer than the skip threshold use the setup that takes
            // 0 as its last argument. For example, with a threshold of 300, a 240-second task
            // qualifies. Other tasks are priced from the remaining seconds.
            if (SegmentsBoard.Instance.CityFTUE == SegmentTypes.B && _task.lengthInSeconds <= SegmentsBoard.Instance.SecondsToSkipSegmentB)
            {
                hardCoinButton.Initialize(myBuilding.nameKey, "Building Selected Quick Complete", UpgradeBuildingInmediately, 0);
            }
            else
            {
                hardCoinButton.Initialize((float)remainingSeconds, myBuilding.nameKey, "Building Selected Quick Complete", UpgradeBuildingInmediately);
            }
           

        }
    }

    /// <summary>
    /// Confirmation callback. A declined dialog or no selected task does nothing.
    /// </summary>
    void CancelTask(bool _toggle)
    {
        if (_toggle)
        {
            Reborn.TaskManaging.Task<TaskTypes> task = bar.GetSelectedTask();
            if (task == null)
                return;

            task.ChangeStatus(Status.CANCELLED,true);

            // Cancelling a level-0 building's construction closes the panel. Other cancels rebuild
            // it.
            if (task.type == TaskTypes.UPGRADE && myBuilding.GetLevel() == 0)
            {
                this.Close();
            }
            else
            {
                DisableAllActiveIcons();
                ConfigureButtons(myBuilding);
            }

        }
        else
        {
            return;
        }
    }

    private void HandleOnTaskAdded(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        // Only tasks from the bound building, and only these four types, trigger a rebuild. Statue
        // tasks are not among them.
        if (_task.GetSource() == this.myBuilding)
        {
            if (_task.type == TaskTypes.UPGRADE ||
                _task.type == TaskTypes.HEALING ||
                _task.type == TaskTypes.TRAINING ||
                _task.type == TaskTypes.LEVELING_UP)
            {
                DisableAllActiveIcons();
                ConfigureButtons(myBuilding);
            }
        }
    }

    /// <summary>
    /// Completion of any task, whatever its source, rebuilds the buttons and the level label.
    /// </summary>
    private void HandleOnTaskComplete(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        DisableAllActiveIcons();
        ConfigureButtons(myBuilding);
        Setlevel();
    }


    /// <summary>
    /// Hard-coin callback for the task selected in the bar. Each call logs a FinishNow UI event
    /// whether or not the player paid, and payment also records the spend and quick-completes the
    /// task.
    /// </summary>
    public void UpgradeBuildingInmediately(bool _paid)
    {
        Reborn.TaskManaging.Task<TaskTypes> task = bar.GetSelectedTask();

        string buildingName = null;
        string tabName = null;
        // Sets the tracking names by task type. An upgrade with no target returns before anything
        // is logged. Types not listed here are logged with null names.
        if (task.type == TaskTypes.UPGRADE)
        {
            if (task.GetTarget() == null)
                return;

            buildingName = (task.GetTarget() as Building).GetOriginalPrefabName();
            tabName = "Building";
        }
        else if (task.type == TaskTypes.HEALING)
        {
            buildingName = "Infirmary";
            tabName = "Fighter";
        }
        else if (task.type == TaskTypes.LEVELING_UP)
        {
            buildingName = "LevelUp";
            tabName = "Fighter";
        }
        else if (task.type == TaskTypes.TRAINING)
        {
            buildingName = "Training";
            tabName = "Fighter";
        }

        EventTracker.Instance.UIInteraction("FinishNow", buildingName, tabName);

        if (_paid)
        {
            string buildingId = string.Empty;

            if (task.GetTarget() == null)
                return;

            // Upgrades are logged with the target building's id, other tasks with the task type's
            // name.
            if (task.type == TaskTypes.UPGRADE)
            {
                buildingId = bar.GetSelectedTask().GetTarget().GetId();
            }
            else
            {
                buildingId = bar.GetSelectedTask().type.ToString();
            }

            // Records the hard-coin amount the button last computed as a speed-up before the
            // task's status changes.
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, hardCoinButton.TotalHardCost, EventTracker.ResourcesEventsTypes.SpeedUp, buildingId);
            task.ChangeStatus(Status.QUICK_COMPLETED, true);

            DisableAllActiveIcons();
            ConfigureButtons(myBuilding);
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Asks for confirmation, then claims the focused statue, clears the flow state and runs the
    /// remove callback. Unlike the cancel path, it does not close the panel itself.
    /// </summary>
    void ClaimStatueButton_OnClickEvent(GameObject _source)
    {
        SculptorStatue sculptorStatue = myBuilding as SculptorStatue;

        CityHud.Instance.claimStatueWindow.SetClaimOrbs(sculptorStatue);
        CityHud.Instance.claimStatueWindow.Open(_yes =>
        {
            if (_yes)
            {
                sculptorStatue.ClaimStatue();
                m_newStatue = null;
                m_statuesInCity = null;
                GameFSM.tutorialHelper.RestoreButtons();
                if (m_onRemove != null)
                {
                    m_onRemove();
                }
            }
        }, "RECLAIM_SCULPTOR_STATUE_TITLE", "RECLAIM_SCULPTOR_STATUE_DESCRIPTION");
    }

    void OnRightButtonClicked(GameObject _source)
    {
        ChangeStatueFocus(1);
    }

    void OnLeftButtonClicked(GameObject _source)
    {
        ChangeStatueFocus(-1);
    }

    /// <summary>
    /// Moves focus by direction through the statue list, wrapping at both ends. For example, with 3
    /// statues, index 0 and direction -1 gives 2, and index 2 and direction +1 gives 0.
    /// </summary>
    private void ChangeStatueFocus(int direction)
    {
        if (m_statuesInCity != null && m_statuesInCity.Count > 0)
        {
            // Passes the five statue-flow buttons to the tutorial helper and blocks 3D buttons.
            // RestoreButtons is called when the flow ends.
            GameFSM.tutorialHelper.BlockAllButtons(leftButton, rightButton, replaceButton, cancelButton, claimStatueButton);
            GameFSM.tutorialHelper.Block3DButtons();
            m_statueIndex = (int)Mathf.Repeat(m_statueIndex + direction, m_statuesInCity.Count);
            // The old selection is cleared before the camera moves to the next statue and it is
            // selected manually.
            CityManager.Instance.UnselectBuilding();
            CameraBehaviour.Instance.GoTo(m_statuesInCity[m_statueIndex].transform.position, 0.5f, true, 0.5f);
            CityManager.Instance.SelectBuildingManually(m_statuesInCity[m_statueIndex]);
            DisableAllActiveIcons();

            // Replace mode shows replace and cancel. Remove mode shows only claim. The arrows are
            // shown in both modes.
            if (m_newStatue != null)
            {
                replaceButton.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);

            }
            else
            {
                claimStatueButton.gameObject.SetActive(true);
            }
            leftButton.gameObject.SetActive(true);
            rightButton.gameObject.SetActive(true);

            // Previews the pending statue's bonus from the deploy window's bonus data. It shows
            // only when a new statue exists and the data has a stat property.
            var bonusData = CityHud.Instance.sculptorDeployWindow.BonusData;
            if(bonusData == null)
            {
                newBonusStatue.text = string.Empty;
                return;
            }

            string prop = bonusData.randomProperty;

            if (!string.IsNullOrEmpty(prop) && m_newStatue != null)
            {
                FighterStatSO stat = FighterStatSO.LoadStat(prop);
                string statName = RebornLocalization.Get("STAT_" + stat.statType.ToString());
                string bonusValue = RebornLocalization.Get("_BONUS", ((Mathf.RoundToInt(m_newStatue.GetBonusValue(bonusData) * 100f))).ToString());
                newBonusStatue.text = string.Format("{0} {1}", statName, bonusValue);
                newBonusStatue.color = Color.green;
            }
            else
            {
                newBonusStatue.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Claims the focused statue and places the pending statue as a temporary building. Flow state
    /// is cleared only if a statue list was active.
    /// </summary>
    void OnReplaceButton(GameObject _source)
    {
        DisableAllActiveIcons();
        SculptorStatue sculptorStatue = myBuilding as SculptorStatue;
        if (sculptorStatue != null)
        {
            sculptorStatue.ClaimStatue();
            CityManager.Instance.PlaceTempBuilding(m_newStatue);
        }

        if (m_statuesInCity != null && m_statuesInCity.Count > 0)
        {
            GameFSM.tutorialHelper.RestoreButtons();
            m_newStatue = null;
            m_statuesInCity = null;
        }
    }
    #endregion
}
