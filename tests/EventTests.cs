using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using GameSparks.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The merchant, the season merchant with its spin and the single-player events, in the booted city, through the
/// windows the city HUD ships and the data the game reads.
/// </summary>
public class EventTests : GameTest
{
	[Fact]
	public void AMerchantChestBoughtForTokensGivesWhatItsGeneratorDrawsAndTooFewTakeNothing()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		resources.TryAdd(ResourceTypes.TOKEN_CHALLENGE_GOLD, 4);
		// Room in the warehouse for the gold the chest may hold.
		resources.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, 500));
		int gold = resources.GetResource(ResourceTypes.GOLD);
		int coins = resources.GetResource(ResourceTypes.HARD_COIN);

		Building merchant = OpenTheMerchant();
		CityHud hud = CityHud.Instance;
		MerchantChestButton chest = hud.merchantWindow.chestColumns[0].chestButtons[1];
		chest.chestButton.Button.onClick.Invoke();
		Assert.True(hud.merchantPreviewWindow.IsOpened);
		EngineLoop.Step();

		// Four of the five gold tokens the chest asks: the buy window offers the rest for coins, nothing is taken.
		hud.merchantPreviewWindow.buyButton.buyButton.Button.onClick.Invoke();
		Assert.Equal(4, resources.GetResource(ResourceTypes.TOKEN_CHALLENGE_GOLD));
		Assert.False(hud.merchantRewardsWindow.IsOpened);
		Assert.Empty(GameFSM.gameData.pendingRewards);
		Assert.True(hud.buyHardWindow.IsOpened);
		hud.buyHardWindow.closeButton.Button.onClick.Invoke();
		Assert.True(hud.merchantPreviewWindow.gameObject.activeSelf);

		resources.TryAdd(ResourceTypes.TOKEN_CHALLENGE_GOLD, 1);
		hud.merchantPreviewWindow.buyButton.buyButton.Button.onClick.Invoke();
		Assert.Equal(0, resources.GetResource(ResourceTypes.TOKEN_CHALLENGE_GOLD));
		Assert.True(hud.merchantRewardsWindow.IsOpened);

		// What the generator drew waits as the player's pending reward until the chest's window gives it: a tap opens
		// the chest, each tap shows the next reward, then all show with the claim button.
		RewardsRegistry drawn = GameFSM.gameData.pendingRewards.Single().LoadRegistry();
		int drawnGold = Quantity(drawn, ResourceTypes.GOLD);
		Assert.InRange(drawnGold, 100, 400);
		Assert.Equal(5, Quantity(drawn, ResourceTypes.HARD_COIN));
		Assert.Equal(2, ClaimChest(hud.merchantRewardsWindow));
		Assert.Equal(gold + drawnGold, resources.GetResource(ResourceTypes.GOLD));
		Assert.Equal(coins + 5, resources.GetResource(ResourceTypes.HARD_COIN));
		Assert.Empty(GameFSM.gameData.pendingRewards);
		Assert.False(hud.merchantRewardsWindow.IsOpened);

		// A token chest bought waits its hour: the merchant shows its timer, and a tap only tells the player so.
		CityManager.Instance.SelectBuildingManually(merchant);
		hud.buildingSelectedButtons.specialButton.Button.onClick.Invoke();
		Assert.True(chest.timer.activeSelf);
		chest.chestButton.Button.onClick.Invoke();
		Assert.False(hud.merchantPreviewWindow.IsOpened);
		Assert.Equal("This chest is not ready yet.", hud.errorInfoWindow.msgLabel.text);
		hud.errorInfoWindow.closeButton.Button.onClick.Invoke();
		hud.merchantWindow.closeButton.Button.onClick.Invoke();
		Assert.Equal(0, GFFWindow.GetOpenedWindows());
	}

	[Fact]
	public void ASpinPlayedInTheSpinWindowStopsOnAPrizeThatIsCollectedAfterTheNextRoundComesUp()
	{
		BootWithLiveEvent(HalloweenEvent, ("liveEventsCarnival", "carnival-halloween", HalloweenCarnival));
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		resources.TryAdd(ResourceTypes.HALLOWEEN_SPECIAL_TICKET, 2);
		CityHud hud = CityHud.Instance;
		SeasonEventSpinWindow window = hud.seasonEventSpinWindow;

		// The carnival's spin in the city opens the spin window; the city waits in its minigame state.
		CityManager.Instance.SelectBuildingManually(UnityEngine.Object.FindObjectOfType<SeasonEventSpin>());
		hud.buildingSelectedButtons.specialButton.Button.onClick.Invoke();
		Assert.True(window.IsOpened);
		Assert.Same(CityManager.Instance.minigameState, CityManager.Instance.Fsm.GetCurrentState());
		SpinMinigameFsm minigame = window.spinMinigameFsm;

		// Spinning takes the two tickets; the host pulls the awning up on the first round's wheel.
		window.startSpinButton.buyButton.Button.onClick.Invoke();
		Assert.Equal(0, resources.GetResource(ResourceTypes.HALLOWEEN_SPECIAL_TICKET));
		EngineLoop.RunUntil(() => minigame.fsm.GetCurrentState() == minigame.idleState, 300);
		Assert.Equal(minigame.idleState, minigame.fsm.GetCurrentState());
		Assert.Equal(3, minigame.spinController.GetSpinPieces().Count);

		// A swipe sets the wheel running; it slows down and stops on the slice that decides the round, a prize in
		// this draw.
		SpinPiece landed = SwipeTheWheel(minigame);
		Assert.False(landed.prize.isDead);
		Assert.False(window.retryButton.gameObject.activeSelf);

		// A reward: it joins the prizes, and the next round's wheel comes up (the special round's two slices).
		RewardCollection prize = landed.rewardCollection;
		Assert.Same(prize, minigame.rewardsCollected.Single());
		EngineLoop.RunUntil(() => minigame.spinController.actualRound == 1 && minigame.fsm.GetCurrentState() == minigame.idleState, 600);
		Assert.Equal(2, minigame.spinController.GetSpinPieces().Count);

		// Collecting opens the prizes' chest and closes the minigame; the chest's window gives them.
		resources.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, 500));
		int before = resources.GetResource(((ResourceReward)prize.rewardType).resourceType);
		EngineLoop.RunUntil(() => window.collectButton.interactable, 300);
		window.collectButton.Button.onClick.Invoke();
		Assert.False(window.IsOpened);
		Assert.Same(CityManager.Instance.idleState, CityManager.Instance.Fsm.GetCurrentState());
		Assert.True(hud.merchantRewardsWindow.IsOpened);
		ClaimChest(hud.merchantRewardsWindow);
		Assert.Equal(before + prize.quantity, resources.GetResource(((ResourceReward)prize.rewardType).resourceType));
	}

	/// <summary>
	/// A lost spin keeps the player on the round: its retry costs the first of the retry prices in coins and puts the
	/// wheel back to idle on the same round, one retry counted (it lowers the dead slice's chance on the next spin).
	/// </summary>
	[Fact]
	public void ALostSpinIsRetriedForCoinsOnTheSameRound()
	{
		BootWithLiveEvent(HalloweenEvent, ("liveEventsCarnival", "carnival-halloween", HalloweenCarnival));
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		resources.TryAdd(ResourceTypes.HALLOWEEN_SPECIAL_TICKET, 2);
		resources.TryAdd(ResourceTypes.HARD_COIN, 30);
		int coins = resources.GetResource(ResourceTypes.HARD_COIN);
		CityHud hud = CityHud.Instance;
		SeasonEventSpinWindow window = hud.seasonEventSpinWindow;
		CityManager.Instance.SelectBuildingManually(UnityEngine.Object.FindObjectOfType<SeasonEventSpin>());
		hud.buildingSelectedButtons.specialButton.Button.onClick.Invoke();
		SpinMinigameFsm minigame = window.spinMinigameFsm;
		window.startSpinButton.buyButton.Button.onClick.Invoke();
		EngineLoop.RunUntil(() => minigame.fsm.GetCurrentState() == minigame.idleState, 300);

		// This draw of the wheel lands on the dead slice.
		UnityEngine.Random.InitState(2);
		Input.Swipe(new Vector2(100, 300), new Vector2(400, 300), 5);
		EngineLoop.RunUntil(() => minigame.fsm.GetCurrentState() == minigame.gameOverState, 1000);
		Assert.Same(minigame.gameOverState, minigame.fsm.GetCurrentState());
		Assert.Empty(minigame.rewardsCollected);
		Assert.True(window.retryButton.gameObject.activeSelf);
		Assert.True(window.finishButton.gameObject.activeSelf);
		Assert.False(window.closeButton.gameObject.activeSelf);
		Assert.Equal("30", window.retryButton.hardCostLabel.text);

		window.retryButton.buyHardButton.Button.onClick.Invoke();
		Assert.Equal(coins - 30, resources.GetResource(ResourceTypes.HARD_COIN));
		Assert.Same(minigame.idleState, minigame.fsm.GetCurrentState());
		Assert.Equal(0, minigame.spinController.actualRound);
		Assert.Equal(1, minigame.spinController.actualRetrys);
		Assert.False(window.retryButton.gameObject.activeSelf);

		// Leaving with nothing won closes the minigame; the city is idle again.
		window.closeButton.Button.onClick.Invoke();
		Assert.False(window.IsOpened);
		Assert.Same(CityManager.Instance.idleState, CityManager.Instance.Fsm.GetCurrentState());
	}

	[Fact]
	public void TheSeasonMerchantOpensTheCarnivalsChestForItsKeyAndRefusesWithoutOne()
	{
		BootWithLiveEvent(HalloweenEvent, ("liveEventsCarnival", "carnival-halloween", HalloweenCarnival));
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		CityHud hud = CityHud.Instance;
		CityManager.Instance.SelectBuildingManually(UnityEngine.Object.FindObjectOfType<SeasonEventMerchant>());
		hud.buildingSelectedButtons.specialButton.Button.onClick.Invoke();
		SeasonEventMerchantWindow window = hud.seasonEventMerchantWindow;
		Assert.True(window.IsOpened);
		SeasonEventMerchantWindowChest special = window.chests.Single(_chest => _chest.type == SeasonEventMerchantWindowChest.ChestType.SPECIAL);

		// No special key: an error, nothing opened; closing it shows the merchant again.
		special.openButton.buyButton.Button.onClick.Invoke();
		Assert.True(hud.errorInfoWindow.IsOpened);
		Assert.Equal("Not enough to buy this chest.", hud.errorInfoWindow.msgLabel.text);
		Assert.False(hud.merchantRewardsWindow.IsOpened);
		hud.errorInfoWindow.closeButton.Button.onClick.Invoke();
		Assert.True(window.gameObject.activeSelf);

		// With the key, the chest opens with the carnival's special content: ten coins and gold.
		resources.TryAdd(ResourceTypes.HALLOWEEN_SPECIAL_KEY, 1);
		resources.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, 500));
		int coins = resources.GetResource(ResourceTypes.HARD_COIN);
		special.openButton.buyButton.Button.onClick.Invoke();
		Assert.Equal(0, resources.GetResource(ResourceTypes.HALLOWEEN_SPECIAL_KEY));
		Assert.False(window.IsOpened);
		Assert.True(hud.merchantRewardsWindow.IsOpened);
		ClaimChest(hud.merchantRewardsWindow);
		Assert.Equal(coins + 10, resources.GetResource(ResourceTypes.HARD_COIN));
	}

	/// <summary>
	/// The season's special key bought with coins from the season merchant's chest opens that chest; two tickets an
	/// operator gives the player, opened from the inbox, spin the wheel to a prize.
	/// </summary>
	[Fact]
	public void ASpecialKeyBoughtWithCoinsOpensTheSpecialChestAndTicketsFromAnOperatorsGiftSpinTheWheel()
	{
		BootWithLiveEvent(HalloweenEvent, ("liveEventsCarnival", "carnival-halloween", HalloweenCarnival));
		string me = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
		SignInAsOperator();
		OnlineGiftMessageSO.GiftContent gift = new OnlineGiftMessageSO.GiftContent { chestReward = new ChestReward.ChestRewardInfo() };
		gift.concreteGifts.Add(new GiftManager.Gift("ResourceGift", "Halloween Ticket Reward", 2));
		SocialTests.Send(new OnlineMessage { messageType = OnlineMessageType.TYPE_GIFT, messageTarget = OnlineMessageTarget.TARGET_INDIVIDUAL, targetPlayerIds = me, titleKey = "GIFT_TITLE", descriptionKey = "GIFT_DESCRIPTION", body = GFFSerializator<OnlineGiftMessageSO.GiftContent>.Serialize(gift) });
		EngineLoop.Reset();
		NewProcess();
		OpenTheGameWithTheLiveEvent();
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		CityHud hud = CityHud.Instance;

		// Ten coins buy the special key, which opens the special chest: its ten coins come back.
		resources.TryAdd(ResourceTypes.HARD_COIN, 10);
		resources.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, 500));
		int coins = resources.GetResource(ResourceTypes.HARD_COIN);
		CityManager.Instance.SelectBuildingManually(UnityEngine.Object.FindObjectOfType<SeasonEventMerchant>());
		Tap(hud.buildingSelectedButtons.specialButton);
		SeasonEventMerchantWindowChest special = hud.seasonEventMerchantWindow.chests.Single(_chest => _chest.type == SeasonEventMerchantWindowChest.ChestType.SPECIAL);
		Tap(special.buyButton);
		Assert.True(hud.buyHardWindow.IsOpened);
		Tap(hud.buyHardWindow.hardButton.buyHardButton);
		Assert.Equal(coins - 10, resources.GetResource(ResourceTypes.HARD_COIN));
		Assert.Equal(1, resources.GetResource(ResourceTypes.HALLOWEEN_SPECIAL_KEY));
		Assert.True(hud.seasonEventMerchantWindow.IsOpened);
		Tap(special.openButton.buyButton);
		Assert.True(hud.merchantRewardsWindow.IsOpened);
		ClaimChest(hud.merchantRewardsWindow);
		Assert.Equal(coins, resources.GetResource(ResourceTypes.HARD_COIN));

		// The operator's gift from the inbox: its chest opened, the two tickets claimed.
		OnlineMessagesController.Instance.ForceCheckForNewOnlineMessages();
		EngineLoop.RunUntil(() => OnlineMessagesController.Instance.Messages.Count > 0, 30);
		hud.OpenOnlineMessagesWindow();
		OnlineMessageGift entry = Assert.IsType<OnlineMessageGift>(Assert.Single(hud.onlineMessageAndSocialWindow.GetComponentsInChildren<OnlineMessageAbstract>()));
		Tap(entry.showAndHideButton);
		Tap(entry.openGiftButton);
		PendingRewardsWindow gifts = hud.pendingGiftRewardsWindow;
		EngineLoop.RunUntil(() => gifts.IsOpened, 30);
		Tap(gifts.areaToClickAndOpenChest);
		ChestRewardsWindow rewards = null;
		EngineLoop.RunUntil(() => (rewards = gifts.GetComponentInChildren<ChestRewardsWindow>()) != null, 60);
		Tap(rewards.claimBtn);
		Assert.Equal(2, resources.GetResource(ResourceTypes.HALLOWEEN_SPECIAL_TICKET));

		// They pay the spin, and the wheel stops on a prize.
		CityManager.Instance.SelectBuildingManually(UnityEngine.Object.FindObjectOfType<SeasonEventSpin>());
		Tap(hud.buildingSelectedButtons.specialButton);
		SpinMinigameFsm minigame = hud.seasonEventSpinWindow.spinMinigameFsm;
		Tap(hud.seasonEventSpinWindow.startSpinButton.buyButton);
		Assert.Equal(0, resources.GetResource(ResourceTypes.HALLOWEEN_SPECIAL_TICKET));
		EngineLoop.RunUntil(() => minigame.fsm.GetCurrentState() == minigame.idleState, 300);
		Assert.Same(SwipeTheWheel(minigame).rewardCollection, minigame.rewardsCollected.Single());
	}

	/// <summary>A swipe sets the wheel running (its draw seeded); it slows down and stops. Gives the slice it stopped
	/// on.</summary>
	static SpinPiece SwipeTheWheel(SpinMinigameFsm _minigame)
	{
		UnityEngine.Random.InitState(1);
		Input.Swipe(new Vector2(100, 300), new Vector2(400, 300), 5);
		EngineLoop.RunUntil(() => _minigame.fsm.GetCurrentState() == _minigame.runningState || _minigame.fsm.GetCurrentState() == _minigame.slowingDown, 30);
		EngineLoop.RunUntil(() => _minigame.fsm.GetCurrentState() != _minigame.slowingDown, 1000);
		float stop = _minigame.spinTransform.localEulerAngles.y;
		return _minigame.spinController.GetSpinPieces().Single(_piece => stop <= _piece.initRadialPos && stop > _piece.finalRadialPos);
	}

	[Fact]
	public void ASinglePlayerEventsStageStartedFromItsWindowAndWonAdvancesTheEvent()
	{
		BootWithLiveEvent(ArenaEvent, ("liveEventsMatches", "matches-arena", ArenaMatches));
		// The HUD's buttons are locked until the first tutorials and the first battle are over.
		PlayTheFirstTutorial();
		PlayTheFirstBattle();
		HireTwoGladiators();
		SerializableLiveEvent liveEvent = LiveEventManager.Instance.currentEvent;
		Assert.True(liveEvent.ThereIsLiveMathesAndCanBePlayed());
		LiveEventData data = GameFSM.gameData.GetLiveEventData(liveEvent.GetEventDataID());
		Assert.Equal(-1, data.stageIndex);

		// The event's city button opens its window, which leads to the world map by its next button.
		SinglePlayerEventsCityButton cityButton = CityHud.Instance.GetComponentInChildren<SinglePlayerEventsCityButton>();
		Tap(cityButton.button);
		Assert.True(CityHud.Instance.singlePlayerEventInfoWindow.IsOpened);
		Assert.Equal("Arena week", CityHud.Instance.singlePlayerEventInfoWindow.title.text);
		CityHud.Instance.singlePlayerEventInfoWindow.nextButton.Button.onClick.Invoke();
		EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameFSM.MAP_SCENE && SceneLoader.CanLoad() && MapManager.Instance.IsIdle(), 600);
		Assert.True(MapManager.Instance.IsIdle());

		// The event stands on the map; its window offers the first stage's combat, which is won.
		Assert.True(FightTheEventsStage().IAmTheWinner());

		// The won stage is the event's: its next stage is the second.
		Assert.Equal(0, data.stageIndex);
		Assert.Equal(1, liveEvent.GetChainedMatch().GetNextStageIndex(data.stageIndex, data.playerHqLevelWhenJoined));
	}

	/// <summary>
	/// An event whose middle stage is no checkpoint (its stages two and three are played in a row): from the map its
	/// stages are fought one after the other, and the game closed after the second boots again with the event where
	/// it was left.
	/// </summary>
	[Fact]
	public void AnEventsStagesBetweenCheckpointsArePlayedOneByOneAndTheGameBootsAgainWithThemSaved()
	{
		BootWithLiveEvent(ArenaEvent, ("liveEventsMatches", "matches-arena", ChainedArenaMatches));
		PlayTheFirstTutorial();
		PlayTheFirstBattle();
		HireTwoGladiators();
		string eventId = LiveEventManager.Instance.currentEvent.GetEventDataID();
		BattleTests.OpenMap();
		Assert.True(FightTheEventsStage().IAmTheWinner());
		Assert.Equal(0, GameFSM.gameData.GetLiveEventData(eventId).stageIndex);

		// A chest opened with the key, the window's next button leads to the second stage's combat.
		NewCombatHud hud = UnityEngine.Object.FindObjectOfType<NewCombatHud>();
		EngineLoop.RunUntil(() => hud.endGameWindow.gameObject.activeInHierarchy, 300);
		Tap(hud.endGameWindow.skipBtn);
		ChestController[] chests = null;
		EngineLoop.RunUntil(() => hud.multiChestsRewardsWindow.IsOpened && (chests = UnityEngine.Object.FindObjectsOfType<ChestController>()).Length == 3 && chests.All(_chest => _chest.ReadyToBeOpened), 600);
		BattleTests.OpenChest(chests[0]);
		EngineLoop.RunUntil(() => hud.multiChestsRewardsWindow.nextButton.gameObject.activeInHierarchy, 300);
		Tap(hud.multiChestsRewardsWindow.nextButton);
		PlaceTeamAndFight();
		Assert.Equal(1, CombatManager.Instance.MatchSnapshot.stageIndex);

		// Only a checkpoint's win is kept: the game closed on the results boots again with the event at its first
		// stage, the second next.
		EngineLoop.Reset();
		NewProcess();
		OpenTheGameWithTheLiveEvent();
		LiveEventData data = GameFSM.gameData.GetLiveEventData(eventId);
		Assert.Equal(0, data.stageIndex);
		Assert.Equal(1, LiveEventManager.Instance.currentEvent.GetChainedMatch().GetNextStageIndex(data.stageIndex, data.playerHqLevelWhenJoined));
	}

	/// <summary>The event's button on the map opens its window, whose combat button pays the stage's cost (which an
	/// event's match does not carry: nothing is taken); the team is placed and the combat fought to its results.</summary>
	static MatchResult FightTheEventsStage()
	{
		SinglePlayerEventMissionButton eventButton = MapManager.Instance.generateSinglePlayerEvents.SinglePlayersEventsButtonsCreated.Single();
		EngineLoop.RunUntil(() => eventButton.gameObject.activeInHierarchy && MapManager.Instance.IsIdle(), 300);
		eventButton.btn.Button.onClick.Invoke();
		SinglePlayerEventWindow window = MapHud.Instance.singlePlayerEventWindow;
		Assert.True(window.IsOpened);
		EngineLoop.RunUntil(() => window.combatButton.gameObject.activeSelf, 60);
		Assert.True(window.combatButton.gameObject.activeSelf);
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		// The seed of the event's stages, which the game takes from the clock.
		GameFSM.gameData.GetLiveEventData(LiveEventManager.Instance.currentEvent.GetEventDataID()).generationDataForSnapshots = new MatchsFactory.GenerationDataForSnapshots { fixedSeed = BattleSeed };
		window.combatButton.buyButton.Button.onClick.Invoke();
		Assert.Equal(gold, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
		return PlaceTeamAndFight();
	}

	/// <summary>In the arena of an event's stage, with the combat's seed fixed, the team is placed and the combat
	/// fought to its results.</summary>
	static MatchResult PlaceTeamAndFight()
	{
		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState, 300);
		CombatManager.Instance.MatchSnapshot.randomSeed = BattleSeed;
		BattleTests.PlaceTeamAndStart();
		EngineLoop.RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.shwoingResultsState, BattleFrames);
		return CombatManager.Instance.MatchResults;
	}

	/// <summary>The merchant stands in the city; its window opens from its special button.</summary>
	static Building OpenTheMerchant()
	{
		Building merchant = UnityEngine.Object.FindObjectOfType<Merchant>();
		CityManager.Instance.SelectBuildingManually(merchant);
		CityHud.Instance.buildingSelectedButtons.specialButton.Button.onClick.Invoke();
		Assert.True(CityHud.Instance.merchantWindow.IsOpened);
		return merchant;
	}

	/// <summary>The merchant's chest for hard coins is bought and claimed: with its gold it holds orbs.</summary>
	internal static void BuyTheMerchantsHardCoinChest()
	{
		CityHud hud = CityHud.Instance;
		OpenTheMerchant();
		// The chest's price in hand: a new player's coins were fewer once the residence's tutorial had bought the first
		// statue.
		MerchantChestButton chest = hud.merchantWindow.chestColumns[2].chestButtons[0];
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, Math.Max(0, int.Parse(chest.price.quantityLabel.text) - GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN)));
		chest.chestButton.Button.onClick.Invoke();
		Assert.True(hud.merchantPreviewWindow.IsOpened);
		EngineLoop.Step();
		hud.merchantPreviewWindow.buyButton.buyButton.Button.onClick.Invoke();
		Assert.True(hud.merchantRewardsWindow.IsOpened);
		ClaimChest(hud.merchantRewardsWindow);
		ClaimAnywayIfAsked();
		Assert.False(hud.merchantRewardsWindow.IsOpened);
		GFFWindow.CloseAll();
	}

	/// <summary>Taps the rewards window's chest open and through its rewards, then claims them all; gives how many
	/// cards it showed.</summary>
	internal static int ClaimChest(MerchantRewardsWindow _window)
	{
		// The cards' window shows on the HUD's front canvas.
		System.Func<ChestRewardsWindow> claimable = () => UnityEngine.Object.FindObjectsOfType<ChestRewardsWindow>().FirstOrDefault(_cards => _cards.claimBtn.gameObject.activeInHierarchy);
		for (int taps = 0; taps < 10 && claimable() == null; taps++)
		{
			EngineLoop.RunUntil(() => _window.areaToClickAndOpenChest.gameObject.activeInHierarchy, 120);
			_window.areaToClickAndOpenChest.Button.onClick.Invoke();
			EngineLoop.RunUntil(() => false, 120);
		}
		ChestRewardsWindow cards = claimable();
		int shown = cards.GetComponentsInChildren<ChestRewardInfo>().Length;
		cards.claimBtn.Button.onClick.Invoke();
		return shown;
	}

	/// <summary>How much of a resource a registry gives.</summary>
	internal static int Quantity(RewardsRegistry _registry, ResourceTypes _resource)
	{
		return _registry.GetAllRewardsInOrder().Where(_reward => _reward.rewardType is ResourceReward && ((ResourceReward)_reward.rewardType).resourceType == _resource)
			.Sum(_reward => _reward.quantity);
	}

	const string LiveEventsDecisionPoint = "LiveEvents";
	const string HalloweenCarnival = @"{
		""m_windowItemsNameKey"": ""HALLOWEEN_ITEMS"", ""m_theme"": ""Halloween"",
		""m_smallChestContent"": { ""ramdomContent"": [ { ""itemOrPath"": ""LootTables/Resources/GoldPouchTable"", ""quantityOrRolls"": 1 } ] },
		""m_smallChestOpenCost"": [ { ""type"": ""HALLOWEEN_REGULAR_KEY"", ""quantity"": 1 } ],
		""m_smallChestResourcesToBuy"": [ { ""type"": ""HALLOWEEN_REGULAR_KEY"", ""quantity"": 1 } ],
		""m_specialChestContent"": { ""hardCoinsContent"": 10, ""ramdomContent"": [ { ""itemOrPath"": ""LootTables/Resources/GoldPouchTable"", ""quantityOrRolls"": 2 } ] },
		""m_specialChestOpenCost"": [ { ""type"": ""HALLOWEEN_SPECIAL_KEY"", ""quantity"": 1 } ],
		""m_specialChestResourcesToBuy"": [ { ""type"": ""HALLOWEEN_SPECIAL_KEY"", ""quantity"": 1 } ],
		""m_carnivalSpinCost"": { ""type"": ""HALLOWEEN_SPECIAL_TICKET"", ""quantity"": 2 },
		""m_themeWeaponsPaths"": [],
		""m_themeCityPrefabPath"": ""Season Events/Halloween/HalloweenCity"",
		""m_smallChestPrefabPath"": ""CityHud/Rewards/Chest"", ""m_specialChestPrefabPath"": ""CityHud/Rewards/Chest"",
		""m_spinConfiguratorPath"": ""Season Events/Halloween/SpinConfigurator"" }";
	const string ArenaEvent = @"{ ""m_titleKey"": ""ARENA_EVENT_TITLE"", ""m_descKey"": ""ARENA_EVENT_DESC"", ""m_tag"": ""arena"", ""m_imageUrl"": ""events/arena.png"",
		""m_liveMatchesType"": ""FIXED"", ""m_liveMatchesId"": ""matches-arena"" }";
	const string ArenaMatches = @"{ ""m_chainedMatch"": { ""chainedType"": ""COMBAT"", ""basePower"": 100, ""stages"": [
		{ ""matchMode"": ""RANDOM"", ""difficulty"": ""NORMAL"", ""scene"": ""Battle_Arena_1"", ""isCheckpoint"": true, ""customLootTables"": [], ""fighterClassRestrictions"": [], ""combats"": [ { ""combatPreset"": ""ArenaRecruits"" } ] },
		{ ""matchMode"": ""RANDOM"", ""difficulty"": ""NORMAL"", ""scene"": ""Battle_Arena_1"", ""isCheckpoint"": true, ""customLootTables"": [], ""fighterClassRestrictions"": [], ""combats"": [ { ""combatPreset"": ""ArenaRecruits"" } ] } ] } }";
	const string ChainedArenaMatches = @"{ ""m_chainedMatch"": { ""chainedType"": ""COMBAT"", ""basePower"": 100, ""stages"": [
		{ ""matchMode"": ""RANDOM"", ""difficulty"": ""NORMAL"", ""scene"": ""Battle_Arena_1"", ""isCheckpoint"": true, ""customLootTables"": [], ""fighterClassRestrictions"": [], ""combats"": [ { ""combatPreset"": ""ArenaRecruits"" } ] },
		{ ""matchMode"": ""RANDOM"", ""difficulty"": ""NORMAL"", ""scene"": ""Battle_Arena_1"", ""isCheckpoint"": false, ""customLootTables"": [], ""fighterClassRestrictions"": [], ""combats"": [ { ""combatPreset"": ""ArenaRecruits"" } ] },
		{ ""matchMode"": ""RANDOM"", ""difficulty"": ""NORMAL"", ""scene"": ""Battle_Arena_1"", ""isCheckpoint"": true, ""customLootTables"": [], ""fighterClassRestrictions"": [], ""combats"": [ { ""combatPreset"": ""ArenaRecruits"" } ] } ] } }";
	const string HalloweenEvent = @"{ ""m_titleKey"": ""HALLOWEEN_EVENT_TITLE"", ""m_descKey"": ""HALLOWEEN_EVENT_DESC"", ""m_tag"": ""halloween"", ""m_imageUrl"": ""events/halloween.png"",
		""m_rouletteId"": ""carnival-halloween"" }";

	/// <summary>An operator posts the live event and its content to the server through the game's admin calls (from a
	/// game run that then closes) and names the event in the analytics campaign the game asks at boot; then the
	/// player's game boots anew to the city.</summary>
	static void BootWithLiveEvent(string _liveEvent, params (string collection, string id, string json)[] _content)
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		SignInAsOperator();
		int posted = 0;
		GFFOnlineManager.Instance.SetCollectionEntry<SerializableLiveEvent>("liveEvents", _liveEvent, "live-event", _response => posted += _response.HasErrors ? 0 : 1);
		foreach (var entry in _content)
		{
			GFFOnlineManager.Instance.SetCollectionEntry<CollectionEntry>(entry.collection, entry.json, entry.id, _response => posted += _response.HasErrors ? 0 : 1);
		}
		EngineLoop.RunUntil(() => posted == _content.Length + 1, 60);
		Assert.Equal(_content.Length + 1, posted);

		EngineLoop.Reset();
		NewProcess();
		OpenTheGameWithTheLiveEvent();
	}

	/// <summary>The analytics campaign the game asks at boot names the posted live event, which runs a week, ending in
	/// three days; the game boots to the city.</summary>
	static void OpenTheGameWithTheLiveEvent()
	{
		string end = DateTime.UtcNow.AddDays(3).ToString("yyyy-MM-dd HH:mm:ss");
		DDNA.SetCampaign(LiveEventsDecisionPoint, new Dictionary<string, object> { { "liveEventId", "live-event" }, { "responseEngagementName", "LiveEvent#" + end } },
			new Dictionary<string, object> { { "eventLiveDuration", "7" }, { "eventPreviewDuration", "1" } });
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}
}
