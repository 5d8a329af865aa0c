/*
 * Fills a division's shield image and name label, either from a league's info for a division index
 * or from a bare sprite. Both the icon and the label are optional, so a prefab may set only one of
 * them, and names are localised before being applied.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A league division's shield with its localized name.
/// </summary>
public class DivisionLogo : MonoBehaviour
{
	public Image icon;
	public Text divisionName;
	/// <summary>
	/// When set, this key names the division instead of the league's own key.
	/// </summary>
	public string divisionNamekey;

	public void Initialize(LeagueEvent _league, int _division)
	{
		LeagueEvent.DivisionInfo info = _league.GetDivisionInfoAtIndex(_division);
		SetIcon(info.divisionSmallIcon);
		SetName(string.IsNullOrEmpty(divisionNamekey) ? info.divisionNameKey : divisionNamekey);
	}

	/// <summary>
	/// Sets only the icon and leaves whatever name the label already shows.
	/// </summary>
	public void Initialize(Sprite _icon)
	{
		SetIcon(_icon);
	}

	public void InitializeBigIcon(LeagueEvent _league, int _division)
	{
		LeagueEvent.DivisionInfo info = _league.GetDivisionInfoAtIndex(_division);
		SetIcon(info.GetDivisionBigIcon());
		SetName(string.IsNullOrEmpty(divisionNamekey) ? info.divisionNameKey : divisionNamekey);
	}

	/// <summary>
	/// Ignores divisionNamekey and touches no UI; it only returns the league's localised name.
	/// </summary>
	public string GetDivisionName(int _division, LeagueEvent _league)
	{
		return RebornLocalization.Get(_league.GetDivisionInfoAtIndex(_division).divisionNameKey);
	}

	private void SetIcon(Sprite _icon)
	{
		if (icon != null)
		{
			icon.sprite = _icon;
		}
	}

	private void SetName(string _key)
	{
		if (divisionName != null)
		{
			divisionName.text = RebornLocalization.Get(_key);
			// Runs after the text is set, so the Arabic fix applies to the localised string.
			divisionName.ArabicFix();
		}
	}
}
