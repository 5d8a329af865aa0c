/*
 * Runs a one-time "like" reward when the attached button is clicked. With internet available it
 * sets the save's like flag, wraps a hard-coin amount in a new shop offer, turns that offer into a
 * pending gift, saves and then opens an external page. Without internet it shows a localized
 * connection error instead. The amount defaults to 50 until SetHardcoinsReward supplies another
 * value. The click handler is attached in OnEnable and detached in OnDisable, so clicks are
 * ignored while the component is disabled.
 */
using UnityEngine;

public class FacebookLikeButton : MonoBehaviour
{
	private static string GLADIATOR_HEROES_FACEBOOK_URL = "https://www.facebook.com/examplegamepage/";
	private static string INTERNET_CONNECTION_ERROR_KEY = "INTERNET_CONNECTION_ERROR";
	public RebornButton facebookLikeRebornButton;
	public MerchantRewardGenerator rewardGenerator;
	/// <summary>
	/// -1 means "not configured", and GetHardcoinsReward then returns 50; passing -1 to
	/// SetHardcoinsReward restores that default.
	/// </summary>
	private int hardCoinsReward = -1;
    private static int DEFAULT_REWARD_IF_NOT_CONFIGURED = 50;

	private void OnEnable()
	{
		facebookLikeRebornButton.OnClickEvent += HandleOnFacebookLike;
	}

	private void OnDisable()
	{
		facebookLikeRebornButton.OnClickEvent -= HandleOnFacebookLike;
	}

	private void HandleOnFacebookLike(GameObject _source)
	{
		if (GFFOnlineManager.Instance.InternetAvailable)
		{
			// The flag and the pending gift are both set before SaveGame, so the save that runs
			// just before the page opens covers them.
			GameFSM.userSaveGame.facebookLike = true;
			ShopOffer shopOffer = new ShopOffer();
			shopOffer.chestReward.hardCoinsContent = GetHardcoinsReward();
			SaveFacebookgift(shopOffer);
			SaveGameManager.Instance.SaveGame();
			Application.OpenURL(FacebookLikeButton.GLADIATOR_HEROES_FACEBOOK_URL);
		}
		else
		{
			string errorMsg = RebornLocalization.Get(FacebookLikeButton.INTERNET_CONNECTION_ERROR_KEY);
			ErrorMessageManager.Instance.ShowError(errorMsg, true);
		}
	}

	public void SetHardcoinsReward(int _hardCoins)
	{
		hardCoinsReward = _hardCoins;
	}

	public int GetHardcoinsReward()
	{
		int result = 0;
		if (hardCoinsReward == -1)
		{
			result = DEFAULT_REWARD_IF_NOT_CONFIGURED;
		}
		else
		{
			result = hardCoinsReward;
		}
		return result;
	}

	public void SaveFacebookgift(ShopOffer _offer)
	{
		if (_offer != null)
		{
			RewardsRegistry rewardsRegistry = CreateReward(_offer.chestReward, "Gift_Chest");
			rewardsRegistry.isAGift = true;
			rewardsRegistry.msg = RebornLocalization.Get("GIFT_RECEIVED_FROM");
			CityHud.Instance.OpenPendingGiftsRewardsWindow(rewardsRegistry);
		}
	}

	public RewardsRegistry CreateReward(ChestReward.ChestRewardInfo _chestReward, string _chestModelPath)
	{
		RewardsRegistry rewardsRegistry = new RewardsRegistry();
		int fightersTweakedMetalevel = GameFSM.gameData.GetFightersTweakedMetalevel();
		// The reward is scaled by the fighters' tweaked metalevel, and the generated registry is
		// stored as pending before SaveFacebookgift marks it as a gift.
		rewardsRegistry = rewardGenerator.GenerateReward(_chestReward, fightersTweakedMetalevel, _chestModelPath, false, true);
		rewardsRegistry.StoreInPendingRewards();
		return rewardsRegistry;
	}
}
