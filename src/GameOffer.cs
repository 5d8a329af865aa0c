/*
 * Holds one shop offer as two parts: properties (id, expiry, in-app ids, consume id, purchase and
 * display flags) and content read from the "shopOffers" collection. Initialize fetches the content
 * entry whose key is properties.id and reports through its callback whether the offer can be used.
 * For the UNLOCKCLASS layout it also needs a fighter group that can still be unlocked by in-app
 * purchase at the player's HQ level. When it finds one, it adds a seeded random unlock statue to
 * all three offer columns. GameOfferProperties and GameOfferContent are the plain serializable
 * data behind these steps.
 */
using GameSparks.Api.Responses;
using System;
using UnityEngine;

//This object link properties data between database and code.
[Serializable]
public class GameOffer
{
    public GameOfferProperties properties = new GameOfferProperties();//offer tab, used to determinate de status and configuration of the offer 
    public GameOfferContent content = new GameOfferContent();   //all the content

    public bool isStarterPack;

    //empty constructor to play nice with the serializable 
    public GameOffer()
    {
    }

    public void Initialize(Action<bool> _callback)
    {
        // The lookup key is properties.id, so the properties must be filled in before Initialize
        // is called. Content is only replaced when the response has no errors.
        GFFOnlineManager.Instance.GetCollectionEntry<GameOfferContent>("shopOffers", properties.id, (_response, _offer) =>
        {
            bool state = true;
            if (!_response.HasErrors)
            {
                content = _offer;
                if (content.windowLayout == GameOfferContent.GameOffersWindowLayout.UNLOCKCLASS)
                {
                    FighterTypeUnlockSO.UnlockGroupSerializableContent nextGroupToBeUnlocked = FighterManager.Instance.fighterTypeUnlockTable.SearchNextGroupToBeUnlockeByInApp(GameFSM.gameData.GetHqLevel());
                    // If no group is left to unlock, the callback reports false even though the
                    // content loaded.
                    if (nextGroupToBeUnlocked == null)
                    {
                        state = false;
                    }
                    else
                    {
                        // The seed depends only on the expiry date. For example, an offer expiring
                        // on 1 February gives seed 32.
                        int seed = properties.expireDate.DayOfYear;
                        FighterTypeUnlockSO.UnlockGroupSerializableContent randomPack = FighterManager.Instance.fighterTypeUnlockTable.RandomGroupToBeUnlockeByInApp(GameFSM.gameData.GetHqLevel(), seed);
                        // If no random group comes back, state stays true and no statue is added.
                        if (randomPack != null)
                        {
                            string path = ShopOffersManager.Instance.GetUnlockClassStatuePath(randomPack);
                            // A single statue (quantity 1, rarity R5) is built here, and that same
                            // instance is added to all three offer columns.
                            ChestReward.ItemOrLootTable statue = new ChestReward.ItemOrLootTable();
                            statue.itemOrPath = path;
                            statue.quantityOrRolls = 1;
                            statue.rarity = Rarity.R5;


                            content.offer1.guaranteeStatues.Add(statue);
                            content.offer2.guaranteeStatues.Add(statue);
                            content.offer3.guaranteeStatues.Add(statue);
                        }
                    }
                }
            }
            // Any response error gives false; otherwise the callback gets the state worked out
            // above.
            _callback(_response.HasErrors ? false : state);
        });
    }
}

[Serializable]
public class GameOfferProperties
{
    public string id = string.Empty;
    /// <summary>
    /// DateTime.MinValue stays as the expiry until real data is assigned. Timers subtract server
    /// time from it, so an unset expiry yields a negative remaining time.
    /// </summary>
    public DateTime expireDate = DateTime.MinValue;

    public bool allowMultiplePurchases;
    public bool showDuration;

    public string inApp1Id = string.Empty;
    public string inApp2Id = string.Empty;
    public string inApp3Id = string.Empty;
    public string consumeId = string.Empty;

    public enum DurationType
    {
        Unlimited,
        Limited 
    }

}

[Serializable]
public class GameOfferContent : CollectionEntry
{
    public enum GameOffersWindowLayout
    {
        HIGHLITEDSTATUECONTENT,
        HIGHLITEDSTATUEBOOSTER,
        ITEMSSCROOL,
        ITEMSSCROLLWITHBOOSTER,
        THREEOFFERS,
        THREEOFFERSCROLL,
        UNLOCKCLASS,
        CUSTOMIZABLE
    }

    public GameOffersWindowLayout windowLayout;

    public int percentageOfSavings;

    public string offerName = string.Empty;

    public ChestReward.ChestRewardInfo offer1 = new ChestReward.ChestRewardInfo();
    public ChestReward.ChestRewardInfo offer2 = new ChestReward.ChestRewardInfo();
    public ChestReward.ChestRewardInfo offer3 = new ChestReward.ChestRewardInfo();

    public string backgroundImagePath = string.Empty;


    public bool Validate()
    {
        return true;
    }
    public void ConfigureLayout()
    {

    }
}
