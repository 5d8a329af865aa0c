using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorials (job 52), from the start (Program.Run) on a new game, as a player who follows the arrows meets them:
/// after the first tutorial the residence's (the first gladiator hired); when the game opens again, with a gladiator
/// in the city, the city's arrow to the map, the map's first mission and the first battle's; back in the city, the
/// level-up's (the school built, the gladiator promoted), which leads to the map's challenge tutorial; back from the
/// first mission, fought again, with a wounded gladiator, the dialog after the level-up and the infirmary's (one built), then, when the game
/// opens again, the heal tutorial (the gladiator healed). Each ends by its own steps and is saved consumed, and a later
/// boot repeats none of them.
/// </summary>
public class TutorialTests : GameTest
{
	[Fact]
	public void ANewPlayerFollowingTheArrowsPlaysTheResidenceMapFirstBattleLevelUpAndInfirmaryTutorialsAndABootRepeatsNone()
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

		// The gladiator has the experience for its next level: the level-up tutorial has the school built and the
		// gladiator promoted, and leads to the map, whose challenge tutorial is played; the first mission is fought again.
		PlayTheLevelUpTutorial();
		Tap(PlayTheFirstChallengeTutorial().closeButton);
		Tap(MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn);
		window = (CampaignMissionWindow)MapHud.Instance.campaignMissionWindow;
		window.MatchSnapshot.randomSeed = BattleSeed;
		Tap(window.costButton.buyButton);
		hud = PlaceTheFirstGladiatorAndStart();
		RunToResults();
		OpenChestAndClaim(hud);
		Assert.True(Program.RunUntilInCity(600, out frames));

		// Back in the city after the level-up, a dialog follows it; the gladiator came back wounded, and the
		// infirmary's tutorial has one built.
		Assert.True(CityManager.Instance.GetAllFighters().Single().Data.normalizedHealth < 1f);
		Assert.IsType<DialogAfterLevelUpTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		PlayTheInfirmaryTutorial();
		// The game opened again before it kept the first answer: once the city's tutorials are over, it asks again.
		AnswerTheNotificationsQuestion();

		// When the game opens again, the heal tutorial leads to the infirmary and has the gladiator healed.
		Reboot();
		Assert.IsType<HealGladiatorTutorial>(Tutorial.Instance.ActiveStage);
		PlayTheHealTutorial();
		Assert.Equal(TaskTypes.HEALING, CityManager.Instance.GetAllFighters().Single().GetCurrentAction());
		Assert.Null(Tutorial.Instance.ActiveStage);

		Reboot();
		Assert.Null(Tutorial.Instance.ActiveStage);
		foreach (bool done in new[] { Tutorial.Instance.isTutorialDone<StatueTutorial>(), Tutorial.Instance.isTutorialDone<GoToMapTutorial>(),
			Tutorial.Instance.isTutorialDone<MissionOneTutorial>(), Tutorial.Instance.isTutorialDone<SelectCombatGladiatorTutorial>(),
			Tutorial.Instance.isTutorialDone<LevelUpTutorial>(), Tutorial.Instance.isTutorialDone<DialogAfterLevelUpTutorial>(),
			Tutorial.Instance.isTutorialDone<BuildInfirmaryTutorial>(), Tutorial.Instance.isTutorialDone<HealGladiatorTutorial>() })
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
