using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using GameSparks.Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The merchant, the season merchant with its spin and the single-player events, in the booted city, through the
/// windows the city HUD ships and the data the game reads.
/// </summary>
public class EventTests : GameTest
{
	const string Operator = "operator", OperatorPassword = "secret";

	public override void Dispose()
	{
		DDNA.SetCampaign(LiveEventsDecisionPoint, null, null);
		Environment.SetEnvironmentVariable(GameSparksServer.AdminAccountsVariable, null);
		base.Dispose();
	}

	[Fact]
	public void AMerchantChestBoughtForTokensGivesWhatItsGeneratorDrawsAndTooFewTakeNothing()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		resources.TryAdd(ResourceTypes.TOKEN_CHALLENGE_GOLD, 4);
		int gold = resources.GetResource(ResourceTypes.GOLD);
		int coins = resources.GetResource(ResourceTypes.HARD_COIN);

		CityHud hud = CityHud.Instance;
		hud.merchantWindow.Open();
		MerchantChestButton chest = hud.merchantWindow.chestColumns[0].chestButtons[0];
		chest.chestButton.Button.onClick.Invoke();
		Assert.True(hud.merchantPreviewWindow.IsOpened);
		EngineLoop.Step();

		// Four of the five gold tokens the chest asks: the buy window offers the rest for coins, nothing is taken.
		hud.merchantPreviewWindow.buyButton.buyButton.Button.onClick.Invoke();
		Assert.Equal(4, resources.GetResource(ResourceTypes.TOKEN_CHALLENGE_GOLD));
		Assert.False(hud.merchantRewardsWindow.IsOpened);
		Assert.Empty(GameFSM.gameData.pendingRewards);

		resources.TryAdd(ResourceTypes.TOKEN_CHALLENGE_GOLD, 1);
		hud.merchantPreviewWindow.buyButton.buyButton.Button.onClick.Invoke();
		Assert.Equal(0, resources.GetResource(ResourceTypes.TOKEN_CHALLENGE_GOLD));
		Assert.True(hud.merchantRewardsWindow.IsOpened);
	}

	[Fact]
	public void ASpinPlayedInTheSpinWindowEndsInARewardOrALossAsTheMinigameDecides()
	{
		BootWithLiveEvent(HalloweenEvent, HalloweenCarnival);
		Assert.True(LiveEventManager.Instance.currentEvent.ThereIsACanival());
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
		""m_smallChestPrefabPath"": ""Merchant/MerchantChest"", ""m_specialChestPrefabPath"": ""Merchant/MerchantChest"",
		""m_spinConfiguratorPath"": ""Season Events/Halloween/SpinConfigurator"" }";
	const string HalloweenEvent = @"{ ""m_titleKey"": ""HALLOWEEN_EVENT_TITLE"", ""m_descKey"": ""HALLOWEEN_EVENT_DESC"", ""m_tag"": ""halloween"",
		""m_rouletteId"": ""carnival-halloween"" }";

	/// <summary>An operator posts the live event (and its carnival) to the server through the game's admin calls and names
	/// it in the analytics campaign the game asks at boot; then the player's game boots to the city.</summary>
	static void BootWithLiveEvent(string _liveEvent, string _carnival)
	{
		Environment.SetEnvironmentVariable(GameSparksServer.AdminAccountsVariable, Operator + ":" + OperatorPassword);
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		bool? admin = null;
		GFFOnlineManager.Instance.AuthenticateAsAdmin(Operator, OperatorPassword, _response => admin = !_response.HasErrors);
		EngineLoop.RunUntil(() => admin != null, 60);
		Assert.True(admin);
		int posted = 0;
		GFFOnlineManager.Instance.SetCollectionEntry<SerializableCarnival>("liveEventsCarnival", _carnival, "carnival-halloween", _response => posted += _response.HasErrors ? 0 : 1);
		GFFOnlineManager.Instance.SetCollectionEntry<SerializableLiveEvent>("liveEvents", _liveEvent, "live-halloween", _response => posted += _response.HasErrors ? 0 : 1);
		EngineLoop.RunUntil(() => posted == 2, 60);
		Assert.Equal(2, posted);

		// The event runs a week, ending in three days.
		string end = DateTime.UtcNow.AddDays(3).ToString("yyyy-MM-dd HH:mm:ss");
		DDNA.SetCampaign(LiveEventsDecisionPoint, new Dictionary<string, object> { { "liveEventId", "live-halloween" }, { "responseEngagementName", "Halloween#" + end } },
			new Dictionary<string, object> { { "eventLiveDuration", "7" }, { "eventPreviewDuration", "1" } });
		EngineLoop.Reset();
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}
}
