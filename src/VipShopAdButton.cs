/*
 * Sets the title of the VIP shop ad button to an "already VIP" or "become VIP" localized text,
 * depending on the player's VIP flag. It shows the price object only for players who are not VIP.
 */
using UnityEngine;
using UnityEngine.UI;

public class VipShopAdButton : MonoBehaviour {

	#region CONSTANTS

	/// <summary>
	/// The become vip key.
	/// </summary>
	private const string BECOME_VIP_KEY = "BECOME_VIP";
	/// <summary>
	/// The alredy vip key.
	/// </summary>
	private const string ALREDY_VIP_KEY = "ALREDY_VIP";

	#endregion

	#region VARIABLES

	/// <summary>
	/// The title text.
	/// </summary>
	[SerializeField]
	private RebornText m_titleText;
	/// <summary>
	/// The price text.
	/// </summary>
	[SerializeField]
	private GameObject m_priceText;

	#endregion

	#region FUNCTIONS

	#region UNITY_FUNCTIONS

	/// <summary>
	/// The check runs on every enable, so the button follows VIP changes made while it was hidden.
	/// If gameData is still null, the title and price keep their previous state.
	/// </summary>
	private void OnEnable() {

		if (GameFSM.gameData != null) {
			bool imVip = GameFSM.gameData.GetImVIP (false);

			if (imVip) {
				m_titleText.text = RebornLocalization.Get (ALREDY_VIP_KEY);
				m_priceText.SetActive (false);
			} else {
				m_titleText.text = RebornLocalization.Get (BECOME_VIP_KEY);
				m_priceText.SetActive (true);
			}
		}
	}

	#endregion

	#endregion
}
