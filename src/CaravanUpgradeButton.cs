using UnityEngine;

/// <summary>
/// Class that controls the <see cref="CaravanUpgradeButton"/> behaviour
/// </summary>
public class CaravanUpgradeButton : MonoBehaviour {

	#region PRIVATE MEMBERS

	private RebornButton button;
	private MissionPath missionPath;

	#endregion

	#region PUBLIC METHODS

	/// <summary>
	/// Initializes the visual aspect for the upgrade caravan button, which is you can't unlock more paths until you go to a level that has a caravan.
	/// </summary>
	/// <param name="_missionPath">Mission path.</param>
	public void Initialize(MissionPath _missionPath)
	{
		button = GetComponent<RebornButton>();
		missionPath = _missionPath;
		button.OnClickEvent += Button_OnClickEvent;
	}
	#endregion

	#region EVENT HANDLERS

	private void Button_OnClickEvent(GameObject _source)
	{
		// availableAtCaravanDistance is shown one-based, so a value of 2 is displayed as 3.
		string localizationString = RebornLocalization.Get("UPGRADE_CARAVAN_ERROR", new [] { (missionPath.availableAtCaravanDistance+1).ToString() });
		ErrorMessageManager.Instance.ShowError(localizationString, true);
	}
	#endregion
}
