// The start's part for the "City" scene: what that scene holds.
using UnityEngine;

public static partial class Program
{
	/// <summary>What the City scene holds for CityManager: the grid, the city's camera, the task manager, the HUD's
	/// factory (it loads the CityHud prefab) and the CityManager object with the prefabs it instantiates.</summary>
	public static CityManager CreateCityScene()
	{
		GameObject gridObject = new GameObject("Grid");
		gridObject.SetActive(false);
		GFFGridManager grid = gridObject.AddComponent<GFFGridManager>();
		grid.squareSize = 2f;
		grid.bounds = new Bounds(Vector3.zero, new Vector3(100f, 10f, 100f));
		gridObject.SetActive(true);

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<RTSCamera>();
		camera.AddComponent<CameraBehaviour>();

		new GameObject("TaskManager").AddComponent<GFFTaskManager>();
		new GameObject("CityHudFactory").AddComponent<CityHudFactory>();

		GameObject root = new GameObject("CityManager");
		root.SetActive(false);
		CityManager city = root.AddComponent<CityManager>();
		GameObject resolution = EngineLoop.NewPrefab("ScreenResolutionChanger");
		resolution.AddComponent<Camera>();
		city.screenResolutionChanger = resolution.AddComponent<ScreenResolutionChanger>();
		GameObject arrows = EngineLoop.NewPrefab("MovingBuildingArrows");
		city.movingBuildingArrows = arrows.AddComponent<MovingBuildingArrows>();
		city.movingBuildingArrows.arrows = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			city.movingBuildingArrows.arrows[i] = EngineLoop.NewPrefab("Arrow" + i).transform;
			city.movingBuildingArrows.arrows[i].SetParent(arrows.transform, false);
		}
		city.movingBuildingGrid = EngineLoop.NewPrefab("MovingBuildingGrid").AddComponent<MovingBuildingGrid>();
		city.movingStatueGrid = EngineLoop.NewPrefab("MovingStatueGrid").AddComponent<MovingBuildingGrid>();
		city.gridProjector = new GameObject("GridProjector").AddComponent<Projector>();
		city.updateSignboard = EngineLoop.NewPrefab("UpdateSignboard");
		city.exampleFighterStats = EngineLoop.NewPrefab("ExampleFighterStats").AddComponent<FighterStatsMonobehaviourWrapper>();
		GameObject capture = EngineLoop.NewPrefab("ClanBannerCapture");
		ClanBannerCapture bannerCapture = capture.AddComponent<ClanBannerCapture>();
		SetSerialized(bannerCapture, "cam", capture.AddComponent<Camera>());
		SetSerialized(bannerCapture, "banner", capture.AddComponent<UIClanBanner>());
		SetSerialized(city, "capturePrefab", capture);
		root.SetActive(true);
		return city;
	}
}
