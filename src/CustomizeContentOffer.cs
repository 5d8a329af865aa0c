/*
 * Binds an offer's shop item to the buy button and shows its guaranteed customization wildcard
 * count in three labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizeContentOffer : MonoBehaviour {
    private const string CONTAINS_KEY = "CUSTOMIZATION_OFFER_CONTAINS";

    [SerializeField] private GladiatorHeroesShopItemButton m_shopButton;

    [SerializeField] private Text m_numberOfWildcards;
    [SerializeField] private Text m_numberOfWildcardsInContent;
    [SerializeField] private Text m_numberOfWildcardsInContentWithGraphic;


    public void Initialize(GladiatorOfferStructure offer)
    {
        m_shopButton.shopItem = offer.GetShopItem();
        m_shopButton.Init();

        // The count is formatted once, so 4 becomes "x4". That same string fills the plain labels
        // and replaces the "[VALUE]" placeholder in the localized text.
        string numberOfWildcards = string.Format("x{0}", offer.GetChestReward().guaranteeCustomizationWildCard.ToString());
        m_numberOfWildcards.text = numberOfWildcards;
        m_numberOfWildcardsInContent.text = RebornLocalization.GetAndReplace(CONTAINS_KEY, "[VALUE]", numberOfWildcards);
        m_numberOfWildcardsInContentWithGraphic .text = numberOfWildcards;
    }


}
