/*
 * Turns gift descriptions into a RewardsRegistry marked as a gift. A gift whose type is ItemGift
 * goes to the built-in ItemGiftType; any other type is looked up by id in the inspector-set
 * giftTypes array. Each GiftType turns the gift's name and quantity into a RewardCollection,
 * either by loading a RewardSO asset from Resources or by wrapping an equipable item. The resource
 * overload maps each known ResourceTypes value to a ResourceGift with a fixed reward name and
 * feeds the result to the Gift overload. Both overloads return null when no reward could be built.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiftManager : MonoBehaviour
{
	public static readonly string SPECIAL_GIFT_TYPE_FOR_ITEMS = "ItemGift";
	public static GiftManager Instance { get; private set; }

	public bool 		showDebugLogs = false;
	public GiftType[] 	giftTypes;

	private ItemGiftType itemGiftType; // This type is not in the list giftTypes because its logic is different from the others

	private void Awake()
	{
		Instance = this;
		// Built here rather than in the inspector; CreateGiftRegistry routes every gift whose type
		// is ItemGift to it before searching giftTypes.
		this.itemGiftType = new ItemGiftType();
		this.itemGiftType.id = SPECIAL_GIFT_TYPE_FOR_ITEMS;
		
		// Outside debug builds, and with the developer menu off, the inspector value of
		// showDebugLogs is overridden to false.
		bool debugStaffEnabled = Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled;
		if (debugStaffEnabled == false)
		{
			this.showDebugLogs = false;
		}
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public RewardsRegistry CreateGiftRegistry(string _msg, params Gift[] _gifts)
	{
		// One slot per input gift. Slots for skipped gifts stay null, so index i always lines up
		// with _gifts[i].
		RewardCollection[] giftTypeResults = new RewardCollection[_gifts.Length];
		RewardsRegistry registry = new RewardsRegistry();

		// Search for the function to convert each Gift into a RewardCollection
		for(int i = 0; i < _gifts.Length; i++)
		{
			Gift gift = _gifts[i];

			GiftType giftType = null;
			if (gift.type == SPECIAL_GIFT_TYPE_FOR_ITEMS)
			{
				giftType = this.itemGiftType;
			}
			else
			{
				giftType = GetGiftType(gift.type);
			}

			// An unknown type, or a reward that cannot be built, skips only that gift; the other
			// gifts are still registered.
			if (giftType == null)
			{
				continue;
			}
			
			RewardCollection reward = giftType.GenerateRewardCollection(gift.name, gift.quantity);
			if (reward == null)
			{
				continue;
			}

			giftTypeResults[i] = reward;
		}

		registry.isAGift = true;
		registry.msg = _msg;

		registry.RegisterFixedRewardsHelper(giftTypeResults);

		// If nothing was registered, for example because every gift had an unknown type, the
		// caller gets null instead of an empty registry.
		int countTotalRewards = registry.GetTotalNumberOfRewards(true);
		if (countTotalRewards == 0)
		{
			return null;
		}

		return registry;
	}
	
	public RewardsRegistry CreateGiftRegistry(string _msg, params GFFResourcesCollection[] _gffResources)
	{
		List<Gift> gifts = new List<Gift>();
		// Each resource type listed below becomes a ResourceGift whose name is the reward asset to
		// load; a type with no branch adds no gift and is dropped. For example, HARD_COIN with
		// quantity 50 becomes Gift("ResourceGift", "Hard Reward", 50). GetGiftType resolves this
		// through the giftTypes entry with id ResourceGift, so that entry must exist and its
		// folder must hold an asset under each of these names.
		for(int i = 0; i < _gffResources.Length; i++)
		{
			ResourceTypes resourceType = _gffResources[i].type;
			int quantity = _gffResources[i].quantity;
			
			if (resourceType == ResourceTypes.HARD_COIN)
			{
				Gift gift = new Gift("ResourceGift", "Hard Reward", quantity);
				gifts.Add(gift);
			}
			else if(resourceType == ResourceTypes.TOKEN_CHALLENGE_WOOD)
			{
				Gift gift = new Gift("ResourceGift", "Challenge Wood Token Reward", quantity);
				gifts.Add(gift);
			}
			else if(resourceType == ResourceTypes.TOKEN_CHALLENGE_SILVER)
			{
				Gift gift = new Gift("ResourceGift", "Challenge Silver Token Reward", quantity);
				gifts.Add(gift);
			}
			else if(resourceType == ResourceTypes.TOKEN_CHALLENGE_GOLD)
			{
				Gift gift = new Gift("ResourceGift", "Challenge Gold Token Reward", quantity);
				gifts.Add(gift);
			}
			else if(resourceType == ResourceTypes.TOKEN_MULTIPLAYER_WOOD)
			{
				Gift gift = new Gift("ResourceGift", "Multiplayer Wood Token Reward", quantity);
				gifts.Add(gift);
			}
			else if(resourceType == ResourceTypes.TOKEN_MULTIPLAYER_SILVER)
			{
				Gift gift = new Gift("ResourceGift", "Multiplayer Silver Token Reward", quantity);
				gifts.Add(gift);
			}
			else if(resourceType == ResourceTypes.TOKEN_MULTIPLAYER_GOLD)
			{
				Gift gift = new Gift("ResourceGift", "Multiplayer Gold Token Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.HALLOWEEN_SPECIAL_TICKET)
			{
				Gift gift = new Gift("ResourceGift", "Halloween Ticket Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.HALLOWEEN_REGULAR_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Halloween Regular Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.HALLOWEEN_SPECIAL_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Halloween Special Key Reward", quantity);
				gifts.Add(gift);
			}
			
			else if (resourceType == ResourceTypes.CHRISTMAS_SPECIAL_TICKET)
			{
				Gift gift = new Gift("ResourceGift", "Christmas Ticket Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.CHRISTMAS_REGULAR_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Christmas Regular Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.CHRISTMAS_SPECIAL_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Christmas Special Key Reward", quantity);
				gifts.Add(gift);
			}

			else if (resourceType == ResourceTypes.VALENTINES_SPECIAL_TICKET)
			{
				Gift gift = new Gift("ResourceGift", "Valentines Ticket Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.VALENTINES_REGULAR_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Valentines Regular Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.VALENTINES_SPECIAL_KEY)
			{ 
				Gift gift = new Gift("ResourceGift", "Valentines Special Key Reward", quantity);
				gifts.Add(gift);
			}
			
			else if (resourceType == ResourceTypes.WEEKEND_SPECIAL_TICKET)
			{
				Gift gift = new Gift("ResourceGift", "Weekend Ticket Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.WEEKEND_REGULAR_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Weekend Generic Regular Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.WEEKEND_SPECIAL_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Weekend Generic Special Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.FORGESTONE)
			{
				Gift gift = new Gift("ResourceGift", "ForgeStone Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.LEONIDAS_HERO_TOKEN)
			{
				Gift gift = new Gift("ResourceGift", "Leonidas Token", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.XENA_TOKEN)
			{
				Gift gift = new Gift("ResourceGift", "Xena Token", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.MINOTAURO_HERO_TOKEN)
			{
				Gift gift = new Gift("ResourceGift", "Minotauro Token", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.SUMMER_SPECIAL_TICKET)
			{
				Gift gift = new Gift("ResourceGift", "Summer Ticket Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.SUMMER_REGULAR_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Summer Regular Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (resourceType == ResourceTypes.SUMMER_SPECIAL_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Summer Special Key Reward", quantity);
				gifts.Add(gift);
			}
		}
		
		// Delegates to the Gift overload, so the same null-on-empty rule applies; if no resource
		// type matched, gifts is empty and the result is null.
		return CreateGiftRegistry(_msg, gifts.ToArray());
	}

	public GiftType GetGiftType(string _id)
	{
		GiftType result = null;

		// Linear search that returns the first entry with a matching id, or null when none
		// matches; later entries with a duplicate id are never reached.
		for (int i = 0; i < this.giftTypes.Length; i++)
		{
			if (this.giftTypes[i].id == _id)
			{
				result = this.giftTypes[i];
				break;
			}
		}

		return result;
	}
	
	// The following classes can be expanded in order to improve points of flexibility
	[System.Serializable]
	public class GiftType
	{
		public string id;
		public string resourcesFolder;

		/// <summary>
		/// Returns null when no RewardSO asset is found at the path, and CreateGiftRegistry then
		/// skips the gift. Otherwise the requested quantity is copied onto the new collection.
		/// </summary>
		public virtual RewardCollection GenerateRewardCollection(string _rewardId, int _quantity)
		{
			RewardCollection result = null;
			
			RewardSO rewardSO = LoadReward(_rewardId);
			if (rewardSO != null)
			{
				result = new RewardCollection(rewardSO);
				result.quantity = _quantity;
			}

			return result;
		}

		private RewardSO LoadReward(string _rewardId)
		{
			// With resourcesFolder "Rewards" and id "Hard Reward", the path is "Rewards/Hard
			// Reward". A null or empty folder uses the id as the full Resources path.
			string rewardPath = (!string.IsNullOrEmpty(this.resourcesFolder)) ? string.Format("{0}/{1}", this.resourcesFolder, _rewardId) : _rewardId;
			return Resources.Load<RewardSO>(rewardPath);
		}
	}

	public class ItemGiftType : GiftType
	{
		/// <summary>
		/// Looks the id up as an equipable item instead of loading a RewardSO, and wraps the item
		/// in a newly created EquipableReward. Rarity comes from the item; the requested quantity
		/// is ignored and set to 1.
		/// </summary>
		public override RewardCollection GenerateRewardCollection(string _rewardId, int _quantity)
		{
			RewardCollection result = null;
			
			EquipableItemPrefab equipableItemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_rewardId);
			if (equipableItemPrefab != null)
			{
				EquipableReward equipableReward = ScriptableObject.CreateInstance<EquipableReward>();
				equipableReward.itemPrefab = equipableItemPrefab;
				result = new RewardCollection(equipableReward);
				result.rarity = equipableItemPrefab.equipmentInfo.rarity;
				result.quantity = 1;
			}

			return result;
		}
	}

	/// <summary>
	/// Describes one gift: type selects the GiftType, name is the reward id passed to it, and
	/// quantity is the amount.
	/// </summary>
	public class Gift
	{
		public string type;
		public string name;
		public int quantity;

		public string chestPath;
		
		public Gift()
		{
			
		}
		
		public Gift(string _type, string _name, int _quantity)
		{
			this.type = _type;
			this.name = _name;
			this.quantity = _quantity;
		}

		public override string ToString()
		{
			return string.Format("[Gift] Type: {0} Name:{1} Quantity:{2}", this.type, this.name, this.quantity);
		}
	}
}
