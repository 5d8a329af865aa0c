/*
 * Panel section for a running or previewed clan war. Initialize sets up the score and shows the
 * in-war or preview part for the manager's current state. Its buttons open the ranking for the
 * current scene, move to the clan war scene, or load the enemy clan into the city clan window.
 * Handlers are attached only while the section is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsInfoStateSection : MonoBehaviour
{
	public GameObject mainSectionContent;

	public GameObject inWarInfoSection;
	public GameObject previewInfoSection;

	public ClanWarsScore score;

	//score
	public ClanWarsTeamScoreInfo teamAScore;
	public ClanWarsTeamScoreInfo teamBScore;

	public RebornButton viewClansPointButton;
	public RebornButton viewOtherClanButton;
	public RebornButton goToClanWarMap;

	void OnEnable()
	{
		viewClansPointButton.OnClickEvent += ViewClansPointButton_OnClickEvent;
		viewOtherClanButton.OnClickEvent += ViewOtherClanButton_OnClickEvent;

		goToClanWarMap.OnClickEvent += GoToClanWarMap_OnClickEvent;
	}

	void OnDisable()
	{
		viewClansPointButton.OnClickEvent -= ViewClansPointButton_OnClickEvent;
		viewOtherClanButton.OnClickEvent -= ViewOtherClanButton_OnClickEvent;

		goToClanWarMap.OnClickEvent -= GoToClanWarMap_OnClickEvent;
	}

	public void Initialize()
	{
		score.Initialize ();

		// Only InWar and InPreview are handled; in other states both parts stay as they were.
		if (ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar)
		{
			inWarInfoSection.SetActive (true);
			previewInfoSection.SetActive (false);
			teamAScore.RefreshInfo (ClanWarsManager.Instance.MyTeam);
			teamBScore.RefreshInfo (ClanWarsManager.Instance.EnemyTeam);
		}
		else if (ClanWarsManager.Instance.ClanWarState == ClanWarState.InPreview)
		{
			previewInfoSection.SetActive (true);
			inWarInfoSection.SetActive (false);
			// The map and enemy-clan buttons are visible only when the current scene maps to the
			// City state.
			goToClanWarMap.gameObject.SetActive (GameFSM.Instance.ActualGameStateBasedOnCurrentScene() == GameFSM.GameStates.City);
			viewOtherClanButton.gameObject.SetActive (GameFSM.Instance.ActualGameStateBasedOnCurrentScene() == GameFSM.GameStates.City);
		}
	}

	void ViewClansPointButton_OnClickEvent( GameObject _source )
	{
		GameFSM.GameStates currentState = GameFSM.Instance.ActualGameStateBasedOnCurrentScene();

		// Opens the ranking of the HUD that matches the scene; in any other state a click does
		// nothing.
		if (currentState == GameFSM.GameStates.City)
			CityHud.Instance.clanWarRanking.Open ();
		else if (currentState == GameFSM.GameStates.ClanWars)
			ClanWarsHud.Instance.clanWarRanking.Open ();
	}

	private void GoToClanWarMap_OnClickEvent(GameObject source)
	{
		EventTracker.Instance.UIInteraction("GoTo", "ClanWars", "Scene");
		// All windows are closed before the scene change starts.
		GFFWindow.CloseAll(null);
		GameFSM.Instance.GoToClanWarsScene();
	}

	void ViewOtherClanButton_OnClickEvent (GameObject _source)
	{
		string enemyClanId = ClanWarsManager.Instance.EnemyTeam.teamId;

		Clan.GetClanByID (enemyClanId, (List<Clan> _clans, bool _succed) => {

			// The lookup is asynchronous, and Unity's null check skips the callback if this
			// section was destroyed meanwhile.
			if (this == null)
				return;

			if (_succed)
			{
				CityHud.Instance.clanWindow.Open ();
				// On success the first clan in the returned list is shown as a visitor.
				CityHud.Instance.clanWindow.MyClanStateAsVisitorSimple (_clans [0]);
			}
		});
	}

	void ViewClanButton_OnClickEvent (GameObject _source)
	{
		ViewOtherClanButton_OnClickEvent (null);
	}
}
