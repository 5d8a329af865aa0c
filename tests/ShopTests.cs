/*
 * Taps through the booted city's shop as a player would: a coin pack, the VIP subscription and a
 * campaign's special offer. The constructor gives each test a new server, sets the store's listed
 * prices through an environment variable and boots to the city after the first tutorial. Every
 * purchase is refused by billing. Each test checks that hard coins, pending gift rewards and
 * pending transactions are unchanged, and that the purchase panel shows the localized failure text
 * with " (Purchasing Unavailable)" appended. The offer test also writes offers into the server's
 * shopOffers collection and restarts the game several times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using GameSparks.Api.Responses;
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
		// A new server instance keeps players and collections from leaking between tests.
		GameSparksServer.Instance = new GameSparksServer();
		// The prices the store lists for the shop's products.
		Environment.SetEnvironmentVariable(UnityEngine.Purchasing.Product.PricesVariable, "hardcoins.pack0=0,99 €;vip.subscription=4,99 €");
		SocialTests.CityAfterTheFirstTutorial();
	}

	/// <summary>
	/// Covers two things: a special offer that is shown and then refused, and an attribution gift
	/// that must be given only once across restarts.
	/// </summary>
	[Fact]
	public void TheSpecialOfferOfACampaignIsShownByItsButtonAndWindowAndItsPurchaseIsRefusedByBilling()
	{
		// A player past the first battle, whose tutorials would hold the offer's button when the game opens again.
		PlayTheFirstBattle();
		// The operators lay out the offer on the server, and the analytics campaign offers it to the player.
		const string offerId = "5c1a00000000000000000001";
		// Entries in shopOffers are written while signed in as an operator.
		SignInAsOperator();
		// The CUSTOMIZABLE layout is what makes the offer window use customizationLayout, whose
		// texts later read "300" and "2".
		GameOfferContent content = new GameOfferContent { windowLayout = GameOfferContent.GameOffersWindowLayout.CUSTOMIZABLE, offerName = "Weekend sale" };
		content.offer1.hardCoinsContent = 300;
		content.offer1.guaranteeCustomizationWildCard = 2;
		LogEventResponse saved = null;
		// The entry is keyed by offerId, the same value the campaign passes as offerInfoId.
		GFFOnlineManager.Instance.SetCollectionEntry<GameOfferContent>("shopOffers", GFFSerializator<GameOfferContent>.Serialize(content), offerId, _response => saved = _response);
		EngineLoop.RunUntil(() => saved != null, 30);
		Assert.False(saved.HasErrors);
		// The game opens again, as a new process, on the campaign the operators set up.
		EngineLoop.Reset();
		NewProcess();
		// responseEngagementName "weekendSale" is the id later checked in
		// specialOffersCampaingsIdConsumed.
		DDNA.SetCampaign("OffersRequest", new Dictionary<string, object> { { "offerInfoId", offerId }, { "offerInfoDuration", "2d" }, { "offerInfoShowDuration", "True" }, { "offerInfoInApp1Id", "offer.special1" } },
			new Dictionary<string, object> { { "responseEngagementName", "weekendSale" } });
		SocialTests.Boot();
		GameOffersButton button = CityHud.Instance.specialOfferButton;
		EngineLoop.RunUntil(() => button.gameObject.activeSelf, 30);
		// The coin count is taken after boot, so only the purchase itself is compared.
		int hardCoins = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);

		Tap(button.GetComponent<RebornButton>());
		GameOfferWindowCustomizationOfferLayout layout = GladiatorShopWindows.Instance.offerWindow.customizationLayout;
		Assert.True(layout.gameObject.activeInHierarchy);
		Assert.Equal("300", layout.hardCoinsText.text);
		Assert.Equal("2", layout.customizationWildCardText.text);
		Tap(layout.buyButton.buyButton);

		// A single step is enough for billing's refusal to reach the purchase panel.
		EngineLoop.Step();
		Assert.Equal(RebornLocalization.Get("PURCHASE_FAILED") + " (Purchasing Unavailable)", ShopManager.Instance.purchaseInfoPanel.messageLabel.text);
		Assert.Equal(hardCoins, GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
		Assert.Empty(GameFSM.gameData.pendingRewardsFromGifts);
		// The refused purchase does not consume the campaign, so its button stays visible.
		Assert.DoesNotContain("weekendSale", GameFSM.gameData.specialOffersCampaingsIdConsumed);
		Assert.True(button.gameObject.activeSelf);
		// The campaign is cleared so that later boots in this test do not receive it.
		DDNA.SetCampaign("OffersRequest", null, null);

		// The attribution campaign's gift is given once: a start after it was saved does not give it again.
		const string giftId = "5c1a00000000000000000002";
		GameOfferContent gift = new GameOfferContent { offerName = "Welcome gift" };
		gift.offer1.hardCoinsContent = 50;
		saved = null;
		// The boot logged in as the player, so the operator signs in again before writing the
		// gift.
		SignInAsOperator();
		GFFOnlineManager.Instance.SetCollectionEntry<GameOfferContent>("shopOffers", GFFSerializator<GameOfferContent>.Serialize(gift), giftId, _response => saved = _response);
		EngineLoop.RunUntil(() => saved != null, 30);
		// Two starts: the first gives the gift and the save keeps it, and the second must not add
		// another, so exactly one pending reward is expected each time.
		for (int start = 0; start < 2; start++)
		{
			QuitTheGame();
			DDNA.SetCampaign("Trophit", new Dictionary<string, object> { { "offerInfoId", giftId }, { "offerInfoDuration", "2d" } },
				new Dictionary<string, object> { { "responseEngagementName", "attribution" } });
			SocialTests.Boot();
			// The condition is never true, so all 30 iterations run and startup work has time to
			// finish.
			EngineLoop.RunUntil(() => false, 30);
			Assert.Single(GameFSM.gameData.pendingRewardsFromGifts);
			// The mine's gold is collected, which saves the game.
			PassTime(TimeSpan.FromMinutes(20));
			Tap(CityHud.Instance.GetComponentsInChildren<HarvestIcon>().First().GetComponent<RebornButton>());
		}
		DDNA.SetCampaign("Trophit", null, null);
	}

	[Fact]
	public void AProductBoughtFromTheShopWindowIsRefusedByBillingAndNothingIsGiven()
	{
		int hardCoins = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
		// The add-coins button opens the shop window on its product list.
		Tap(CityHud.Instance.addHardCoinsButton);
		GladiatorShopWindows shop = GladiatorShopWindows.Instance;
		Assert.True(shop.gameObject.activeSelf);
		Assert.True(shop.shopContent.activeSelf);

		// Single fails the test unless exactly one row sells hardCoinPack0.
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
		// The subscription row is chosen by its isSubcription flag, not by name.
		Tap(shop.shopContent.GetComponentsInChildren<BravoShopItemButton>().Single(_row => _row.shopItem.isSubcription).buyButton);
		SubscriptionInfoWindow subscription = shop.subscriptionWindow;
		Assert.True(subscription.gameObject.activeSelf);
		RebornButton buy = subscription.GetComponentsInChildren<RebornButton>().Single(_button => _button.name == "BuyButton");
		Tap(buy);
		// Buying from the info window first opens a confirmation, and only the yes button starts
		// the purchase.
		Assert.True(shop.subscriptionConfirmationWindow.IsOpened);
		Tap(shop.subscriptionConfirmationWindow.yesButton);

		EngineLoop.Step();
		Assert.False(GameFSM.gameData.GetImVIP());
		Assert.False(ShopManager.Instance.PendingTransactions);
		// After the refusal the subscription window stays open.
		Assert.True(subscription.gameObject.activeSelf);
		Assert.Equal(RebornLocalization.Get("PURCHASE_FAILED") + " (Purchasing Unavailable)", ShopManager.Instance.purchaseInfoPanel.messageLabel.text);
	}

	[Fact]
	public void TheShopsRowsShowTheirProductsNamePriceAndRewardInEachLanguage()
	{
		Tap(CityHud.Instance.addHardCoinsButton);
		GladiatorShopWindows shop = GladiatorShopWindows.Instance;
		BravoShopItemButton[] rows = shop.shopContent.GetComponentsInChildren<BravoShopItemButton>();
		BravoShopItemButton pack = rows.Single(_row => _row.shopItem.inGameItemName == "hardCoinPack0"), vip = rows.Single(_row => _row.shopItem.isSubcription);
		// These are the prices set in the constructor, and they stay the same after the language
		// changes.
		string price = "0,99 €", vipPrice = "4,99 €";
		Assert.Equal(new[] { "Pouch of coins", price, "+ 500" }, new[] { pack.nameText.text, pack.priceText.text, pack.rewardText.text });
		Assert.Equal(new[] { "VIP subscription", vipPrice + " / Month" }, new[] { vip.nameText.text, vip.priceText.text });
		Tap(shop.closeButton);

		GFFOptionWindow options = CityHud.Instance.optionWindow;
		options.Open();
		// Tapping the language button switches to French, as the next asserts show, and the same
		// row objects are given new texts when the shop reopens.
		Tap(options.languageButton);
		Tap(options.closeButton);
		Tap(CityHud.Instance.addHardCoinsButton);
		Assert.Equal(new[] { "Bourse de pièces", price, "+ 500" }, new[] { pack.nameText.text, pack.priceText.text, pack.rewardText.text });
		Assert.Equal(new[] { "Abonnement VIP", vipPrice + " / Mois" }, new[] { vip.nameText.text, vip.priceText.text });
	}
}
