using System;
using System.Collections;
using System.Collections.Generic;
using Reborn;
using Reborn.Achievement;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class FighterWindow : GFFWindow
{
    /// <summary>
    /// The current instance of FSM that controls what window is currently displayed and has the logic to control the transitions.
    /// </summary>
    public FSM Fsm { get; private set; }

    public Material bwMat;
    public RebornButton backBtn;
    public RebornButton customizationButton;
    public Text titleTxt;

    /// <summary>
    /// The current fighter that is being displayed in the window.
    /// </summary>
    public CityFighter CurrentFighter { get; private set; }

    public FighterViewState fighterView;
    public PromoteViewState promoteView;
    public ItemViewState itemView;
    public MoreInfoViewState moreInfoView;
    public FighterEvolutionState evolutionState;

    private static readonly string FIGHTER_THUMBNAIL_CONFIG_ID = "FIGHTER_WINDOW_3D";

    private string localizedFighterStr;
    private string localizetPromoteStr;
    private string localizedItemStr;
    private string localizedMoreInfoStr;

    /// <summary>
    /// The reference to the game object that holds the 3D representation of the fighter.
    /// </summary>
    public GameObject FighterGO { get; private set; }
    /// <summary>
    /// Reference to the game object that holds the 3D represetntation of the current item being seen.
    /// </summary>
    public GameObject ItemGO { get; private set; }

    private string fighterAsyncId;

    /// <summary>
    /// The base state for all the different views of the window. Takes cares of getting a reference to the window and also on entry
    /// forwards an event to the game's manager of be trackers.
    /// </summary>
    public abstract class FighterDetailState : FSM.FSMState
    {
        /// <summary>
        /// The reference to the window controlling the states.
        /// </summary>
        protected FighterWindow parent;

        /// <summary>
        /// The owner is cast once here so every state can reach the window without casting again.
        /// </summary>
        public override void Init()
        {
            base.Init();
            parent = owner as FighterWindow;
        }

        /// <summary>
        /// Each state, when is entered, will forward an event to the manager of Be.tracker's events. That way, we can track data about the interaction
        /// with the user.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // The concrete state's type name is what tells the tracked views apart.
            EventTracker.Instance.UIInteraction("View", GetType().ToString(), "Window");
        }

        /// <summary>
        /// Events that each state should execute if a view is being reopened with new data.
        /// </summary>
        public virtual void ReOpen() { }
    }

    /// <summary>
    /// The state that defines the behaviour when you are on the "fighter view" window. There you are still able to see most of the information about
    /// your fighter, but most importantly, you can see the skills, stats and movements.
    /// </summary>
    [Serializable]
    public class FighterViewState : FighterDetailState
    {
        /// <summary>
        /// The view that takes care of displaying all the information regarding your fighter: Items, Attributes, Stats, Skills, Movements and Customization.
        /// </summary>
        public FighterDetailView fighterView;
        /// <summary>
        /// The current showing fighter in the window.
        /// </summary>
        private CityFighter fighter;

        /// <summary>
        /// Delegate declaration to various events
        /// </summary>
        public delegate void InitializedHandler();

        /// <summary>
        /// Event where you can listen to when the state has been completly initialized.
        /// </summary>
        public event InitializedHandler OnInitialize;

        public override void Init()
        {
            base.Init();
            fighterView.Setup(parent);
            fighterView.gameObject.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // The parameters may leave the fighter out, for example the back button sends only
            // ShowBackButton. The window's current fighter is then used instead.
            fighter = _parameters["Fighter"] as CityFighter;
            if (fighter == null)
            {
                fighter = parent.CurrentFighter;
            }

            // Only heroes get the hero title; every other fighter type gets the gladiator title.
            if (fighter.Data.type != FighterTypes.HERO)
            {
                parent.SetWindowTitle(RebornLocalization.Get("GLADIATOR_DETAIL"));
            }
            else
            {
                parent.SetWindowTitle(RebornLocalization.Get("HERO_DETAILS"));
            }

            // The back button keeps its current visibility unless the caller passes
            // ShowBackButton.
            if (_parameters.ContainsKey("ShowBackButton"))
            {
                parent.ToggleBackButton((bool) _parameters["ShowBackButton"]);
            }

            fighterView.Open(fighter);
            // These handlers are removed again in Exit. They must be paired that way so a second
            // Enter does not subscribe the same handler twice.
            fighterView.moreStatsBtn.OnClickEvent += OnMoreStatsTouch;
            fighterView.evolutionBtn.OnClickEvent += OnEvolutionTouch;

            FighterDetailItemSelect.onItemInfo += OnItemDetailTouch;
            FighterDetailConsumableSelect.onItemInfo += OnConsumableDetailTouch;

            if (OnInitialize != null)
            {
                OnInitialize.Invoke();
            }
        }

        public override void ReOpen()
        {
            CityFighter _fighter = fighterView.CurrentFighter != null ? fighterView.CurrentFighter : fighter;
            fighterView.Open(_fighter);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            // Closing without animation when moving to the item view lets the item window take
            // over at once. Leaving with no next state, as the window's Close does, keeps the
            // animation.
            bool _withAnimation = _nextState == null || _nextState != parent.itemView;
            fighterView.Close(_withAnimation);

            fighterView.moreStatsBtn.OnClickEvent -= OnMoreStatsTouch;
            fighterView.evolutionBtn.OnClickEvent -= OnEvolutionTouch;

            FighterDetailItemSelect.onItemInfo -= OnItemDetailTouch;
            FighterDetailConsumableSelect.onItemInfo -= OnConsumableDetailTouch;
        }

        #region Callbacks

        private void OnMoreStatsTouch(GameObject _source)
        {
            // The more info state reads HiringCosts, not HiringCost, and it reads Fighter too.
            // Neither key is sent here, so the view gets a null cost array and falls back to the
            // window's current fighter.
            fsm.ChangeState(parent.moreInfoView, new Hashtable { { "ShowBackButton", true }, { "HiringCost", null } });
        }

        private void OnEvolutionTouch(GameObject _source)
        {
            fsm.ChangeState(parent.evolutionState, new Hashtable { { "ShowBackButton", true } });
        }

        private void OnItemDetailTouch(EquipableItemData _item)
        {
            fsm.ChangeState(parent.itemView, new Hashtable { { "Item", _item }, { "ShowBackButton", true } });
        }

        private void OnConsumableDetailTouch(ConsumableItemData _item)
        {
            fsm.ChangeState(parent.itemView, new Hashtable { { "Item", _item }, { "ShowBackButton", true } });
        }

        #endregion
    }

    /// <summary>
    /// The state that defines the behaviour when you are on the "promote view" window. There you can upgrade your fighter or promote
    /// them if they fit the criteria for it.
    /// </summary>
    [Serializable]
    public class PromoteViewState : FighterDetailState
    {
        /// <summary>
        /// The view that takes care of upgrading your fighter or promoting them if they pass the criteria: Show how to increase stats, show
        /// the requirements for promotion, let the user pick the skills when upgraded and allow the user to complete the upgrade / promotion.
        /// </summary>
        public FighterPromoteView promoteView;
        private bool isPromotion;

        public override void Init()
        {
            base.Init();
            promoteView.Setup(parent);
            promoteView.gameObject.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            // This state needs ShowBackButton in the parameters. If it is missing, the unboxing
            // cast throws.
            parent.ToggleBackButton((bool) _parameters["ShowBackButton"]);

            bool _levelUpAnimation = false;
            if (_parameters.ContainsKey("LevelUpAnimation"))
            {
                _levelUpAnimation = (bool)_parameters["LevelUpAnimation"];
            }

            TrainingBuilding tb = null;
            if (_parameters.ContainsKey("TrainingBuilding"))
            {
                tb = _parameters["TrainingBuilding"] as TrainingBuilding;
            }

            bool _newFighter = false;
            if (_parameters.ContainsKey("NewFighter"))
            {
                _newFighter = (bool)_parameters["NewFighter"];
            }

            string _fromWhere = null;
            if (_parameters.ContainsKey("FromWhere"))
            {
                _fromWhere = (string)_parameters["FromWhere"];
            }

            // While a level-up animation plays, skills are waiting to be picked, or a new fighter
            // is being shown, tapping the background must not close the window.
            parent.closeIfBackgroundIsClicked = !_levelUpAnimation && GameFSM.gameData.pendingSkillsToSelect.Count <= 0 && !_newFighter;

            CityFighter _fighter = _parameters["Fighter"] as CityFighter;
            if (_fighter == null)
            {
                _fighter = parent.CurrentFighter;
            }
            else
            {
                // Only a fighter passed in explicitly replaces the window's current one. The open
                // call below uses the window's current fighter.
                parent.CurrentFighter = _fighter;
            }

            if (_levelUpAnimation)
            {
                // During the level-up animation the fighter's data has already moved one level up.
                // The check therefore uses the level before it, to decide whether that level-up
                // was a promotion.
                isPromotion = FighterManager.Instance.CanPromote(_fighter.GetRank(false), _fighter.Data.GetRelativeLevel(false) - 1);
            }
            else
            {
                isPromotion = FighterManager.Instance.CanPromote(_fighter.Data);
            }

            // The title is chosen in priority order: new fighter, then promotion, then level-up.
            if (_newFighter)
            {
                parent.SetWindowTitle(RebornLocalization.Get("NEW_FIGHTER"));
            }
            else if (isPromotion)
            {
                parent.SetWindowTitle(RebornLocalization.Get("_PROMOTE"));
            }
            else
            {
                parent.SetWindowTitle(RebornLocalization.Get("LEVEL_UP"));
            }

            promoteView.Open(parent.CurrentFighter, _levelUpAnimation, tb, _newFighter, _fromWhere);

            ReOpen();
        }

        public override void ReOpen()
        {
            promoteView.ReOpen();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            promoteView.Close();
        }
    }

    /// <summary>
    /// The state that defines the behaviour when you are on the "item view" window. From here you can see in detail the stats and information about an item.
    /// If the item is an armour, it allows equipping / unequipping it.
    /// </summary>
    [Serializable]
    public class ItemViewState : FighterDetailState
    {
        public override void Init()
        {
            base.Init();
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // The 3D preview is closed because the separate item detail window is shown instead.
            ObjectRenderer.Instance.Close(true);

            if (_parameters["Item"] is EquipableItemData)
            {
                CityHud.Instance.itemDetailInfoWindow.Open(_parameters["Item"] as EquipableItemData);
            }
            else if (_parameters["Item"] is ConsumableItemData)
            {
                CityHud.Instance.itemDetailInfoWindow.Open(_parameters["Item"] as ConsumableItemData);

            }
            // Closing the item window goes back to the fighter view, the same as the back button.
            // The handler is removed in Exit so it fires only while this state is active.
            CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow += parent.OnBackTouch;
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow -= parent.OnBackTouch;
        }
    }

    /// <summary>
    /// The state that defines the behaviour when you are on the "more info" window.
    /// </summary>
    [Serializable]
    public class MoreInfoViewState : FighterDetailState
    {
        /// <summary>
        /// The view that displays the additional information about the fighter and its hiring costs.
        /// </summary>
        public MoreInfoView moreInfoView;

        public override void Init()
        {
            base.Init();
            moreInfoView.Setup(parent);
            moreInfoView.gameObject.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            parent.SetWindowTitle(RebornLocalization.Get("MORE_INFO"));

            parent.ToggleBackButton((bool)_parameters["ShowBackButton"]);

            CityFighter _fighter = _parameters["Fighter"] as CityFighter;

            if (_fighter == null)
            {
                _fighter = parent.CurrentFighter;
            }
            // This needs HiringCosts in the parameters. Entries that do not hold an array of that
            // type make the cast throw, and a null value is passed through as null.
            moreInfoView.Open(_fighter, (GFFResourcesCollection[])_parameters["HiringCosts"]);

            ReOpen();
        }

        public override void ReOpen()
        {
            moreInfoView.ReOpen();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            moreInfoView.Close();
        }
    }

    /// <summary>
    /// The state that defines the behaviour when you are on the "evolution" window.
    /// </summary>
    [Serializable]
    public class FighterEvolutionState : FighterDetailState
    {
        /// <summary>
        /// The view that displays the evolution of the fighter.
        /// </summary>
        public FighterEvolutionView evolutionView;

        public override void Init()
        {
            base.Init();

            // This runs in Init, so it is sent once when the states are set up rather than each
            // time evolution is opened.
            EventTracker.Instance.UIInteraction("Button", "Evoution_Win", "True");

            evolutionView.Setup(parent);
            evolutionView.gameObject.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            parent.SetWindowTitle(RebornLocalization.Get("_EVOLUTION"));

            parent.ToggleBackButton((bool)_parameters["ShowBackButton"]);

            CityFighter _fighter = _parameters["Fighter"] as CityFighter;

            if (_fighter == null)
            {
                _fighter = parent.CurrentFighter;
            }
            // If no fighter is passed and the window has no current fighter, this throws.
            evolutionView.Open(_fighter.Data);

            ReOpen();
        }

        public override void ReOpen()
        {
            evolutionView.ReOpen();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            evolutionView.Close();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        backBtn.OnClickEvent += OnBackTouch;

        // The states must be added before any Open call, because each Open changes or reopens the
        // current state.
        Fsm = FSM.CreateFSM(this);
        Fsm.AddFSMState(fighterView, promoteView, itemView, moreInfoView, evolutionState);
    }

    /// <summary>
    /// Reopens whatever view was last active with fresh data. It assumes a state has already been
    /// entered; otherwise the cast gives null and the call throws.
    /// </summary>
    public override void Open()
    {
        base.Open();

        (Fsm.GetCurrentState() as FighterDetailState).ReOpen();
    }

    /// <summary>
    /// Opens the window in "My Fighters" mode. It means that the user already owns the fighter.
    /// </summary>
    /// <param name="_fighter">The fighter to be seen in the window.</param>
    public void OpenWithOwnedFighter(CityFighter _fighter)
    {
        base.Open();
        Fsm.ChangeState(fighterView, new Hashtable { { "Fighter", _fighter }, { "ShowBackButton", false } });
    }

    /// <summary>
    /// Opens the window in "Hire Fighters" mode. It means that the user doesn't own the fighter yet.
    /// </summary>
    /// <param name="_fighter">The fighter to be seen in the window.</param>
    /// <param name="_hiringCosts">The costs associated to hiring the fighter.</param>
    public void OpenWithHiringFighter(CityFighter _fighter, GFFResourcesCollection[] _hiringCosts)
    {
        base.Open();
        Fsm.ChangeState(moreInfoView, new Hashtable { { "Fighter", _fighter }, { "ShowBackButton", false }, { "HiringCosts", _hiringCosts } });
    }

    public void OpenEvolution (CityFighter _fighter)
    {
        base.Open();
        Fsm.ChangeState(evolutionState, new Hashtable { { "Fighter", _fighter }, { "ShowBackButton", false } });
    }

    public void OpenPromoteFighter(CityFighter _fighter, bool _levelUpAnimation, TrainingBuilding _trainingBuilding, bool _backButton, string _fromWhere)
    {
        base.Open();
        Fsm.ChangeState(promoteView, new Hashtable { { "Fighter", _fighter }, { "ShowBackButton", _backButton }, { "LevelUpAnimation", _levelUpAnimation },
               {"TrainingBuilding" , _trainingBuilding}, { "FromWhere", _fromWhere}
        });
    }

    public void OpenPromoteFighterWithNewFighter(CityFighter _fighter)
    {
        base.Open();
        Fsm.ChangeState(promoteView, new Hashtable { { "Fighter", _fighter }, { "ShowBackButton", false }, { "NewFighter", true } });
    }

    public void OpenFighterWriteNameView(FighterData _fighter, params Text[] _textsToModify)
    {
        base.Open();

        // The new name is applied only when the write window reports an end. The handler removes
        // itself, so a reused window never renames this fighter twice.
        WriteTextWindow writeNameWindow = CityHud.Instance.OpenWriteTextWindow(_fighter.name, "NAME_FIGHTER_TITLE", FighterManager.FIGHTER_NAME_MAX_LENGH, null, _textsToModify);
        WriteTextWindow.OnChangeName writenameEnds = null;

        writenameEnds = (string _newName) =>
        {
            _fighter.SetFighterName(_newName);
            writeNameWindow.OnWriteNameEnd -= writenameEnds;
        };

        writeNameWindow.OnWriteNameEnd += writenameEnds;
    }

    /// <summary>
    /// Opens the window in "item view" mode.
    /// </summary>
    /// <param name="_itemData">The data of the item.</param>
    public void OpenItemView(EquipableItemData _itemData)
    {
        base.Open();
        Fsm.ChangeState(itemView, new Hashtable { { "Item", _itemData }, { "ShowBackButton", false } });
    }

    public void SetWindowTitle(string _txt)
    {
        titleTxt.text = _txt;
        // The text is fixed after it is assigned so right-to-left text shows correctly in the
        // title.
        titleTxt.ArabicFix();
    }

    /// <summary>
    /// Toggles the visibility of the back button.
    /// </summary>
    /// <param name="_show"></param>
    public void ToggleBackButton(bool _show)
    {
        backBtn.gameObject.SetActive(_show);
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // The 3D objects are released first, then the active state exits with no next state, which
        // keeps its closing animation.
        RemoveFighter();
        RemoveItem();

        if (Fsm.GetCurrentState() != null)
        {
            Fsm.GetCurrentState().Exit(null);
        }

       fighterView.fighterView.itemsOverlay.Close(false);
       fighterView.fighterView.consumableOverlay.Close();

        if (ObjectRenderer.Instance != null)
        {
            ObjectRenderer.Instance.Close(true);
        }
    }

    public void InstantiateAndRenderFighter(FighterData _fighter, RectTransform _renderDesitnation, Action<GameObject, Texture> _callback)
    {
        ObjectRenderer.Instance.DestroyInstantiatedObject();

        InstantiateFighter(_fighter, (x, justInstantiated) =>
        {
            ObjectRenderer.Instance.ShowPlane = true;
            Vector2 _size = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, _renderDesitnation);

            // The fighter was already there, so only the camera and render texture are rebuilt for
            // the new target size, and the orbit and look-at setup is not repeated.
            if (!justInstantiated)
            {
                ObjectRenderer.Instance.SetCameraAttributes(15, 10, 30);
                ObjectRenderer.Instance.CreateRenderTexture((int)_size.x, (int)_size.y);
                _callback.Invoke(FighterGO, ObjectRenderer.Instance.GetRenderTexture());
                return;
            }

            // This setup happens only on a fresh instance, so the orbit component is never added
            // twice to the same object.
            OrbitalObject orbitalFighter = FighterGO.AddComponent<OrbitalObject>();
            orbitalFighter.ToggleRotateArroundCenterOfMass();

            //Unpause the animator if we're coming from a non fighter window
            Animator fighterAnimator = FighterGO.GetComponent<Animator>();
            fighterAnimator.enabled = true;

            // The camera values 15, 10 and 30 must match the ones used in the reuse branch above,
            // so the preview looks the same either way.
            Texture _texture = ObjectRenderer.Instance.OpenInstantiated(FighterGO, FIGHTER_THUMBNAIL_CONFIG_ID, (int)_size.x, (int)_size.y, 15, 10, 30);

            FighterGO.GetComponent<FighterCityController>().ToogleLookAt(ObjectRenderer.Instance.Cam.transform);

            _callback.Invoke(FighterGO, _texture);
        });
    }

    /// <summary>
    /// Triggers the instantiation of the fighter, using its 'Visual' and 'City' prefabs.
    /// </summary>
    /// <param name="_fighter">The data to be used to instantiate the fighter.</param>
    /// <param name="_callback">A callback that will return the newly instantiate fighter.</param>
    public void InstantiateFighter(FighterData _fighter, Action<GameObject, bool> _callback)
    {
        RemoveItem();

        // The request id is kept so RemoveFighter can cancel a load still in progress. Clearing it
        // on completion means the later cancel is only for an empty id.
        fighterAsyncId = _fighter.id + "_DETAIL";

        // Every type other than a hero is loaded as an adventure fighter.
        bool _isAdventureFighter = true;
        if (_fighter.type == FighterTypes.HERO)
        {
            _isAdventureFighter = false;
        }

        FighterManager.Instance.InstantiateAsyncFighter(fighterAsyncId, _fighter, _isAdventureFighter, false, (go, y) =>
        {
            // A fighter that was shown before is destroyed when the new one arrives, so only one
            // preview object exists at a time. This callback always reports true as newly
            // instantiated.
            if (FighterGO != null)
            {
                Destroy(FighterGO);
            }

            FighterGO = go;
            FighterGO.name = _fighter.id;
            _callback(FighterGO, true);

            fighterAsyncId = string.Empty;
        }, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);
    }

    /// <summary>
    /// Removes the instantiated fighter.
    /// </summary>
    public void RemoveFighter()
    {
        // The pending load is cancelled before the object is destroyed, so a late callback does
        // not bring back a fighter after the window closes.
        FighterManager.Instance.RemoveAsyncRequest(fighterAsyncId);
        fighterAsyncId = string.Empty;

        if (FighterGO != null)
        {
            Destroy(FighterGO);
        }

        FighterGO = null;
    }

    /// <summary>
    /// Removes the instantiated item being show in the view.
    /// </summary>
    public void RemoveItem()
    {
        if (ItemGO != null)
        {
            // ItemGO is not set to null here. After Destroy, Unity's null check treats the
            // destroyed object as null.
            Destroy(ItemGO);
        }
    }

    /// <summary>
    /// Sets the current fighter being shown in the window.
    /// </summary>
    /// <param name="_fighter">The city fighter to be used.</param>
    public void SetCurrentFighter(CityFighter _fighter)
    {
        if (CurrentFighter != _fighter)
        {
            CurrentFighter = _fighter;
        }
    }

    /// <summary>
    /// Takes care of forcing the completion of all tasks that require manual completage when the window is being closed.
    /// </summary>
    /// <param name="_fighter">The city fighter related to the tasks.</param>
    private void CheckForEndedTasks(CityFighter _fighter)
    {
        // Only tasks waiting for manual completion are forced to completed; tasks in any other
        // state are left alone.
        List<Task<TaskTypes>> _fighterTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(_fighter, Status.WAITING_MANUAL_COMPLETE);

        foreach (Task<TaskTypes> _t in _fighterTasks)
        {
            _t.ChangeStatus(Status.COMPLETED);
        }
    }

    /// <summary>
    /// Does nothing if the object has no RebornButton.
    /// </summary>
    public void ToggleButton(GameObject _button, bool _toggle)
    {
        RebornButton _myButton = _button.GetComponent<RebornButton>();
        if (_myButton != null)
        {
            _myButton.interactable = _toggle;
        }
    }

    /// <summary>
    /// Callback for when the user clicks on the back button. It returns to the fighter view without the back button.
    /// </summary>
    /// <param name="_source">The object the user touched.</param>
    private void OnBackTouch(GameObject _source)
    {
        // The back button always returns to the fighter view, and the back button is hidden again
        // there.
        Fsm.ChangeState(fighterView, new Hashtable { { "ShowBackButton", false } });
    }
}
