using UnityEngine;
using GladiatorManager.Enums;
using GladiatorManager.SO;

/// <summary>
/// No behaviour: both Unity callbacks are empty.
/// </summary>
public class MapSpecialMissionWindow : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
		
	}
	
}
