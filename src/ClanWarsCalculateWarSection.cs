/*
 * Holds the war score view and forwards initialization to it.
 */
using UnityEngine;

public class ClanWarsCalculateWarSection : MonoBehaviour {
	public ClanWarsScore score;

	public void Initialize()
	{
		score.Initialize ();
	}

}
