/*
 * Sets up a campaign map button from a CampaignMapMission: it shows the 1-based mission number or
 * a lock, picks a flag sprite from play progress, greys out unavailable missions, lights up to
 * three stars, and shows at most one special icon. Awake stores the flag's starting material so
 * Setup can put it back, and GlobalMissionIndex must be set before Setup because it feeds the
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class plays the logic of the normal mission buttons. It activates special icons depending on the scenario.
/// </summary>
public class CampaignMissionButton : AbstractMissionButton {

	#region PUBLIC MEMBERS

	// UI references
	public EasyFontTextMesh levelTxt;
	public SpriteRenderer flagImg;
	public SpriteRenderer lockImg;
	public SpriteRenderer leftStarImg;
	public SpriteRenderer rightStarImg;
	public SpriteRenderer centerStarImg;

	// Button visuals
	public Sprite normalFlag;
	public Sprite completedFlag;
	public Sprite lastMissionFlag;

	public Material bwMat;

	public GameObject bossSpecialIcon;
	public GameObject roundsSpecialIcon;
	#endregion

	#region PRIVATE MEMBERS

	Material originalButtonMaterial;
	bool firstInit = true;
	#endregion

	public int GlobalMissionIndex {get; set;}

	#region MONOBEHAVIOUR METHODS

	protected override void Awake ()
	{
		base.Awake();

		// Stored before any Setup swaps in the disabled material, so a mission that becomes
		// available gets its own look back.
		originalButtonMaterial = flagImg.sharedMaterial;
	}

	#endregion

	#region PUBLIC METHODS

	public override bool Setup (MapMission _mission)
	{
		// base
		base.Setup(_mission);

		// Cast it once
		CampaignMapMission campaignMapMission = (CampaignMapMission)_mission;
		CampaignMatch campaignMatch = campaignMapMission.GetCampaignMatch();

		// checks the text depending upon the level
		levelTxt.Text = (GlobalMissionIndex + 1).ToString();

		// LOCK/PLAY
		lockImg.gameObject.SetActive (!campaignMapMission.isAvailable);
		levelTxt.gameObject.SetActive (campaignMapMission.isAvailable);

		// sets the image based on the settings
		if (!campaignMatch.IsAlreadyPlayed (MatchDifficulties.NORMAL))
			flagImg.sprite = lastMissionFlag;
		else if (campaignMatch.IsAlreadyPlayed (MatchDifficulties.EPIC))
			flagImg.sprite = completedFlag;
		else
			flagImg.sprite = normalFlag;

		// disable button if not available
		btn.interactable = campaignMapMission.isAvailable;

		if (!campaignMapMission.isAvailable)
		{
			flagImg.sharedMaterial = Resources.Load<Material>("DisabledButtonMaterial");
		} else {
			flagImg.sharedMaterial = originalButtonMaterial;
		}


		GameProgress.CampaignResultData resultData = campaignMatch.GetResultsData();
		if (resultData != null)
		{
			// Stars fill left, center, right, so a result of 2 stars turns on only the left and
			// center images.
			leftStarImg.gameObject.SetActive(resultData.stars > 0);
			centerStarImg.gameObject.SetActive(resultData.stars > 1);
			rightStarImg.gameObject.SetActive(resultData.stars > 2);
		} else {
			leftStarImg.gameObject.SetActive(false);
			rightStarImg.gameObject.SetActive(false);
			centerStarImg.gameObject.SetActive(false);
		}

		// Both icons are cleared first because Setup can run again on the same button, and the
		// boss icon wins when both apply.
		bossSpecialIcon.gameObject.SetActive(false);
		roundsSpecialIcon.gameObject.SetActive(false);
		bool hasBossSpecialIcon= campaignMapMission.GetComponent<MapBossInfo>() != null;
		bool hasRoundsSpecialIcon = campaignMatch.mode == MatchMode.ROUNDS;

		if(hasBossSpecialIcon)
		{
			bossSpecialIcon.gameObject.SetActive(true);
		}	
		else
		if(hasRoundsSpecialIcon)
		{
			roundsSpecialIcon.gameObject.SetActive(true);
		}

		return true;
	}

	#endregion
}
