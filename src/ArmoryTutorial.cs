/*
 * Walks the player through building the armory. Init decides once whether to start or skip the
 * tutorial, and UpdateStages then runs one step per stage from 0 to 5, mostly pointing an arrow at
 * the next HUD button. The handlers for the placement buttons and the level-up window each remove
 * themselves before moving the stage, so one event moves the tutorial only once. Cancel during
 * placement sends the player back to stage 1, and OK resumes into stage 5, which ends the module.
 */
using Reborn.TaskManaging;
using GeneraUtils.Logging;
using UnityEngine;

public class ArmoryTutorial : CityTutorial
{
	public Armory armory;
	/// <summary>
	/// Index into the construction window's tab buttons; stage 2 points the arrow at the button
	/// with this index.
	/// </summary>
	public int buildingConstructionTab = 1;
	private Armory cachedArmory;
	private EquipableItemPrefab cachedItem;



	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		int myHQlevel = GameFSM.gameData.GetHqLevel();
		// Starts only when the tutorial is unconsumed, the HQ level is above 1 and the item count
		// is exactly one below armory.baseWeaponsAllowed; with baseWeaponsAllowed 4 it needs 3
		// items, and 2 or 4 items do nothing.
		if (!consumed &&
			GameFSM.gameData.armory.GetAllItems(false).Count + 1 == armory.baseWeaponsAllowed
			&& myHQlevel > 1)
		{
			cachedArmory = (Armory)CityManager.Instance.FindBuilding(UniqueBuildingTypes.ARMORY);
			// If an armory already stands there is nothing to teach, so the tutorial is skipped
			// rather than started.
			if (cachedArmory == null)
			{
				StartTutorial();
			}
			else
			{
				Skip();
			}
		}
	}
	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
			case 0:
				GFFWindow.CloseAll(null);
				ShowDialog(-1);
				break;
			case 1:
				RaiseEvent(1);
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildButton, this);
				break;
			case 2:
				RaiseEvent(2);
				// Grants the armory's level-0 costs before the player reaches its build button, so
				// the build is affordable.
				AddNeededResources(armory.GetLevelCosts(0));
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.buttons[buildingConstructionTab], this);
				break;
			case 3:
				RaiseEvent(3);
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.SearchBuildingInfo(armory.GetOriginalPrefabName()).buildButton, this);
				break;
			case 4:
				// While a level-up window is open, the tutorial waits for it to close and
				// re-enters stage 4 through HandleLevelUpOnClosed instead of hooking the placement
				// buttons.
				if (CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing)
				{
					CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
				}
				else
				{

					RaiseEvent(4);
					CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent += HandleOnCancelClickEvent;
					CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent += HandleOnOkClickEvent;
				}

				break;
			case 5:
				RaiseEvent(5);
				EndTutorialModule(false, true);
				break;
		}
	}

	void HandleOnCancelClickEvent(GameObject _source)
	{
		CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
		CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;
		// Returning to stage 1 restarts the guidance from the build button.
		GoToStage(1);
	}

	void HandleOnOkClickEvent(GameObject _source)
	{
		CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
		CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;
		Resume();
	}

	void HandleLevelUpOnClosed()
	{
		CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
		GoToStage(4);
	}
}
