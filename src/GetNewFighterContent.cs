/*
 * Opens the new-fighter page. The highlighted item row and the central statue are built from the
 * chest reward of gladiators pack 3, and the three pack slots from packs 1, 2 and 3. Close
 * deactivates the page and also closes the item row.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetNewFighterContent : MonoBehaviour {


    [SerializeField] private GameOfferHighlightedStatueWindowItems items;
    [SerializeField] private GameOfferWindowHighlightedStatueCentralStatue statue;

    [SerializeField] private GetNewFighterContentOffer specialPack;
    [SerializeField] private GetNewFighterContentOffer premiumPack;
    [SerializeField] private GetNewFighterContentOffer epicPack;

    public void Open()
    {
        this.gameObject.SetActive(true);
        items.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.GET_GLADIATORS_PACK_3).GetChestReward());
        // Only the first guaranteed statue entry of pack 3 is shown, so that offer needs at least
        // one statue entry.
        statue.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.GET_GLADIATORS_PACK_3).GetChestReward().guaranteeStatues[0]);


        specialPack.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.GET_GLADIATORS_PACK_1));
        premiumPack.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.GET_GLADIATORS_PACK_2));
        epicPack.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.GET_GLADIATORS_PACK_3));
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
        items.Close();
    }
    
}
