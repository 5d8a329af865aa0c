using System.Linq;
using System.Reflection;
using GameSparks.Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop from the booted city (Program.Run), as a player taps through it: a product bought from the shop window,
/// the VIP subscription, an offer; billing (the store stand-in) answers unpaid, so nothing is given and the
/// purchase window says so.
/// </summary>
public class ShopTests : GameTest
{
	public ShopTests()
	{
		GameSparksServer.Instance = new GameSparksServer();
		// A new process: the store connection the shop manager keeps statically is not made yet.
		typeof(ShopManager).GetField("unityStoreController", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(ShopManager).GetField("unityStoreExtensionProvider", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		GFFUIFloat.NextClick = 0f;
		GFFWindow.Reset();
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}

	[Fact]
	public void AProductBoughtFromTheShopWindowIsRefusedByBillingAndNothingIsGiven()
	{
		int hardCoins = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
		Tap(CityHud.Instance.addHardCoinsButton);
		GladiatorShopWindows shop = GladiatorShopWindows.Instance;
		Assert.True(shop.gameObject.activeSelf);
		Assert.True(shop.shopContent.activeSelf);

		Tap(shop.shopContent.GetComponentsInChildren<BravoShopItemButton>().Single(_row => _row.shopItem.inGameItemName == "hardCoinPack0").buyButton);
		EngineLoop.Step();
		Assert.Equal(hardCoins, GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
		Assert.Empty(GameFSM.gameData.pendingRewardsFromGifts);
		Assert.False(ShopManager.Instance.PendingTransactions);
		GenericMesageWindows panel = ShopManager.Instance.purchaseInfoPanel;
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal(RebornLocalization.Get("PURCHASE_FAILED") + " (Purchasing Unavailable)", panel.messageLabel.text);
	}

	[Fact]
	public void ThePlayerIsNoVipAndTheSubscriptionBoughtFromItsWindowIsRefusedByBilling()
	{
		Assert.False(GameFSM.gameData.GetImVIP());
		Tap(CityHud.Instance.addHardCoinsButton);
		GladiatorShopWindows shop = GladiatorShopWindows.Instance;
		Tap(shop.shopContent.GetComponentsInChildren<BravoShopItemButton>().Single(_row => _row.shopItem.isSubcription).buyButton);
		SubscriptionInfoWindow subscription = shop.subscriptionWindow;
		Assert.True(subscription.gameObject.activeSelf);
		RebornButton buy = subscription.GetComponentsInChildren<RebornButton>().Single(_button => _button.name == "BuyButton");
		Tap(buy);
		Assert.True(shop.subscriptionConfirmationWindow.IsOpened);
		Tap(shop.subscriptionConfirmationWindow.yesButton);

		EngineLoop.Step();
		Assert.False(GameFSM.gameData.GetImVIP());
		Assert.False(ShopManager.Instance.PendingTransactions);
		Assert.True(subscription.gameObject.activeSelf);
		Assert.Equal(RebornLocalization.Get("PURCHASE_FAILED") + " (Purchasing Unavailable)", ShopManager.Instance.purchaseInfoPanel.messageLabel.text);
	}

	/// <summary>A player's tap on a shown, usable button.</summary>
	static void Tap(RebornButton _button)
	{
		EngineLoop.RunUntil(() => Time.unscaledTime >= GFFUIFloat.NextClick, 30);
		Assert.True(_button.gameObject.activeInHierarchy, _button.name + " is not shown");
		Assert.True(_button.interactable, _button.name + " is not usable");
		_button.Button.onClick.Invoke();
	}
}
