/*
 * Asset holding a list of obstacle id strings as editable data.
 */
using UnityEngine;

public class CityObstaclesSO : ScriptableObject
{
	public string[] obstaclesIds;
}
