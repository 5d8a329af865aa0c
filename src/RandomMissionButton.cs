/*
 * Shows a random map mission's total power and, when the mission has an end date and a label is
 * assigned, a countdown that refreshes once a second. When a second or less remains, the mission
 * is removed from the map through the last-challenge removal sequence.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class RandomMissionButton : AbstractMissionButton
{
	public EasyFontTextMesh missionName;

	public EasyFontTextMesh power;

	public EasyFontTextMesh timeLeftLabel;

	private RandomMapMission randomMapMission;

	public override bool Setup(MapMission _mission)
	{
		base.Setup(_mission);
		// The `as` cast gives null for any other mission type, so this button needs a
		// RandomMapMission.
		randomMapMission = _mission as RandomMapMission;
		power.Text = randomMapMission.RandomMatchSnapshot.totalPower.ToString();
		if (timeLeftLabel != null && randomMapMission.RandomMatchSnapshot.HasEndDate())
		{
			InvokeRepeating("RefreshTime", 0f, 1f);
		}
		return true;
	}

	private void RefreshTime()
	{
		DateTime? endDate = randomMapMission.RandomMatchSnapshot.GetEndDate();
		DateTime serverTime = TimeManager.Instance.GetServerTime();
		// With no end date, secondsLeft is 0, which takes the removal branch. Example: an end 65.4
		// s after server time gives 65.4, which is formatted into the label.
		float secondsLeft = (!endDate.HasValue) ? 0f : ((float)endDate.Value.Subtract(serverTime).TotalSeconds);
		if (secondsLeft <= 1f)
		{
			DG.Tweening.Sequence sequence = MapManager.Instance.consumeLastChallengeState.RemoveChallengeFromMapSequence(randomMapMission);
			sequence.Play();
		}
		else
		{
			timeLeftLabel.Text = Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate(secondsLeft);
		}
	}
}
