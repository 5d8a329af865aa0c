/*
 * A conquer mission button whose icon and production fields are not filled in by setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcesBaseMissionButton : ConquerMissionButton
{
	public Image iconImg;

	public Image productionIconImg;

	public Text productionPerHourTxt;

	public override bool Setup(MapMission _mission)
	{
		base.Setup(_mission);
		return true;
	}
}
