/*
 * Checks that booting from the first scene leaves every manager's Instance set, that windows and
 * modules are live copies rather than the shipped prefab assets, and that the data the game's jobs
 * read loads with the expected values. The second test restarts through the first scene and checks
 * that the city is reached again with a single GameFSM kept and initialised twice.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The first scene (Splash) holds every manager the boot creates, from the shipped GameFSM and manager prefabs, with
/// the data the jobs read; a restart through the first scene reaches the city again.
/// </summary>
public class SplashTests : GameTest
{
	[Fact]
	public void TheBootLeavesEveryManagerLiveWithItsData()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		// A manager's Instance is set when its copy wakes (an asset never does); the windows and modules the boot
		// instantiates are copies, not the prefabs the shipped GameFSM and online manager name.
		var managers = new Dictionary<string, MonoBehaviour>
		{
			{ "resources", GFFResourcesManager.Instance }, { "time", TimeManager.Instance }, { "online", GFFOnlineManager.Instance },
			{ "fighters", FighterManager.Instance }, { "matchs", MatchsFactory.Instance }, { "simulator", CombatSimulator.Instance },
			{ "segments", SegmentsBoard.Instance }, { "gifts", GiftManager.Instance }, { "messages", OnlineMessagesController.Instance },
			{ "events", MultiplayerEventsController.Instance }, { "multiplayer", MultiplayerManager.Instance },
			{ "consumables", GFFConsumableItemManager.Instance }, { "items", GFFEquipableItemManager.Instance },
			{ "boosters", BoosterManager.Instance }, { "shop", ShopManager.Instance }, { "shopWindows", GladiatorShopWindows.Instance },
			{ "offersWindows", GladiatorOffersShopWindows.Instance }, { "offers", ShopOffersManager.Instance },
			{ "ads", GFFAdsManager.Instance }, { "visits", VisitCityManager.instance }, { "facebook", FacebookLogin.Instance },
			{ "clanWars", ClanWarsManager.Instance }, { "perks", PerksManager.instance }, { "achievements", AchievementsManager.Instance },
			{ "savings", HardCoinsSavingsController.Instance }, { "liveEvents", LiveEventManager.Instance },
			{ "liveContent", LiveEventContentDownloader.Instance }, { "singlePlayer", SinglePlayerEventsManager.Instance },
			{ "thumbnails", ThumbnailManager.Instance }, { "images", ImageDownloader.Instance }, { "crash", CrashControl.Instance },
			{ "quality", QualitySettingsConfigurator.Instance }, { "notifications", LocalNotificationsManager.Instance },
			{ "save", SaveGameManager.Instance }, { "orbs", OrbManager.Instance }, { "helpshift", GameFSM.Instance.HelpShiftProperty },
			{ "firebase", FireBaseGeneralManager.Instance }, { "eventSystem", UnityEngine.EventSystems.EventSystem.current },
		};
		// Lists the keys of the managers left null, so a failure names them.
		Assert.Empty(managers.Where(m => m.Value == null).Select(m => m.Key));
		// The shipped asset, loaded from Resources, is compared with the live GameFSM's prefab
		// references.
		PrefabForInstantiate shipped = Resources.Load<GameFSM>("Splash/GameFSM").prefabs, prefabs = GameFSM.Instance.prefabs;
		GFFOnlineManager online = GFFOnlineManager.Instance, shippedOnline = shipped.onlineManager;
		var copies = new Dictionary<string, (MonoBehaviour live, MonoBehaviour asset)>
		{
			{ "ban", (prefabs.banWindow, shipped.banWindow) }, { "blockPlay", (prefabs.blockPlayWindow, shipped.blockPlayWindow) },
			{ "forceUpdate", (prefabs.forceUpdateWindow, shipped.forceUpdateWindow) }, { "sync", (prefabs.syncWindow, shipped.syncWindow) },
			{ "cityXp", (prefabs.cityExperienceModule, shipped.cityExperienceModule) },
			{ "clanXp", (prefabs.clanExperienceModule, shipped.clanExperienceModule) },
			{ "fighterXp", (prefabs.fighterExperienceModule, shipped.fighterExperienceModule) },
			{ "conflict", (online.conflictWindow, shippedOnline.conflictWindow) },
			{ "socialConflict", (online.socialConflictWindow, shippedOnline.socialConflictWindow) },
			{ "concurrentLogin", (online.concurrentLoginConflictWindow, shippedOnline.concurrentLoginConflictWindow) },
		};
		// Each live reference must exist and must not be the asset itself, which shows it was
		// instantiated.
		Assert.Empty(copies.Where(c => c.Value.live == null || c.Value.live == c.Value.asset).Select(c => c.Key));

		// The data the jobs read from them.
		Assert.Equal(1, Clan.CalculateLevel(150));
		Assert.Equal(2, CityManager.GetCityLevel(CityManager.GetTotalExperienceToLevel(1)));
		Assert.NotNull(GiftManager.Instance.CreateGiftRegistry("gift", new GiftManager.Gift("ResourceGift", "Hard Reward", 5)));
		// A match won by the current player is expected to give 10 hard coins.
		Assert.Equal(10, MatchsFactory.Instance.GetHardsCoindsForOnlineMatchs(new MatchResultSummary { winnerId = GameFSM.userSaveGame.GetUserInfo().GetUserId() }));
		Assert.NotNull(MatchsFactory.Instance.exampleStats.fighterStats);
		// Counts the missions that exist and have a type on every reward; 16 are expected.
		Assert.Equal(16, AchievementsManager.Instance.missions.Count(m => m != null && m.rewards.All(r => r.rewardType != null)));
		Assert.Equal(0.1f, HardCoinsSavingsController.Instance.percentajeToAddToTheSavingsNormalized);
		Assert.Equal(3, MultiplayerManager.Instance.Rewards.Length);
		Assert.Equal(10f, PerksManager.instance.GetPerkValueInCurrenteLevel(PerkType.HEALING));
		Assert.Equal("Not enough gold to heal Spartacus.", RebornLocalization.GetAndReplace("NO_MONEY_TO_HEAL_MSG", "[VALUE]", "Spartacus"));
		// Each reward asset must load by name from Resources.
		foreach (string reward in new[] { "Hard Reward", "Gold Reward", "Multiplayer Gold Token Reward", "Multiplayer Silver Token Reward" })
		{
			Assert.NotNull(Resources.Load<RewardSO>(reward));
		}
		// Each loot table must load from its Resources path.
		foreach (string table in new[] { "LootTables/InitialTable/StartTable", "LootTables/InitialTable/FighterClassTable", "LootTables/Fixed/FixedLootTable_Chests" })
		{
			Assert.NotNull(Resources.Load<StaticLootTable>(table));
		}
	}

	[Fact]
	public void ARestartThroughTheFirstSceneReachesTheCityAgain()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		GameFSM game = GameFSM.Instance;
		// The restart goes back through the first scene before the city is reached again.
		GameFSM.Instance.RestartGame("Splash");
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		// The same GameFSM object survives the restart.
		Assert.Same(game, GameFSM.Instance);
		// It is initialised once per boot, so two after one restart.
		Assert.Equal(2, GameFSM.Instance.InitCount);
		// No second GameFSM is made when the first scene loads again.
		Assert.Single(Object.FindObjectsOfType<GameFSM>());
		Assert.NotNull(OrbManager.Instance);
		Assert.True(GFFOnlineManager.Instance.IsReady());
	}
}
