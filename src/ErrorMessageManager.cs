using DRAVOLIN;
using UnityEngine;

/// <summary>
/// Shows an error message to the player in the error window of the HUD on screen (the city's,
/// the map's, else the combat's). With no HUD on screen the message goes to the error log instead.
/// </summary>
public class ErrorMessageManager : Singleton<ErrorMessageManager>
{
	/// <summary>
	/// _message is already localised. _important is what the caller passes; the message is shown
	/// the same way either way. An empty message shows nothing: the buildings' checks pass theirs
	/// whether or not one failed.
	/// </summary>
	public void ShowError(string _message, bool _important = false)
	{
		if (string.IsNullOrEmpty(_message))
		{
			return;
		}

		if (CityHud.Instance != null && CityHud.Instance.gameObject.activeInHierarchy && CityHud.Instance.errorInfoWindow != null)
		{
			CityHud.Instance.errorInfoWindow.Open(string.Empty, _message, null);
			return;
		}

		if (MapHud.Instance != null && MapHud.Instance.gameObject.activeInHierarchy && MapHud.Instance.errorInfoWindow != null)
		{
			MapHud.Instance.errorInfoWindow.Open(string.Empty, _message, null);
			return;
		}

		NewCombatHud combatHud = FindObjectOfType<NewCombatHud>();
		if (combatHud != null && combatHud.errorInfoWindow != null)
		{
			combatHud.OpenErrorWindow(string.Empty, _message, null);
			return;
		}

		Debug.LogError(_message);
	}
}
