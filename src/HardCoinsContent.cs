/*
 * Fills the hard-coins page of the offers shop each time it is opened. Open reads the five
 * hard-coin pack offers from GladiatorOffersShopWindows.Instance. For each pack it gives the
 * offer's shop item to a BravoShopItemButton and initialises that button. It then writes the
 * pack's gem amount under it and fills in a localized savings label. Nothing is cached, so every
 * Open reflects the current offer data.
 */
using UnityEngine;
using UnityEngine.UI;

public class HardCoinsContent : MonoBehaviour {

	#region VARIABLES

	/// <summary>
	/// Localization key whose text contains a [VALUE] placeholder, filled in by Open.
	/// </summary>
	private const string PERCENTAJE_OF_SAVINGS = "STARTER_PACK_SAVE_PERCENTAJE";

	/// <summary>
	/// The pack 1.
	/// </summary>
	[SerializeField]
	private BravoShopItemButton m_pack1;
	/// <summary>
	/// The pack 2.
	/// </summary>
	[SerializeField]
	private BravoShopItemButton m_pack2;
	/// <summary>
	/// The pack 3.
	/// </summary>
	[SerializeField]
	private BravoShopItemButton m_pack3;
	/// <summary>
	/// The pack 4.
	/// </summary>
	[SerializeField]
	private BravoShopItemButton m_pack4;
	/// <summary>
	/// The pack 5.
	/// </summary>
	[SerializeField]
	private BravoShopItemButton m_pack5;

	/// <summary>
	/// Pack 1 gems text
	/// </summary>
	[SerializeField]
	private Text m_pack1_gems;
	/// <summary>
	/// Pack 2 gems text
	/// </summary>
	[SerializeField]
	private Text m_pack2_gems;
	/// <summary>
	/// Pack 3 gems text
	/// </summary>
	[SerializeField]
	private Text m_pack3_gems;
	/// <summary>
	/// Pack 4 gems text
	/// </summary>
	[SerializeField]
	private Text m_pack4_gems;
	/// <summary>
	/// Pack 5 gems text
	/// </summary>
	[SerializeField]
	private Text m_pack5_gems;

	/// <summary>
	/// The savings percentaje text.
	/// </summary>
	[SerializeField]
	private Text m_savings_percentaje;

	#endregion

	#region FUNCTIONS

	/// <summary>
	/// Open this instance.
	/// </summary>
	public void Open() {

		// Activating first lets the child buttons run their own enable logic before they are
		// initialised.
		gameObject.SetActive (true);

		// Init must run after shopItem is assigned, because the button builds its display from
		// that item. Each offer type must resolve to an offer with a chest reward. A missing one
		// throws here, and the later packs and the savings text are then left unfilled.
		m_pack1.shopItem = GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_1).GetShopItem ();
		m_pack1.Init ();
		// Renders as "+ " followed by the reward's hardCoinsContent, e.g. 500 gives "+ 500".
		m_pack1_gems.text = string.Format ("+ {0}", GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_1).GetChestReward ().hardCoinsContent.ToString ());

		m_pack2.shopItem = GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_2).GetShopItem ();
		m_pack2.Init ();
		m_pack2_gems.text = string.Format ("+ {0}", GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_2).GetChestReward ().hardCoinsContent.ToString ());

		m_pack3.shopItem = GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_3).GetShopItem ();
		m_pack3.Init ();
		m_pack3_gems.text = string.Format ("+ {0}", GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_3).GetChestReward ().hardCoinsContent.ToString ());

		m_pack4.shopItem = GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_4).GetShopItem ();
		m_pack4.Init ();
		m_pack4_gems.text = string.Format ("+ {0}", GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_4).GetChestReward ().hardCoinsContent.ToString ());

		m_pack5.shopItem = GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_5).GetShopItem ();
		m_pack5.Init ();
		m_pack5_gems.text = string.Format ("+ {0}", GladiatorOffersShopWindows.Instance.GetOfferFromType (NewOffers.HARD_COINS_PACK_5).GetChestReward ().hardCoinsContent.ToString ());

		// The replacement value is the literal "25" and is not computed from the pack offers
		// above.
		m_savings_percentaje.text = RebornLocalization.GetAndReplace (PERCENTAJE_OF_SAVINGS, "[VALUE]", "25");
	}

	/// <summary>
	/// Close this instance.
	/// </summary>
	public void Close() {

		// Only hides the object; the pack buttons keep their last item until the next Open refills
		// them.
		gameObject.SetActive (false);
	}

	#endregion
}
