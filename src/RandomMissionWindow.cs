/*
 * Mission window for random missions: it reuses the snapshot stored on the RandomMapMission, lets
 * the factory complete its combat mode, and after the base Setup shows the numbered name, total
 * power and one difficulty icon.
 */
using UnityEngine;

public class RandomMissionWindow : MissionInfoWindow
{
	public const string DIFFICULTY_KEY_PREFIX = "DIFFICULTY_";

	public UnityEngine.UI.Text power;
    public UnityEngine.UI.Text difficulty;
    public GameObject[] difficultyIcons;

    public override bool Setup(MapMission _mission)
    {
		// The base Setup must run first, because it builds MatchSnapshot, which the lines below
		// read.
		var result = base.Setup(_mission);
		var randomMission = selectedMission as RandomMapMission;
		// The index is zero-based, so MissionIndex 2 shows as "<name> 3".
		levelNameTxt.text = string.Format("{0} {1}", RebornLocalization.Get(MatchSnapshot.missionNameKey), randomMission.MissionIndex + 1);
		levelNameTxt.ArabicFix();

		power.text = MatchSnapshot.totalPower.ToString();
		ShowDifficulty(MatchSnapshot.difficulty);
		return result;
    }

    public void ShowDifficulty(MatchDifficulties _difficulty){
        foreach(GameObject icon in difficultyIcons){
            icon.gameObject.SetActive(false);
        }
        // Indexed by the enum value, so difficultyIcons must be ordered like MatchDifficulties;
        // NORMAL, for example, reads its icon at (int)NORMAL.
        difficultyIcons[(int)_difficulty].gameObject.SetActive(true);
        // Builds keys such as "DIFFICULTY_NORMAL".
        difficulty.text = RebornLocalization.Get(DIFFICULTY_KEY_PREFIX + _difficulty.ToString());
        difficulty.ArabicFix();
    }

	/// <summary>
	/// The _difficulty argument is not read; the snapshot stored on the mission decides the
	/// difficulty.
	/// </summary>
	protected override MatchSnapshot GenerateMatchSnapshot(MatchDifficulties _difficulty)
	{
		var randomMission = selectedMission as RandomMapMission;
		var baseMatch = randomMission.RandomMatchSnapshot.LoadBaseMatch<ChallengeMatch>();
		MatchSnapshot matchSnapshot = randomMission.RandomMatchSnapshot;
		MatchsFactory.Instance.CompleteSnapshotWithCombatMode(baseMatch, ref matchSnapshot, true);

        return matchSnapshot;
	}
}
