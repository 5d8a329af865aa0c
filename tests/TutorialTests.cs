using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorials (job 52), from the start (Program.Run) on a new game, as a player who follows the arrows meets them:
/// after the first tutorial the residence's (the first gladiator hired); when the game opens again, with a gladiator
/// in the city, the city's arrow to the map, the map's first mission and the first battle's; once an infirmary stands,
/// the infirmary's (the wounded gladiator healed). Each ends by its own steps and is saved consumed, and a later boot
/// repeats none of them.
/// </summary>
public class TutorialTests : GameTest
{
	[Fact]
	public void ANewPlayerFollowingTheArrowsPlaysTheResidenceMapFirstBattleAndInfirmaryTutorialsAndABootRepeatsNone()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		Assert.False(CityHud.Instance.mapButton.gameObject.activeSelf);

		Reboot();
		Assert.True(Tutorial.Instance.isTutorialDone<StartingTutorial>());
		Assert.True(Tutorial.Instance.isTutorialDone<StatueTutorial>());
		Assert.IsType<GoToMapTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		Tap(CityHud.Instance.mapButton);
		CampaignMissionWindow window = PlayTheMapsFirstMissionTutorial();
		Tap(window.costButton.buyButton);
		NewCombatHud hud = PlayTheFirstBattlesTutorial();
		RunToResults();
		Assert.Null(Tutorial.Instance.ActiveStage);
		Assert.True(Tutorial.Instance.isTutorialDone<SelectCombatGladiatorTutorial>());
		Assert.True(Tutorial.Instance.isTutorialDone<MissionOneTutorial>());
		Assert.True(Tutorial.Instance.isTutorialDone<GoToMapTutorial>());
		OpenChestAndClaim(hud);
		Assert.True(Program.RunUntilInCity(600, out frames));
		Assert.Null(Tutorial.Instance.ActiveStage);
		// The game opened again before it kept the first answer: it asks again.
		AnswerTheNotificationsQuestion();

		// The gladiator came back wounded; the player builds an infirmary, whose tutorial, once it is finished, leads
		// to it and has the gladiator healed.
		CityFighter gladiator = CityManager.Instance.GetAllFighters().Single();
		Assert.True(gladiator.Data.normalizedHealth < 1f);
		Tap(CityHud.Instance.buildButton);
		Tap(CityHud.Instance.constructionWindow.buttons[1]);
		Tap(CityHud.Instance.constructionWindow.SearchBuildingInfo("Infirmary").buildButton);
		Place();
		PassTime(TimeSpan.FromMinutes(11));
		Tap(ManualTaskIcon.GetManualTaskIcon(CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY)).button_Upgrade);
		Assert.IsType<HealGladiatorTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		CityManager.Instance.SelectBuildingManually(CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY));
		EngineLoop.Step();
		Tap(CityHud.Instance.buildingSelectedButtons.specialButton);
		Tap(CityHud.Instance.infirmaryWindow.FindGladiator(CityManager.Instance.GetAllFighters().Single()).actionButton);
		Assert.Equal(TaskTypes.HEALING, CityManager.Instance.GetAllFighters().Single().GetCurrentAction());
		Assert.True(Tutorial.Instance.isTutorialDone<HealGladiatorTutorial>());
		Assert.Null(Tutorial.Instance.ActiveStage);

		Reboot();
		Assert.Null(Tutorial.Instance.ActiveStage);
		foreach (bool done in new[] { Tutorial.Instance.isTutorialDone<StatueTutorial>(), Tutorial.Instance.isTutorialDone<GoToMapTutorial>(),
			Tutorial.Instance.isTutorialDone<MissionOneTutorial>(), Tutorial.Instance.isTutorialDone<SelectCombatGladiatorTutorial>(),
			Tutorial.Instance.isTutorialDone<HealGladiatorTutorial>() })
		{
			Assert.True(done);
		}
		Assert.True(CityHud.Instance.mapButton.gameObject.activeSelf);
	}

	/// <summary>The forge's tutorial, met with no armory to hold its weapon, offers the weapon it brings as the one to
	/// forge, and its secondary ones beside it.</summary>
	[Fact]
	public void TheForgesTutorialWithNoRoomInTheArmoryOffersItsOwnWeaponToForge()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		Building forge = CityTests.Build(1, "Forge");
		PassTime(TimeSpan.FromMinutes(31));
		Tap(ManualTaskIcon.GetManualTaskIcon(forge).button_Upgrade);
		Assert.IsType<ForgeTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		CityManager.Instance.SelectBuildingManually(forge);
		EngineLoop.Step();
		Tap(CityHud.Instance.buildingSelectedButtons.specialButton);
		NextDialog();
		Tap(CityHud.Instance.forgeWindow.mainItemButton);
		Tap(CityHud.Instance.forgeMainItemWindow.slots.Single().btn);
		Assert.Same(CityHud.Instance.forgeWindow.tutorialMainItem, CityHud.Instance.forgeWindow.mainItemData);
		NextDialog();
		Tap(CityHud.Instance.forgeWindow.forgedItem1Button);
		Assert.Equal(4, CityHud.Instance.forgeSecondaryItemWindow.slots.Count);
	}

	/// <summary>The game is closed and opened again on the same data.</summary>
	static void Reboot()
	{
		EngineLoop.Reset();
		NewProcess();
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}
}
