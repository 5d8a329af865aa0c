/*
 * Fills one consumable offer slot by binding the offer's shop item to the buy button and totalling
 * the guaranteed booster and consumable counts from the offer's chest reward into its labels. It
 * also shows the background that matches the offer's family.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsumablesContentOffer : MonoBehaviour {
    private const string CONTAINS_KEY = "CONSUMABLE_OFFER_CONTAINS";

    [SerializeField] private GladiatorHeroesShopItemButton m_shopButton;
    [SerializeField] private Text m_quantity;
    [SerializeField] private Text m_containsText;
    [SerializeField] private Text m_boostesQuantity;
    [SerializeField] private Text m_consumablesQuantity;
    [SerializeField] private GameObject m_healthBg;
    [SerializeField] private GameObject m_expBg;
    [SerializeField] private GameObject m_trainBg;
    
    public void Initialize(GladiatorOfferStructure offer)
    {
        m_shopButton.shopItem = offer.GetShopItem();
        m_shopButton.Init();

        //num to text
        ChestReward.ChestRewardInfo info = offer.GetChestReward();
        int consumablesNum=0;
        int boosterNum = 0;
        // Counts are summed across all entries. For example, two consumable entries with
        // quantityOrRolls 3 and 2 give consumablesNum 5 and the label "x5".
        for (int i = 0; i < info.guaranteeConsumables.Count; i++)
        {
            consumablesNum += info.guaranteeConsumables[i].quantityOrRolls;
        }

        for (int i = 0; i < info.guaranteeBoosters.Count; i++)
        {
            boosterNum += info.guaranteeBoosters[i].quantityOrRolls;
        }

        // Both m_quantity and m_boostesQuantity show the booster total.
        m_quantity.text = string.Format("x{0}", boosterNum.ToString());
        // The localized text receives the booster count as its first argument and the consumables
        // count as its second, both without the "x" prefix.
        m_containsText.text = RebornLocalization.Get(CONTAINS_KEY, new string[] { boosterNum.ToString(), consumablesNum.ToString()});
        m_boostesQuantity.text = string.Format("x{0}", boosterNum.ToString());
        m_consumablesQuantity.text = string.Format("x{0}", consumablesNum.ToString());

        //grafics
        m_healthBg.gameObject.SetActive(false);
        m_expBg.gameObject.SetActive(false);
        m_trainBg.gameObject.SetActive(false);

        switch (offer.GetOfferType())
        {
            case NewOffers.CONSUMABLE_HEALTH_PACK_1:
            case NewOffers.CONSUMABLE_HEALTH_PACK_2:
            case NewOffers.CONSUMABLE_HEALTH_PACK_3:
                m_healthBg.gameObject.SetActive(true);
                break;

            case NewOffers.CONSUMABLE_EXP_PACK_1:
            case NewOffers.CONSUMABLE_EXP_PACK_2:
            case NewOffers.CONSUMABLE_EXP_PACK_3:
                m_expBg.gameObject.SetActive(true);
                break;

            case NewOffers.CONSUMABLE_TRAIN_PACK_1:
            case NewOffers.CONSUMABLE_TRAIN_PACK_2:
            case NewOffers.CONSUMABLE_TRAIN_PACK_3:
                m_trainBg.gameObject.SetActive(true);
                break;
        }
    }
}
