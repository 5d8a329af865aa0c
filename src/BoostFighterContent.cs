/*
 * Each time Open runs, it shows the page and then fills the three offer slots with offers looked
 * up by type from the gladiator offers shop; Close only hides the page.
 */
using UnityEngine;

/// <summary>
/// Shop page with the booster packs for all gladiators: low, normal and high.
/// </summary>
public class BoostFighterContent : MonoBehaviour
{
	[SerializeField] private ConsumablesContentOffer m_offerLow;
	[SerializeField] private ConsumablesContentOffer m_offerNormal;
	[SerializeField] private ConsumablesContentOffer m_offerHigh;

	public void Open()
	{
		this.gameObject.SetActive(true);
		// The offers are looked up again on every Open, so each slot shows the shop's current
		// offer for its type.
		m_offerLow.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.BOOSTER_GLAD_ALL_LOW));
		m_offerNormal.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.BOOSTER_GLAD_ALL_NORMAL));
		m_offerHigh.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.BOOSTER_GLAD_ALL_HIGH));
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}
}
