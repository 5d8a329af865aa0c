/*
 * Runs a staged city tutorial that teaches the player to equip a weapon on a non-hero fighter.
 * Init scans the armory for the first item whose prefab fits a left or right weapon slot and that
 * some non-hero fighter can equip. It caches that item, that fighter and the gladiator residence,
 * then starts the tutorial. UpdateStages then goes from stage 0 to stage 8: a dialog, then arrows
 * on the residence, its special button, the fighter's entry, the matching weapon slot and the item
 * in the overlay, then a closing dialog and the end. Building selection events are checked one
 * frame late, and a deselection sends the flow back to stage 1.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GearEquipTutorial : CityTutorial
{
    #region Variables
    /// <summary>
    /// These three fields are set together in Init only when a match is found, and every later
    /// stage reads them; if no match exists they stay null and the tutorial is not started.
    /// </summary>
    private Building cachedResidence;
    private EquipableItemPrefab cachedItem;
    private FighterData cachedFighter;
	#endregion

	#region Functions
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);
        
        // Cleared before the scan so that the later null check on cachedItem reflects only this
        // call's search.
        cachedResidence = null;
        cachedItem = null;
        cachedFighter = null;

        List<EquipableItemData> weapons = GameFSM.gameData.armory.GetAllItems();

        // If the tutorial is already consumed or the armory is empty, nothing is cached and the
        // tutorial stays unstarted.
        if (!consumed && weapons.Count > 0)
        {
            foreach (EquipableItemData weapon in weapons)
            {
                EquipableItemPrefab eip = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(weapon.objPath);

                if (eip.equipmentInfo.slotType == SlotType.LeftWeapon || eip.equipmentInfo.slotType == SlotType.RightWeapon)
                {
                    foreach (FighterData fd in GameFSM.gameData.fighters)
                    {
                        // Heroes are passed over; the first non-hero in the fighters list whose
                        // CanEquip accepts the item is chosen.
                        if (fd.type != FighterTypes.HERO && fd.CanEquip(eip))
                        {
                            cachedResidence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
                            cachedItem = eip;
                            cachedFighter = fd;

                            StartTutorial(false);

                            break;
                        }
                    }

                    // The inner break leaves only the fighter loop; this check also stops the
                    // armory loop, so StartTutorial runs at most once per Init.
                    if (cachedItem != null)
                    {
                        break;
                    }
                }
            }
        }
    }
    #endregion

    #region Virtual Functions
    protected override void UpdateStages()
    {
        int state = CurrentStage;

        switch (state)
        {
            case 0:
                {
                    GFFWindow.CloseAll();

                    ShowDialog();
                }
                break;
            case 1:
                {
                    RaiseEvent(1);

                    // ResetToSafeState also lands here, so this stage moves the camera again and
                    // re-attaches the selection handler that the reset removed.
                    CameraBehaviour.Instance.GoTo(cachedResidence.transform.position, 0.5f);

                    GameFSM.tutorialHelper.ShowArrow3D(cachedResidence.gameObject, this);

                    cachedResidence.onSelectBuilding += SelectedBuildingHandler;
                }
                break;
            case 2:
                {
                    RaiseEvent(2);

                    GameFSM.tutorialHelper.exception = null;
                    // The flow moves on from this stage when the fighters window finishes
                    // initializing and calls Resume.
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75.0f);

                    CityHud.Instance.userFightersWindow.OnInitialize += Resume;
                }
                break;
            case 3:
                {
                    RaiseEvent(3);

                    // Detached here so that deselecting the residence after the fighters window
                    // has opened no longer sends the flow back to stage 1.
                    cachedResidence.onSelectBuilding -= SelectedBuildingHandler;
                }
                break;
            case 4:
                {
                    // Removing Resume stops later openings of the fighters window from advancing
                    // the tutorial again.
                    CityHud.Instance.userFightersWindow.OnInitialize -= Resume;

                    List<AvailableGladiatorInfo> infoList = CityHud.Instance.userFightersWindow.gladiatorsInfoArray;

                    if (infoList.Count > 0)
                    {
                        foreach (AvailableGladiatorInfo agi in infoList)
                        {
                            // The entry is matched by reference to the cached FighterData; if no
                            // entry matches, no arrow is shown.
                            if (agi.fighter.Data == cachedFighter)
                            {
                                GameFSM.tutorialHelper.ShowArrowUI(agi.btn, this, 75.0f);

                                break;
                            }
                        }
                    }
                }
                break;
            case 5:
                {
                    RaiseEvent(4);

                    // Init caches only left or right weapon items, so one of these two branches
                    // applies and the arrow goes to the matching slot button.
                    if (cachedItem.equipmentInfo.slotType == SlotType.LeftWeapon)
                    {
                        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.fighterView.fighterView.leftItem.btn, this, 75.0f);
                    }
                    else
                    {
                        if (cachedItem.equipmentInfo.slotType == SlotType.RightWeapon)
                        {
                            GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.fighterView.fighterView.rightItem.btn, this, 75.0f);
                        }
                    }
                }
                break;
            case 6:
                {
                    RaiseEvent(5);

                    List<FighterDetailItemSelect> itemsList = CityHud.Instance.FighterWindow.fighterView.fighterView.itemsOverlay.itemsList;

                    if (itemsList.Count > 0)
                    {
                        foreach (FighterDetailItemSelect fdis in itemsList)
                        {
                            // Overlay entries are matched by comparing their objPath with the
                            // cached prefab's infoPrefabPath.
                            if (fdis.Item.objPath == cachedItem.infoPrefabPath)
                            {
                                GameFSM.tutorialHelper.ShowArrowUI(fdis.btn, this, 75.0f);

                                break;
                            }
                        }
                    }
                }
                break;
            case 7:
                {
                    RaiseEvent(6);

                    ShowDialog();
                }
                break;
            case 8:
                {
                    RaiseEvent(7);

                    GFFWindow.CloseAll();

                    EndTutorialModule();
                }
                break;
        }
    }
    #endregion
    #region Other Functions
    protected void SelectedBuildingHandler(Building _building, bool _isSelected)
    {
        // Runs as a coroutine on GameFSM so the check waits until the end of the frame.
        GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
    }
    protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected)
    {
        yield return new WaitForEndOfFrame();

        // Selection events from other buildings are ignored.
        if (_building == cachedResidence)
        {
            if (_isSelected == true)
            {
                GameFSM.tutorialHelper.EndArrowAndResume();
            }
            else
            {
                ResetToSafeState();
            }
        }
    }
    /// <summary>
    /// Both subscriptions are removed before stage 1 runs again; stage 1 re-adds the selection
    /// handler, so without this removal the handler would be attached twice.
    /// </summary>
    private void ResetToSafeState()
    {
        cachedResidence.onSelectBuilding -= SelectedBuildingHandler;
        CityHud.Instance.userFightersWindow.OnInitialize -= Resume;

        CurrentStage = 1;
        UpdateStages();
    }
    #endregion
}
