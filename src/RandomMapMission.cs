using UnityEngine;

/// <summary>
/// This class extends from <see cref="MapMission"/> adding a custom random match <see cref="RandomMatchSnapshot"/> as a mission to show in a map.
/// </summary>
public class RandomMapMission : MapMission {

	#region PUBLIC MEMBERS

	// The level to play when entering
	public string missionLevel = "Battle_Arena_1";

	// Get casted campaign match.
	public ChallengeMatch GetCampaignMatch () {
        return mission as ChallengeMatch;
    }

	#endregion

	#region PUBLIC PROPERTIES

	public RandomMatchSnapshot RandomMatchSnapshot { get; set; }
	public int MissionIndex { get; private set; }

	#endregion

	#region PUBLIC METHODS

	/// <summary>
	/// Free means no random match snapshot is assigned.
	/// </summary>
	public bool ItsFree()
	{
		return RandomMatchSnapshot == null;
	}

	public string GetPathname()
	{
		// Depends on this object being nested exactly three levels below the path object; any
		// other hierarchy returns the wrong name or throws.
		return transform.parent.parent.parent.name;
	}

	public void SetRandomMatchSnapshot(RandomMatchSnapshot _randomMatchSnapshot, int _missionIndex)
	{
		MissionIndex = _missionIndex;
		RandomMatchSnapshot = _randomMatchSnapshot;
	}

	/// <summary>
	/// Returns the slot to the free state and destroys its button, so a new snapshot can be set
	/// later.
	/// </summary>
	public void Reset()
	{
		if (uiBtn != null)
		{
			Destroy(uiBtn.gameObject);
		}

		transform.localScale = Vector3.one;

		RandomMatchSnapshot = null;
		MissionIndex = 0;
	}

	#endregion
}
