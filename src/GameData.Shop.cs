using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// GameData: shop offers, VIP subscription, merchant chests, purchases, hard coin savings and
/// limits, and the player's clan.
/// </summary>
public partial class GameData
{
	#region Save data

	public bool isStarterPackConsumed;
	/// <summary>
	/// Set each session once the stored starter pack has loaded; not saved.
	/// </summary>
	[JsonIgnore] public bool isStarterPackSet;
	public GameOfferProperties starterPackProperties;

	/// <summary>
	/// Set each session once the stored special offer has loaded; not saved.
	/// </summary>
	[JsonIgnore] public bool isSpecialOfferSet;
	public GameOfferProperties specialOfferProperties;

	/// <summary>
	/// Consume ids of the offers already bought.
	/// </summary>
	public List<string> specialOffersCampaingsIdConsumed = new List<string>();

	/// <summary>
	/// Ids of the one-time promotional offers already used.
	/// </summary>
	public List<string> consumableOffersConsumed = new List<string>();

	public bool isSecurityOfferActivate;
	public bool isClaimedAttributionGift;
	public bool isXenaAvailable;

	/// <summary>
	/// When each merchant chest was last opened, by chest name key.
	/// </summary>
	public Dictionary<string, DateTime> merchantChestOpeningTime = new Dictionary<string, DateTime>();

	/// <summary>
	/// Server time from which the free VIP chest can be opened again.
	/// </summary>
	public DateTime freeVIPChestTime = DateTime.MinValue;

	public DateTime subscriptionExpirationDate = DateTime.MinValue;

	/// <summary>
	/// Times each shop item was bought, by in-game item name.
	/// </summary>
	public Dictionary<string, int> purchases = new Dictionary<string, int>();

	public int hardCoinsSavings;

	public int hardCoinEarnedSinceLimiterReset;
	public DateTime timeToInitHardCoinsLimier;
	public Dictionary<ResourceTypes, LimiterResourceData> tokensOnLimit = new Dictionary<ResourceTypes, LimiterResourceData>();

	public string clanName;
	public string bannerBase64;
	public int clanXP;
	public int clanLevel;
	public bool isOrbsRequestActive;
	public DateTime orbsRequestDate;
	public ClanWarsData clanWarsData;
	public ClanWarsData previousClanWarsData;

	#endregion

	/// <summary>
	/// Raised with the new state when the player becomes VIP or stops being VIP.
	/// </summary>
	public static event Action<bool> OnVIPSuscriptionChange;

	/// <summary>
	/// VIP state last reported through OnVIPSuscriptionChange.
	/// </summary>
	private bool lastVIPState;

	#region Offers

	public void SetStarterPackInfo(GameOfferProperties _properties)
	{
		starterPackProperties = _properties;
	}

	public GameOfferProperties GetStarterPackProperties()
	{
		return starterPackProperties;
	}

	public bool ThereIsAStaterPack()
	{
		return starterPackProperties != null;
	}

	public void SetSpecialOfferInfo(GameOfferProperties _properties)
	{
		specialOfferProperties = _properties;
	}

	public GameOfferProperties GetSpecialOfferProperties()
	{
		return specialOfferProperties;
	}

	public bool ThereIsASpecialOffer()
	{
		return specialOfferProperties != null;
	}

	public void AddOfferToConsumedOffer(string _consumeId)
	{
		if (!specialOffersCampaingsIdConsumed.Contains(_consumeId))
		{
			specialOffersCampaingsIdConsumed.Add(_consumeId);
		}
	}

	public void ConsumeOffer(string _offerId)
	{
		if (!consumableOffersConsumed.Contains(_offerId))
		{
			consumableOffersConsumed.Add(_offerId);
		}
	}

	public bool IsConsumableOfferConsumed(string _offerId)
	{
		return consumableOffersConsumed.Contains(_offerId);
	}

	public bool IsXenaAvailable()
	{
		return isXenaAvailable;
	}

	#endregion

	#region Merchant chests

	public void AddOpenChest(string _chestKey, DateTime _openingTime)
	{
		merchantChestOpeningTime[_chestKey] = _openingTime;
	}

	public void DeleteOpenChest(string _chestKey)
	{
		merchantChestOpeningTime.Remove(_chestKey);
	}

	/// <summary>
	/// Seconds left before the chest can be bought again; 0 or less when it can be.
	/// </summary>
	public double TimeToOpenChest(string _chestKey, DateTime _now, int _hoursToOpen)
	{
		DateTime openingTime;
		if (!merchantChestOpeningTime.TryGetValue(_chestKey, out openingTime))
		{
			return 0;
		}

		return (openingTime.AddHours(_hoursToOpen) - _now).TotalSeconds;
	}

	/// <summary>
	/// True once the free VIP chest can be opened; _timeLeft gets the seconds still to wait (0 when
	/// none).
	/// </summary>
	public bool TimeLeftToFreeVIPChest(DateTime _now, out float _timeLeft)
	{
		double seconds = (freeVIPChestTime - _now).TotalSeconds;
		_timeLeft = seconds > 0 ? (float)seconds : 0f;
		return seconds <= 0;
	}

	public void SetTimeLeftToFreeVIPChest(DateTime _unlockTime)
	{
		freeVIPChestTime = _unlockTime;
	}

	#endregion

	#region VIP and purchases

	/// <summary>
	/// True while the subscription has not expired. With _notifyChange a change since the last
	/// report is raised through OnVIPSuscriptionChange.
	/// </summary>
	public bool GetImVIP(bool _notifyChange = true)
	{
		bool isVIP = subscriptionExpirationDate > GetNow();

		if (_notifyChange && isVIP != lastVIPState)
		{
			lastVIPState = isVIP;
			if (OnVIPSuscriptionChange != null)
			{
				OnVIPSuscriptionChange(isVIP);
			}
		}

		return isVIP;
	}

	/// <summary>
	/// Stores a later subscription end. Returns false, storing nothing, when the date is not later
	/// than the one stored (a purchase already registered).
	/// </summary>
	public bool UpdateSubscriptionExpirationDate(DateTime _expirationDate)
	{
		if (_expirationDate <= subscriptionExpirationDate)
		{
			return false;
		}

		subscriptionExpirationDate = _expirationDate;
		GetImVIP();
		return true;
	}

	public void RegisterPurchase(string _itemName)
	{
		int count = 0;
		purchases.TryGetValue(_itemName, out count);
		purchases[_itemName] = count + 1;
	}

	public bool IsAPayingUser()
	{
		return purchases.Count > 0;
	}

	#endregion

	#region Hard coin savings

	public void AddHardCoinsToSavings(int _quantity)
	{
		hardCoinsSavings += _quantity;
	}

	public int GetHardCoinsSavings()
	{
		return hardCoinsSavings;
	}

	/// <summary>
	/// Empties the savings once they have been paid out.
	/// </summary>
	public void ConsumeHardCoinsSavings()
	{
		hardCoinsSavings = 0;
	}

	#endregion
}
