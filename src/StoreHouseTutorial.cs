/*
 * Guides the player through opening the storehouse and using a consumable from it. Init starts the
 * tutorial when the storehouse exists with no active upgrade. Otherwise it listens for completed
 * tasks, so a finished storehouse upgrade starts it, waiting first for an open level-up window to
 * close. StartTutorial grants one item from defaultItemPrefabIfEmpty, caches the storehouse and
 * drops the task listener. The stages move the camera and an arrow to the building, point at its
 * special button, wait for the storehouse window, point at the granted item's use button and wait
 * for a booster to activate. The upgrade button stays disabled from stage 0 until stage 5.
 */
using UnityEngine;
using Reborn.TaskManaging;

public class StoreHouseTutorial : CityTutorial
{
    public Storehouse storehouse;
    /// <summary>
    /// The building that every stage works on; the public storehouse field is set only in
    /// HandleLevelUpOnClosed.
    /// </summary>
    private Storehouse cachedStoreHouse;
    /// <summary>
    /// Its infoPrefabPath sets both the item granted on start and the slot that stage 4 searches
    /// for.
    /// </summary>
    public ConsumableItemPrefab defaultItemPrefabIfEmpty;
    /// <summary>
    /// Together with levelUpWindowOpened, carries state from OnBuildingCompleted to
    /// HandleLevelUpOnClosed when the level-up window delays handling.
    /// </summary>
    private Task<TaskTypes> task;
    private bool levelUpWindowOpened;
    public int buildingConstructionTab = 1;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (consumed == false)
        {
            // Removing before any add keeps a repeated Init from registering the handler twice,
            // since removing an absent C# delegate does nothing.
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingCompleted;
            cachedStoreHouse = (Storehouse)CityManager.Instance.FindBuilding(UniqueBuildingTypes.STOREHOUSE);
            if (cachedStoreHouse != null)
            {
                if (cachedStoreHouse.IsUpgradeActive() == false)
                {
                    StartTutorial(false);
                }
                else
                {
                    TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingCompleted;
                }
            }
            else
                TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingCompleted;
        }
    }
   

    public override void StartTutorial(bool _skipQueue = false)
    {
        base.StartTutorial(_skipQueue);

        // Adds one consumable built from that prefab's path on every start, which stage 4 later
        // finds by the same path.
        GameFSM.gameData.AddConsumableItem(new ConsumableItemData(defaultItemPrefabIfEmpty.infoPrefabPath), true);
        cachedStoreHouse = (Storehouse)CityManager.Instance.FindBuilding(UniqueBuildingTypes.STOREHOUSE);
        // Once the tutorial has started, completed tasks no longer start it again.
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingCompleted;
    }
    
    protected override void UpdateStages()
    {
        int stage = CurrentStage;

        switch (stage)
        {
            case 0:

                CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = false;
                GFFWindow.CloseAll();
                ShowDialog(0);
                break;
            case 1:

                CameraBehaviour.Instance.GoTo(cachedStoreHouse.transform.position, 0.5f, false, 1);
                GameFSM.tutorialHelper.ShowArrow3D(cachedStoreHouse.gameObject, this, 2.0f);
                cachedStoreHouse.onSelectBuilding += OnSelectedBuildingHandler;
                break;
            case 2:
                GameFSM.tutorialHelper.exception = null;
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75);
                CityHud.Instance.storehouseWindow.OnStorehouseWindowOpen += HandleOpenWindows;
                break;
            case 3:
                ShowDialog(1);
                break;
            case 4:

                GFFSlotUI slot = null;
                // Finds the slot whose item path equals the granted item's path; if none matches,
                // slot stays null and the arrow line below throws.
                foreach (GFFSlotUI s in CityHud.Instance.storehouseWindow.slots)
                {
                    if (s.GetComponent<GFFConsumableStorehouseSlotBase>().Item.objPath == defaultItemPrefabIfEmpty.infoPrefabPath)
                    {
                        slot = s;
                        break;
                    }
                }

                GameFSM.tutorialHelper.ShowArrowUI(slot.GetComponent<GFFConsumableStorehouseSlotBase>().useButton, this, 0);
                BoosterManager.OnBoosterActive += HandleOnBoosterActive;
                break;
            case 5:
                CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = true;
                CityHud.Instance.storehouseWindow.Close(false);
                EndTutorialModule(false);
                break;

        }
    }

    /// <summary>
    /// Scans every consumable returned by GetAllItems(false) and returns true at the first whose
    /// definition type is BOOSTER; an empty inventory gives false.
    /// </summary>
    protected bool CheckIfAnyBoosterAvailable()
    {
        bool boosterAvailable = false;
        System.Collections.Generic.List<ConsumableItemData> containerConsumables = null;
        containerConsumables = GameFSM.gameData.inventoryConsumable.GetAllItems(false);
        
        foreach(ConsumableItemData item in containerConsumables)
        {
            if (GFFConsumableItemManager.Instance.GetItemPrefabObjectData(item.objPath).GetConsumableItemDefinition().type == ConsumableType.BOOSTER)
            {
                boosterAvailable = true;
                break;
            }
        }
        return boosterAvailable;
    }

    void OnBuildingCompleted(Task<TaskTypes> _task)
    {
        task = _task;
        // A level-up window that is open and not closing defers handling to its OnClose; one
        // already closing is handled as closed.
        if (CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing)
        {
            levelUpWindowOpened = true;
            CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
        }
        else
        {
            HandleLevelUpOnClosed();
        }
    }

    void HandleLevelUpOnClosed()
    {
        // Unsubscribes only when OnBuildingCompleted had subscribed, matching the branch that
        // added the handler.
        if (levelUpWindowOpened == true)
        {
            CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
        }

        // Only UPGRADE tasks whose target is a Building with original prefab name "Storehouse"
        // start the tutorial; any other completed task is ignored.
        if (task.type == TaskTypes.UPGRADE)
        {
            Building building = task.GetTarget() as Building;
            if (building != null && building.GetOriginalPrefabName() == "Storehouse")
            {
                storehouse = (Storehouse)CityManager.Instance.FindBuilding(UniqueBuildingTypes.STOREHOUSE);
                StartTutorial(false);
            }
        }
    }

    protected void OnSelectedBuildingHandler(Building _source, bool _isSeleceted)
    {
        cachedStoreHouse.onSelectBuilding -= OnSelectedBuildingHandler;
        // The selection flag is not checked, so any selection event from the storehouse ends the
        // arrow and resumes.
        GameFSM.tutorialHelper.EndArrowAndResume(this);
    }

    protected void HandleOnBoosterActive(BoosterType type)
    {
        BoosterManager.OnBoosterActive -= HandleOnBoosterActive;
        // Any booster type activating counts, not just the granted item.
        GameFSM.tutorialHelper.EndArrowAndResume(this);
    }


    protected void HandleOpenWindows()
    {
        CityHud.Instance.storehouseWindow.OnStorehouseWindowOpen -= HandleOpenWindows;
        GameFSM.tutorialHelper.EndArrowAndResume(null);
    }

}
