/*
 * Shows a single advice dialog when the player holds any consumable but has no storehouse, then
 * ends. Init makes that check once, and UpdateStages has only the dialog stage and the closing
 * stage.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ConsumibleCollectedAdviceTutorial : CityTutorial
{
	public Storehouse storehouse;

	private Storehouse cachedStoreHouse;
	#region common functions

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);
		
		if(!consumed)
		{
			cachedStoreHouse = (Storehouse) CityManager.Instance.FindBuilding(UniqueBuildingTypes.STOREHOUSE);
			
			// An empty consumables inventory or an existing storehouse leaves the tutorial
			// unstarted.
			if(CheckIfAnyConsumableAvailable() && cachedStoreHouse == null)
			{
				StartTutorial(false);
			}
		}
	}

	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
		case 0:
			GFFWindow.CloseAll();
			ShowDialog(0);
			break;
		
		case 1:
			EndTutorialModule(false, true);
			break;
		}
	}

	#endregion

	#region functions

	protected bool CheckIfAnyConsumableAvailable()
	{
		bool hasSpecial = false;
		List<ConsumableItemData> consumables = null;
		consumables = GameFSM.gameData.inventoryConsumable.GetAllItems();
		if(consumables.Count > 0)
		{
			hasSpecial = true;
		}
		return hasSpecial;
	}

	#endregion	
}
