/*
 * Runs the first city tutorial. On a fresh city it places the starting buildings and resources,
 * then walks the player through an intro, naming the city, and building and speeding up one chosen
 * building, before pointing at the gladiator residence. Init starts or skips the tutorial
 * depending on that building's level. UpdateStages sets up each stage, and the handlers for window
 * closes, button clicks, task events and building selection unsubscribe themselves and then either
 * Resume or jump with GoToStage. The speed-up part branches on the player's FTUE segment: segment
 * B gets an extra arrow to the building under construction.
 */
using System;
using Reborn.TaskManaging;
using RENVEVIA.General;
using UnityEngine;
using UnityEngine.UI;

public class StartingTutorial : CityTutorial
{
    [Serializable]
    public class BuildingPosition
    {
        public Building building;
        public Vector3 position;
    }

    enum Phases
    {
        INTRO = 0,
        BOTTOM_NAV_BAR = 1,
        CITY_NAME = 2,
        CONSTRUCTION_WINDOW = 3,
        CONSTRUCTION_TAP_BUILD_WINDOW = 4,
        CONSTRUCTION_TAP_BUILD_BUTTON = 5,
        CONSTRUCTION_TAP_BUILDING = 6,
        CONSTRUCTION_BUY_BUILDING_OK_BUTTON = 7,
        CONSTRUCTION_SPEED_UP_BUILDING = 8,
        DIALOG_AFTER_BUILD = 9,
        GO_TO_BUILDING = 10,
        END = 11
    }

    /// <summary>
    /// Each entry pairs a building prefab with its world position; BuildInitialBuildings places
    /// these only when the city has no HQ yet.
    /// </summary>
    public BuildingPosition[] startingBuildings;
	public GFFResourcesCollection[] startingResources;
	public CityIntro introPrefab;
    public Building buildingToBuild;
	/// <summary>
	/// Index into the construction window's buttons that CONSTRUCTION_TAP_BUILD_BUTTON points at,
	/// so it must be within that array's range.
	/// </summary>
	public int buildingConstructionTab;
	
    /// <summary>
    /// Holds the chosen building found in Init, and later the gladiator residence; the INTRO stage
    /// reads whether it was found.
    /// </summary>
    Building cachedBuilding;
	
	Coroutine m_coroutine;

    /// <summary>
    /// Source words for the Markov name generators; names may repeat in the list.
    /// </summary>
    static readonly string[] CITY_NAMES =
    {
        "Roma", "Augusta Praetoria", "Veii",
		"Antium", "Cumae", "Metapontum",
		"Aquæ Sextiae", "Pompeii", "Capua", "Herculaneum",
		"AElia Capitolina", "Pisae", "Venetiae",
		"Ravenna", "Mediolanum", "Paestum", "Viroconium", "Lugdunum",
		"Populonium", "Agrigentum", "Bracara", "Castra",
		"Augusta", "Lutetia", "Ostia",
		"Constantinopolis", "Stabiae", "Tergeste", "Brundisium",
		"Caesaraugusta", "Florentia", "Salernum", "Forum Luli",
		"Caesarea", "Spoletium", "Tarentum", "Seleucia",
		"Beneventum", "Aurelianorum", "Maritima", "Hippo", "Falerii",
		"Aquae", "Capena", "Londinium",
		"Augusta", "Eburacum", "Arretium",
		"Carthago", "Colonia",
		"Thuburbo", "Savona", "Agrippina",
		"Romanorum", "Oenipontum", "Caesaromagus",
		"Noviomagus", "Tibur", "Verona", "Corfinium", "Quinque",
		"Cirta", "Hispalis", "Aqua",
		"Marcianopolis",
		"Italica", "Rhegium", "Messana", "Colonia",
		"Tripontium", "Pisaurum", "Sirmium", "Augustadorum",
		"Trapezus", "Vindobona", "Carrhae",
		"Emesa", "Crotona", "Burdigala", "Concordia", "Taginae",
		"Claudiopolis", "Diocletianopolis",
		"Serdica", "Praesidium",
		"Tarquini", "Juliomagus", "Massilia",
		"Syracusae", "Leptis", "Emerita",
		"Tifernum", "Forum", "Hadria",
		"Hadrianutherae", "Lambaesis",
		"Thamugad", "Antinoüs", "Mutina",
		"Pax", "Tridentum", "Vindolanda",
		"Patavium", "Aqua", "Paratonium",
		"Canna", "Dyrrhachium", "Lauriacum", "Praetorium",
		"Teurnia", "Asisium", "Lindum",
		"Perusia", "Tergestum", "Comagena",
		"Ticinum", "Camulodunum", "Antipolis",
		"Durovernum", "Ratae",
		"Luguvallum", "Neropolis", "Mamucium",
		"Verulamium", "Segontium", "Mancunium",
		"Carsul", "Octodurus", "Novasium",
		"Bulla", "Sorviodunum", "Tyrus",
		"Volubilis", "Tusculum", "Pompaelo",
		"Ragusa", "Calleva", "Carnuntum", "Vercell", "Alba"
    };

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (consumed)
        {
            return;
        }
        // A city with no HQ counts as new, so the starting buildings and resources are added only
        // once.
        if (!CityManager.Instance.FindBuilding(UniqueBuildingTypes.HQ))
        {
            BuildInitialBuildings(GameFSM.userSaveGame.GetUserInfo());
        }

