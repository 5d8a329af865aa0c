/*
 * Activates the forge page and fills its three offer slots with forge packs 1 to 3 from
 * GladiatorOffersShopWindows.Instance, refreshing them on every Open. Close only deactivates the
 * object.
 */
using UnityEngine;

public class ForgeContent : MonoBehaviour {

    [SerializeField] private ForgeContentOffer m_offer1;
    [SerializeField] private ForgeContentOffer m_offer2;
    [SerializeField] private ForgeContentOffer m_offer3;

    public void Open()
    {
        this.gameObject.SetActive(true);
        m_offer1.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.FORGE_PACK_1));
        m_offer2.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.FORGE_PACK_2));
        m_offer3.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.FORGE_PACK_3));
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
