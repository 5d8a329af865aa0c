/*
 * Fills the shared mission info window with campaign-specific content: a localized title (or a
 * numbered fallback), the earned stars with their matching flag, and a row of difficulty buttons.
 * Setup subscribes DifficultyButtonHandler to every difficulty button and Close removes it, so
 * each Setup needs a matching Close or a click runs the handler more than once. A difficulty
 * chosen by a click, or taken from saved results during Setup, goes through
 * ChangeDifficultyAndRegenerateSnapshot, which updates the base window and then highlights the
 * matching button.
 */
using System.Linq;
using GladiatorManager.Enums;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CampaignMissionWindow : MissionInfoWindow 
{	
	[Separator]
	public Text normalBaseLvlTxt;

	[Separator] 
	public MissionWindowDifficulty[] difficultyButtons;

	public override bool Setup(MapMission _mission)
	{
		bool setupSuccessful = base.Setup(_mission);

		var match = (CampaignMatch)_mission.mission;
		if(!string.IsNullOrEmpty(match.missionTitleKey))
		{
			levelNameTxt.text = RebornLocalization.Get(match.missionTitleKey);
			levelNameTxt.ArabicFix();
		}
		else
		{
			// The fallback title uses a zero-based index shifted to one-based, so
			// GlobalMissionIndex 4 shows as the "_MISSION" text followed by 5.
			int missionIndex = ((CampaignMissionButton)_mission.uiBtn).GlobalMissionIndex+1;
			levelNameTxt.text = string.Format("{0} {1}", RebornLocalization.Get("_MISSION"), missionIndex);
			levelNameTxt.ArabicFix();
		}
		
		// The same one-based number is shown whether or not a title key exists.
		normalBaseLvlTxt.text = (((CampaignMissionButton)_mission.uiBtn).GlobalMissionIndex+1).ToString();

		// SetStars returns the count it displayed, so the flag always matches the visible stars.
		SetFlags(SetStars(match));

		foreach (var diffButton in difficultyButtons) {
			diffButton.Initialize(match);
			diffButton.OnDifficultyClicked += DifficultyButtonHandler;
		}

		SerializableCombatResults results = match.GetResultsData();

		// With no saved results, Setup does not force a difficulty here.
		if (results != null)
		{
			// The saved star count is reused as a difficulty value, and 3 is clamped to 2. Counts
			// 0, 1 and 2 pass through unchanged, and 3 stars selects the same difficulty as 2.
			int resultsDifficulty = results.stars;
			if (resultsDifficulty == 3)
			{
				resultsDifficulty -= 1;
			}
			ChangeDifficultyAndRegenerateSnapshot((MatchDifficulties)resultsDifficulty);
		}

		return setupSuccessful;
	}

	public override void Close(bool _withAnimation)
	{
		base.Close(_withAnimation);

		foreach (var diffButton in difficultyButtons) {
			diffButton.OnDifficultyClicked -= DifficultyButtonHandler;
		}
	}

	protected void DifficultyButtonHandler(MatchDifficulties _difficulty)
	{
		EventTracker.Instance.UIInteraction("Button", "Difficulty", "Mission");
		ChangeDifficultyAndRegenerateSnapshot(_difficulty);
	}

	protected override void ChangeDifficultyAndRegenerateSnapshot(MatchDifficulties _difficulty)
	{
		// The base window updates first, then every button whose difficulty equals the chosen one
		// is selected and all others are unselected.
		base.ChangeDifficultyAndRegenerateSnapshot(_difficulty);
		foreach (var diffButton in difficultyButtons) {
			if (_difficulty != diffButton.difficulty) {
				diffButton.Unselect();
			}
			else {
				diffButton.Select();
			}
		}
	}

	protected override MatchSnapshot GenerateMatchSnapshot(MatchDifficulties _difficulty)
	{
		var match = selectedMission.mission as CampaignMatch;
		return MatchsFactory.Instance.GenerateMatchSnapshot(match, selectedDifficulty);
	}

	// SET STARS
	private int SetStars(CampaignMatch match)
	{
		// All three star icons are hidden first, then one is shown per earned star. For example, 2
		// stars activates stars[0] and stars[1]. This needs at least three entries in stars and a
		// count no higher than 3.
		int numberOfStars = 0;
		for(int i=0; i<3; i++)
		{
			stars[i].gameObject.SetActive(false);
		}

		if (match.GetResultsData() != null)
		{
			numberOfStars = match.GetResultsData().stars;
		}

		for(int j=0;j<numberOfStars;j++)
		{
			stars[j].gameObject.SetActive(true);
		}
		return numberOfStars;
	}

	// SET FLAGS
	private void SetFlags(int stars)
	{
		// A count of 0 uses flags[0], 1 or 2 uses flags[1], and 3 uses flags[2]. Any other value
		// leaves the current sprite in place.
		switch (stars)
		{
			case 0:
				flagImage.sprite = flags[0];
				break;

			case 1:
			case 2:
				flagImage.sprite = flags[1];
				break;

			case 3:
				flagImage.sprite = flags[2];
				break;
		}
	}
}
