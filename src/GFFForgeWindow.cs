/*
 * Runs a forge window as a four-state machine: pick a main weapon, pick secondary items to feed
 * into it, play the forge animation, then show the result. The main item comes from the city HUD's
 * main item window and enters SelectSecondaryItemsState under the key itemData. The secondary
 * picker hands its selection back as a list, and that list drives a cost and level preview on the
 * forge button. Pressing the button, directly or after buying the missing resources, passes a
 * Hashtable to ForgeState, which animates, forges through the Forge building and moves on to
 * ForgeResultState. The states share data through fields on the window (mainItemData,
 * secondaryItemsToForge, oldItemLevel, cachedBtns). Awake must build the state machine before Open
 * or Close run.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the UI references that every nested state reads through myOwner; the states themselves are
/// serialized fields, so their inspector data (particles, materials, timings) lives on this
/// component.
/// </summary>
public class GFFForgeWindow : GFFWindow
{
    // public events and delegates
    public delegate void OnOpenHandler();
    /// <summary>
    /// Raised by Open after forgeBuilding has been resolved and before the state machine is reset,
    /// so subscribers already see the building that was opened.
    /// </summary>
    public event OnOpenHandler OnOpen;

    // static const strings
    private const string FORGE_ACHIEVEMENT = "FORGE_ACHIEVEMENT";

    // private variables;
    private FSM fsm;

    // public and serialized variables
    public SelectMainItemState selectMainItemState;
    public SelectSecondaryItemsState selectSecondaryItemState;
    public ForgeState forgeState;
    public ForgeResultState forgeResultState;
    public GFFItemSlotBase mainItem;
    public RebornButton mainItemButton;
    /// <summary>
    /// Slots that show the chosen secondary items; OnForgedItemWindowClicked fills them by index,
    /// so there must be at least as many slots as items the secondary picker can return.
    /// </summary>
    public List<GFFItemSlotBase> forgedItems = new List<GFFItemSlotBase>();
    /// <summary>
    /// Current secondary selection. It is replaced by the list the picker returns, and its being
    /// empty decides whether SelectSecondaryItemsState starts a fresh layout or previews this
    /// selection again.
    /// </summary>
    public List<EquipableItemData> secondaryItemsToForge = new List<EquipableItemData>();
    /// <summary>
    /// Four fixed slot buttons; the states add and remove OnForgedItemClicked on all four together.
    /// </summary>
    public RebornButton forgedItem1Button;
    public RebornButton forgedItem2Button;
    public RebornButton forgedItem3Button;
    public RebornButton forgedItem4Button;
    /// <summary>
    /// Shows the forge cost; SetInitAppearance, SetInitState and SetForgeInfo each re-initialize it
    /// with new costs and a callback.
    /// </summary>
    public GFFMultiResourceButton forgeButton;
    public GameObject mainItemInfo;
    public GameObject nextLevelXpWordText;
    public GameObject plusExpToSumTxt;
    public GameObject expBarGameObject;
    public GameObject initialMessage;
    public GameObject selecSecondaryMessage;
    public Text nextLevelExperience;
    public Text actualLevelStat;
    public Text actualLevel;
    public Text currentExpNextLevelExp;
    public Text expToSum;
    public Text nextLevelStat;
    public Text nextLevel;
    public Text maxLevelReach;
    public Image typeOfWeapon;
    public Image separatorStats;
    public Image separatorLevel;
    public Image forgeIcon;
    public Slider expBar = null;
    public Slider expGainedBar = null;
    public AudioClip forgeSound;
    /// <summary>
    /// Draws experience: SetMainItemInfo gives it only the main item, SetForgeInfo gives it the
    /// secondary items as well.
    /// </summary>
    public GFFForgeExperienceBar experienceBar;
    /// <summary>
    /// With isTutorial set, the main item window receives tutorialMainItem when useTutorialMainItem
    /// is also set, and the first secondary picker receives tutorialSecondaryItems, after which
    /// isTutorial is cleared.
    /// </summary>
    public bool isTutorial = false;
    public bool useTutorialMainItem = false;
    public EquipableItemData tutorialMainItem;
    public EquipableItemData[] tutorialSecondaryItems;

    // protected variables and readonlys
    protected readonly string forgeButtonLocalization = "FORGE_BTN";

    /// <summary>
    /// Buttons disabled by BlockAllButtons, to be re-enabled and forgotten by RestoreButtons when
    /// the forge finishes.
    /// </summary>
    private List<RebornButton> cachedBtns = new List<RebornButton>();


    // serialized variables
    public Forge forgeBuilding;
    /// <summary>
    /// Main item being forged; SelectSecondaryItemsState writes it and every later state reads it.
    /// </summary>
    public EquipableItemData mainItemData;
    /// <summary>
    /// Forge level of the main weapon captured just before the building forges it; ForgeResultState
    /// compares against it to detect and count level gains.
    /// </summary>
    private int oldItemLevel;
    

    /// <summary>
    /// Creates the state machine and registers the four states after the base window setup; Open,
    /// Close and OpenFromBackButton all rely on fsm existing.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        fsm = FSM.CreateFSM(this);
        fsm.AddFSMState(new FSM.FSMState[]
        {
            selectMainItemState,
            selectSecondaryItemState,
            forgeState,
            forgeResultState
        });
    }

    /// <summary>
    /// Forwards a space press to ForgeState.Update, which replays the forge animation only while
    /// that state is active.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyDown("space"))
        {
            forgeState.Update();
        }

    }

    /// <summary>
    /// Returns to main item selection without touching the building or the HUD resource bar that
    /// Open set up.
    /// </summary>
    public void OpenFromBackButton()
    {

        fsm.ChangeState(selectMainItemState, null);
    }


    /// <summary>
    /// Resolves the Forge component from the building, notifies listeners, resets to main item
    /// selection and narrows the city HUD to gold and forgestone.
    /// </summary>
    public void Open(Building _building)
    {
        base.Open();

        forgeBuilding = _building.GetComponent<Forge>();

        if (OnOpen != null)
        {
            OnOpen();
        }


        fsm.ChangeState(selectMainItemState, null);

        CityHud.Instance.EnableSpecificResources(new ResourceTypes[] { ResourceTypes.GOLD, ResourceTypes.FORGESTONE});
    }


    /// <summary>
    /// Empties the slots and both selection grids, clears the picker's stored selection, restores
    /// the HUD resources that Open narrowed, and resets to main item selection so the next opening
    /// starts from the first step.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);

        CleanForgedItems();
        DeactivateForgedItems();
        CityHud.Instance.forgeSecondaryItemWindow.CleanGrid();
        CityHud.Instance.forgeSecondaryItemWindow.selectedItemsForged.Clear();
        CityHud.Instance.forgeMainItemWindow.CleanGrid();
        CityHud.Instance.RestoreResources();
        fsm.ChangeState(selectMainItemState, null);
    }

    /// <summary>
    /// Makes all four slot buttons unclickable and hides the cross on each slot;
    /// ActivateForgedItems is the matching step that turns them back on.
    /// </summary>
    public void DeactivateForgedItems()
    {
        forgedItem1Button.interactable = false;
        forgedItem2Button.interactable = false;
        forgedItem3Button.interactable = false;
        forgedItem4Button.interactable = false;

        for (int i = 0; i < forgedItems.Count; i++)
        {
            forgedItems[i].cross.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Empties each secondary slot and hides its content object.
    /// </summary>
    public void CleanForgedItems()
    {
        for (int i = 0; i < forgedItems.Count; i++)
        {
            forgedItems[i].CleanItem();
            forgedItems[i].content.SetActive(false);
        }
    }

    //metodos publicos
    public void BlockAllButtons()
    {
        // Disables every active RebornButton in the scene and remembers each one so that
        // RestoreButtons re-enables these same buttons; ForgeState calls this on entry to lock
        // input for the animation.
        RebornButton[] _buttons = FindObjectsOfType<RebornButton>();
        if (cachedBtns == null) cachedBtns = new List<RebornButton>();
        foreach (RebornButton _button in _buttons)
        {
            _button.interactable = false;
            cachedBtns.Add(_button);
        }
    }

    /// <summary>
    /// Re-enables each cached button that still exists (a destroyed Unity object compares equal to
    /// null) and then empties the cache.
    /// </summary>
    public void RestoreButtons()
    {
        if (cachedBtns != null && cachedBtns.Count > 0)
        {
            foreach (RebornButton _button in cachedBtns)
            {
                if (_button != null)
                {
                    _button.interactable = true;
                }
            }
            cachedBtns.Clear();
        }
    }

    /// <summary>
    /// Base for the nested states; Init casts the FSM owner to this window so each state reaches
    /// its fields through myOwner.
    /// </summary>
    public class CommonForgeState : FSM.FSMState
    {
        protected GFFForgeWindow myOwner;

        public override void Init()
        {
            base.Init();

            myOwner = owner as GFFForgeWindow;
        }
    }

    /// <summary>
    /// Starting state: resets the panel and waits for the main slot to be clicked, then hands the
    /// chosen item to SelectSecondaryItemsState.
    /// </summary>
    [System.Serializable]
    public class SelectMainItemState : CommonForgeState
    {
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Both subscriptions are removed again in Exit, so they are live only while this state
            // is current.
            myOwner.mainItemButton.OnClickEvent += OnMainItemClicked;
            CityHud.Instance.forgeMainItemWindow.OnClickMainItem += OnMainWindowItemClicked;

            SetInitAppearance();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            myOwner.mainItemButton.OnClickEvent -= OnMainItemClicked;
            CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= OnMainWindowItemClicked;
            
        }

        /// <summary>
        /// Resets the forge button to a zero gold cost and toggles it off, empties the main slot,
        /// and hides every level, experience and message widget except the initial prompt.
        /// </summary>
        public void SetInitAppearance()
        {
            GFFResourcesCollection[] costs = new GFFResourcesCollection[] { new GFFResourcesCollection(ResourceTypes.GOLD, 0) };

            myOwner.forgeButton.showWithZeroQuantity = false;
            // The callback already points at SelectSecondaryItemsState, so the same button later
            // forges the preview built in that state.
            myOwner.forgeButton.Initialize(costs, 0f, myOwner.selectSecondaryItemState.OnForgeButtonClicked, myOwner.forgeButtonLocalization);
            myOwner.forgeButton.Toggle(false);

            myOwner.forgeButton.gameObject.SetActive(true);
            myOwner.mainItem.CleanItem();
            myOwner.mainItemInfo.SetActive(false);
            myOwner.mainItemInfo.SetActive(true);
            myOwner.DeactivateForgedItems();
            myOwner.mainItemInfo.SetActive(false);
            myOwner.expBarGameObject.SetActive(false);
            myOwner.expBar.value = 0;
            myOwner.expGainedBar.value = 0;
            myOwner.currentExpNextLevelExp.text = "0/0";
            myOwner.maxLevelReach.gameObject.SetActive(false);
            myOwner.initialMessage.SetActive(true);
            myOwner.selecSecondaryMessage.gameObject.SetActive(false);
            myOwner.expToSum.gameObject.SetActive(false);
            myOwner.plusExpToSumTxt.SetActive(false);
        }

        //metodos de los delegates.
        public void OnMainItemClicked(GameObject _source)
        {
            // Collects the items now shown in the secondary slots and gives them to the main item
            // window, together with the forge's item list and fighters.
            EquipableItemData[] _forgedItems = new EquipableItemData[myOwner.forgedItems.Count];
            for (int i = 0; i < _forgedItems.Length; i++)
            {
                _forgedItems[i] = myOwner.forgedItems[i].Item;
            }

            // In the tutorial with a forced main item, tutorialMainItem is passed as an extra
            // argument.
            if (myOwner.isTutorial && myOwner.useTutorialMainItem)
            {
                CityHud.Instance.forgeMainItemWindow.Open(myOwner.forgeBuilding.GetItemListForForgeItems(true), myOwner, _forgedItems, myOwner.forgeBuilding.GetAllFighters(), myOwner.tutorialMainItem);
            }
            else
            {
                CityHud.Instance.forgeMainItemWindow.Open(myOwner.forgeBuilding.GetItemListForForgeItems(true), myOwner, _forgedItems, myOwner.forgeBuilding.GetAllFighters());
            }
            // Unsubscribes itself once the window is open, so further clicks do nothing until this
            // state is entered again.
            myOwner.mainItemButton.OnClickEvent -= OnMainItemClicked;
        }
        /// <summary>
        /// Passes the picked item under the key itemData, which SelectSecondaryItemsState.Enter
        /// requires before it does anything.
        /// </summary>
        public void OnMainWindowItemClicked(EquipableItemData _itemData)
        {
            ChangeState(myOwner.selectSecondaryItemState, new Hashtable()
            {
                {"itemData", _itemData }


            });
        }
    }

    /// <summary>
    /// Central state: shows the chosen main item, lets the player pick secondary items, previews
    /// cost and level gain, and starts the forge once payment is settled.
    /// </summary>
    [System.Serializable]
    public class SelectSecondaryItemsState : CommonForgeState
    {
        /// <summary>
        /// Message key for the buy-hard window shown when the forge button reports it was not paid.
        /// </summary>
        protected readonly string hardCoinNeededWhenForgeLocalization = "BUY_RESOURCES_TO_FORGE";
        /// <summary>
        /// Cost computed by the last SetForgeInfo call.
        /// </summary>
        public GFFResourcesCollection[] costForForge;
        /// <summary>
        /// Preview values for the level the secondary items would reach and the main stat at that
        /// level, both set in SetForgeInfo.
        /// </summary>
        private int nextWeaponLevel;
        private int nextWeaponStats;

        /// <summary>
        /// Without an itemData parameter the state is entered but nothing is subscribed or drawn.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            EquipableItemData itemData = null;

            if (!_parameters.ContainsKey("itemData"))
                return;

            itemData = (EquipableItemData)_parameters["itemData"];

            myOwner.mainItemButton.OnClickEvent += OnMainItemClicked;
            // Each handler is removed before it is added, so repeated entries
            // (OnMainWindowItemClicked calls Enter directly) leave a single subscription instead
            // of stacking them.
            CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= OnMainWindowItemClicked;
            CityHud.Instance.forgeMainItemWindow.OnClickMainItem += OnMainWindowItemClicked;
            CityHud.Instance.forgeSecondaryItemWindow.OnClickBackInForgedWindow -= OnForgedItemWindowClicked;
            CityHud.Instance.forgeSecondaryItemWindow.OnClickBackInForgedWindow += OnForgedItemWindowClicked;
            myOwner.mainItem.Initialize(itemData);
            myOwner.mainItemData = itemData;

            //validate if is max level
            if (myOwner.forgeBuilding.GetLevelFromWeapon(myOwner.mainItemData) == myOwner.forgeBuilding.GetMaxLevelFromWeapon(myOwner.mainItemData))
            {
                // A main item already at its maximum level gets the max-level layout and disabled
                // slots, and the method returns before ActivateForgedItems, so no secondary
                // selection can start.
                SetMaxLevelState();
                myOwner.DeactivateForgedItems();
                return;
            }

            //initializate forge info if is the first time.
            if (myOwner.secondaryItemsToForge.Count == 0) //Si la lista esta vacia.
            {
                // With no earlier selection, draw the zero-cost layout and then the main item's
                // current experience.
                SetInitState();
                SetMainItemInfo();
            }
            else
            {
                // A selection kept from before, for example after changing the main item, is
                // previewed again against the current main item.
                SetForgeInfo(myOwner.secondaryItemsToForge);
                myOwner.selecSecondaryMessage.gameObject.SetActive(false);
            }

            ActivateForgedItems();
        }

        /// <summary>
        /// Removes every handler this state may have added and clears both selection grids.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            //remuevo los eventos.
            myOwner.forgedItem1Button.OnClickEvent -= OnForgedItemClicked;
            myOwner.forgedItem2Button.OnClickEvent -= OnForgedItemClicked;
            myOwner.forgedItem3Button.OnClickEvent -= OnForgedItemClicked;
            myOwner.forgedItem4Button.OnClickEvent -= OnForgedItemClicked;
            myOwner.mainItemButton.OnClickEvent -= OnMainItemClicked;
            CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= OnMainWindowItemClicked;
            CityHud.Instance.forgeSecondaryItemWindow.OnClickBackInForgedWindow -= OnForgedItemWindowClicked;

            //cierro las ventanas.
            CityHud.Instance.forgeSecondaryItemWindow.CleanGrid();
            CityHud.Instance.forgeMainItemWindow.CleanGrid();
        }


        //delegates methods
        public void OnMainItemClicked(GameObject _source)
        {
            // Same as the main item click in SelectMainItemState, except that no tutorial item is
            // passed.
            EquipableItemData[] _forgedItems = new EquipableItemData[myOwner.forgedItems.Count];
            for (int i = 0; i < _forgedItems.Length; i++)
            {
                _forgedItems[i] = myOwner.forgedItems[i].Item;
            }

            CityHud.Instance.forgeMainItemWindow.Open(myOwner.forgeBuilding.GetItemListForForgeItems(true), myOwner, _forgedItems, myOwner.forgeBuilding.GetAllFighters());
            myOwner.mainItemButton.OnClickEvent -= OnMainItemClicked;
        }
        public void OnMainWindowItemClicked(EquipableItemData _itemData)
        {
            //Me fijo la data del item, por que es null si tiene que forjar con nada o si no selecciono un item a meter.
            if (_itemData != null)
            {
                // Calls Enter directly instead of changing state through the FSM, so Exit does not
                // run and the selection in secondaryItemsToForge is kept and previewed for the new
                // main item.
                myOwner.mainItemData = _itemData;

                Enter(new Hashtable()
            {
                {"itemData", _itemData }


            });
                CityHud.Instance.forgeMainItemWindow.CleanGrid();
            }
        }
        /// <summary>
        /// Opens the secondary picker for the main item, or shows the max-level error if the item's
        /// level equals its maximum; while the picker is open the four slot handlers are removed,
        /// and OnForgedItemWindowClicked adds them back when it closes.
        /// </summary>
        public void OnForgedItemClicked(GameObject _source)
        {
            if (myOwner.forgeBuilding.GetLevelFromWeapon(myOwner.mainItemData) == myOwner.forgeBuilding.GetMaxLevelFromWeapon(myOwner.mainItemData))
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FORGE_MAX_LEVEL"), false);
            }
            else
            {
                if (myOwner.isTutorial)
                {
                    // The tutorial's secondary items are offered only once; clearing the flag
                    // makes every later opening use the normal list.
                    myOwner.isTutorial = false;
                    CityHud.Instance.forgeSecondaryItemWindow.Open(myOwner.forgeBuilding.GetItemListForForgeItems(false), myOwner, myOwner.forgeBuilding.GetAllFighters(), myOwner.mainItemData, myOwner.tutorialSecondaryItems);
                }
                else
                {
                    CityHud.Instance.forgeSecondaryItemWindow.Open(myOwner.forgeBuilding.GetItemListForForgeItems(false), myOwner, myOwner.forgeBuilding.GetAllFighters(), myOwner.mainItemData);
                }
                myOwner.forgedItem1Button.OnClickEvent -= OnForgedItemClicked;
                myOwner.forgedItem2Button.OnClickEvent -= OnForgedItemClicked;
                myOwner.forgedItem3Button.OnClickEvent -= OnForgedItemClicked;
                myOwner.forgedItem4Button.OnClickEvent -= OnForgedItemClicked;
            }
        }
        /// <summary>
        /// Receives the picker's selection when it closes: stores the list, fills the slots in
        /// order and refreshes the preview, or shows the select-secondary prompt again when the
        /// list is empty.
        /// </summary>
        public void OnForgedItemWindowClicked(List<EquipableItemData> _forgedItems)
        {
            // Slot clicks were unbound when the picker opened; binding them here lets the player
            // reopen it.
            myOwner.forgedItem1Button.OnClickEvent += OnForgedItemClicked;
            myOwner.forgedItem2Button.OnClickEvent += OnForgedItemClicked;
            myOwner.forgedItem3Button.OnClickEvent += OnForgedItemClicked;
            myOwner.forgedItem4Button.OnClickEvent += OnForgedItemClicked;

            myOwner.CleanForgedItems();
            myOwner.secondaryItemsToForge = _forgedItems;       //Este array se tiene que usar en el OnForge.

            //Limpio y seteo los items forjados seleccionados.
            for (int i = 0; i < myOwner.forgedItems.Count; i++)
            {
                myOwner.forgedItems[i].CleanItem();
            }
            for (int i = 0; i < _forgedItems.Count; i++)
            {
                myOwner.forgedItems[i].Initialize(_forgedItems[i]);
                SetForgeInfo(_forgedItems);
            }

            // With nothing selected, the gained-experience text is hidden and the prompt asking
            // for secondary items comes back.
            if (_forgedItems.Count == 0)
            {
                myOwner.CleanForgedItems();
                myOwner.expToSum.gameObject.SetActive(false);
                myOwner.plusExpToSumTxt.SetActive(false);
                CityHud.Instance.forgeSecondaryItemWindow.CleanGrid();
                myOwner.selecSecondaryMessage.gameObject.SetActive(true);

            }
            else
            {
                //Mostrar cosas.
                myOwner.expToSum.gameObject.SetActive(true);
                myOwner.plusExpToSumTxt.SetActive(true);
                myOwner.selecSecondaryMessage.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// When _payed is false, the cost is recomputed and the missing amounts go to the buy-hard
        /// window, whose answer arrives in OnHardCoinWindowClick; when it is true, the forge starts
        /// with no hard currency spent.
        /// </summary>
        public void OnForgeButtonClicked(bool _payed)
        {
            if (!_payed)
            {
                GFFResourcesCollection[] cost = myOwner.forgeBuilding.GetCostToForgeWeapon(myOwner.mainItemData, myOwner.secondaryItemsToForge);
                ResourcesCollection<ResourceTypes>[] resourcesDiff = GFFResourcesManager.Instance.GetResourcesDiff(cost);

                GFFBuyHardWindow.Instance.Open(hardCoinNeededWhenForgeLocalization, OnHardCoinWindowClick, null, resourcesDiff);
            }
            else
            {
                GFFResourcesCollection[] cost = myOwner.forgeBuilding.GetCostToForgeWeapon(myOwner.mainItemData, myOwner.secondaryItemsToForge);
                int secondItemsUsed = myOwner.secondaryItemsToForge.Count;
                int secondaryItemsAvailable = CityHud.Instance.forgeSecondaryItemWindow.avaibleWeapons;
                EquipableItemPrefab currentItemInfoPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(myOwner.mainItemData.objPath);

                // Reports the forge as opened before the state change; ForgeState later reports
                // START and COMPLETE for the same forge with the same counts.
                EventTracker.Instance.ForgeWeapon(EventTracker.ProcessStatus.OPEN, cost, 0, myOwner.mainItemData, currentItemInfoPrefab, secondItemsUsed, secondaryItemsAvailable);

                // The secondary list is copied, so a later change to secondaryItemsToForge cannot
                // change the items being forged.
                ChangeState(myOwner.forgeState, new Hashtable()
                {
                    {"mainItem", myOwner.mainItemData },
                    {"secondaryItems", new List<EquipableItemData>(myOwner.secondaryItemsToForge) },
                    {"secondaryItemsAvailable", secondaryItemsAvailable},
                    {"cost", cost},
                    {"hardCost", 0}
                });
            }
        }
        /// <summary>
        /// Continues only after a successful purchase, starting the forge with the button's current
        /// costs and the hard currency total read from the buy-hard window, in the same parameter
        /// layout OnForgeButtonClicked uses.
        /// </summary>
        public void OnHardCoinWindowClick(bool _payed)
        {
            if (_payed)
            {
                GFFResourcesCollection[] cost = myOwner.forgeButton.Costs;
                int secondaryItemsUsed = myOwner.secondaryItemsToForge.Count;
                int secondaryItemsAvailable = CityHud.Instance.forgeSecondaryItemWindow.avaibleWeapons;
                List<EquipableItemData> secondaryItemsToForge = new List<EquipableItemData>(myOwner.secondaryItemsToForge);
                EquipableItemPrefab currentItemInfoPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(myOwner.mainItemData.objPath);
                int totalHardCost = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;

                EventTracker.Instance.ForgeWeapon(EventTracker.ProcessStatus.OPEN, cost, totalHardCost, myOwner.mainItemData, currentItemInfoPrefab, secondaryItemsUsed, secondaryItemsAvailable);

                ChangeState(myOwner.forgeState, new Hashtable()
                {
                    {"mainItem", myOwner.mainItemData },
                    {"secondaryItems", secondaryItemsToForge },
                    {"secondaryItemsAvailable", secondaryItemsAvailable},
                    {"cost", cost},
                    {"hardCost", totalHardCost}

                });
            }
        }


        //Txt methods 

        public void ActivateForgedItems()
        {
            // Enables the four slot buttons. Only when nothing is selected yet are the slots
            // emptied and given their cross and the click handler bound, with each handler removed
            // first so every button keeps one subscription.
            myOwner.forgedItem1Button.interactable = true;
            myOwner.forgedItem2Button.interactable = true;
            myOwner.forgedItem3Button.interactable = true;
            myOwner.forgedItem4Button.interactable = true;


            if (myOwner.secondaryItemsToForge.Count == 0)
            {
                for (int i = 0; i < myOwner.forgedItems.Count; i++)
                {
                    myOwner.forgedItems[i].CleanItem();
                    myOwner.forgedItems[i].cross.gameObject.SetActive(true);
                }
                myOwner.forgedItem1Button.OnClickEvent -= OnForgedItemClicked;
                myOwner.forgedItem2Button.OnClickEvent -= OnForgedItemClicked;
                myOwner.forgedItem3Button.OnClickEvent -= OnForgedItemClicked;
                myOwner.forgedItem4Button.OnClickEvent -= OnForgedItemClicked;

                myOwner.forgedItem1Button.OnClickEvent += OnForgedItemClicked; ;
                myOwner.forgedItem2Button.OnClickEvent += OnForgedItemClicked; ;
                myOwner.forgedItem3Button.OnClickEvent += OnForgedItemClicked; ;
                myOwner.forgedItem4Button.OnClickEvent += OnForgedItemClicked; ;
            }
        }

        /// <summary>
        /// Layout for a main item with no secondary items: zero gold cost on the forge button,
        /// toggled off, empty experience bar and a 0/0 counter. Enter calls SetMainItemInfo right
        /// after, which hides the info panel again and shows the select-secondary prompt.
        /// </summary>
        public void SetInitState()
        {
            GFFResourcesCollection[] costs = new GFFResourcesCollection[] { new GFFResourcesCollection(ResourceTypes.GOLD, 0) };


            myOwner.forgeButton.Initialize(costs, 0f, myOwner.selectSecondaryItemState.OnForgeButtonClicked, myOwner.forgeButtonLocalization);
            myOwner.forgeButton.Toggle(false);

            myOwner.forgeButton.gameObject.SetActive(true);


            myOwner.mainItemInfo.SetActive(true);
            myOwner.expBarGameObject.SetActive(true);
            myOwner.expToSum.gameObject.SetActive(false);
            myOwner.plusExpToSumTxt.SetActive(false);

            myOwner.expBar.value = 0;
            myOwner.expGainedBar.value = 0;
            myOwner.currentExpNextLevelExp.gameObject.SetActive(true);
            myOwner.currentExpNextLevelExp.text = "0/0";
            myOwner.maxLevelReach.gameObject.SetActive(false);
            myOwner.initialMessage.SetActive(false);
        }

        /// <summary>
        /// Empties the secondary slots and hides the forge button, the info panel, the experience
        /// widgets and both prompts, leaving only the max-level label.
        /// </summary>
        public void SetMaxLevelState()
        {
            for (int i = 0; i < myOwner.forgedItems.Count; i++)
            {
                myOwner.forgedItems[i].CleanItem();
            }

            myOwner.mainItemInfo.SetActive(false);
            myOwner.forgeButton.gameObject.SetActive(false);
            myOwner.maxLevelReach.gameObject.SetActive(true);
            myOwner.expToSum.gameObject.SetActive(false);
            myOwner.plusExpToSumTxt.SetActive(false);
            myOwner.expBarGameObject.SetActive(false);
            myOwner.currentExpNextLevelExp.gameObject.SetActive(false);
            myOwner.initialMessage.SetActive(false);
            myOwner.selecSecondaryMessage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the main item's current experience and the prompt asking for secondary items, or
        /// switches to the max-level layout when the item's level equals its maximum.
        /// </summary>
        public void SetMainItemInfo()
        {
            if (myOwner.forgeBuilding.GetLevelFromWeapon(myOwner.mainItemData) == myOwner.forgeBuilding.GetMaxLevelFromWeapon(myOwner.mainItemData))
            {
                SetMaxLevelState();
            }
            else
            {
                myOwner.maxLevelReach.gameObject.SetActive(false);
                myOwner.mainItemInfo.SetActive(false);
                myOwner.nextLevelExperience.gameObject.SetActive(true);
                myOwner.experienceBar.Initialize(myOwner.mainItemData, myOwner.forgeBuilding.forgeWeaponsScriptable);
                myOwner.initialMessage.SetActive(false);
                myOwner.selecSecondaryMessage.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Builds the forge preview for the main item and a secondary list: cost on the forge
        /// button, the experience the secondary items add, the level that experience reaches and
        /// the main stat at that level.
        /// </summary>
        public void SetForgeInfo(List<EquipableItemData> _forgedItems)
        {
            // The cost depends on both the main item and the secondary items chosen.
            costForForge = myOwner.forgeBuilding.GetCostToForgeWeapon(myOwner.mainItemData, _forgedItems);

            myOwner.forgeButton.showWithZeroQuantity = false;
            myOwner.forgeButton.Initialize(costForForge, 0f, OnForgeButtonClicked, myOwner.forgeButtonLocalization);
            myOwner.forgeButton.gameObject.SetActive(true);
            myOwner.forgeButton.Toggle(true);

            myOwner.maxLevelReach.gameObject.SetActive(false);

            // Example: if the secondary items give a level 3 weapon enough experience that
            // GetNewLevelFromExp returns 5, the rows below show level 3 to 5 and the main stat now
            // and at level 5.
            int experienceGained = myOwner.forgeBuilding.forgeWeaponsScriptable.GetExpToSumFromWeapon(_forgedItems, myOwner.mainItemData);
            nextWeaponLevel = myOwner.forgeBuilding.GetNewLevelFromExp(experienceGained, myOwner.mainItemData);
            int currentLevel = myOwner.forgeBuilding.GetLevelFromWeapon(myOwner.mainItemData);
            EquipableItemPrefab itemInfoPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(myOwner.mainItemData.objPath);
            FighterStatModifierSO.SerializableFighterStatModifier mainStatInfo = itemInfoPrefab.equipmentInfo.GetMainStat();
            // The icon for the weapon's main stat comes from its equipment prefab.
            myOwner.typeOfWeapon.sprite = mainStatInfo.statModifier.fighterStat.sprite;

            // The level and stat rows appear only when the preview raises the level; experience
            // that stays within the current level only moves the bar.
            if (nextWeaponLevel > currentLevel)
            {
                myOwner.mainItemInfo.SetActive(true);

                myOwner.actualLevelStat.text = myOwner.forgeBuilding.GetMainStatFromWeapon(myOwner.mainItemData).ToString();
                myOwner.nextLevelStat.gameObject.SetActive(true);
                myOwner.separatorStats.gameObject.SetActive(true);
                nextWeaponStats = myOwner.forgeBuilding.GetNewStatsFromLevel(nextWeaponLevel, myOwner.mainItemData);
                myOwner.nextLevelStat.text = nextWeaponStats.ToString();

                myOwner.actualLevel.text = myOwner.forgeBuilding.GetLevelFromWeapon(myOwner.mainItemData).ToString();
                myOwner.nextLevel.gameObject.SetActive(true);
                myOwner.separatorLevel.gameObject.SetActive(true);
                myOwner.nextLevel.text = nextWeaponLevel.ToString();
            }
            else
            {
                myOwner.mainItemInfo.SetActive(false);
            }

            // The bar gets the secondary items as well, so it can draw current and gained
            // experience together.
            myOwner.experienceBar.Initialize(myOwner.mainItemData, _forgedItems, myOwner.forgeBuilding.forgeWeaponsScriptable, true);
        }
    }

    /// <summary>
    /// Plays the forge animation for the items it is given, keeps other buttons blocked meanwhile,
    /// then forges and moves to ForgeResultState.
    /// </summary>
    [System.Serializable]
    public class ForgeState : CommonForgeState
    {
        /// <summary>
        /// Overlay images whose materials have _AlphaCut tweened from 1 to 0 and whose colours then
        /// fade out during the animation.
        /// </summary>
        public Image mainFilled;
        public ParticleSystem mainParticles;
        public List<Image> secondaryFilled = new List<Image>();
        public List<ParticleSystem> secondaryParticles = new List<ParticleSystem>();
        public List<ParticleSystem> secondaryParticlesArrow = new List<ParticleSystem>();
        public int numberOfSecondary = 3;
        public Material secondaryMaterial;
        public Material mainMaterial;
        /// <summary>
        /// Length in seconds of the secondary _AlphaCut tween.
        /// </summary>
        public float secondsToSecondaryFilled;
        public float secondsToMainFilled;
        /// <summary>
        /// Delay added to the fade of the first secondary overlay.
        /// </summary>
        public float delayMainFilled;
        public float percentageOfSecondaryParticlesToStartSequence;
        /// <summary>
        /// Fraction of the main particles' start lifetime to wait after the fades before forging;
        /// for example 0.5 with a 2-second lifetime waits 1 second.
        /// </summary>
        public float percentageOfMainParticlesToStartSequence;
        /// <summary>
        /// Length in seconds of the colour fade on the main overlay and on each secondary overlay.
        /// </summary>
        public float secondsToAlphaMain;
        /// <summary>
        /// Fraction of the first arrow particle system's start lifetime to wait between starting
        /// the arrows and starting the main effect.
        /// </summary>
        public float percentageOfArrowParticles;

        /// <summary>
        /// Copied from the Enter parameters and reused by Forge and by the analytics calls.
        /// </summary>
        private EquipableItemData mainWeapon;
        private List<EquipableItemData> secondaryWeapons = new List<EquipableItemData>();
        private GFFResourcesCollection[] cost;
        private int hardCost = 0;
        private int secondaryItemsUsed;
        private int secondaryItemsAvailable;
        /// <summary>
        /// True between Enter and Exit; Update replays the animation on space only while it is set.
        /// </summary>
        private bool isActive = false;
        /// <summary>
        /// Sequence now running; it is killed before a replay creates a new one.
        /// </summary>
        private Sequence forgeSequence;

        public EquipableItemPrefab itemInfoPrefab;
        

        /// <summary>
        /// Space replays the whole animation only while this state is active.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (isActive && Input.GetKeyDown("space"))
            {
                AnimationEnter();
            }
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            //get the object prefab for the GameMetrics
            itemInfoPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(myOwner.mainItemData.objPath);

            if (!_parameters.ContainsKey("secondaryItems") && !_parameters.ContainsKey("mainItem"))
                return;

            // Input stays blocked for the whole animation; Forge releases it.
            isActive = true;
            myOwner.BlockAllButtons();

            mainWeapon = (EquipableItemData)_parameters["mainItem"];
            secondaryWeapons = (List<EquipableItemData>)_parameters["secondaryItems"];
            cost = (GFFResourcesCollection[])_parameters["cost"];
            hardCost = (int)_parameters["hardCost"];
            secondaryItemsUsed = secondaryWeapons.Count;
            secondaryItemsAvailable = (int)_parameters["secondaryItemsAvailable"];


            // Reports START with the values received from SelectSecondaryItemsState.
            EventTracker.Instance.ForgeWeapon(EventTracker.ProcessStatus.START, cost, hardCost, myOwner.mainItemData, itemInfoPrefab, secondaryItemsUsed, secondaryItemsAvailable);

            AnimationEnter();
        }

        /// <summary>
        /// Hides every overlay and sets both materials' _AlphaCut back to 1.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            isActive = false;

            //pongo en "falso" los items.
            for (int i = 0; i < secondaryFilled.Count; i++)
            {
                secondaryFilled[i].gameObject.SetActive(false);
            }
            mainFilled.gameObject.SetActive(false);

            secondaryMaterial.SetFloat("_AlphaCut", 1);
            mainMaterial.SetFloat("_AlphaCut", 1);
        }

        /// <summary>
        /// Plays the forge sound, disables closing and makes the overlays opaque, then runs the
        /// sequence: secondary _AlphaCut tween, arrow particles, a wait, main particles with the
        /// main _AlphaCut tween and all fades together, a final wait, then closing is re-enabled
        /// and Forge runs.
        /// </summary>
        public void AnimationEnter()
        {
            //Sound of forge animation START
            SoundManager.Instance.Play2DSound(myOwner.forgeSound, SoundManager.SoundMangerAudiomixers.FX);

            myOwner.closeIfBackgroundIsClicked = false;
            myOwner.closeButton.interactable = false;
            // Only as many secondary overlays and particle systems are started as items were used,
            // so secondaryParticles and secondaryFilled need at least that many entries; with two
            // items, indices 0 and 1 play.
            int numberOfSecondary = secondaryWeapons.Count;

            secondaryMaterial.SetFloat("_AlphaCut", 1);
            mainMaterial.SetFloat("_AlphaCut", 1);

            //Seteo los materiales en alpha desde un principio.
            mainFilled.color = new Color(mainFilled.color.r, mainFilled.color.g, mainFilled.color.b, 1);
            mainFilled.material = mainMaterial;
            mainFilled.gameObject.SetActive(true);

            //seteo todas las alphas en 1 y cambio los materiales.
            for (int i = 0; i < numberOfSecondary; i++)
            {
                secondaryParticles[i].Play();
                secondaryFilled[i].material = secondaryMaterial;
                secondaryFilled[i].color = new Color(secondaryFilled[i].color.r, secondaryFilled[i].color.g, secondaryFilled[i].color.b, 1);
                secondaryFilled[i].gameObject.SetActive(true);
            }

            // Killing any earlier sequence first stops two sequences from driving the same
            // materials and colours at once.
            if (forgeSequence != null) forgeSequence.Kill();
            forgeSequence = DOTween.Sequence();

            Tween secondarySequence = secondaryMaterial.DOFloat(0, "_AlphaCut", secondsToSecondaryFilled);
            Tween mainSequence = mainMaterial.DOFloat(0, "_AlphaCut", secondsToMainFilled);
            Tween alphaMainSequence = DOTween.ToAlpha(() => mainFilled.color, x => mainFilled.color = x, 0, secondsToAlphaMain);
            Tween alphaSecondary0Sequence = DOTween.ToAlpha(() => secondaryFilled[0].color, x => secondaryFilled[0].color = x, 0, secondsToAlphaMain);
            Tween alphaSecondary1Sequence = DOTween.ToAlpha(() => secondaryFilled[1].color, x => secondaryFilled[1].color = x, 0, secondsToAlphaMain);
            Tween alphaSecondary2Sequence = DOTween.ToAlpha(() => secondaryFilled[2].color, x => secondaryFilled[2].color = x, 0, secondsToAlphaMain);
            Tween alphaSecondary3Sequence = DOTween.ToAlpha(() => secondaryFilled[3].color, x => secondaryFilled[3].color = x, 0, secondsToAlphaMain);

            forgeSequence.Append(secondarySequence);
            forgeSequence.AppendCallback(StartArrowParticles);
            // Example: a start lifetime of 1.2 seconds and percentageOfArrowParticles of 0.5 wait
            // 0.6 seconds before the main particles start.
            forgeSequence.AppendInterval(secondaryParticlesArrow[0].main.startLifetime.constant * percentageOfArrowParticles);
            forgeSequence.AppendCallback(StartMainParticles);
            // Join places each tween at the position of the last appended step, so the main
            // _AlphaCut tween and all fades start together right after the main particles.
            forgeSequence.Join(mainSequence);
            forgeSequence.Join(alphaSecondary0Sequence.SetDelay(delayMainFilled));
            forgeSequence.Join(alphaSecondary1Sequence);
            forgeSequence.Join(alphaSecondary2Sequence);
            forgeSequence.Join(alphaSecondary3Sequence);
            forgeSequence.Join(alphaMainSequence);
            forgeSequence.AppendInterval(mainParticles.main.startLifetime.constant * percentageOfMainParticlesToStartSequence);
            // Closing is re-enabled only at the very end, just before the forge is applied.
            forgeSequence.AppendCallback(() =>
            {
                myOwner.closeIfBackgroundIsClicked = true;
                myOwner.closeButton.interactable = true;
                Forge();
            });
        }

        public void StartMainParticles()
        {
            mainParticles.Play();
        }
        public void StartArrowParticles()
        {
            for (int i = 0; i < secondaryParticlesArrow.Count; i++)
            {
                secondaryParticlesArrow[i].Play();
            }
        }

        /// <summary>
        /// Reports COMPLETE, applies the forge through the building, clears the secondary picker's
        /// selection, re-enables the blocked buttons and passes the main and secondary items to
        /// ForgeResultState.
        /// </summary>
        public void Forge()
        {
            //GameMetric FORGE COMPLETE
            EventTracker.Instance.ForgeWeapon(EventTracker.ProcessStatus.COMPLETE, cost, hardCost, myOwner.mainItemData, itemInfoPrefab, secondaryItemsUsed, secondaryItemsAvailable);

            // Read before ForgeWeapon runs, so ForgeResultState can compare it with the level
            // afterwards.
            myOwner.oldItemLevel = mainWeapon.GetForgeLevel();

            myOwner.forgeBuilding.ForgeWeapon(mainWeapon, secondaryWeapons);

            CityHud.Instance.forgeSecondaryItemWindow.CleanGrid();
            CityHud.Instance.forgeSecondaryItemWindow.selectedItemsForged.Clear();
            myOwner.RestoreButtons();

            ChangeState(myOwner.forgeResultState, new Hashtable()
            {
                {"mainItem", myOwner.mainItemData },
                {"secondaryItems", secondaryWeapons }
            });
        }
    }

    /// <summary>
    /// Short-lived state: it goes straight back to SelectSecondaryItemsState with the forged item
    /// and, if the forge level changed, records the gain and opens the item detail window.
    /// </summary>
    [System.Serializable]
    public class ForgeResultState : CommonForgeState
    {
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (!_parameters.ContainsKey("secondaryItems") && !_parameters.ContainsKey("mainItem"))
                return;

            EquipableItemData itemData = (EquipableItemData)_parameters["mainItem"];

            // Going back to the secondary state redraws the panel for the forged item before the
            // achievement and the detail window are handled.
            ChangeState(myOwner.selectSecondaryItemState, new Hashtable()
            {
                {"itemData", itemData }
            });

            if (itemData.GetForgeLevel() != myOwner.oldItemLevel)
            {
                List<EquipableItemData> usedConsumables = (List<EquipableItemData>)_parameters["secondaryItems"];
                // Example: a weapon going from level 2 to level 4 adds 2 to the achievement.
                AchievementsManager.Instance.IncreaseValue(FORGE_ACHIEVEMENT, itemData.GetForgeLevel() - myOwner.oldItemLevel);
                CityHud.Instance.itemDetailInfoWindow.Open(itemData,myOwner.oldItemLevel, usedConsumables);
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }
    }
}
