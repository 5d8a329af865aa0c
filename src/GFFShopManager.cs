/*
 * Grants the results of completed store purchases: hard-coin packs, special offers, bundled new
 * offers and subscriptions. Each purchase-action override picks a route from the current game
 * state. It either adds hard coins straight to the resources manager or builds a reward that a
 * city or world-map window shows. Most paths end in SaveAndRegisterPurchase, which records the
 * item, reports any verification message and saves with upload. Pack sizes come from
 * GetQuantityByID.
 */
using System;
using UnityEngine;

public class GFFShopManager : ShopManager {
	private const string PURCHASE_THANKS_MESSAGE = "PURCHASE_THANKS_MESSAGE";

	[SerializeField] private GladiatorNewOffersSO newOffersSO;

	/// <summary>
	/// The hard-coin income is tracked and the shop window closed before branching, so every state
	/// path starts the same way. In the city, a running minigame or an open gladiator presentation
	/// window gets the coins added directly. Other city cases, and the world map, wrap the coins in
	/// a ShopOffer and go through SaveInGamePurchase so a rewards window shows them. Combat adds
	/// directly and refreshes the combat HUD's coin display if one is found.
	/// </summary>
	public override void DoInGamePurchaseActions(BravoShopItem _item, string _verificationMsg) {
		GameFSM.GameStates currentState = GameFSM.Instance.ActualGameStateBasedOnCurrentScene();
		EventTracker.Instance.AddResource(ResourceTypes.HARD_COIN, this.GetQuantityByID(_item.inGameItemName), EventTracker.ResourcesEventsTypes.Purchase, _item.inGameItemName);
		GladiatorShopWindows.Instance.Close();
		if (currentState == GameFSM.GameStates.City) {
			if (CityManager.Instance.Fsm.GetCurrentState() == CityManager.Instance.minigameState || CityHud.Instance.gladiatorPresentationWindow.IsOpened) { 
				EventTracker.Instance.InAppReceived(_item.inGameItemName);
				GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, GetQuantityByID(_item.inGameItemName), null, true, true, true);
			}else {
				ShopOffer offer = new ShopOffer();
					offer.chestReward.hardCoinsContent = this.GetQuantityByID(_item.inGameItemName);
				SaveInGamePurchase(offer, currentState, _item, true);
			}
		}
		else if (currentState == GameFSM.GameStates.WorldMap) {
			ShopOffer offer = new ShopOffer();
				offer.chestReward.hardCoinsContent = this.GetQuantityByID(_item.inGameItemName);
			SaveInGamePurchase(offer, currentState, _item, true);
		} else if (currentState == GameFSM.GameStates.Combat) {
			EventTracker.Instance.InAppReceived(_item.inGameItemName);
			GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, GetQuantityByID(_item.inGameItemName), null, false, true, true);
			var combatHud = FindObjectOfType<NewCombatHud>();
			if (combatHud != null) {
				combatHud.UpdateHardCoins();
			}
		}else {
			EventTracker.Instance.InAppReceived(_item.inGameItemName);
			GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, GetQuantityByID(_item.inGameItemName), null, false, true, true);
		}
		SaveAndRegisterPurchase(_item, _verificationMsg);
	}

	public override void DoSpecialOfferPurchaseActions(BravoShopItem _item, string _verificationMsg) {
		SaveAndRegisterPurchase(_item, _verificationMsg);
	}

	/// <summary>
	/// Only in the city with a presentation window on top, or with the minigame running while any
	/// window is open, are coins granted at once. That path returns early, so
	/// SaveAndRegisterPurchase is not reached there. Other city cases and the world map close the
	/// offers shop and open a rewards window with the reward. Every other state grants directly.
	/// </summary>
	public override void DoNewOffersPurchaseActions(BravoShopItem _item, string _verificationMsg) {
		var reward = newOffersSO.GetReward(_item);
		var isHardCoinsOnly = newOffersSO.isHardCoinsOnly(_item);
		var currentState = GameFSM.Instance.ActualGameStateBasedOnCurrentScene();

		if(currentState == GameFSM.GameStates.City) {
			if (GFFWindow.GetOpenedWindows() > 0) {	
				if (GFFWindow.GetCurrentOpenedWindow().GetComponent<GladiatorPresentationWindow>() != null || 
					CityManager.Instance.Fsm.GetCurrentState() == CityManager.Instance.minigameState) {
					AddHardCoinsAndStoreTheReward(reward, isHardCoinsOnly);
					return;
				}
			}
			GladiatorOffersShopWindows.Instance.Close();
			CityHud.Instance.OpenPendingRewardsWindow(reward);

		} else if (currentState == GameFSM.GameStates.WorldMap) {
			GladiatorOffersShopWindows.Instance.Close();
			MapHud.Instance.worldMapRewardsWindow.Open(reward);
		} else {
			AddHardCoinsAndStoreTheReward(reward, isHardCoinsOnly);
		}
		SaveAndRegisterPurchase(_item, _verificationMsg);
	}

	/// <summary>
	/// The purchase is registered only when the game data reports the new expiration date as saved;
	/// the shop windows close either way.
	/// </summary>
	public override void DoSuscriptionPurchaseActions(BravoShopItem _item, string _verificationMsg, DateTime _expirationDate, bool isRestored) {
		bool saved = false;
		if (!isRestored) {
			saved = GameFSM.gameData.UpdateSubscriptionExpirationDate(_expirationDate);
		} else {
			saved = GameFSM.gameData.UpdateSubscriptionExpirationDate(_expirationDate);
		}
		if(saved) { 
			SaveAndRegisterPurchase(_item, _verificationMsg);
		}
		this.CloseShopWindows();
	}

	/// <summary>
	/// A null item does nothing. The verification event is sent only for a non-empty message, while
	/// the item is registered and the game saved whenever an item is given.
	/// </summary>
	protected void SaveAndRegisterPurchase(BravoShopItem _item, string _verificationMsg) {
		if (_item != null) {
			GameFSM.gameData.RegisterPurchase(_item.inGameItemName);
			if (!string.IsNullOrEmpty(_verificationMsg)) {
				EventTracker.Instance.purchaseVerification(_verificationMsg);
			}
			
			SaveGameManager.Instance.SaveGameSoftWithUpload("purchase_complete");
		}
	}
		
	/// <summary>
	/// Maps a pack id to its hard-coin count, e.g. "hardCoinPack2" gives 2500. The subscription id
	/// and any unknown id give 0.
	/// </summary>
	public override int GetQuantityByID(string id) {
		int result = 0;
		switch (id) {
			case "hardCoinPack0":
				result = 500;
				break;
			case "hardCoinPack1":
				result = 1200;
				break;
			case "hardCoinPack2":
				result = 2500;
				break;
			case "hardCoinPack3":
				result = 6500;
				break;
			case "hardCoinPack4":
				result = 14000;
				break;
			case "vipSubscription":
				result = 0;
				break;
		}
		return result;
	}
				
	/// <summary>
	/// A null offer does nothing. When _sendAnalitycs is true, _item must be non-null, because its
	/// name becomes the reward's analytics id. CreateReward has already stored the reward as
	/// pending on every branch. States other than city and world map also add the coins directly.
	/// </summary>
	public void SaveInGamePurchase(ShopOffer _offer, GameFSM.GameStates _state, BravoShopItem _item = null, bool _sendAnalitycs = false) {
		if (_offer != null) {
			var reward = CreateReward(_offer.chestReward, "Gift_Chest");
			if (_sendAnalitycs) {
				reward.sendAnalitycs = true;
				reward.analitycsId = _item.inGameItemName;
			}
			if (_state == GameFSM.GameStates.City) {		
				CityHud.Instance.OpenPendingGiftsRewardsWindow(reward);
			} else if(_state == GameFSM.GameStates.WorldMap) {
				MapHud.Instance.worldMapRewardsWindow.Open(reward);
			}else {
				GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, _offer.chestReward.hardCoinsContent, null, false, true, true);
				if (_sendAnalitycs) {
					EventTracker.Instance.InAppReceived(_item.inGameItemName);
				}
			}
		}
	}	

	/// <summary>
	/// Builds the reward from the chest contents at the fighters' tweaked metalevel and marks it as
	/// a paid gift with the localized thanks message. It is stored in pending rewards before being
	/// returned.
	/// </summary>
	public RewardsRegistry CreateReward(ChestReward.ChestRewardInfo _chestReward, string _chestModelPath) {
		RewardsRegistry result = new RewardsRegistry();
		int mtLevel = GameFSM.gameData.GetFightersTweakedMetalevel();
		result = rewardGenerator.GenerateReward(_chestReward, mtLevel, _chestModelPath, false, true);
		result.isAGift = true;
		result.isPayment = true;
		result.msg = RebornLocalization.Get(PURCHASE_THANKS_MESSAGE);
		result.StoreInPendingRewards();
		return result;
	}

	/// <summary>
	/// The hard coins are taken out of the reward and granted directly. The rest is stored as a
	/// pending reward only when the offer holds more than hard coins.
	/// </summary>
	private void AddHardCoinsAndStoreTheReward(RewardsRegistry reward, bool isHardCoinsOnly) {
		int numberOfHardCoinsAndRemoveFromReward = reward.GetNumberOfHardCoinsAndRemoveFromReward();
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, numberOfHardCoinsAndRemoveFromReward, null, true, true, true);
		if (isHardCoinsOnly == false) {
			GameFSM.gameData.StorePendingReward(reward);
		}
		GladiatorOffersShopWindows.Instance.Close();
	}
}
