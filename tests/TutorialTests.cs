using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The tutorials, from the start (Program.Run) on a new game, as a player who follows the arrows meets them:
/// after the first tutorial (the residence's too), when the game opens again, the city's arrow to the map, the map's
/// first mission and the first battle's, and then the level-up's and the map's challenge tutorial (PlayTheFirstBattle);
/// back from the first mission, fought again, with a wounded gladiator, the infirmary's (one built) and, as it is
/// finished, the heal tutorial (the gladiator healed). Each ends by its own steps and is saved consumed, and a later
/// boot repeats none of them. Then, a spear statue won, the silver statue's tutorial as the city is entered again.
/// </summary>
public class TutorialTests : GameTest
{
	[Fact]
	public void ANewPlayerFollowingTheArrowsPlaysTheMapFirstBattleInfirmaryAndHealTutorialsAndABootRepeatsNone()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		Assert.False(CityHud.Instance.mapButton.gameObject.activeSelf);

		Reboot();
		Assert.IsType<GoToMapTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		PlayTheFirstBattle();

		// The first mission fought again: the gladiator comes back wounded, and the infirmary's tutorial has one built,
		// whose heal tutorial has the gladiator healed.
		Tap(CityHud.Instance.mapButton);
		EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameFSM.MAP_SCENE && SceneLoader.CanLoad() && MapManager.Instance.IsIdle(), 600);
		Tap(MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn);
		CampaignMissionWindow window = (CampaignMissionWindow)MapHud.Instance.campaignMissionWindow;
		window.MatchSnapshot.randomSeed = BattleSeed;
		Tap(window.costButton.buyButton);
		NewCombatHud hud = PlaceTheFirstGladiatorAndStart();
		RunToResults();
		OpenChestAndClaim(hud);
		Assert.True(Program.RunUntilInCity(600, out frames));
		Assert.True(CityManager.Instance.GetAllFighters().Single().Data.normalizedHealth < 1f);
		PlayTheInfirmaryTutorial();
		PlayTheHealTutorial();
		Assert.Equal(TaskTypes.HEALING, CityManager.Instance.GetAllFighters().Single().GetCurrentAction());

		Reboot();
		Assert.Null(Tutorial.Instance.ActiveStage);
		foreach (bool done in new[] { Tutorial.Instance.isTutorialDone<StartingTutorial>(), Tutorial.Instance.isTutorialDone<StatueTutorial>(),
			Tutorial.Instance.isTutorialDone<GoToMapTutorial>(), Tutorial.Instance.isTutorialDone<MissionOneTutorial>(),
			Tutorial.Instance.isTutorialDone<SelectCombatGladiatorTutorial>(), Tutorial.Instance.isTutorialDone<LevelUpTutorial>(),
			Tutorial.Instance.isTutorialDone<FirstChallengeTutorial>(), Tutorial.Instance.isTutorialDone<DialogAfterLevelUpTutorial>(),
			Tutorial.Instance.isTutorialDone<BuildInfirmaryTutorial>(), Tutorial.Instance.isTutorialDone<HealGladiatorTutorial>() })
		{
			Assert.True(done);
		}
		Assert.True(CityHud.Instance.mapButton.gameObject.activeSelf);

		// A spear statue won, the city entered again starts the silver statue's tutorial: the residence tapped, then its
		// hire button, the hiring window shows the statue, locked there, until its open button is tapped.
		GameFSM.gameData.AddStatue(Resources.Load<StatueSO>("Statues/Fighter_Statue_Spear"), 1);
		Tap(CityHud.Instance.mapButton);
		EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameFSM.MAP_SCENE && SceneLoader.CanLoad() && MapManager.Instance.IsIdle(), 600);
		Tap(MapHud.Instance.cityBtn);
		Assert.True(Program.RunUntilInCity(600, out frames));
		Assert.IsType<SilverStatueTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		CityManager.Instance.SelectBuildingManually(CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE));
		EngineLoop.Step();
		Tap(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton);
		EngineLoop.Step();
		Assert.IsType<SilverStatueTutorial>(Tutorial.Instance.ActiveStage);
		Assert.False(CityHud.Instance.gladiatorHiringWindow.scroll.enabled);
		Tap(CityHud.Instance.gladiatorHiringWindow.openButton);
		Assert.True(Tutorial.Instance.isTutorialDone<SilverStatueTutorial>());
		Assert.True(CityHud.Instance.gladiatorHiringWindow.scroll.enabled);
	}

	/// <summary>The heal tutorial, started as an infirmary is finished with a wounded gladiator: the player taps the
	/// infirmary, then taps away from it while the arrow points at its heal button; the arrow goes back to the
	/// infirmary, and tapping it again, its heal button and the gladiator's heal ends the tutorial.</summary>
	[Fact]
	public void TheHealTutorialDeselectedAtItsHealButtonPointsAtTheInfirmaryAgainAndEnds()
	{
		Building infirmary = FinishAnInfirmaryWithAWoundedGladiator();
		Tap(ManualTaskIcon.GetManualTaskIcon(infirmary).button_Upgrade);
		Assert.IsType<HealGladiatorTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		CityManager.Instance.SelectBuildingManually(infirmary);
		EngineLoop.Step();
		CityManager.Instance.UnselectBuilding();
		EngineLoop.Step();
		// The arrow is back on the infirmary, the one building the blocked city lets the player tap.
		Assert.True(GameFSM.tutorialHelper.blockingButtons);
		Assert.Same(infirmary, GameFSM.tutorialHelper.exception);
		OpenSpecialWindow(infirmary);
		Tap(CityHud.Instance.infirmaryWindow.gladiatorListInfo[0].actionButton);
		Assert.True(Tutorial.Instance.isTutorialDone<HealGladiatorTutorial>());
		Assert.Equal(TaskTypes.HEALING, CityManager.Instance.GetAllFighters().Single().GetCurrentAction());
	}

	/// <summary>The heal tutorial, ended by the gladiator's heal (segment A), leaves later tasks alone: the residence
	/// selected while the healing finishes stays selected.</summary>
	[Fact]
	public void TheHealTutorialOnceEndedNoLongerDeselectsABuildingWhenATaskFinishes()
	{
		Building infirmary = FinishAnInfirmaryWithAWoundedGladiator();
		CityFighter gladiator = CityManager.Instance.GetAllFighters().Single();
		Tap(ManualTaskIcon.GetManualTaskIcon(infirmary).button_Upgrade);
		PlayTheHealTutorial();
		Building residence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
		CityManager.Instance.SelectBuildingManually(residence);
		EngineLoop.Step();
		PassTime(TimeSpan.FromSeconds(Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.GetActiveTasks(gladiator, TaskTypes.HEALING).Single().GetLength() + 1));
		Assert.NotEqual(TaskTypes.HEALING, gladiator.GetCurrentAction());
		Assert.True(residence.IsSelected());
	}

	/// <summary>The heal tutorial, started as the infirmary's finished work is tapped while that work's experience raises
	/// the city's level: once the level-up window is closed (its chest opened and claimed), the tutorial's dialog
	/// shows.</summary>
	[Fact]
	public void TheHealTutorialHeldBackByTheLevelUpWindowShowsItsDialogOnceItCloses()
	{
		Building infirmary = FinishAnInfirmaryWithAWoundedGladiator();
		CityManager.Instance.AddXp(CityManager.GetTotalExperienceToLevel(CityManager.GetCityLevel() + 1) - GameFSM.userSaveGame.GetUserInfo().GetXp() - 1, CityHud.Instance.xpBar.transform);
		Tap(ManualTaskIcon.GetManualTaskIcon(infirmary).button_Upgrade);
		Assert.IsType<HealGladiatorTutorial>(Tutorial.Instance.ActiveStage);
		Assert.True(CityHud.Instance.levelUpWindow.IsOpened);
		PvpTests.OpenAndClaimTheLevelUpChest();
		EngineLoop.Step();
		Assert.True(TutorialPanel.Instance.nextButton.gameObject.activeInHierarchy);
		NextDialog();
		OpenSpecialWindow(infirmary);
		Tap(CityHud.Instance.infirmaryWindow.gladiatorListInfo[0].actionButton);
		Assert.True(Tutorial.Instance.isTutorialDone<HealGladiatorTutorial>());
	}

	/// <summary>The start's first tutorial played, its gladiator wounded and an infirmary built and its work waited out
	/// (not yet tapped); gives the infirmary.</summary>
	static Building FinishAnInfirmaryWithAWoundedGladiator()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		CityManager.Instance.GetAllFighters().Single().Data.normalizedHealth = 0.5f;
		Building infirmary = CityTests.Build(1, "Infirmary");
		PassTime(TimeSpan.FromSeconds(Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.GetActiveTasks(infirmary, TaskTypes.UPGRADE).Single().GetLength() + 1));
		return infirmary;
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
		OpenSpecialWindow(forge);
		NextDialog();
		Tap(CityHud.Instance.forgeWindow.mainItemButton);
		Tap(CityHud.Instance.forgeMainItemWindow.slots.Single().btn);
		Assert.Same(CityHud.Instance.forgeWindow.tutorialMainItem, CityHud.Instance.forgeWindow.mainItemData);
		NextDialog();
		Tap(CityHud.Instance.forgeWindow.forgedItem1Button);
		Assert.Equal(4, CityHud.Instance.forgeSecondaryItemWindow.slots.Count);
	}

	/// <summary>The consumables' tutorial, met on a city load while the residence is upgrading (its missing gold bought
	/// with hard coins) and a potion waits in the storehouse (built, its tutorial played), starts as that upgrade is
	/// finished: its dialog read and the residence's gladiators opened, its arrow points at the gladiator it
	/// picked; its consumables opened, the arrowed item is moved to the top and the frozen scroll is pinned to the
	/// top too, so that item is in view.</summary>
	[Fact]
	public void TheConsumablesTutorialWaitingOnTheResidencesUpgradeStartsWhenItIsFinished()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		Reboot();
		NextDialog();
		PlayTheFirstBattle();
		Building storehouse = CityTests.Build(0, "Storehouse");
		PassTime(TimeSpan.FromMinutes(11));
		Tap(ManualTaskIcon.GetManualTaskIcon(storehouse).button_Upgrade);
		PlayTheStorehouseTutorial(storehouse);
		CityManager.Instance.SelectBuildingManually(CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE));
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		Tap(CityHud.Instance.buildingSelectedWindow.multiResourceButtonAnchor.GetComponentInChildren<GFFMultiResourceButton>().buyButton);
		Tap(CityHud.Instance.buyHardWindow.hardButton.buyHardButton);
		GameFSM.gameData.AddConsumableItem(new ConsumableItemData("ConsumableItems/HEALING/HealingPotion"), true);
		Tap(CityHud.Instance.mapButton);
		EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameFSM.MAP_SCENE && SceneLoader.CanLoad() && MapManager.Instance.IsIdle(), 600);
		Tap(MapHud.Instance.cityBtn);
		Assert.True(Program.RunUntilInCity(600, out frames));
		Building residence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
		Assert.True(residence.IsUpgradeActive());
		Assert.Null(Tutorial.Instance.ActiveStage);

		PassTime(TimeSpan.FromMinutes(31));
		Tap(ManualTaskIcon.GetManualTaskIcon(residence).button_Upgrade);
		Assert.IsType<ConsumablesTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		OpenSpecialWindow(residence);
		EngineLoop.Step();
		Tap(CityHud.Instance.userFightersWindow.gladiatorsInfoArray.Single(_info => _info.fighter == CityManager.Instance.GetAllFighters().Single()).btn);
		EngineLoop.Step();
		Tap(CityHud.Instance.FighterWindow.fighterView.fighterView.consumablesBtn);
		EngineLoop.Step();
		FighterDetailConsumablesOverlay overlay = CityHud.Instance.FighterWindow.fighterView.fighterView.consumableOverlay;
		Assert.Equal(0, overlay.itemsList.Single(_item => _item.btn.interactable).transform.GetSiblingIndex());
		Assert.Equal(1f, overlay.scrollRect.parent.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition);
	}

	/// <summary>The game is closed and opened again on the same data.</summary>
	static void Reboot()
	{
		EngineLoop.Reset();
		NewProcess();
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}

	/// <summary>A new game (segment A) opens with the opening fight without orders (FirstCombatIntroNoOrders): its
	/// cuts, the heal and stun-jump lessons and the logo, played by taps, lead to the city, where the first tutorial
	/// starts and its first dialog shows its text; both lessons are saved consumed, and the game opened again goes to
	/// the city and does not play it again.</summary>
	[Fact]
	public void ANewGameOpensWithTheFightWithoutOrdersThatLeadsToTheCityAndIsNotPlayedAgain()
	{
		BeginWithNoData();
		PlayTheOpeningFight();
		Assert.IsType<StartingTutorial>(Tutorial.Instance.ActiveStage);
		Assert.True(GameFSM.gameData.IsTutorialCompleted(typeof(AddHealthTutorial)));
		EngineLoop.Step();
		Assert.True(TutorialPanel.Instance.characterText[0].gameObject.activeInHierarchy);
		Assert.Equal("Welcome to your city, master! Let us make it great.", TutorialPanel.Instance.characterText[0].text);

		Reboot();
		Assert.True(GameFSM.gameData.IsTutorialCompleted(typeof(AddHealthTutorial)));
		Assert.True(GameFSM.gameData.IsTutorialCompleted(typeof(StunJumpTutorial)));
		Assert.Equal(GameFSM.CITY_SCENE, SceneManager.GetActiveScene().name);
	}

	/// <summary>A new game in the group that gives orders (segment B) opens with the opening fight with orders
	/// (FirstCombatIntroWithOrderSystem): its cuts, the heal lesson, the drag lesson (the player's fighter dragged onto
	/// the spear, which it then fells), the tap lesson (a tap to go on; the gladiator's hit fells one of the two enemies
	/// that walked up, the other is tapped; then the stun jump on the gladiator, which fells it) and the logo, played by
	/// taps under the combat seed the game draws, lead to the city, where the first tutorial starts; the heal and tap
	/// lessons are saved consumed, and the game opened again goes to the city and does not play it again.</summary>
	[Fact]
	public void ANewGameThatGivesOrdersOpensWithTheFightWithOrdersThatLeadsToTheCityAndIsNotPlayedAgain()
	{
		BeginWithNoData();
		DeltaDNA.DDNA.SetCampaign(SegmentsBoard.ORDER_SYSTEM_DECISION_POINT, new Dictionary<string, object> { { "userGroup", "B" } }, null);
		PlayTheOpeningFightWithOrders();
		Assert.IsType<StartingTutorial>(Tutorial.Instance.ActiveStage);
		Assert.True(GameFSM.gameData.IsTutorialCompleted(typeof(AddHealthTutorial)));
		Assert.True(GameFSM.gameData.IsTutorialCompleted(typeof(FirstCombatTapOrderTutorial)));

		Reboot();
		Assert.Equal(GameFSM.CITY_SCENE, SceneManager.GetActiveScene().name);
		Assert.Null(UnityEngine.Object.FindObjectOfType<FirstCombatIntroWithOrderSystem>());
	}
}
