/*
 * A conquer mission button whose setup always reports success.
 */
using UnityEngine;

public class PlayerMissionButton : ConquerMissionButton
{
	public override bool Setup(MapMission _mission)
	{
		base.Setup(_mission);
		return true;
	}
}
