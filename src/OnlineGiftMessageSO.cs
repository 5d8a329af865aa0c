/*
 * Turns an inspector-set list of gifts, plus an optional chest reward and chest model path, into a
 * JSON string for storing a message. GenerateJson walks the gifts array in order. It turns each
 * entry into a GiftManager.Gift from the enum name of its GiftType, the string GetGiftType returns
 * for its GiftName, and its quantity. It then wraps that list with the chest fields in a
 * GiftContent and serializes it. GetGiftType is the lookup table between GiftName values and the
 * strings GiftManager compares against.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// A ScriptableObject designed to store all gifts that a Message can contain
/// </summary>
public class OnlineGiftMessageSO : OnlineMessagesSO
{
    // manager
    public GiftManager giftManager;

    /// <summary>
    /// GenerateJson reads gifts.Length without a null check, so this array must be assigned; an
    /// empty array yields an empty concreteGifts list.
    /// </summary>
    public OnlineGiftMessageBase[] gifts;

    /// <summary>
    /// optional chest reward sent with the message
    /// </summary>
    public ChestReward.ChestRewardInfo chestReward;

    /// <summary>
    /// model path of the chest
    /// </summary>
    public string chestModelPath;

    /// <summary>
    /// Type of gift
    /// </summary>
    public enum GiftType
    {
        /// <summary>
        /// Member names are written into the JSON through ToString, so renaming a member changes
        /// what stored messages contain.
        /// </summary>
        OfferGift,
        ResourceGift,
        StatueGift,
        OrbGift
    }
    /// <summary>
    /// all gifts have a gift type (part of the enum - from this script)
    /// </summary>
    public enum GiftName
    {
        /// <summary>
        /// Every member needs its own case in GetGiftType, because a member without one maps to an
        /// empty string. Unity saves enum fields in assets as their integer value, so inserting or
        /// reordering members changes which name existing assets point to.
        /// </summary>
        specialOfferNeverPurchase,
        specialOfferBeforePurchaseA,
        specialOfferBeforePurchaseB,
        specialOfferPack1,
        specialOfferPack2,
        specialOfferPack3,
        specialOfferPack4,
        specialOfferPack5,
        hardReward,
        statueWood,
        statueMarble,
        statueSilver,
        statueGold,
        gold,
        wood,
        stone,
        iron,
        goldTicket,
        silverTicket,
        challengeWoodToken,
        challengeSilverToken,
        challengeGoldToken,
        multiplayerWoodToken,
        multiplayerSilverToken,
        multiplayerGoldToken,
        blueBigOrb,
        blueMediumOrb,
        blueSmallOrb,
        greenBigOrb,
        greenMediumOrb,
        greenSmallOrb,
        orangeBigOrb,
        orangeMediumOrb,
        orangeSmallOrb,
        pinkBigOrb,
        pinkMediumOrb,
        pinkSmallOrb,
    }

    /// <summary>
    /// Serializable lets Unity show and save the gifts array entries in the inspector.
    /// </summary>
    [Serializable]
    public class OnlineGiftMessageBase
    {
        /// <summary>
        /// giftType and name are set independently and nothing here checks that they agree;
        /// GenerateJson passes both through as they are.
        /// </summary>
        public GiftType giftType;
        public GiftName name;
        /// <summary>
        /// Copied into the Gift unchanged; zero or negative values are not filtered out here.
        /// </summary>
        public int quantity;
    }

    /// <summary>
    /// Content stored in the message: chest reward and concrete gifts
    /// </summary>
    [Serializable]
    public class GiftContent
    {
        /// <summary>
        /// These three fields form the shape of the stored JSON.
        /// </summary>
        public ChestReward.ChestRewardInfo chestReward;
        public string chestModelPath;
        /// <summary>
        /// GenerateJson replaces this default list with the one it builds.
        /// </summary>
        public List<GiftManager.Gift> concreteGifts = new List<GiftManager.Gift>();
    }

    /// <summary>
    /// Used to create the current json required for storage
    /// </summary>
    public override string GenerateJson()
    {
        List<GiftManager.Gift> concreteGifts = new List<GiftManager.Gift>();

        // Order is kept: for example, an entry {ResourceGift, wood, 500} becomes
        // Gift("ResourceGift", "Wood Reward", 500) at the same index.
        for (int i = 0; i < gifts.Length; i++)
        {
            // create a new concrete gift
            GiftManager.Gift concreteGift = new GiftManager.Gift(gifts[i].giftType.ToString(),
                GetGiftType(gifts[i].name), gifts[i].quantity);

            // add it to the list
            concreteGifts.Add(concreteGift);
        }

        // convert them to JSON objects
        GiftContent storageObject = new GiftContent()
        {
            concreteGifts = concreteGifts,
            chestReward = chestReward,
            chestModelPath = chestModelPath
        };


        // TypeNameHandling.None asks the Newtonsoft serializer to leave out .NET type names, so
        // whoever reads the JSON must deserialize it as GiftContent.
        string json = GFFSerializator<GiftContent>.Serialize(storageObject, TypeNameHandling.None);



        return json;
    }


    /// <summary>
    /// This returns the type associated with this enum.
    /// This is what's checked in the GiftManager from the Gift List
    /// </summary>
    /// <param name="_name"></param>
    /// <returns></returns>
    public string GetGiftType(GiftName _name)
    {
        // This stays the result for any GiftName value that has no case below.
        string name = String.Empty;
        // The strings must match the names GiftManager checks exactly, including spaces and case.
        // They are not derived from the enum names, so each mapping has to be kept by hand.
        switch (_name)
        {
            case GiftName.blueBigOrb:
                name = "Blue Big Orb Reward";
                break;
            case GiftName.blueMediumOrb:
                name = "Blue Medium Orb Reward";
                break;
            case GiftName.blueSmallOrb:
                name = "Blue Small Orb Reward";
                break;
            case GiftName.challengeGoldToken:
                name = "Challenge Gold Token Reward";
                break;
            case GiftName.challengeSilverToken:
                name = "Challenge Silver Token Reward";
                break;
            case GiftName.challengeWoodToken:
                name = "Challenge Wood Token Reward";
                break;
            case GiftName.gold:
                name = "Gold Reward";
                break;
            case GiftName.goldTicket:
                // Tickets gain a "Multiplayer" prefix that the enum names lack, so goldTicket maps
                // to "Multiplayer Gold Ticket Reward".
                name = "Multiplayer Gold Ticket Reward";
                break;
            case GiftName.greenBigOrb:
                name = "Green Big Orb Reward";
                break;
            case GiftName.greenMediumOrb:
                name = "Green Medium Orb Reward";
                break;
            case GiftName.greenSmallOrb:
                name = "Green Small Orb Reward";
                break;
            case GiftName.hardReward:
                name = "Hard Reward";
                break;
            case GiftName.iron:
                name = "Iron Reward";
                break;
            case GiftName.multiplayerGoldToken:
                name = "Multiplayer Gold Token Reward";
                break;
            case GiftName.multiplayerSilverToken:
                name = "Multiplayer Silver Token Reward";
                break;
            case GiftName.multiplayerWoodToken:
                name = "Multiplayer Wood Token Reward";
                break;
            case GiftName.orangeBigOrb:
                name = "Orange Big Orb Reward";
                break;
            case GiftName.orangeMediumOrb:
                name = "Orange Medium Orb Reward";
                break;
            case GiftName.orangeSmallOrb:
                name = "Orange Small Orb Reward";
                break;
            case GiftName.pinkBigOrb:
                name = "Pink Big Orb Reward";
                break;
            case GiftName.pinkMediumOrb:
                name = "Pink Medium Orb Reward";
                break;
            case GiftName.pinkSmallOrb:
                name = "Pink Small Orb Reward";
                break;
            case GiftName.silverTicket:
                name = "Multiplayer Silver Ticket Reward";
                break;
            case GiftName.specialOfferBeforePurchaseA:
                name = "specialOfferBeforePurchaseA";
                break;
            case GiftName.specialOfferBeforePurchaseB:
                name = "specialOfferBeforePurchaseB";
                break;
            case GiftName.specialOfferNeverPurchase:
                name = "specialOfferNeverPurchase";
                break;
            // The pack values insert "After", so specialOfferPack1 maps to
            // "specialOfferAfterPack1", while the other special offers keep their enum name
            // verbatim.
            case GiftName.specialOfferPack1:
                name = "specialOfferAfterPack1";
                break;
            case GiftName.specialOfferPack2:
                name = "specialOfferAfterPack2";
                break;
            case GiftName.specialOfferPack3:
                name = "specialOfferAfterPack3";
                break;
            case GiftName.specialOfferPack4:
                name = "specialOfferAfterPack4";
                break;
            case GiftName.specialOfferPack5:
                name = "specialOfferAfterPack5";
                break;
            // Statue names use an underscore form, such as "Fighter_Statue_Gold", unlike the
            // spaced "... Reward" strings used for resources and orbs.
            case GiftName.statueGold:
                name = "Fighter_Statue_Gold";
                break;
            case GiftName.statueMarble:
                name = "Fighter_Statue_Marble";
                break;
            case GiftName.statueSilver:
                name = "Fighter_Statue_Silver";
                break;
            case GiftName.statueWood:
                name = "Fighter_Statue_Wood";
                break;
            case GiftName.stone:
                name = "Stone Reward";
                break;
            case GiftName.wood:
                name = "Wood Reward";
                break;
        }

        // Returns an empty string rather than throwing for an unmapped value, so the bad entry
        // still ends up in the JSON.
        return name;
    }
}
