/*
 * Binds an offer's shop item to the buy button and writes its guaranteed forge stone total and
 * forge wildcard count into three labels.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ForgeContentOffer : MonoBehaviour {
    private const string CONTAINS_KEY = "FORGE_OFFER_CONTAINS";

    [SerializeField] private GladiatorHeroesShopItemButton m_shopButton;

    [SerializeField] private Text m_numberOfForgeStonesInContent;
    [SerializeField] private Text m_numberOfForgeWildcardsInContent;
    [SerializeField] private Text m_numberOfForgeStonesInContentWithGraphic;

    public void Initialize(GladiatorOfferStructure offer)
    {
        m_shopButton.shopItem = offer.GetShopItem();
        m_shopButton.Init();

        int forgeStoneNumber = 0;
        // Count() comes from System.Linq. Stones are summed over every guaranteed entry, so
        // entries of 2 and 3 give "x5".
        for (int i = 0; i < offer.GetChestReward().guaranteeForgeStone.Count(); i++)
        {
            forgeStoneNumber += offer.GetChestReward().guaranteeForgeStone[i].quantityOrRolls;
        }


        string numberOfForgeStones = string.Format("x{0}", forgeStoneNumber.ToString());
        string numberOfForgeWildcards = string.Format("x{0}", offer.GetChestReward().guaranteeForgeWildCards.ToString());
        m_numberOfForgeWildcardsInContent.text = numberOfForgeWildcards;
        // The localized text gets both values already prefixed with "x", wildcards first and
        // stones second.
        m_numberOfForgeStonesInContent.text = RebornLocalization.Get(CONTAINS_KEY, new string[] { numberOfForgeWildcards, numberOfForgeStones});
        m_numberOfForgeStonesInContentWithGraphic.text = numberOfForgeStones;

    }
}
