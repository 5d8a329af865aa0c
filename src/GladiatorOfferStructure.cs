/*
 * Serializable description of one shop offer: its type, the shop item that pays for it, the
 * guaranteed chest reward and an analytics id. GetReward rolls the configured chest reward through
 * the shop's reward generator and wraps the result as a paid gift ready to grant. IsValid checks
 * the shop item, then the reward's own AreValid, then the per-type layout rules in
 * ValidateSwitchLayout, and writes a message into error when a step fails. The layout rules check
 * each offer family's reward shape: which guaranteed lists hold exactly one entry, which amounts
 * must be positive, and which loot table paths or name fragments the entries must carry.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GladiatorOfferStructure
{

    /// <summary>
    /// Loot table paths that booster offers must use for their single equipable entry. The
    /// comparison is exact, so spacing and case must match.
    /// </summary>
    const string ALL_GLADS_WEAPONS_PATH = "LootTables/InitialTable/EquipableItemTable";
    const string SS_GLADS_WEAPONS_PATH = "LootTables/InitialTable/EquipableItemTable Shield";
    const string TWO_HANDS_GLADS_WEAPONS_PATH = "LootTables/InitialTable/EquipableItemTable TwoHanded";
    const string DUAL_GLADS_WEAPONS_PATH = "LootTables/InitialTable/EquipableItemTable Dual";
    const string SPEAR_GLADS_WEAPONS_PATH = "LootTables/InitialTable/EquipableItemTable Spear";


    /// <summary>
    /// Used only to name the offer in IsValid error messages.
    /// </summary>
    [SerializeField] private string title;
    public string messageKey;
    [SerializeField] NewOffers m_offer;
    [SerializeField] ChestReward.ChestRewardInfo m_reward;
    [SerializeField] BravoShopItem m_shopItem;
    /// <summary>
    /// Copied to analitycsId of every reward GetReward builds.
    /// </summary>
    [SerializeField] string m_analitycId;




    public RewardsRegistry GetReward()
    {
        RewardsRegistry reward = new RewardsRegistry();

        // The meta level passed to the generator comes from the fighters in the current game data.
        // Without game data a fixed 50 is used, so the reward can still be generated.
        int tweakedMetaLevel = 0;
        if (GameFSM.gameData != null)
        {
            tweakedMetaLevel = GameFSM.gameData.GetFightersTweakedMetalevel();
        }
        else
        {
            tweakedMetaLevel = 50;
        }

        // The same merchant chest prefab path is used for every offer type, both for generation
        // and on the returned registry.
        string chestPath = "MerchantChest/Merchant_SpecialOffer_Chest_Prefab";

        //generate the reward
        RewardsRegistry generatedReward = new RewardsRegistry();
        // Generation happens on every call, and nothing is cached in this object.
        generatedReward = ShopOffersManager.Instance.rewardGenerator.GenerateReward(m_reward, tweakedMetaLevel, chestPath, false, true);
        generatedReward.isAGift = true;

        //merge it with a registry with the chest path, analitycs and that stuff
        reward.isAGift = true;
        reward.chestPath = chestPath;
        reward.Merge(generatedReward);

        // The analytics and payment flags are set after Merge, so these are the values returned
        // whatever Merge copied.
        reward.sendAnalitycs = true;
        reward.analitycsId = m_analitycId;
        reward.isPayment = true;
        return reward;
    }

    public BravoShopItem GetShopItem()
    {
        return m_shopItem;
    }

    /// <summary>
    /// Returns the serialized reward object itself, so the content panels read the same instance
    /// that the validators check.
    /// </summary>
    public ChestReward.ChestRewardInfo GetChestReward()
    {
        return m_reward;
    }
    public NewOffers GetOfferType()
    {
        return m_offer;
    }

    /// <summary>
    /// Returns true only when the shop item is set, m_reward.AreValid() passes and the layout check
    /// for m_offer passes. On success error is left untouched; on each failure it is overwritten
    /// with a message naming title.
    /// </summary>
    public bool IsValid(ref string error)
    {

        // result starts false, so every path that does not reach ValidateSwitchLayout reports
        // failure.
        bool result = false;
        //comprobar que tiene un shop item
        if (m_shopItem != null)
        {
            //comprobar que todos los elementos que le damos existen
            bool areRigths = m_reward.AreValid();
            if (areRigths)
            {

                //comprobar que layout
                result = ValidateSwitchLayout(m_reward);
                // A layout failure covers offer types with no case in ValidateSwitchLayout as well
                // as rewards of the wrong shape.
                if (!result)
                {
                    error = string.Format("La oferta {0} esta mal configurada", title);
                }
            }
            else
            {
                error = string.Format("En la oferta {0} algo seleccionado no existe", title);
                result = false;
            }
        }
        else
        {
            error = string.Format("En la oferta {0} el pago es nulo", title);
            result = false;
        }

        return result;
    }



    #region Validations
    /// <summary>
    /// Validar que una oferta esta configurada para ser mostrada
    /// </summary>
    /// <param name="reward"></param>
    /// <returns></returns>
    public bool ValidateSwitchLayout(ChestReward.ChestRewardInfo reward)
    {
        bool result = false;
        // Each family shares one validator across its tiers. Any offer type without a case falls
        // through to false, so a new NewOffers value needs a case here or IsValid will reject it.
        switch (m_offer)
        {
            case NewOffers.GET_GLADIATORS_PACK_1:
            case NewOffers.GET_GLADIATORS_PACK_2:
            case NewOffers.GET_GLADIATORS_PACK_3:
                result = this.ValidateGetGlads(reward);
                break;
            case NewOffers.BOOSTER_GLAD_ALL_LOW:
            case NewOffers.BOOSTER_GLAD_ALL_NORMAL:
            case NewOffers.BOOSTER_GLAD_ALL_HIGH:
                result = this.ValidateBoostGladsAll(reward);
                break;
            case NewOffers.BOOSTER_GLAD_SS_LOW:
            case NewOffers.BOOSTER_GLAD_SS_NORMAL:
            case NewOffers.BOOSTER_GLAD_SS_HIGH:
                result =  this.ValidateBoostGladsSS(reward);
                break;
            case NewOffers.BOOSTER_GLAD_TWO_HANDS_LOW:
            case NewOffers.BOOSTER_GLAD_TWO_HANDS_NORMAL:
            case NewOffers.BOOSTER_GLAD_TWO_HANDS_HIGH:
                result = this.ValidateBoostTwoHands(reward);
                break;
            case NewOffers.BOOSTER_GLAD_DUAL_LOW:
            case NewOffers.BOOSTER_GLAD_DUAL_NORMAL:
            case NewOffers.BOOSTER_GLAD_DUAL_HIGH:
                result = this.ValidateBoostGladsDual(reward);
                break;
            case NewOffers.BOOSTER_GLAD_SPEAR_LOW:
            case NewOffers.BOOSTER_GLAD_SPEAR_NORMAL:
            case NewOffers.BOOSTER_GLAD_SPEAR_HIGH:
                result = this.ValidateBoostGladsSpear(reward);
                break;
            case NewOffers.HARD_COINS_PACK_1:
            case NewOffers.HARD_COINS_PACK_2:
            case NewOffers.HARD_COINS_PACK_3:
            case NewOffers.HARD_COINS_PACK_4:
            case NewOffers.HARD_COINS_PACK_5:
                result = this.ValidateGems(reward); // no comprueba vida pero no es necesario  
                break;
            case NewOffers.CONSUMABLE_EXP_PACK_1:
            case NewOffers.CONSUMABLE_EXP_PACK_2:
            case NewOffers.CONSUMABLE_EXP_PACK_3:
                result = this.ValidateConsumablesExp(reward);
                break;
            case NewOffers.CONSUMABLE_HEALTH_PACK_1:
            case NewOffers.CONSUMABLE_HEALTH_PACK_2:
            case NewOffers.CONSUMABLE_HEALTH_PACK_3:
                result = this.ValidateConsumablesHealth(reward);
                break;
            case NewOffers.CONSUMABLE_TRAIN_PACK_1:
            case NewOffers.CONSUMABLE_TRAIN_PACK_2:
            case NewOffers.CONSUMABLE_TRAIN_PACK_3:
                result = this.ValidateConsumablesTraining(reward);
                break;

            case NewOffers.CUSTOMIZATION_PACK_1:
            case NewOffers.CUSTOMIZATION_PACK_2:
            case NewOffers.CUSTOMIZATION_PACK_3:
                result = this.ValidateCustomization(reward);
                break;

            case NewOffers.FORGE_PACK_1:
            case NewOffers.FORGE_PACK_2:
            case NewOffers.FORGE_PACK_3:
                result = this.ValidateForge(reward);
            break;
        }
        return result;

    }

    public bool ValidateGetGlads(ChestReward.ChestRewardInfo reward)
    {
        bool hasStatue = false;
        bool hasEquipable = false;
        bool hasCustomization = false;

        // All three parts are required: exactly one statue entry with positive quantityOrRolls,
        // exactly one equipable entry with positive quantityOrRolls, and a positive wildcard
        // count. Two statue entries fail even if both are positive.
        if (reward.guaranteeStatues.Count == 1 && reward.guaranteeStatues[0].quantityOrRolls > 0)
        { hasStatue = true; }
        if (reward.guaranteeEquipable.Count == 1 && reward.guaranteeEquipable[0].quantityOrRolls > 0)
        { hasEquipable = true; }
        if (reward.guaranteeCustomizationWildCard > 0)
        { hasCustomization = true; }

        if (hasStatue && hasEquipable && hasCustomization) { return true; } else { return false; }
    }

    public bool ValidateBoostGladsAll(ChestReward.ChestRewardInfo reward)
    {
        // The five booster validators differ only in the required loot table path. Each needs
        // exactly one equipable entry with positive quantityOrRolls pointing at its table, and
        // exactly one consumable entry whose path contains "XP".
        bool hasEquipable = false; bool isFromWeaponsTable = false;
        bool hasConsumable = false; bool isXpConsumable = false;

        if (reward.guaranteeEquipable.Count == 1 && reward.guaranteeEquipable[0].quantityOrRolls > 0)
        {
            hasEquipable = true;
            if (reward.guaranteeEquipable[0].itemOrPath == ALL_GLADS_WEAPONS_PATH)
            {
                isFromWeaponsTable = true;
            }
        }
        // For the consumable, only the entry count and the path are checked, not quantityOrRolls.
        if (reward.guaranteeConsumables.Count == 1)
        {
            hasConsumable = true;
            if (reward.guaranteeConsumables[0].itemOrPath.Contains("XP"))
            {
                isXpConsumable = true;
            }
        }

        // Returning isXpConsumable when the other three conditions hold means all four must be
        // true. For example, an equipable from the Shield table fails here because its path
        // differs from the general table.
        if (hasEquipable && isFromWeaponsTable && hasConsumable)
        { return isXpConsumable; } else { return false; }

    }
    public bool ValidateBoostGladsSS(ChestReward.ChestRewardInfo reward)
    {

        bool hasEquipable = false; bool isFromWeaponsTable = false;
        bool hasConsumable = false; bool isXpConsumable = false;

        if (reward.guaranteeEquipable.Count == 1 && reward.guaranteeEquipable[0].quantityOrRolls > 0)
        {
            hasEquipable = true;
            // Only the Shield table path passes, so an offer pointing at the general equipable
            // table is rejected for this family.
            if (reward.guaranteeEquipable[0].itemOrPath == SS_GLADS_WEAPONS_PATH)
            {
                isFromWeaponsTable = true;
            }
        }
        if (reward.guaranteeConsumables.Count == 1)
        {
            hasConsumable = true;
            if (reward.guaranteeConsumables[0].itemOrPath.Contains("XP"))
            {
                isXpConsumable = true;
            }
        }

        if (hasEquipable && isFromWeaponsTable && hasConsumable)
        { return isXpConsumable; } else { return false; }

    }
    public bool ValidateBoostGladsDual(ChestReward.ChestRewardInfo reward)
    {

        bool hasEquipable = false; bool isFromWeaponsTable = false;
        bool hasConsumable = false; bool isXpConsumable = false;

        if (reward.guaranteeEquipable.Count == 1 && reward.guaranteeEquipable[0].quantityOrRolls > 0)
        {
            hasEquipable = true;
            if (reward.guaranteeEquipable[0].itemOrPath == DUAL_GLADS_WEAPONS_PATH)
            {
                isFromWeaponsTable = true;
            }
        }
        if (reward.guaranteeConsumables.Count == 1)
        {
            hasConsumable = true;
            if (reward.guaranteeConsumables[0].itemOrPath.Contains("XP"))
            {
                isXpConsumable = true;
            }
        }

        if (hasEquipable && isFromWeaponsTable && hasConsumable)
        { return isXpConsumable; } else { return false; }

    }
    public bool ValidateBoostTwoHands(ChestReward.ChestRewardInfo reward)
    {

        bool hasEquipable = false; bool isFromWeaponsTable = false;
        bool hasConsumable = false; bool isXpConsumable = false;

        if (reward.guaranteeEquipable.Count == 1 && reward.guaranteeEquipable[0].quantityOrRolls > 0)
        {
            hasEquipable = true;
            if (reward.guaranteeEquipable[0].itemOrPath == TWO_HANDS_GLADS_WEAPONS_PATH)
            {
                isFromWeaponsTable = true;
            }
        }
        if (reward.guaranteeConsumables.Count == 1)
        {
            hasConsumable = true;
            if (reward.guaranteeConsumables[0].itemOrPath.Contains("XP"))
            {
                isXpConsumable = true;
            }
        }

        if (hasEquipable && isFromWeaponsTable && hasConsumable)
        { return isXpConsumable; } else { return false; }

    }
    public bool ValidateBoostGladsSpear(ChestReward.ChestRewardInfo reward)
    {

        bool hasEquipable = false; bool isFromWeaponsTable = false;
        bool hasConsumable = false; bool isXpConsumable = false;

        if (reward.guaranteeEquipable.Count == 1 && reward.guaranteeEquipable[0].quantityOrRolls > 0)
        {
            hasEquipable = true;
            if (reward.guaranteeEquipable[0].itemOrPath == SPEAR_GLADS_WEAPONS_PATH)
            {
                isFromWeaponsTable = true;
            }
        }
        if (reward.guaranteeConsumables.Count == 1)
        {
            hasConsumable = true;
            if (reward.guaranteeConsumables[0].itemOrPath.Contains("XP"))
            {
                isXpConsumable = true;
            }
        }

        if (hasEquipable && isFromWeaponsTable && hasConsumable)
        { return isXpConsumable; } else { return false; }
    }

    public bool ValidateGems(ChestReward.ChestRewardInfo reward)
    {
        // Only hardCoinsContent is checked, and any other contents are accepted alongside it.
        if (reward.hardCoinsContent > 0) { return true; } else { return false; }
    }

    public bool ValidateForge(ChestReward.ChestRewardInfo reward)
    {
        // Requires exactly one forge stone entry with positive quantityOrRolls; forge wildcards
        // are not checked.
        if (reward.guaranteeForgeStone.Count == 1 && reward.guaranteeForgeStone[0].quantityOrRolls>0) { return true; } else { return false; }
    }
    public bool ValidateCustomization(ChestReward.ChestRewardInfo reward)
    {
        // Customization packs need only a positive wildcard count.
        if (reward.guaranteeCustomizationWildCard>0) { return true; } else { return false; }
    }

    //lo ideal es que las ofertas de comiciones sean un booster y un consumable
    public bool ValidateConsumablesExp(ChestReward.ChestRewardInfo reward)
    {
        // Exactly one consumable and exactly one booster are required, and both paths must contain
        // "XP". string.Contains is case-sensitive, so "xp" does not match.
        bool hasConsumable = false; bool isXpConsumable = false;
        bool hasBooster = false; bool isXpBooster = false;

        if (reward.guaranteeConsumables.Count == 1)
        {
            hasConsumable = true;
            if (reward.guaranteeConsumables[0].itemOrPath.Contains("XP"))
            {
                isXpConsumable = true;
            }
        }
        if (reward.guaranteeBoosters.Count == 1)
        {
            hasBooster = true;
            if (reward.guaranteeBoosters[0].itemOrPath.Contains("XP"))
            {
                isXpBooster = true;
            }
        }


        if (hasConsumable && isXpConsumable && hasBooster)
        { return isXpBooster; } else { return false; }
    }

    //lo ideal es que las ofertas de comiciones sean un booster y un consumable
    public bool ValidateConsumablesHealth(ChestReward.ChestRewardInfo reward)
    {
        bool hasConsumable = false; bool isHealingConsumable = false;
        bool hasBooster = false; bool isHealingBooster = false;

        if (reward.guaranteeConsumables.Count == 1)
        {
            hasConsumable = true;
            // The consumable path is matched against upper-case "HEALING" and the booster path
            // against "Healing". Because Contains is case-sensitive, each entry must use its own
            // spelling.
            if (reward.guaranteeConsumables[0].itemOrPath.Contains("HEALING"))
            {
                isHealingConsumable = true;
            }
        }
        if (reward.guaranteeBoosters.Count == 1)
        {
            hasBooster = true;
            if (reward.guaranteeBoosters[0].itemOrPath.Contains("Healing"))
            {
                isHealingBooster = true;
            }
        }


        if (hasConsumable && isHealingConsumable && hasBooster)
        { return isHealingBooster; } else { return false; }
    }

    //lo ideal es que las ofertas de comiciones sean un booster y un consumable
    public bool ValidateConsumablesTraining(ChestReward.ChestRewardInfo reward)
    {
        bool hasConsumable = false; bool isTrainingConsumable = false;
        bool hasBooster = false; bool isTrainingBooster = false;

        if (reward.guaranteeConsumables.Count == 1)
        {
            hasConsumable = true;
            // Same pattern as health: "TRAINING" for the consumable path and "Training" for the
            // booster path, each matched case-sensitively.
            if (reward.guaranteeConsumables[0].itemOrPath.Contains("TRAINING"))
            {
                isTrainingConsumable = true;
            }
        }
        if (reward.guaranteeBoosters.Count == 1)
        {
            hasBooster = true;
            if (reward.guaranteeBoosters[0].itemOrPath.Contains("Training"))
            {
                isTrainingBooster = true;
            }
        }


        // Both entries must belong to the training family; a booster from another family makes the
        // method return false through isTrainingBooster.
        if (hasConsumable && isTrainingConsumable && hasBooster)
        { return isTrainingBooster; } else { return false; }
    }
    #endregion


}
