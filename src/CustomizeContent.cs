/*
 * Activates the customization page and fills its three offer slots with customization packs 1 to
 * 3, looked up through GladiatorOffersShopWindows.Instance. The slots are refilled on every Open,
 * and Close only deactivates the object.
 */
using UnityEngine;

public class CustomizeContent : MonoBehaviour {


    [SerializeField] private CustomizeContentOffer m_offer1;
    [SerializeField] private CustomizeContentOffer m_offer2;
    [SerializeField] private CustomizeContentOffer m_offer3;

    public void Open()
    {
        this.gameObject.SetActive(true);
        m_offer1.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CUSTOMIZATION_PACK_1));
        m_offer2.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CUSTOMIZATION_PACK_2));
        m_offer3.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CUSTOMIZATION_PACK_3));
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
