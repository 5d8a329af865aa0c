/*
 * Abstract base for conquest mission buttons, holding frame, back and badge images and two frame
 * colours; Setup only runs the base setup.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ConquerMissionButton : AbstractMissionButton {

	#region PUBLIC MEMBERS

	// UI references
	public Image frameImg;
	public Image backImg;
	public Image badgeImg;

	// Frame colors
	public Color redCol;
	public Color greenCol;
	#endregion

	#region PUBLIC METHODS

	public override bool Setup (MapMission _mission)
	{
		// base
		base.Setup(_mission);

		return true;
	}

	#endregion
}
