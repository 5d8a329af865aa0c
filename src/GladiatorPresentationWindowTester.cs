/*
 * Draws two debug buttons with IMGUI. Each one picks a random fighter from fighterStatue, passing
 * hqLevel and typesToInclude, and shows it in the city HUD's gladiator presentation window. If the
 * window is already open it is closed first, so it reopens with the new fighter.
 */
using Gameflow;
using System.Collections.Generic;
using UnityEngine;

public class GladiatorPresentationWindowTester : MonoBehaviour
{
	public StatueSO fighterStatue;
	public bool showOff;
	public int hqLevel = 99;
	public List<FighterTypes> typesToInclude = new List<FighterTypes>();

	private void OnGUI()
	{
		if (GUI.Button(new Rect(300, 0, 150, 75), "Complete"))
		{
			if (CityHud.Instance.gladiatorPresentationWindow.IsOpened)
			{
				CityHud.Instance.gladiatorPresentationWindow.Close();
			}

			FighterData _fighter = FighterManager.Instance.GetRandomStatueFighter(fighterStatue, hqLevel, typesToInclude);
			CityHud.Instance.OpenGladiatorPresentationWindow(_fighter, false, fighterStatue);
		}

		// This button differs from "Complete" only in passing true for the show-off flag.
		if (GUI.Button(new Rect(450, 0, 150, 75), "Show off"))
		{
			if (CityHud.Instance.gladiatorPresentationWindow.IsOpened)
			{
				CityHud.Instance.gladiatorPresentationWindow.Close();
			}

			FighterData _fighter = FighterManager.Instance.GetRandomStatueFighter(fighterStatue, hqLevel, typesToInclude);
			CityHud.Instance.OpenGladiatorPresentationWindow(_fighter, true, fighterStatue);
		}
	}
}
