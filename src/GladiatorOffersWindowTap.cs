/*
 * Drives one tab button of the offers shop. While the component is enabled it forwards its
 * button's clicks as an OnTapClicked event carrying the configured window state. The listener
 * decides which window to open and then calls ToggleTap on each tab to show which one is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using FullSerializer;

public class GladiatorOffersWindowTap : MonoBehaviour {

	#region VARIABLES

	/// <summary>
	/// The button that activates the tap.
	/// </summary>
	[SerializeField]
	private RebornButton m_button;
	/// <summary>
	/// The window the tap will activate when is clicked.
	/// </summary>
	[SerializeField]
	private GladiatorOffersShopWindows.WindowStates m_stateToInvoke;
	/// <summary>
	/// The tap is on GameObject.
	/// </summary>
	[SerializeField]
	private GameObject m_tapOn;
	/// <summary>
	/// The tap is off GameObject.
	/// </summary>
	[SerializeField]
	private GameObject m_tapOff;
	/// <summary>
	/// Call this delegate when the tap is clicked.
	/// </summary>
	public delegate void TapClicked(GladiatorOffersShopWindows.WindowStates state);
	public event TapClicked OnTapClicked;

	#endregion

	#region FUNCTIONS

	#region UNITY_FUNCTIONS

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means a disabled tab never raises
	/// OnTapClicked and never leaves a stale handler on the button.
	/// </summary>
	private void OnEnable() {

		m_button.OnClickEvent += OnClick;
	}

	private void OnDisable() {

		m_button.OnClickEvent -= OnClick;
	}

	#endregion

	#region HANDLE_FUNCTIONS

	/// <summary>
	/// The clicked source is ignored; with no subscribers the click does nothing.
	/// </summary>
	private void OnClick(GameObject source) {

		if (OnTapClicked != null) {
			OnTapClicked (m_stateToInvoke);
		}
	}

	#endregion

	#region PUBLIC_FUNCTIONS

	/// <summary>
	/// Toggles the tap. Turning it on or off.
	/// </summary>
	/// <param name="toggle">If set to <c>true</c> toggle.</param>
	public void ToggleTap(bool toggle) {
		
		// The two objects are always set to opposite states, so exactly one of them is visible.
		m_tapOff.SetActive (!toggle);
		m_tapOn.SetActive (toggle);
	}

	public GladiatorOffersShopWindows.WindowStates GetStateToInvoke() {

		return m_stateToInvoke;
	}

	#endregion

	#endregion
}
