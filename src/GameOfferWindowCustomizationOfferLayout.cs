/*
 * Offer layout that, after the base layout opens, shows the offer's hard coin and customization
 * wildcard counts as plain numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOfferWindowCustomizationOfferLayout : GameOfferWindowLayoutBase
{
    [SerializeField] public Text hardCoinsText;
    [SerializeField] public Text customizationWildCardText;
    
    public override void Open(GameOffer _offer, string _titleKey, bool _openFromStore = false)
    {
        base.Open(_offer, _titleKey, _openFromStore);
        
        // Reads contentToCreateReward from the base class, so it must follow base.Open.
        hardCoinsText.text = contentToCreateReward.hardCoinsContent.ToString();
        customizationWildCardText.text = contentToCreateReward.guaranteeCustomizationWildCard.ToString();
    }
}