        cachedBuilding = CityManager.Instance.FindBuilding(buildingToBuild.GetOriginalPrefabName());
        // If the chosen building is missing or still at level 0 or below, the tutorial runs; any
        // built level skips it. When the building exists at level 0 or below, INTRO jumps ahead to
        // GO_TO_BUILDING.
        if (cachedBuilding == null || cachedBuilding.GetLevel() <= 0)
        {
            StartTutorial();
        }
        else
        {
            Skip();
        }
    }

    void BuildInitialBuildings(UserInfo _userInfo)
    {
        foreach (BuildingPosition bp in startingBuildings)
        {
            Building b = CityManager.Instance.InstantiateBuilding(bp.building, bp.position);
            //We remove the exp gained
            GameFSM.userSaveGame.user.AddXp(-b.buildTaskProperty.levels[0].GetLevelExp());
            CityManager.Instance.AddBuilding(b, true);
            // Its construction ends at once: a starting building waiting for it would hold the one
            // construction slot the tutorial's first build needs.
            b.GetActiveTask(TaskTypes.UPGRADE)[0].ChangeStatus(Status.QUICK_COMPLETED);

            if (b.isHeadQuarter)
            {
                // Only the headquarters gets a camera move, so the view ends on the HQ.
                CameraBehaviour.Instance.GoTo(b.transform.position, 0.6f);
            }
        }

        GFFResourcesManager resources = GFFResourcesManager.Instance;

        foreach (GFFResourcesCollection resourceType in startingResources)
        {
            // TryAdd is used for each configured amount, in array order; its result is not
            // checked.
            resources.TryAdd(resourceType.type, resourceType.quantity);
        }
    }

    protected override void UpdateStages()
    {
        if (consumed)
        {
            return;
        }
        switch (CurrentStage)
        {
            case (int)Phases.INTRO:
                if (cachedBuilding != null)
                {
                    GoToStage((int)Phases.GO_TO_BUILDING);
                }
                else
                {
                    // The build button stays hidden until CONSTRUCTION_TAP_BUILD_WINDOW turns it
                    // back on, so the player cannot build out of order.
                    CityHud.Instance.buildButton.gameObject.SetActive(false);
                    CityIntro intro = GameObject.Instantiate(introPrefab);
                    // The first dialog appears only when the intro calls back, not right away.
                    intro.Initialize(() => ShowDialog(-1));
                }
                break;
            case (int)Phases.BOTTOM_NAV_BAR:
                RaiseEvent((int)Phases.BOTTOM_NAV_BAR);
                ShowDialog(-1);
                break;
            case (int)Phases.CITY_NAME:
                RaiseEvent((int)Phases.CITY_NAME);
                string randomCity = GenerateCityRandomName();
                // The window opens with a random name already filled in, and CityNameValidator
                // replaces a blank entry.
                WriteTextWindow writeNameWindow = CityHud.Instance.OpenWriteTextWindow(randomCity, "CITY_NAME", CityManager.CITY_NAME_MAX_LENGTH, CityNameValidator, CityHud.Instance.userName, CityHud.Instance.userName3d);
                writeNameWindow.OnWriteNameEnd += HandleOnWriteNameEnd;
                // Every button except the window's OK button is blocked, so the player can only
                // confirm a name.
                GameFSM.tutorialHelper.BlockAllButtons(writeNameWindow.okButton);
                break;
            case (int)Phases.CONSTRUCTION_WINDOW:
                RaiseEvent((int)Phases.CONSTRUCTION_WINDOW);
                if (CityHud.Instance != null)
                {
                    for (int i = 0, length = CityHud.Instance.constructionWindow.buttons.Length; i < length; i++)
                    {
                        RebornButton rebornButton = CityHud.Instance.constructionWindow.buttons[i];
                        if (rebornButton != null)
                        {
                            // Inactive children are included, and only the first icon found under
                            // each tab button is used.
                            AvailableBuildingsIcon[] availableIcon = rebornButton.GetComponentsInChildren<AvailableBuildingsIcon>(true);
                            if (availableIcon != null && availableIcon.Length > 0)
                            {
                                AvailableBuildingsIcon available = availableIcon[0];
                                // The gladiator category gets an override of 1 and every other
                                // category gets 0. These overrides stay in place until END calls
                                // RefreshBuildings on the same icons.
                                switch (available.category)
                                {
                                    case BuildingCategories.GLADIATORS:
                                        available.Override(1);
                                        break;
                                    default:
                                        available.Override(0);
                                        break;
                                }
                            }
                        }
                    }
                }
	            if (Social.localUser.authenticated)
	            {
		            string leaderboardID = "YOUR_LEADERBOARD_ID_1";
		            // Reports 100 percent progress only for an authenticated local user; the
		            // result of the callback is ignored.
		            Social.ReportProgress(leaderboardID, 100, success =>
		            {
		            });
	            }

                ShowDialog(-1);
                break;
            case (int)Phases.CONSTRUCTION_TAP_BUILD_WINDOW:
                RaiseEvent((int)Phases.CONSTRUCTION_TAP_BUILD_WINDOW);
                CityHud.Instance.buildButton.gameObject.SetActive(true);
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildButton, this, 75f);
                break;
            case (int)Phases.CONSTRUCTION_TAP_BUILD_BUTTON:
                RaiseEvent((int)Phases.CONSTRUCTION_TAP_BUILD_BUTTON);
                // Points at the construction tab chosen in the inspector.
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.buttons[buildingConstructionTab], this, 75f);
                break;
            case (int)Phases.CONSTRUCTION_TAP_BUILDING:
                RaiseEvent((int)Phases.CONSTRUCTION_TAP_BUILDING);
                // Finds the build entry by the prefab's original name, the same key Init uses to
                // look the building up.
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.SearchBuildingInfo(buildingToBuild.GetOriginalPrefabName()).buildButton, this, 75f);
                break;
            case (int)Phases.CONSTRUCTION_BUY_BUILDING_OK_BUTTON:
                RaiseEvent((int)Phases.CONSTRUCTION_BUY_BUILDING_OK_BUTTON);
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.placeBuildingsButtons.okButton, this, 75f);
                // Camera dragging stays locked from here until the END stage. A cancel sends the
                // player back to CONSTRUCTION_TAP_BUILD_WINDOW with the drag still locked.
                CameraBehaviour.Instance.TutorialLockDrag(true);
                CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent += HandleOnCancelClickEvent;
                break;
            case (int)Phases.CONSTRUCTION_SPEED_UP_BUILDING:
                RaiseEvent((int)Phases.CONSTRUCTION_SPEED_UP_BUILDING);
                SegmentABWhenBuild();
                // Whichever of quick-complete or manual task fires first jumps straight to
                // GO_TO_BUILDING, past DIALOG_AFTER_BUILD. DIALOG_AFTER_BUILD removes both
                // subscriptions if it is reached first.
                TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskSpecialGoTo;
                TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTaskSpecialGoTo;
                break;
            case (int)Phases.DIALOG_AFTER_BUILD:
                RaiseEvent((int)Phases.DIALOG_AFTER_BUILD);
                SegmentABWhenBuildAfterDialog();
                break;
            case (int)Phases.GO_TO_BUILDING:
                RaiseEvent((int)Phases.GO_TO_BUILDING);
                GameFSM.tutorialHelper.EndTutorialDialog();
                
                // Turns the cancel button back on after HandleOnTaskSegment disabled it in segment
                // B.
                CityHud.Instance.buildingSelectedButtons.cancelButton.interactable = true;
                // Assumes a gladiator residence exists now; a null result would throw on the next
                // line.
                cachedBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
                CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position, 0.5f);
                GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject);
                // The next finished task runs HandleOnTaskSegmentDefault, which resumes to END.
                TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskSegmentDefault;
                break;
            case (int)Phases.END:
                RaiseEvent((int)Phases.END);
                CameraBehaviour.Instance.TutorialLockDrag(false);

                CityManager.Instance.UnselectBuilding();
                CityHud.Instance.buildingSelectedButtons.Close();
                
                EndTutorialModule();

                if (CityHud.Instance != null)
                {
                    for (int i = 0, length = CityHud.Instance.constructionWindow.buttons.Length; i < length; i++)
                    {
                        RebornButton rebornButton = CityHud.Instance.constructionWindow.buttons[i];
                        if (rebornButton != null)
                        {
                            AvailableBuildingsIcon[] availableIcon = rebornButton.GetComponentsInChildren<AvailableBuildingsIcon>(true);
                            if (availableIcon != null && availableIcon.Length > 0)
                            {
                                AvailableBuildingsIcon available = availableIcon[0];
                                // Recalculates the icons that CONSTRUCTION_WINDOW overrode,
                                // returning them to their normal counts.
                                available.RefreshBuildings();
                            }
                        }
                    }
                }
                break;
        }
    }

    void SegmentABWhenBuild()
    {
        SegmentTypes segment = SegmentsBoard.Instance.CityFTUE;
        // Any segment other than B falls through to the A behaviour.
        switch (segment)
        {
            case SegmentTypes.B:
                //We show the original arrow to BUILD the Building 
                ShowDialog(-1);
                break;

            default:
            case SegmentTypes.A:
                // Called with no exception, so every button is blocked while the player waits for
                // a task event to move on.
                GameFSM.tutorialHelper.BlockAllButtons();
                break;
        }
    }

    void SegmentABWhenBuildAfterDialog()
    {
        // These handlers come from CONSTRUCTION_SPEED_UP_BUILDING; removing them stops a later
        // task event from jumping stages.
        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskSpecialGoTo;
        TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTaskSpecialGoTo;
        
        SegmentTypes segment = SegmentsBoard.Instance.CityFTUE;
        switch (segment)
        {
            case SegmentTypes.B:
                //We show a different arrow to the building in construction
                cachedBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
                CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position, 0.5f);
                GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject);
                
                // Selecting the building under construction moves the arrow to the hard-coin
                // speed-up button.
                cachedBuilding.onSelectBuilding += HandleOnTaskSegment;
                
                //We also waint to restore the buttons and move the arrow to the gladiator residence later
                TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskSegmentDefault;
                // Either of these task events resumes the tutorial, which leads to GO_TO_BUILDING.
                TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTaskSegmentDefault;
                break;

            default:
            case SegmentTypes.A:
                // Segment A has no extra step and moves straight on.
                Resume();
                break;
        }
    }

    string GenerateCityRandomName()
    {
        string cityName = string.Empty;
        // Both generators are built the same way from CITY_NAMES. The result is two generated
        // words joined by one space, for example "Word1 Word2".
        MarkovNameGenerator firstWordGenerator = new MarkovNameGenerator(CITY_NAMES, 3, 5);
        MarkovNameGenerator lastWordGenerator = new MarkovNameGenerator(CITY_NAMES, 3, 5);
        cityName = string.Format("{0} {1}", firstWordGenerator.NextName, lastWordGenerator.NextName);
        
        return cityName;
    }

    string CityNameValidator(string _string)
    {
        string auxString = _string;
        // Only space characters are removed. For example, "   " becomes empty and gets a random
        // name, while a name made of tabs is kept as typed.
        string trimmedString = auxString.Replace(" ", string.Empty);

        if (string.IsNullOrEmpty(auxString))
        {
            auxString = GenerateCityRandomName();
        }
        else if (string.IsNullOrEmpty(trimmedString))
        {
            auxString = GenerateCityRandomName();
        }

        return auxString;
    }

    void HandleOnWriteNameEnd(string _newName)
    {
        CityHud.Instance.writeNameWindow.OnWriteNameEnd -= HandleOnWriteNameEnd;
        
        // The name is validated again here, so a blank name still ends up as a random one even if
        // the window let it through.
        string checkName = CityNameValidator(_newName);
        CityManager.Instance.ChangeName(checkName);
        
        Resume();
    }


    void HandleOnTaskQuickComplete(Task<TaskTypes> _task)
    {
        GameFSM.tutorialHelper.RestoreButtons();
        // Each of these handlers removes itself from every task event it could be registered on,
        // so one task event advances the tutorial only once.
        TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTaskSegmentDefault;
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskSegmentDefault;
        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskQuickComplete;
        GoToStage((int)Phases.CONSTRUCTION_SPEED_UP_BUILDING);
    }

    void HandleOnTaskSegmentDefault(Task<TaskTypes> _task)
    {
        GameFSM.tutorialHelper.RestoreButtons();
        TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTaskSegmentDefault;
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskSegmentDefault;
        // This handler can be registered on OnTaskComplete in GO_TO_BUILDING or on quick-complete
        // and manual task in segment B, so all three are cleared.
        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskSegmentDefault;
        GameFSM.tutorialHelper.EndArrowAndResume(null, true);
        Resume();
    }

    void HandleOnTaskSpecialGoTo(Task<TaskTypes> _task)
    {
        GameFSM.tutorialHelper.RestoreButtons();
        TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTaskSpecialGoTo;
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskSpecialGoTo;
        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskSpecialGoTo;
        GameFSM.tutorialHelper.EndArrowAndResume(null, true);
        // Jumps to GO_TO_BUILDING instead of resuming, which skips DIALOG_AFTER_BUILD.
        GoToStage((int)Phases.GO_TO_BUILDING);
    }

    void HandleOnTaskSegment(Building building, bool check)
    {
        // Runs on the first selection event whether it is a select or a deselect, because the flag
        // is not checked.
        building.onSelectBuilding -= HandleOnTaskSegment;
        // The cancel button is disabled so the player cannot close the building panel before
        // speeding it up; GO_TO_BUILDING turns it back on.
        CityHud.Instance.buildingSelectedButtons.cancelButton.interactable = false;
        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.hardCoinButton.buyHardButton, this, 75f);
    }

    void HandleOnCancelClickEvent(UnityEngine.GameObject _source)
    {
        CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
        // Going back re-runs the build-button arrow stage, and placement starts again from there.
        GoToStage((int)Phases.CONSTRUCTION_TAP_BUILD_WINDOW);
    }

    void HandleOnOkClickEvent(UnityEngine.GameObject _source)
    {
        CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
        // Clears both placement-button handlers before resuming, so neither can fire again for a
        // later placement.
        CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;
        Resume();
    }
}
