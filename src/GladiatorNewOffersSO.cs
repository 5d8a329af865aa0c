/*
 * Asset that holds the configured offer list and answers lookups by shop item or by offer type. It
 * also provides a hard-coins-only check and an in-memory validation flag. Lookups scan the list in
 * order and return the first match.
 */
using System.Collections.Generic;
using UnityEngine;


public class GladiatorNewOffersSO : ScriptableObject
{
    public List<GladiatorOfferStructure> offers = new List<GladiatorOfferStructure>();
    public GiftManager giftmanager;

    /// <summary>
    /// Private and not marked for serialization, so Unity does not save it with the asset.
    /// ValidatePassed sets it and NeedToValidate clears it.
    /// </summary>
    private bool isValidated;

    public RewardsRegistry GetReward(BravoShopItem item)
    {
        // Starts from an empty registry, so a shop item with no offer yields an empty reward
        // rather than null. A found offer is looked up twice, and its GetReward generates a fresh
        // reward on each call.
        RewardsRegistry reward = new RewardsRegistry();

        if (GetOffer(item) != null)
        {
            reward = GetOffer(item).GetReward();
        }

        return reward;
    }
    public ChestReward.ChestRewardInfo GetChestRewardInfo(NewOffers item)
    {
        // Unlike GetReward, an unknown offer type returns null here.
        ChestReward.ChestRewardInfo reward = null;

        if (GetOffer(item) != null)
        {
            reward = GetOffer(item).GetChestReward();
        }

        return reward;
    }
    public GladiatorOfferStructure GetOffer(BravoShopItem item)
    {
        GladiatorOfferStructure offer = null;

        for (int i = 0; i < offers.Count; i++)
        {
            // With duplicate entries for one shop item, the earlier one in the list wins.
            if (offers[i].GetShopItem() == item)
            {
                offer = offers[i];
                break;
            }
        }

        return offer;
    }

    public GladiatorOfferStructure GetOffer(NewOffers item)
    {
        GladiatorOfferStructure offer = null;

        for (int i = 0; i < offers.Count; i++)
        {
            if (offers[i].GetOfferType() == item)
            {
                offer = offers[i];
                break;
            }
        }

        return offer;
    }

    /// <summary>
    /// "Hard coins only" means nothing is guaranteed but hard coins. GetOffer may return null here,
    /// in which case this method returns false.
    /// </summary>
    public bool isHardCoinsOnly(BravoShopItem item)
    {
        bool onlyHardCoins;
        GladiatorOfferStructure offer = GetOffer(item);
        if (offer == null)
        {
            return false;
        }
        ChestReward.ChestRewardInfo rewardInfo = offer.GetChestReward();

        // Any non-empty guaranteed list, or a positive customization wildcard count, disqualifies
        // the offer. hardCoinsContent itself is not consulted.
        if (rewardInfo.guaranteeBoosters.Count > 0 || rewardInfo.guaranteeEquipable.Count > 0 || rewardInfo.guaranteeConsumables.Count > 0 || 
            rewardInfo.guaranteeResources.Count > 0 || rewardInfo.guaranteeStatues.Count > 0 || rewardInfo.guaranteeForgeStone.Count > 0 || rewardInfo.guaranteeCustomizationWildCard>0)
        {
            onlyHardCoins = false;
        }
        else
        {
            onlyHardCoins = true;
        }

        return onlyHardCoins;
    }


    public void ValidatePassed()
    {
        isValidated = true;
    }

    public void NeedToValidate()
    {
        isValidated = false;
    }

    public bool IsValidated()
    {
        return isValidated;
    }

}
