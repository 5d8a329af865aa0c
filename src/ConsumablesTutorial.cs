/*
 * Walks the player from the gladiator residence to one fighter's consumables list, arrowing each
 * control in turn. Init starts it when the residence is finished, a non-booster consumable is in
 * the inventory and a non-hero fighter can use the default item. While the residence is still
 * upgrading, Init waits on the task manager's completion event instead. UpdateStages runs one step
 * per stage, and the UI handlers it subscribes move the flow on. Deselecting the residence before
 * stage 3 sends the flow back to stage 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using Reborn.TaskManaging;
using System.Collections.Generic;

public class ConsumablesTutorial : CityTutorial
{
   
	/// <summary>
	/// The item the tutorial teaches with; CheckIfFighterCanUseCachedConsumable copies it into
	/// cachedConsumable and adds one ConsumableItemData for its path to the inventory.
	/// </summary>
	public ConsumableItemPrefab defaultItemPrefabIfEmpty;
	private Building cachedResidence;
	private ConsumableItemPrefab cachedConsumable;
	private CityFighter cachedFighter;
	private ConsumableItemData cachedRemovedConsumable;

	#region common functions

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);
		
		// Cleared before the checks; stage 4 needs cachedFighter to be set again by the fighter
		// check.
		cachedResidence = null;
		cachedConsumable = null;
		cachedFighter = null;
		if(!consumed)
		{
			cachedResidence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);

			// if exist a residence...
			if (cachedResidence != null)
			{
				// if residence finished
				if(!cachedResidence.IsUpgradeActive())
				{
					// and is any consumable available and some fighter can use it
					if(CheckIfAnyConsumableAvailable () && CheckIfFighterCanUseCachedConsumable())
					{
						// The && short-circuits, so the fighter check, which also adds the default
						// item to the inventory, runs only after a non-booster consumable is
						// found.
						StartTutorial(false);
					}
				}
				// on the other side... wait until there completed
				else
				{
					// WARNING! at this point -> TaskManager<TaskTypes>
					TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingCompleted;
				}
			}
		}
	}

	public override void StartTutorial(bool _skipQueue = false)
	{
		// The completion handler is dropped once started, so a later finished upgrade cannot start
		// the tutorial again.
		base.StartTutorial(_skipQueue);
		
		// WARNING! at this point -> TaskManager<TaskTypes>
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingCompleted;
	}

	protected override void UpdateStages()
	{
		// Looked up again when empty, since stages 1 to 3 use the residence without a null check.
		if(cachedResidence == null && CityManager.Instance != null)
		{
            cachedResidence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
		}


		switch (CurrentStage)
		{
		case 0:
			GFFWindow.CloseAll();
			ShowDialog(0);
			break;

		case 1:
			CameraBehaviour.Instance.GoTo(cachedResidence.transform.position);
			GameFSM.tutorialHelper.ShowArrow3D(cachedResidence.gameObject, this, 2, true);
			// Stays subscribed through stage 2, so deselecting the residence then still resets to
			// stage 1; stage 3 removes it.
			cachedResidence.onSelectBuilding += SelectedBuildingHandler;
			break;
		case 2:
			GameFSM.tutorialHelper.exception = null;
			GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this);
			CityHud.Instance.userFightersWindow.OnInitialize += Resume;
			break;	
		case 3:
			cachedResidence.onSelectBuilding -= SelectedBuildingHandler;
			break;	
		case 4:
			CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
			List<AvailableGladiatorInfo> list = CityHud.Instance.userFightersWindow.gladiatorsInfoArray;
			if(list.Count > 0)
			{
				foreach(AvailableGladiatorInfo info in list)
				{
					// Picks the entry whose Data equals the fighter chosen by
					// CheckIfFighterCanUseCachedConsumable; with no match, no arrow is shown.
					if(info.fighter.Data == cachedFighter.Data)
					{
						GameFSM.tutorialHelper.ShowArrowUI(info.btn, this);
						break;
					}
				}
			}
			break;

		case 5:
			GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.fighterView.fighterView.consumablesBtn, this);
			break;	

		case 6:
			foreach(FighterDetailConsumableSelect comp in CityHud.Instance.FighterWindow.fighterView.fighterView.consumableOverlay.itemsList)
			{
				if(comp.Item.objPath.Equals(cachedConsumable.infoPrefabPath))
				{
					// Moving the entry to the first sibling puts it at the top of the list, where
					// ShowArrow pins the scroll.
					comp.transform.SetAsFirstSibling();
					ShowArrow(comp.btn);
					break;
				}
			}
			break;	

		case 7:
			GameFSM.Instance.StartCoroutine(WaitForDialog (0.1F));
			break;	

		case 8:
			GFFWindow.CloseAll();
			EndTutorialModule(false, true);
			break;	
		}
	}

	#endregion

	#region functions

	private void OnBuildingCompleted(Task<TaskTypes> _task)
	{
		// Only the residence's finished upgrade starts this tutorial, and only when a consumable is
		// available and some fighter can use it, as in Init. Any other task is ignored.
		if(_task.type == TaskTypes.UPGRADE)
		{
			Building building = _task.GetTarget() as Building;

			if(building != null)
			{
                if (building == cachedResidence && CheckIfAnyConsumableAvailable() && CheckIfFighterCanUseCachedConsumable())
				{
					StartTutorial(false);
				}
			}
		}
	}

	protected void SelectedBuildingHandler(Building _building, bool _isSelected)
	{
		GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
	}

	private bool CheckIfFighterCanUseCachedConsumable()
	{
		bool retVal = false;
		// The default prefab is used whatever the inventory holds; a fighter qualifies when it
		// isn't a HERO and CanBeUsed returns null or an empty string.
		cachedConsumable = defaultItemPrefabIfEmpty;
		List<CityFighter> fighters = CityManager.Instance.GetAllFighters();
		foreach(CityFighter fighter in fighters)
		{
			if(fighter.Data.type != FighterTypes.HERO && string.IsNullOrEmpty(cachedConsumable.CanBeUsed(fighter)))
			{
				cachedFighter = fighter;
				retVal = true;
				// Only the first qualifying fighter is kept and gets one default item added; with
				// none qualifying, nothing is added and false is returned.
				GameFSM.gameData.AddConsumableItem(new ConsumableItemData( defaultItemPrefabIfEmpty.infoPrefabPath), true);
				break;
			}
		}

		return retVal;
	}

	protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected)
	{
		yield return new WaitForEndOfFrame();


		// Events from other buildings are ignored; deselecting the residence resets the flow to
		// stage 1.
		if(_building == cachedResidence)
		{
			if(_isSelected)
			{
				GameFSM.tutorialHelper.EndArrowAndResume();
			}
			else
			{
				ResetToSafeState();
			}
		}
	}

	private void ResetToSafeState()
	{
		// Both handlers are removed before stage 1 runs again and resubscribes, so neither is
		// attached twice.
		cachedResidence.onSelectBuilding -= SelectedBuildingHandler;
		CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
		CurrentStage = 1;
		UpdateStages();
	}

	private void ShowArrow(RebornButton button)
	{
		// The scroll is pinned to the top, where stage 6 moved the item, and frozen so the arrowed
		// button cannot scroll out of view. WaitForDialog turns it back on.
		ScrollRect parent = CityHud.Instance.FighterWindow.fighterView.fighterView.consumableOverlay.scrollRect.parent.GetComponent <ScrollRect>();
		parent.verticalNormalizedPosition = 1.0F;
		parent.enabled = false;
		GameFSM.tutorialHelper.ShowArrowUI(button, this);
	}

	private IEnumerator WaitForDialog(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		if(cachedRemovedConsumable != null)
		{
			GameFSM.gameData.AddConsumableItem (cachedRemovedConsumable, true);
		}
		// Re-enables the scroll that ShowArrow froze, before the closing dialog.
		CityHud.Instance.FighterWindow.fighterView.fighterView.consumableOverlay.scrollRect.parent.GetComponent <ScrollRect>().enabled = true;
		ShowDialog(1);
	}

	protected bool CheckIfAnyConsumableAvailable()
	{
		bool hasSpecial = false;
		List<ConsumableItemData> consumables = GameFSM.gameData.inventoryConsumable.GetAllItems();
		foreach(ConsumableItemData item in consumables)
		{
			// Any item whose definition type isn't BOOSTER counts; an empty inventory gives false.
			ConsumableItemPrefab prefab = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(item.objPath);
			if(prefab.GetConsumableItemDefinition().type != ConsumableType.BOOSTER)
			{
				hasSpecial = true;
				break;
			}
		}

		return hasSpecial;
	}

	#endregion
}
