/*
 * Takes the player through forging: selecting the forge, picking a main item, filling up to four
 * secondary slots, paying and closing the result. Init starts it when the forge exists with no
 * upgrade running. Otherwise it waits for a completed upgrade of a building whose original prefab
 * name is "Forge", deferring that check until an open level-up window closes. Leaving the scene
 * while waiting drops the subscriptions. During the run the hard-coin and upgrade buttons are
 * disabled, and the forge window is given the tutorial items and the resources its cost asks for.
 */
using UnityEngine;
using System.Collections.Generic;
using Reborn.TaskManaging;

public class ForgeTutorial : CityTutorial 
{
	#region Private variables

	private Building forge;
	private Task<TaskTypes> task;
	private bool levelUpWindowOpened;
	#endregion

	#region Initialization & Finalization

	/// <summary>
	/// Handed to the forge window when it opens; mainItem is also added to the armory when the
	/// player has no weapon that can be forged as main.
	/// </summary>
	public EquipableItemData mainItem;
	public EquipableItemData[] secondaryItems;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		if(!consumed)
		{
			forge = CityManager.Instance.FindBuilding(UniqueBuildingTypes.FORGE);
			if(forge != null)
			{
				if (!forge.IsUpgradeActive())
				{
                    // Marks the Forge component for tutorial use; OnItemClose clears it and stage
                    // 17 sets it again.
                    forge.GetComponent<Forge>().isTutorial = true;
					StartTutorial(false);
				}
				else
				{
					// wait for the forge building to be complete
					// WARNING! at this point -> TaskManager<TaskTypes>
					TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingComplete;
				}
			}

			else
			{
				// With no forge yet, the same completion handler waits for an upgrade task whose
				// target is the forge.
				TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingComplete;
			}

			bool exit = false;
			if(!exit)
			{
				// Removed again by StartTutorial or by the handler itself.
				GameFSM.SceneExit += GameFSM_SceneExit;
			}
		}
	}

	public override void StartTutorial(bool _skipQueue = false)
	{
		base.StartTutorial(_skipQueue);

		GameFSM.SceneExit -= GameFSM_SceneExit;
		// WARNING! at this point -> TaskManager<TaskTypes>
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingComplete;

		// Stays disabled until OnCloseForgeWindowWhenFinish re-enables it.
		CityHud.Instance.addHardCoinsButton.interactable = false;
	}

	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
			// Stage 0 is also where OnCloseAllInItemInfoWindowInMainItemStep sends the flow when
			// the forge window closes during stage 5, so it clears that handler before the opening
			// dialog.
			case 0:
			// WARNING! at this point -> TaskManager<TaskTypes>
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingComplete;
            CityHud.Instance.forgeWindow.OnClose -= OnCloseAllInItemInfoWindowInMainItemStep;
			GFFWindow.CloseAll();
			ShowDialog(0);
			break;

		case 1:
			GameFSM.tutorialHelper.ShowArrow3D(forge.gameObject, this);
			// OnSelectedBuildingHandler resumes on any selection event of the forge, selected or
			// not.
			forge.onSelectBuilding += OnSelectedBuildingHandler;
			break;

		case 2:
			// Stays disabled until stage 21 re-enables it.
			CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = false;
			GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this);
			CityHud.Instance.forgeWindow.OnOpen += OnOpenForgeWindow;
			break;

		// Stage 3 has no case; OnOpenForgeWindow jumps straight to this stage.
		case 4:
			ShowDialog(1);
			break;

		case 5:
			GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeWindow.mainItemButton, this, 0);
			// The main item window can't be closed, or dismissed through its background, while the
			// player must pick an item; stage 8 unlocks both.
			CityHud.Instance.forgeMainItemWindow.closeAllButton.interactable = false;
			CityHud.Instance.forgeMainItemWindow.DeActivateBackground();
			CityHud.Instance.forgeMainItemWindow.OnClickMainItem += OnSelectMainItem;
			// If the forge window closes before a main item is picked, the flow restarts at stage
			// 0.
			CityHud.Instance.forgeWindow.OnClose += OnCloseAllInItemInfoWindowInMainItemStep;
			break;

		case 7:
			ShowDialog(2);
			break;

		case 8:
			CityHud.Instance.forgeMainItemWindow.closeAllButton.interactable = true;
			CityHud.Instance.forgeMainItemWindow.ActivateBackground();
			CityHud.Instance.forgeWindow.OnClose -= OnCloseAllInItemInfoWindowInMainItemStep;
			GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeWindow.forgedItem1Button, this, 0);
			break;

		case 9:
			// Stages 9 to 12 arrow secondary slots 0 to 3 in order, so the window must hold at
			// least four slots.
			GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeSecondaryItemWindow.slots[0].GetComponent<GFFForgeSecondaryItem>().btn, this, 0);
			break;

		case 10:
			// From here on, reaching the maximum weapon level skips the remaining slots and jumps
			// to stage 13; stage 13 drops the handler when reached normally.
			GFFForgeSecondaryItemsWindow.OnMaxWeaponLevelReached += GFFForgeSecondaryItemsWindow_OnMaxWeaponLevelReached;
			GameFSM.tutorialHelper.ShowArrowUI (CityHud.Instance.forgeSecondaryItemWindow.slots[1].GetComponent<GFFForgeSecondaryItem>().btn, this, 0);
			break;

		case 11:
			GameFSM.tutorialHelper.ShowArrowUI (CityHud.Instance.forgeSecondaryItemWindow.slots[2].GetComponent<GFFForgeSecondaryItem>().btn, this, 0);
			break;

		case 12:
			GameFSM.tutorialHelper.ShowArrowUI (CityHud.Instance.forgeSecondaryItemWindow.slots[3].GetComponent<GFFForgeSecondaryItem>().btn, this, 0);
			break;

		case 13:
			GFFForgeSecondaryItemsWindow.OnMaxWeaponLevelReached -= GFFForgeSecondaryItemsWindow_OnMaxWeaponLevelReached;
			GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeSecondaryItemWindow.bar.nextButton, this, 0);
            // OnCloseSecondaryItemsWindow runs when the first forged item's icon raises onShow,
            // and jumps to stage 15.
            CityHud.Instance.forgeWindow.forgedItems[0].icon.onShow += OnCloseSecondaryItemsWindow;
			break;

		case 14:
			GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeSecondaryItemWindow.bar.nextButton, this, 0);
			break;

		case 15:
			ShowDialog(3);
			break;
		case 16:
			{
				// Grants what the forge step costs. costForForge[0] is taken as the gold amount,
				// and a second entry gives the stone quantity, whose type follows the main item's
				// rarity; R1 gets gold only. For example, costs of 500 gold and 3 stones on an R3
				// item add 500 gold and 3 R3 transmutation stones. A rarity outside R1 to R5 adds
				// nothing.
				if (CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge.Length > 1)
				{
					EquipableItemData mainData = CityHud.Instance.forgeWindow.mainItemData;
					EquipableItemPrefab itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(mainData.objPath);
					Rarity rarity = itemPrefab.GetRarity();
					int neededStones = CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge [1].quantity;
					switch(rarity)
					{
					case Rarity.R1:AddNeededResources(new GFFResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge [0].quantity));break;
					case Rarity.R2:AddNeededResources(new GFFResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge [0].quantity), 
					                                   new GFFResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R2, neededStones));break;	
					case Rarity.R3:AddNeededResources(new GFFResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge [0].quantity), 
					                                  new GFFResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R3, neededStones));break;	
					case Rarity.R4:AddNeededResources(new GFFResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge [0].quantity), 
					                                  new GFFResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R4, neededStones));break;	
					case Rarity.R5:AddNeededResources(new GFFResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge [0].quantity), 
					                                  new GFFResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R5, neededStones));break;	
					}
				}
				else
				{
					AddNeededResources(new GFFResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge [0].quantity));
				}
				ActivateWeapons();
				RaiseEvent(16);
			}

			break;
		case 17:
            // Set again before the buy button is arrowed; OnItemClose clears it when the forged
            // item's detail window closes.
            forge.GetComponent<Forge>().isTutorial = true;
			GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeWindow.forgeButton.buyButton, this, 0);
			CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow += OnItemClose;
			break;
		// Stage 18 has no case, as OnItemClose jumps here; stage 20 has none either, as
		// OnCloseForgeWindowWhenFinish jumps to 21.
		case 19:
			CityHud.Instance.forgeWindow.isTutorial = false;
			CityHud.Instance.forgeWindow.OnClose += OnCloseForgeWindowWhenFinish;
			break;
		case 21:
			CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = true;
			EndTutorialModule(false, true);
			break;
		}
	}
		
	#endregion

	#region functions

	void GameFSM_SceneExit()
	{
		// Runs only while the tutorial waits to start, since StartTutorial unsubscribes it; it
		// drops the task, window and forge handlers, with null checks for a missing HUD or forge.
		GameFSM.SceneExit -= GameFSM_SceneExit;

		// WARNING! at this point -> TaskManager<TaskTypes>
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingComplete;

		if(CityHud.Instance != null)
		{
			CityHud.Instance.forgeWindow.OnOpen -= OnOpenForgeWindow;
			CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= OnSelectMainItem;
			CityHud.Instance.forgeSecondaryItemWindow.OnClose -= OnCloseSecondaryItemsWindow;
			CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow -= OnItemClose;
		}

		if(forge != null)
		{
			forge.onSelectBuilding -= OnSelectedBuildingHandler;
		}
	}

	private void OnBuildingComplete(Task<TaskTypes> _task)
	{
		// Stored so HandleLevelUpOnClosed can inspect it later when the level-up window is still
		// open and not closing.
		task = _task;
		if(CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing )
		{
			levelUpWindowOpened = true;
			CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
		}
		else
		{
			HandleLevelUpOnClosed ();
		}
	}
	private void HandleLevelUpOnClosed()
	{
		// Unsubscribes only on the deferred path, where OnBuildingComplete subscribed it.
		if(levelUpWindowOpened)
		{
			CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
		}

		if(task.type == TaskTypes.UPGRADE)
		{
			Building building = task.GetTarget() as Building;

			if(building != null)
			{
				// Any other completed task, or an upgrade of another building, is ignored and the
				// handler stays subscribed.
				if(building.GetOriginalPrefabName() == "Forge")
				{
					// Fetched again because the forge may have been null at Init.
					forge = CityManager.Instance.FindBuilding(UniqueBuildingTypes.FORGE);
					StartTutorial(false);
				}
			}
		}
	}

	void GFFForgeSecondaryItemsWindow_OnMaxWeaponLevelReached ()
	{
		// Removes itself so it fires once, and ends the current slot arrow before the jump.
		GFFForgeSecondaryItemsWindow.OnMaxWeaponLevelReached -= GFFForgeSecondaryItemsWindow_OnMaxWeaponLevelReached;
		GameFSM.tutorialHelper.EndArrowAndResume();
		GoToStage(13);
	}

	/// <summary>
	/// Starts the tutorial once the forge building is complete
	/// </summary>
	public void OnForgeBuildingComplete()
	{
		StartTutorial(false);
	}

	/// <summary>
	/// Wait for open the forge window
	/// </summary>
	public void OnOpenForgeWindow()
	{
		CityHud.Instance.forgeWindow.OnOpen -= OnOpenForgeWindow;
		// The window gets its tutorial flags and items before the armory check; isTutorial stays
		// set until stage 19 clears it.
		CityHud.Instance.forgeWindow.isTutorial = true;
		CityHud.Instance.forgeWindow.tutorialSecondaryItems = secondaryItems;
		CityHud.Instance.forgeWindow.tutorialMainItem = mainItem;

		//if player don't have any weapon to forge
		if(!CheckIfAnyWeaponCanForge())
		{
			// With no weapon that can be forged as main, mainItem goes into the armory if there is
			// room for a RightWeapon slot; otherwise the window is told to use tutorialMainItem
			// directly.
			if(CheckIfArmonyHasSpace())
			{
				GameFSM.gameData.armory.AddItem(mainItem);
			}
			else
			{
				CityHud.Instance.forgeWindow.useTutorialMainItem = true;
			}
		}

		GameFSM.tutorialHelper.EndArrowAndResume();
		GoToStage(4);
	}

	/// <summary>
	/// Wait for the forge building to be selected
	/// </summary>
	/// <param name="_source"></param>
	/// <param name="_isSeleceted"></param>
	public void OnSelectedBuildingHandler(Building _source, bool _isSeleceted)
	{
		forge.onSelectBuilding -= OnSelectedBuildingHandler;
		GameFSM.tutorialHelper.EndArrowAndResume(this);
	}

	/// <summary>
	/// Check if any weapons can forge
	/// </summary>
	/// <returns></returns>
	public bool CheckIfAnyWeaponCanForge()
	{
		List<EquipableItemData> weapons = null;
		weapons = GameFSM.gameData.armory.GetAllItems();

		// Returns true at the first armory item the forge building accepts as a main item, unless
		// its prefab type is SCRAP or FORGEWILDCARD; an empty armory gives false.
		foreach(EquipableItemData item in weapons)
		{
			EquipableItemPrefab itemData = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(item.objPath);
			if(CityHud.Instance.forgeWindow.forgeBuilding.HasWeaponsToForgeAsMain(item) && itemData.equipmentInfo.type != EquipableType.SCRAP && itemData.equipmentInfo.type != EquipableType.FORGEWILDCARD)
				return true;
		}

		return false;
	}

	public bool CheckIfArmonyHasSpace()
	{
		Inventory<EquipableItemData> aux = GameFSM.gameData.armory;
		return aux.HasEnoughSpace(SlotType.RightWeapon);
	}
	/// <summary>
	/// Wait for select the item
	/// </summary>
	/// <param name="_source"></param>
	public void OnSelectMainItem(EquipableItemData _source)
	{
		// Both stage 5 handlers are removed, so a later forge window close no longer restarts the
		// flow.
		CityHud.Instance.forgeWindow.OnClose -= OnCloseAllInItemInfoWindowInMainItemStep;
		CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= OnSelectMainItem;
		GoToStage(7);
	}

	/// <summary>
	/// Wait for the item main close
	/// </summary>
	public void OnCloseAllInItemInfoWindowInMainItemStep()
	{
		CityHud.Instance.forgeWindow.OnClose -= OnCloseAllInItemInfoWindowInMainItemStep;
		CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= OnSelectMainItem;
		GoToStage(0);
	}

	/// <summary>
	/// wait for the items close
	/// </summary>
	public void OnCloseSecondaryItemsWindow()
	{
        CityHud.Instance.forgeWindow.forgedItems[0].icon.onShow -= OnCloseSecondaryItemsWindow;
		GoToStage(15);
	}

	/// <summary>
	/// Wait the the item info window close
	/// </summary>
	/// <param name="_source"></param>
	public void OnItemClose(GameObject _source)
	{
		CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow -= OnItemClose;
		// Clears the tutorial flag set at stage 17 before moving to stage 19 and closing every
		// window.
		forge.GetComponent<Forge>().isTutorial = false;
		GoToStage(19);
		GFFWindow.CloseAll ();

	}

	/// <summary>
	/// Wait for close the forge window when the tutorial its finished
	/// </summary>
	public void OnCloseForgeWindowWhenFinish()
	{
		CityHud.Instance.forgeWindow.OnClose -= OnCloseForgeWindowWhenFinish;
		CityHud.Instance.addHardCoinsButton.interactable = true;
		GoToStage(21);
	}

	
	public void ActivateWeapons()
	{
	}
	#endregion
}
