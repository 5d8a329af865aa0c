// The start's part for the "WorldMap" scene: what that scene holds.
using UnityEngine;

public static partial class Program
{
	/// <summary>What the world map scene holds: the map's camera, the map (src/Resources/WorldMap/MapManager.prefab.json:
	/// MapManager with its path, missions, challenge and event spots, chests and states) and the map HUD
	/// (WorldMap/MapHud.prefab.json with its windows). Both keep themselves across loads, so a later load's copies
	/// remove themselves, as the scene's copies do; the resolution changer the first map made for its camera goes with
	/// that camera, so a later load's camera gets its own, as the city's does. The map's tutorial (WorldMap/Tutorial,
	/// its stages) is the scene's own, made on every load, and the map refers to it.</summary>
	static partial void CreateMapScene(string _scene)
	{
		if (_scene != GameFSM.MAP_SCENE)
		{
			return;
		}
		GameObject camera = CreateMapCamera();
		if (MapManager.Instance != null)
		{
			Object.Instantiate(MapManager.Instance.screenResolutionChanger).Initialize(camera.GetComponent<Camera>(), QualitySettingsConfigurator.Instance.resolutionMultiplier);
		}
		Object.Instantiate(Resources.Load<GameObject>("WorldMap/MapHud")).name = "WorldMapHud";
		Object.Instantiate(Resources.Load<GameObject>("WorldMap/MapManager")).name = "WorldMap";
		Tutorial tutorial = Object.Instantiate(Resources.Load<Tutorial>("WorldMap/Tutorial"));
		tutorial.name = "Tutorial";
		MapManager.Instance.tutorial = tutorial;
	}
}
