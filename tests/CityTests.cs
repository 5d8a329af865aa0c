using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using GameSparks.Server;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The city's jobs from the start (Program.Run), through the shipped HUD, its windows and the buildings' data: the
/// first tutorial of a new game, building and upgrading, production, obstacles, the alchemist, armory and
/// storehouse, the savings pot, the merchant, boosters, the city's levels, and the save a second boot loads.
/// </summary>
public class CityTests : GameTest
{
	[Fact]
	public void ANewGamesFirstTutorialPlacesTheStartingCityAndRunsThroughItsStepsToASavedEnd()
	{
		Boot();
		CityManager city = CityManager.Instance;
		Assert.NotNull(city.FindBuilding(UniqueBuildingTypes.HQ));
		Assert.NotNull(city.FindBuilding("CityResidence"));
		StartingTutorial tutorial = Tutorial.Instance.FindStage<StartingTutorial>();
		Assert.Same(tutorial, Tutorial.Instance.ActiveStage);

		NextDialog();
		NextDialog();
		Assert.True(CityHud.Instance.writeNameWindow.IsOpen);
		// The player types the city's name: the HUD and the city's 3D label show it.
		InputField cityName = CityHud.Instance.writeNameWindow.inputText;
		// A name of spaces only is swapped for a random one, which the field and the labels show.
		cityName.text = "   ";
		cityName.DeactivateInputField();
		Assert.NotEqual("   ", cityName.text);
		Assert.Equal(cityName.text, CityHud.Instance.userName3d.text);
		cityName.ActivateInputField();
		cityName.text = "Nova Roma";
		cityName.DeactivateInputField();
		Assert.Equal("Nova Roma", CityHud.Instance.userName3d.text);
		Tap(CityHud.Instance.writeNameWindow.okButton);
		Assert.Equal("Nova Roma", GameFSM.userSaveGame.GetUserInfo().GetUserName());
		NextDialog();
		Tap(CityHud.Instance.buildButton);
		Tap(CityHud.Instance.constructionWindow.buttons[1]);
		Tap(CityHud.Instance.constructionWindow.SearchBuildingInfo("GladiatorResidence").buildButton);
		Place();
		Building residence = city.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
		Assert.True(residence.IsUpgradeActive());

		PassTime(TimeSpan.FromMinutes(11));
		Assert.True(Tutorial.Instance.isTutorialDone<StartingTutorial>());
		city.SelectBuildingManually(residence);
		Assert.Equal(1, residence.GetLevel());
		// The built residence starts its own tutorial.
		Assert.IsType<StatueTutorial>(Tutorial.Instance.ActiveStage);

		Reboot();
		Assert.True(Tutorial.Instance.isTutorialDone<StartingTutorial>());
		Assert.IsType<StatueTutorial>(Tutorial.Instance.ActiveStage);
		Assert.Equal(1, CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE).GetLevel());
	}

	[Fact]
	public void BuildingsFromTheConstructionWindowArePaidBuiltAndSavedOrOfferedForHardCoinsWhenGoldIsShort()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		int gold = wallet.GetResource(ResourceTypes.GOLD);

		Building warehouse = Build(0, "Warehouse");
		Assert.Equal(gold - 150, wallet.GetResource(ResourceTypes.GOLD));
		Task<TaskTypes> construction = warehouse.GetActiveTask(TaskTypes.UPGRADE).Single();
		Assert.Equal(Status.PROGRESS, construction.status);
		Assert.Equal(0, warehouse.GetLevel());
		PassTime(TimeSpan.FromMinutes(6));
		Tap(ManualTaskIcon.GetManualTaskIcon(warehouse).button_Upgrade);
		Assert.Equal(1, warehouse.GetLevel());
		Assert.Equal(1, GameFSM.gameData.buildings[warehouse.GetId()].level);
		Assert.Equal(2000, wallet.GetMaxCapacity(ResourceTypes.GOLD));

		Building mine = Build(0, "GoldMine");
		Assert.Equal(gold - 250, wallet.GetResource(ResourceTypes.GOLD));
		PassTime(TimeSpan.FromMinutes(6));
		Tap(ManualTaskIcon.GetManualTaskIcon(mine).button_Upgrade);
		Assert.Equal(1, GameFSM.gameData.buildings[mine.GetId()].level);
		Assert.Equal(2, CityManager.Instance.GetEntitiesOfType<ProductionBuilding>().Count);

		// The alchemist asks for 700, more than is left: the offer of the missing gold for hard coins opens, and is
		// declined.
		int buildings = GameFSM.gameData.buildings.Count;
		Tap(CityHud.Instance.buildButton);
		Tap(CityHud.Instance.constructionWindow.SearchBuildingInfo("Alchemist").buildButton);
		Place();
		GFFBuyHardWindow offer = CityHud.Instance.buyHardWindow;
		Assert.True(offer.IsOpened);
		Assert.Equal(RebornLocalization.GetAndReplace("BUY_RESOURCES_MESSAGE", "[VALUE]", RebornLocalization.Get("_ALCHEMIST")), offer.messageTxt.text);
		Tap(offer.closeButton);
		Assert.Equal(gold - 250, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(buildings, GameFSM.gameData.buildings.Count);
		Assert.Null(CityManager.Instance.FindBuilding("Alchemist"));
	}

	/// <summary>A building placed while another is under construction and with too little gold opens the offer to
	/// finish the other one and buy the missing gold for hard coins; when the other one is finished meanwhile, the
	/// offer opens again still asking for the missing gold, and the new building is not placed for nothing.</summary>
	[Fact]
	public void TheOfferForMissingGoldStillAsksForItWhenTheConstructionUnderwayEndsMeanwhile()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		Build(0, "GoldMine");
		wallet.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, 200));
		int gold = wallet.GetResource(ResourceTypes.GOLD);
		int hardCoins = wallet.GetResource(ResourceTypes.HARD_COIN);

		Tap(CityHud.Instance.buildButton);
		Tap(CityHud.Instance.constructionWindow.SearchBuildingInfo("Alchemist").buildButton);
		Place();
		GFFBuyHardWindow offer = CityHud.Instance.buyHardWindowWithBecomeVIP;
		Assert.True(offer.IsOpened);
		int goldPrice = offer.hardButton.NeededResourcesCost;
		Assert.True(goldPrice > 0);

		PassTime(TimeSpan.FromMinutes(6));
		Assert.True(offer.IsOpened);
		Assert.Equal(goldPrice, offer.hardButton.TotalHardCost);
		Assert.Null(CityManager.Instance.FindBuilding("Alchemist"));
		Assert.Equal(gold, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(hardCoins, wallet.GetResource(ResourceTypes.HARD_COIN));
	}

	[Fact]
	public void ABuildingIsUpgradedByItsWindowOrAtOnceForHardCoinsAndTheHeadquartersByItsOwnWindow()
	{
		CityAfterTheFirstTutorial();
		CityManager city = CityManager.Instance;
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		Building headquarters = city.FindBuilding(UniqueBuildingTypes.HQ);

		city.SelectBuildingManually(headquarters);
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		Assert.True(CityHud.Instance.headquarterSelectedWindow.IsOpened);
		int gold = wallet.GetResource(ResourceTypes.GOLD);
		Tap(UpgradeButton(CityHud.Instance.headquarterSelectedWindow));
		Assert.Equal(gold - 500, wallet.GetResource(ResourceTypes.GOLD));
		TapGround();
		PassTime(TimeSpan.FromMinutes(31));
		Tap(ManualTaskIcon.GetManualTaskIcon(headquarters).button_Upgrade);
		Assert.Equal(2, CityManager.GetHqLevel());
		PlayTheHeroesResidenceTutorial();

		Building mine = city.FindBuilding("GoldMine");
		city.SelectBuildingManually(mine);
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		gold = wallet.GetResource(ResourceTypes.GOLD);
		Tap(UpgradeButton(CityHud.Instance.buildingSelectedWindow));
		Assert.Equal(gold - 400, wallet.GetResource(ResourceTypes.GOLD));
		Assert.True(mine.IsUpgradeActive());
		TapGround();
		PassTime(TimeSpan.FromMinutes(21));
		Tap(ManualTaskIcon.GetManualTaskIcon(mine).button_Upgrade);
		Assert.Equal(2, GameFSM.gameData.buildings[mine.GetId()].level);

		// The warehouse's upgrade paid in hard coins: its gold and its time in one price, and it stands at once.
		Building warehouse = city.FindBuilding("Warehouse");
		city.SelectBuildingManually(warehouse);
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		gold = wallet.GetResource(ResourceTypes.GOLD);
		int hardCoins = wallet.GetResource(ResourceTypes.HARD_COIN);
		GFFBuyHardButton now = CityHud.Instance.buildingSelectedWindow.hardButtonAnchor.GetComponentInChildren<GFFBuyHardButton>();
		int price = now.TotalHardCost;
		Assert.True(price > 0);
		Tap(now.buyHardButton);
		Assert.Equal(2, warehouse.GetLevel());
		Assert.False(warehouse.IsUpgradeActive());
		Assert.Equal(hardCoins - price, wallet.GetResource(ResourceTypes.HARD_COIN));
		Assert.Equal(gold, wallet.GetResource(ResourceTypes.GOLD));
		Assert.False(CityHud.Instance.buildingSelectedWindow.IsOpened);
	}

	[Fact]
	public void AHarvestAddsWhatTheMineProducedUpToTheWarehousesRoomAndKeepsTheRest()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		ProductionBuilding mine = CityManager.Instance.GetEntitiesOfType<ProductionBuilding>().Single();
		RebornButton harvest = CityHud.Instance.GetComponentsInChildren<HarvestIcon>().First().GetComponent<RebornButton>();
		Tap(harvest);
		int gold = wallet.GetResource(ResourceTypes.GOLD);
		Assert.Equal(0, mine.GetStoredResources());

		// A first-level mine holds 50 gold, made at 0.05 a second: full in twenty minutes.
		PassTime(TimeSpan.FromMinutes(20));
		Assert.Equal(50, mine.GetStoredResources());
		Tap(harvest);
		Assert.Equal(gold + 50, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(0, mine.GetStoredResources());

		// Full again, with less room left in the warehouse: the room is taken, the rest stays in the mine.
		PassTime(TimeSpan.FromMinutes(40));
		Assert.Equal(50, mine.GetStoredResources());
		int room = 1000 - wallet.GetResource(ResourceTypes.GOLD);
		Assert.InRange(room, 1, 49);
		Tap(harvest);
		Assert.Equal(1000, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(50 - room, mine.GetStoredResources());

		PassTime(TimeSpan.FromSeconds(1));
		Tap(harvest);
		Assert.Equal(1000, wallet.GetResource(ResourceTypes.GOLD));
		Assert.True(CityHud.Instance.errorInfoWindow.IsOpened);
		Tap(CityHud.Instance.errorInfoWindow.closeButton);
	}

	[Fact]
	public void ASecondMineBuiltFromTheConstructionWindowProducesOnceFinished()
	{
		CityAfterTheFirstTutorial();
		ProductionBuilding mine = (ProductionBuilding)Build(0, "GoldMine");
		PassTime(TimeSpan.FromMinutes(6));
		Tap(ManualTaskIcon.GetManualTaskIcon(mine).button_Upgrade);
		PassTime(TimeSpan.FromMinutes(20));
		Assert.Equal(50, mine.GetStoredResources());
	}

	[Fact]
	public void AnObstacleIsRemovedForItsPriceThroughItsButtonGivesItsResourceAndStaysRemoved()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		CityObstacle tree = GameObject.FindGameObjectsWithTag("CityObstacle").Select(_o => _o.GetComponent<CityObstacle>()).Single(_o => _o.name == "Tree");
		string id = tree.GetId();
		int gold = wallet.GetResource(ResourceTypes.GOLD);
		int wood = wallet.GetResource(ResourceTypes.WOOD);

		RemoveObstacle("Tree");
		Assert.Equal(gold - 50, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(wood + 120, wallet.GetResource(ResourceTypes.WOOD));
		Assert.True(tree == null);
		Assert.True(GameFSM.gameData.IsObstacleRemoved(id));

		// The game goes on a few seconds (it saves a moment after such a change), then is closed and opened again.
		Wait(4f);
		Reboot();
		Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("CityObstacle"), _o => _o.name == "Tree");
		Assert.Contains(GameObject.FindGameObjectsWithTag("CityObstacle"), _o => _o.name == "Rock");
	}

	[Fact]
	public void TheAlchemistTurnsTheWoodChosenOnItsBarIntoGoldAtItsLevelsRate()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		Alchemist alchemist = (Alchemist)Build(0, "Alchemist");
		PassTime(TimeSpan.FromMinutes(31));
		Tap(ManualTaskIcon.GetManualTaskIcon(alchemist).button_Upgrade);
		RemoveObstacle("Tree");
		int gold = wallet.GetResource(ResourceTypes.GOLD);
		Assert.Equal(120, wallet.GetResource(ResourceTypes.WOOD));

		CityManager.Instance.SelectBuildingManually(alchemist);
		Tap(CityHud.Instance.buildingSelectedButtons.specialButton);
		AlchemistWindow window = CityHud.Instance.alchemisWindow;
		Assert.True(window.IsOpened);
		// A first-level alchemist gives half a gold a wood: the bar counts in twos, and all 120 give 60.
		Slider bar = window.GetComponentInChildren<AlchemistResourceBar>().GetComponentInChildren<Slider>();
		Assert.Equal(60f, bar.maxValue);
		bar.value = bar.maxValue;
		Tap(window.GetComponentsInChildren<RebornButton>().Single(_b => _b.name == "ConvertButton"));
		Assert.Equal(60, alchemist.GetGoldFromResource(ResourceTypes.WOOD, 120));
		Assert.Equal(gold + 60, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(0, wallet.GetResource(ResourceTypes.WOOD));
	}

	[Fact]
	public void TheCaravanIsBuiltAndUpgradedAndEachLevelTravelsFurther()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		int gold = wallet.GetResource(ResourceTypes.GOLD);
		Caravan caravan = (Caravan)Build(0, "Caravan");
		Assert.Equal(gold - 250, wallet.GetResource(ResourceTypes.GOLD));
		PassTime(TimeSpan.FromMinutes(10));
		Tap(ManualTaskIcon.GetManualTaskIcon(caravan).button_Upgrade);
		Assert.Equal(1, caravan.GetTravelDistance());

		// Its window tells how much further the next level travels, and upgrades it.
		CityManager.Instance.SelectBuildingManually(caravan);
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		BuildingPropertyRow distance = CityHud.Instance.buildingSelectedWindow.GetComponentsInChildren<BuildingPropertyRow>()
			.Single(_row => _row.message.text == RebornLocalization.Get("TRAVEL_DISTANCE"));
		Assert.Equal("1", distance.value.text);
		Assert.Equal("+1", distance.nextValue.text);
		gold = wallet.GetResource(ResourceTypes.GOLD);
		Tap(UpgradeButton(CityHud.Instance.buildingSelectedWindow));
		Assert.Equal(gold - 600, wallet.GetResource(ResourceTypes.GOLD));
		TapGround();
		PassTime(TimeSpan.FromMinutes(40));
		Tap(ManualTaskIcon.GetManualTaskIcon(caravan).button_Upgrade);
		Assert.Equal(2, caravan.GetTravelDistance());
		Assert.Equal(new[] { 2 }, GameFSM.gameData.GetBuildingLevels("Caravan"));
	}

	/// <summary>
	/// The caravan's levels open the map's paths: without a caravan the first path stands alone with the caravan's
	/// button on it, whose tap shows on the map the caravan's level the next path asks; built, the caravan opens the
	/// second path, whose missions show, and its button moves there; at its last level the third path opens and the
	/// button is gone; the second path's first mission, next after the first path won, is entered from its button.
	/// </summary>
	[Fact]
	public void EachCaravanLevelUnlocksTheMapsNextPathWhoseMissionsAreEntered()
	{
		CityAfterTheFirstTutorial();
		PlayTheFirstBattle();
		HireTwoGladiators();
		BattleTests.OpenMap();
		MapManager map = MapManager.Instance;
		Assert.False(map.paths[1].isUnlocked);
		Assert.Same(map.paths[0].caravanTransform, map.Caravan3DButton.transform.parent);
		Assert.True(map.Caravan3DButton.gameObject.activeInHierarchy);
		// Tapped, the button tells on the map what the next path asks.
		Tap(map.Caravan3DButton.GetComponent<RebornButton>());
		Assert.True(MapHud.Instance.errorInfoWindow.IsOpened);
		Assert.Equal("Upgrade the caravan to level 1.", MapHud.Instance.errorInfoWindow.msgLabel.text);
		Tap(MapHud.Instance.errorInfoWindow.closeButton);

		// Built, the caravan travels to the second path; a player who has won the first one.
		Tap(MapHud.Instance.cityBtn);
		int frames;
		Assert.True(Program.RunUntilInCity(600, out frames));
		Caravan caravan = (Caravan)Build(0, "Caravan");
		PassTime(TimeSpan.FromMinutes(10));
		Tap(ManualTaskIcon.GetManualTaskIcon(caravan).button_Upgrade);
		foreach (CampaignMapMission mission in map.paths[0].campaignMissions)
		{
			GameFSM.gameData.progress.SetCampaignResultStars(MapManager.DEFAULT_CAMPAIGN_ID, "Path 0", mission.mission.GetName(), 1);
		}
		BattleTests.OpenMap();
		Assert.True(map.paths[1].isUnlocked);
		Assert.True(map.paths[1].campaignMissions.All(_mission => _mission.uiBtn != null && _mission.uiBtn.gameObject.activeInHierarchy));
		Assert.False(map.paths[2].isUnlocked);
		Assert.Same(map.paths[1].caravanTransform, map.Caravan3DButton.transform.parent);

		// Its last level reaches the third path: no path is left to open, and no button.
		Tap(MapHud.Instance.cityBtn);
		Assert.True(Program.RunUntilInCity(600, out frames));
		caravan = (Caravan)CityManager.Instance.FindBuilding("Caravan");
		// The gold its last level costs, more than the city holds past the first battle and the level-up tutorial.
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 600);
		CityManager.Instance.SelectBuildingManually(caravan);
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		Tap(UpgradeButton(CityHud.Instance.buildingSelectedWindow));
		TapGround();
		PassTime(TimeSpan.FromMinutes(40));
		Tap(ManualTaskIcon.GetManualTaskIcon(caravan).button_Upgrade);
		BattleTests.OpenMap();
		Assert.True(map.paths[2].isUnlocked);
		Assert.True(map.Caravan3DButton == null);

		Tap(map.LastCampaignMission3DButton.btn);
		CampaignMissionWindow window = (CampaignMissionWindow)MapHud.Instance.campaignMissionWindow;
		Assert.Equal("Campaign_Mission_1_0", window.MatchSnapshot.baseMatchName);
		Tap(window.costButton.buyButton);
		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState, 300);
		Assert.Equal("Path 1", ((CampaignMatch)CombatManager.Instance.BaseMatch).pathId);
	}

	[Fact]
	public void TheCityIsSavedAndUploadedAndASecondBootLoadsItsBuildings()
	{
		CityAfterTheFirstTutorial();
		PlayTheFirstBattle();
		Building warehouse = Build(0, "Warehouse");
		PassTime(TimeSpan.FromMinutes(6));
		Tap(ManualTaskIcon.GetManualTaskIcon(warehouse).button_Upgrade);
		string[] city = CityManager.Instance.buildingsInsideCity.Select(_b => _b.GetId() + " " + _b.GetLevel()).OrderBy(_b => _b).ToArray();
		// The first tutorial's five, the school the level-up tutorial built and the warehouse.
		Assert.Equal(7, city.Length);

		// A few seconds on, the game has saved and sent its save to the server, where it is the player's game data.
		Wait(5f);
		string playerId = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
		GameSparksServer.Player player = GameSparksServer.Instance.Players.Single(_p => _p.Id == playerId);
		GameSparksServer.Upload upload = GameSparksServer.Instance.Uploads[(string)player.UserInfo["gameDataUploadId"]];
		Assert.Equal("GameData", upload.FileName);
		Assert.True(upload.Complete);
		Assert.NotEmpty(upload.Data);

		Reboot();
		Assert.False(GameFSM.Instance.FirstExecution);
		Assert.Equal(city, CityManager.Instance.buildingsInsideCity.Select(_b => _b.GetId() + " " + _b.GetLevel()).OrderBy(_b => _b).ToArray());
		Assert.Null(Tutorial.Instance.ActiveStage);
		Assert.Equal(2000, GFFResourcesManager.Instance.GetMaxCapacity(ResourceTypes.GOLD));
	}

	[Fact]
	public void TheSavingsPotSwitchedOnByItsEngagementSavesAShareOfTheHardCoinsSpentAndItsPurchaseGoesToBillingWhichLeavesItUnpaid()
	{
		// The analytics service's engagement, asked at the boot, switches this player's savings pot on: a player past
		// the first tutorials (whose statue the pot, still off, saved nothing of) and the first battle opens the game.
		CityAfterTheFirstTutorial();
		PlayTheFirstBattle();
		EngineLoop.Reset();
		NewProcess();
		DDNA.SetCampaign("SavingsHardCoins", new Dictionary<string, object> { { "enableSavingsFeature", "true" } }, null);
		Boot();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		Assert.False(CityHud.Instance.hardCoinsSavingsButton.gameObject.activeSelf);
		Building warehouse = CityManager.Instance.FindBuilding("Warehouse");
		CityManager.Instance.SelectBuildingManually(warehouse);
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		GFFBuyHardButton now = CityHud.Instance.buildingSelectedWindow.hardButtonAnchor.GetComponentInChildren<GFFBuyHardButton>();
		int spent = now.TotalHardCost;
		Tap(now.buyHardButton);
		int saved = HardCoinsSavingsController.Instance.GetSavings();
		Assert.Equal(Math.Max(1, (int)(spent * 0.1f)), saved);
		// A payment of more hard coins than the wallet holds takes nothing, and so saves nothing.
		int left = wallet.GetResource(ResourceTypes.HARD_COIN);
		Assert.True(wallet.TrySubstract(new GFFResourcesCollection(ResourceTypes.HARD_COIN, left + 1), null).quantity < 0);
		Assert.Equal(left, wallet.GetResource(ResourceTypes.HARD_COIN));
		Assert.Equal(saved, HardCoinsSavingsController.Instance.GetSavings());

		Tap(CityHud.Instance.hardCoinsSavingsButton.button);
		HardCoinsSavingsWindow window = CityHud.Instance.hardCoinsSavingsWindow;
		Assert.True(window.IsOpened);
		Assert.Contains(window.GetComponentsInChildren<Text>(), _t => _t.text == saved.ToString());
		List<string> failed = new List<string>();
		ShopManager.Instance.OnGHPurchaseFailed += (_product, _error) => failed.Add(_product.definition.id + " " + _error);
		int hardCoins = wallet.GetResource(ResourceTypes.HARD_COIN);
		Tap(window.GetComponentInChildren<GladiatorHeroesShopItemButton>().buyButton);
		Assert.Equal(new[] { "com.gladiators.piggybank Purchasing Unavailable" }, failed);
		Assert.Equal(hardCoins, wallet.GetResource(ResourceTypes.HARD_COIN));
		Assert.Equal(saved, HardCoinsSavingsController.Instance.GetSavings());
		Assert.False(CityHud.Instance.pendingRewardsWindow.IsOpened);

		// Opened again with no engagement, the pot is off: its button hides, and hard coins spent save nothing.
		Wait(5f);
		Reboot();
		Assert.Equal(saved, HardCoinsSavingsController.Instance.GetSavings());
		Assert.False(CityHud.Instance.hardCoinsSavingsButton.gameObject.activeSelf);
		CityManager.Instance.SelectBuildingManually(CityManager.Instance.FindBuilding("GoldMine"));
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		hardCoins = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
		Tap(CityHud.Instance.buildingSelectedWindow.hardButtonAnchor.GetComponentInChildren<GFFBuyHardButton>().buyHardButton);
		Assert.True(GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN) < hardCoins);
		Assert.Equal(saved, HardCoinsSavingsController.Instance.GetSavings());
	}

	[Fact]
	public void TheMerchantStandingInTheCityOpensItsWindowWhoseCoinChestIsPaidAndGivesItsRewardsAndTooFewCoinsTakeNothing()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		CityHud hud = CityHud.Instance;
		// Room in the warehouse for the gold the chest holds.
		wallet.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, 500));
		wallet.TryAdd(ResourceTypes.HARD_COIN, 60 - wallet.GetResource(ResourceTypes.HARD_COIN));
		int gold = wallet.GetResource(ResourceTypes.GOLD);

		// A tap on the merchant, then on its special button, opens its window; the coin chest asks 50.
		CityManager.Instance.SelectBuildingManually(UnityEngine.Object.FindObjectOfType<Merchant>());
		Tap(hud.buildingSelectedButtons.specialButton);
		Assert.True(hud.merchantWindow.IsOpened);
		MerchantChestButton chest = hud.merchantWindow.chestColumns[2].chestButtons[0];
		Assert.Equal("50", chest.price.quantityLabel.text);
		Tap(chest.chestButton);
		Assert.True(hud.merchantPreviewWindow.IsOpened);
		Tap(hud.merchantPreviewWindow.buyButton.buyButton);
		Assert.Equal(10, wallet.GetResource(ResourceTypes.HARD_COIN));
		Assert.True(hud.merchantRewardsWindow.IsOpened);

		// Its three gold pouches wait as the player's pending reward until the chest's window gives them.
		RewardsRegistry drawn = GameFSM.gameData.pendingRewards.Single().LoadRegistry();
		int drawnGold = EventTests.Quantity(drawn, ResourceTypes.GOLD);
		Assert.InRange(drawnGold, 150, 600);
		EventTests.ClaimChest(hud.merchantRewardsWindow);
		Assert.Equal(gold + drawnGold, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Empty(GameFSM.gameData.pendingRewards);

		// Ten coins left: the chest is refused, the coins' shop opens and nothing is taken.
		CityManager.Instance.SelectBuildingManually(UnityEngine.Object.FindObjectOfType<Merchant>());
		Tap(hud.buildingSelectedButtons.specialButton);
		Tap(chest.chestButton);
		Tap(hud.merchantPreviewWindow.buyButton.buyButton);
		Assert.True(GladiatorShopWindows.Instance.shopContent.activeInHierarchy);
		Assert.Equal(10, wallet.GetResource(ResourceTypes.HARD_COIN));
		Assert.Equal(gold + drawnGold, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Empty(GameFSM.gameData.pendingRewards);
		Assert.False(hud.merchantRewardsWindow.IsOpened);
	}

	[Fact]
	public void CityExperienceFromATaskRaisesTheLevelWhoseWindowOpensTheChestOfItsRewardsWhichAreGiven()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		Building residence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
		CityManager.Instance.SelectBuildingManually(residence);
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		Tap(UpgradeButton(CityHud.Instance.buildingSelectedWindow));
		TapGround();
		PassTime(TimeSpan.FromMinutes(31));
		Assert.Equal(1, CityManager.GetCityLevel());

		// The residence's second level brings 90 experience: with the 10 of the first, the city reaches level 2.
		Tap(ManualTaskIcon.GetManualTaskIcon(residence).button_Upgrade);
		Assert.Equal(2, CityManager.GetCityLevel());
		CityLevelUpWindow levelUp = CityHud.Instance.levelUpWindow;
		Assert.True(levelUp.IsOpened);
		EngineLoop.RunUntil(() => levelUp.areaToClickAndOpenChest.gameObject.activeInHierarchy, 300);
		Wait(1f);
		int gold = wallet.GetResource(ResourceTypes.GOLD);
		int hardCoins = wallet.GetResource(ResourceTypes.HARD_COIN);
		Tap(levelUp.areaToClickAndOpenChest);
		ChestRewardsWindow rewards = levelUp.GetComponentInChildren<ChestRewardsWindow>(true);
		EngineLoop.RunUntil(() => rewards.IsOpen(), 60);
		Assert.Equal(2, rewards.GetComponentsInChildren<ResourceRewardInfo>().Length);
		Tap(rewards.claimBtn);
		Assert.Equal(gold + 300, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(hardCoins + 5, wallet.GetResource(ResourceTypes.HARD_COIN));
		Assert.False(levelUp.IsOpened);
	}

	[Fact]
	public void ThePlayersLeagueFameAnnouncesItsNewDivisionBackInTheCity()
	{
		CityAfterTheFirstTutorial();
		PlayTheFirstBattle();
		// The player's league matches have brought 150 fame, and the game is saved.
		GameFSM.userSaveGame.GetUserInfo().OverrideFame(150);
		SaveGameManager.Instance.SaveGame();

		// Back in the city, the league's second division (from 100 fame) is announced.
		Reboot();
		DivisionChangeWindow division = CityHud.Instance.divisionChangeWindow;
		EngineLoop.RunUntil(() => division.IsOpened, 120);
		Assert.True(division.IsOpened);
		Assert.Equal(1, GameFSM.userSaveGame.GetUserInfo().GetDivision());
		Assert.Equal(RebornLocalization.Get("LEAGUE_LEVEL", RebornLocalization.Get("DIVISION_SILVER")), division.leagueLevelTitle.text);
	}

	[Fact]
	public void AnItemSoldFromTheArmoryPaysItsValueAndTheRecoverTabBuysItBackForTheSame()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		Building armory = Build(1, "Armory");
		PassTime(TimeSpan.FromMinutes(11));
		Tap(ManualTaskIcon.GetManualTaskIcon(armory).button_Upgrade);
		EquipableItemData gladius = new EquipableItemData("EquipableItems/ONEHAND/Gladius");
		GameFSM.gameData.AddArmoryItem(gladius, true);
		CityManager.Instance.SelectBuildingManually(armory);
		Tap(CityHud.Instance.buildingSelectedButtons.specialButton);
		GFFArmoryWindow window = CityHud.Instance.armoryWindow;
		Assert.True(window.IsOpened);
		GFFSlotArmory slot = window.slots.OfType<GFFSlotArmory>().Single(_slot => _slot.Item == gladius);
		int value = int.Parse(slot.price.text);
		Assert.True(value > 0);
		int gold = wallet.GetResource(ResourceTypes.GOLD);

		Tap(slot.sell);
		Assert.Equal(gold + value, wallet.GetResource(ResourceTypes.GOLD));
		Assert.DoesNotContain(gladius, GameFSM.gameData.armory.GetAllItems(true));
		Assert.Contains(gladius, GameFSM.gameData.armory.GetAllRecoverItems());

		// Bought back from the recover tab, it costs what it paid and the tab, now empty, hides; one coin short of
		// that, the buy-back is refused and the item stays in the tab.
		Tap(window.buttons[1]);
		int spent = wallet.GetResource(ResourceTypes.GOLD) - value + 1;
		wallet.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, spent));
		Tap(window.slots.OfType<GFFSlotArmory>().Single(_slot => _slot.Item == gladius).sell);
		Assert.Equal(value - 1, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Contains(gladius, GameFSM.gameData.armory.GetAllRecoverItems());
		wallet.TryAdd(ResourceTypes.GOLD, spent);
		Tap(window.slots.OfType<GFFSlotArmory>().Single(_slot => _slot.Item == gladius).sell);
		Assert.Equal(gold, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Contains(gladius, GameFSM.gameData.armory.GetAllItems(true));
		Assert.Empty(GameFSM.gameData.armory.GetAllRecoverItems());
		Assert.False(window.buttons[1].gameObject.activeSelf);
	}

	/// <summary>An item taken from a full inventory's slot is the one its removal reports, though the slot at once takes
	/// the item waiting in overflow; an empty entry left in overflow is dropped while listing or refilling.</summary>
	[Fact]
	public void AnItemRemovedFromAFullInventoryIsTheOneReportedAndTheOverflowWaitingMovesIntoItsSlot()
	{
		Inventory<ConsumableItemData> inventory = new Inventory<ConsumableItemData>();
		inventory.Init(1, true);
		ConsumableItemData first = new ConsumableItemData("ConsumableItems/HEALING/HealingPotion");
		ConsumableItemData second = new ConsumableItemData("ConsumableItems/HEALING/HealingPotion");
		ConsumableItemData third = new ConsumableItemData("ConsumableItems/HEALING/HealingPotion");
		inventory.AddItem(first, SlotType.Generic);
		inventory.AddItem(second, SlotType.Generic);
		inventory.AddItem(third, SlotType.Generic);
		List<ConsumableItemData> removed = new List<ConsumableItemData>();
		inventory.OnItemRemoved += _slot => removed.Add(_slot.itemData);

		inventory.RemoveItem(first);
		inventory.RemoveItem(second.id);
		Assert.Equal(new[] { first, second }, removed);
		Assert.Equal(new[] { third }, inventory.GetAllItems(true));

		inventory.overflowItems.Add(new ItemSlot<ConsumableItemData>(SlotType.Generic));
		inventory.AddItem(first, SlotType.Generic);
		Assert.Equal(new[] { first }, inventory.GetAllOverflowItems());
		inventory.overflowItems.Insert(0, new ItemSlot<ConsumableItemData>(SlotType.Generic));
		inventory.RemoveItem(third);
		Assert.Equal(new[] { first }, inventory.GetAllItems(true));
		Assert.Empty(inventory.overflowItems);
	}

	/// <summary>A building whose footprint ends on the grid's last column meets the one standing there.</summary>
	[Fact]
	public void AFootprintEndingOnTheGridsLastColumnMeetsTheBuildingStandingThere()
	{
		GameObject gridObject = new GameObject("Grid");
		gridObject.SetActive(false);
		GFFGridManager grid = gridObject.AddComponent<GFFGridManager>();
		grid.squareSize = 1;
		grid.bounds = new Bounds(Vector3.zero, new Vector3(4, 0, 4));
		grid.CreateGrid();
		Transform standing = new GameObject("Standing").transform;
		standing.position = new Vector3(3.5f, 0, 0.5f);
		grid.PlaceObjectInGrid(standing, Vector2.one);

		Transform placed = new GameObject("Placed").transform;
		placed.position = new Vector3(3, 0, 1);
		Assert.True(grid.CheckIntersection(placed, new Vector2(2, 2)));
	}

	[Fact]
	public void AConsumableSoldFromTheStorehousePaysHardCoinsAndTheRecoverTabBuysItBack()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		ConsumableItemData potion = new ConsumableItemData("ConsumableItems/HEALING/HealingPotion");
		GameFSM.gameData.AddConsumableItem(potion, true);
		GFFStorehouseWindow window = BuildAndOpenTheStorehouse();
		GFFConsumableStorehouseSlotBase slot = window.slots.OfType<GFFConsumableStorehouseSlotBase>().Single(_slot => _slot.Item == potion);
		int price = int.Parse(slot.cosumanblePrice.text);
		Assert.True(price > 0);
		int hardCoins = wallet.GetResource(ResourceTypes.HARD_COIN);

		Tap(slot.sellButton);
		Assert.Equal(hardCoins + price, wallet.GetResource(ResourceTypes.HARD_COIN));
		Assert.Empty(GameFSM.gameData.inventoryConsumable.GetAllItems(true));
		Assert.Contains(potion, GameFSM.gameData.inventoryConsumable.GetAllRecoverItems());

		// One hard coin short of its price, the buy-back is refused and the potion stays in the tab.
		Tap(window.buttons[1]);
		int spent = wallet.GetResource(ResourceTypes.HARD_COIN) - price + 1;
		wallet.TrySubstract(new GFFResourcesCollection(ResourceTypes.HARD_COIN, spent));
		Tap(window.slots.OfType<GFFConsumableStorehouseSlotBase>().Single(_slot => _slot.Item == potion).sellButton);
		Assert.Equal(price - 1, wallet.GetResource(ResourceTypes.HARD_COIN));
		Assert.Contains(potion, GameFSM.gameData.inventoryConsumable.GetAllRecoverItems());
		wallet.TryAdd(ResourceTypes.HARD_COIN, spent);
		Tap(window.slots.OfType<GFFConsumableStorehouseSlotBase>().Single(_slot => _slot.Item == potion).sellButton);
		Assert.Equal(hardCoins, wallet.GetResource(ResourceTypes.HARD_COIN));
		Assert.Contains(potion, GameFSM.gameData.inventoryConsumable.GetAllItems(true));
		Assert.Empty(GameFSM.gameData.inventoryConsumable.GetAllRecoverItems());
	}

	[Fact]
	public void ABoosterUsedFromTheStorehouseRunsForItsHoursAndASecondOneReplacesItThroughTheConflictWindow()
	{
		CityAfterTheFirstTutorial();
		GameFSM.gameData.AddConsumableItem(new ConsumableItemData("ConsumableItems/BOOSTER/XpBooster"), true);
		// The storehouse's tutorial has the booster it gives used.
		GFFStorehouseWindow window = BuildAndOpenTheStorehouse();
		Assert.True(BoosterManager.Instance.CheckIfBoosterTypeIsActive(BoosterType.XP));
		GFFConsumableStorehouseSlotBase booster = window.slots.OfType<GFFConsumableStorehouseSlotBase>().Single(_slot => _slot.Item != null);
		Assert.Single(GameFSM.gameData.inventoryConsumable.GetAllItems(true));

		// Half an hour on, the second one asks whether to replace the running one, and starts a new hour.
		PassTime(TimeSpan.FromMinutes(30));
		Tap(booster.useButton);
		GFFStorehouseConflictWindow conflict = window.boosterConflictWindow;
		Assert.True(conflict.gameObject.activeSelf);
		Tap(conflict.transform.Find("Use").GetComponent<RebornButton>());
		EngineLoop.RunUntil(() => !conflict.gameObject.activeSelf, 10);
		Assert.Empty(GameFSM.gameData.inventoryConsumable.GetAllItems(true));
		Assert.InRange(BoosterManager.Instance.GetPendingTime(BoosterType.XP), 3590f, 3600f);

		PassTime(TimeSpan.FromMinutes(61));
		Assert.False(BoosterManager.Instance.CheckIfBoosterTypeIsActive(BoosterType.XP));
		Assert.Empty(BoosterManager.Instance.GetActiveBoosters());
	}

	/// <summary>A tap on the obstacle of that name, then on its removal button and the buy window's button.</summary>
	static void RemoveObstacle(string _name)
	{
		CityObstacle obstacle = GameObject.FindGameObjectsWithTag("CityObstacle").Select(_o => _o.GetComponent<CityObstacle>()).Single(_o => _o.name == _name);
		// A tap on the obstacle selects it (the engine's raycast picks it).
		CityManager.Instance.Fsm.ChangeState(CityManager.Instance.selectObstacleState, new System.Collections.Hashtable { { "obstacle", obstacle } });
		Tap(CityHud.Instance.obstacleSelectedButtons.GetComponent<RebornButton>());
		Tap(CityHud.Instance.buyWindow.resourcesButton.GetComponent<RebornButton>());
		EngineLoop.Step();
	}

	/// <summary>The upgrade button a building's window shows.</summary>
	static RebornButton UpgradeButton(GFFBuildingSelectedWindow _window)
	{
		return _window.multiResourceButtonAnchor.GetComponentInChildren<GFFMultiResourceButton>().buyButton;
	}

	/// <summary>A new game, its first tutorial played through: the headquarters, the residences, a gold mine and a
	/// warehouse stand at level 1.</summary>
	static void CityAfterTheFirstTutorial()
	{
		Boot();
		PlayTheFirstTutorial();
	}

	/// <summary>Builds a building from the construction window's tab: picked, placed and confirmed.</summary>
	internal static Building Build(int _tab, string _name)
	{
		Tap(CityHud.Instance.buildButton);
		if (_tab != 0)
		{
			Tap(CityHud.Instance.constructionWindow.buttons[_tab]);
		}
		Tap(CityHud.Instance.constructionWindow.SearchBuildingInfo(_name).buildButton);
		Place();
		return CityManager.Instance.buildingsInsideCity.Last();
	}

	/// <summary>Builds the storehouse from the construction window, finishes it, plays its tutorial (which has a
	/// booster used) and opens its window from its special button.</summary>
	static GFFStorehouseWindow BuildAndOpenTheStorehouse()
	{
		Building storehouse = Build(0, "Storehouse");
		PassTime(TimeSpan.FromMinutes(11));
		Tap(ManualTaskIcon.GetManualTaskIcon(storehouse).button_Upgrade);
		PlayTheStorehouseTutorial(storehouse);
		CityManager.Instance.SelectBuildingManually(storehouse);
		Tap(CityHud.Instance.buildingSelectedButtons.specialButton);
		Assert.True(CityHud.Instance.storehouseWindow.IsOpened);
		return CityHud.Instance.storehouseWindow;
	}

	/// <summary>Boots to the city (a new game on an empty data folder).</summary>
	static void Boot()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}

	/// <summary>Closes the game and opens it again on the same data folder.</summary>
	static void Reboot()
	{
		EngineLoop.Reset();
		NewProcess();
		Boot();
	}

	/// <summary>The game runs on for the given seconds of its frame loop.</summary>
	static void Wait(float _seconds)
	{
		EngineLoop.RunUntil(() => false, (int)(_seconds * 30));
	}

	/// <summary>A tap on the ground, away from any building: what was selected is no longer.</summary>
	static void TapGround()
	{
		Input.EndTap();
		EngineLoop.Step();
	}
}
