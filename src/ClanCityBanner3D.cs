/*
 * Shows or hides the city's clan banner models to match Clan.HasClan. It rechecks when ClanWindow
 * raises OnClanLeaved while enabled, or when CheckIfActivationIsNeeded is called.
 */
using System;
using UnityEngine;

public class ClanCityBanner3D : MonoBehaviour
{
	public GameObject[] clanBannersModels;

	/// <summary>
	/// Starts true, so a first check with no clan hides the models, while a first check with a clan
	/// changes nothing.
	/// </summary>
	private bool lastState = true;

	private void OnEnable()
	{
		ClanWindow.OnClanLeaved += ClanWindow_OnClanLeaved;
	}

	private void OnDisable()
	{
		ClanWindow.OnClanLeaved -= ClanWindow_OnClanLeaved;
	}

	private void ClanWindow_OnClanLeaved()
	{
		CheckIfActivationIsNeeded();
	}

	public void CheckIfActivationIsNeeded()
	{
		if (lastState != Clan.HasClan)
		{
			if (Clan.HasClan)
			{
				ToggleBanners(_option: true);
			}
			else
			{
				ToggleBanners(_option: false);
			}
		}
	}

	private void ToggleBanners(bool _option)
	{
		lastState = _option;
		for (int i = 0; i < clanBannersModels.Length; i++)
		{
			clanBannersModels[i].SetActive(_option);
		}
	}
}
