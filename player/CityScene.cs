// The start's part for the "City" scene: what that scene holds.
using UnityEngine;

public static partial class Program
{
	/// <summary>What the City scene holds: the grid, the city's camera, the task manager (its task properties load
	/// from Buildings/Tasks), the HUD's factory (it loads the CityHud prefab), the obstacles (City/Obstacles), the
	/// camera that renders a building or a fighter into a window (City/ObjectRenderer), the tutorial with its stages
	/// (City/Tutorial), the scenes a player can visit as the windows show them (City/ScenesInfo) and the CityManager
	/// object (City/CityManager, with the prefabs and data it reads: the headquarters, the moving building grids, the
	/// level-up rewards, the league event).</summary>
	public static CityManager CreateCityScene()
	{
		GameObject gridObject = new GameObject("Grid");
		gridObject.SetActive(false);
		GFFGridManager grid = gridObject.AddComponent<GFFGridManager>();
		grid.squareSize = 2f;
		grid.bounds = new Bounds(Vector3.zero, new Vector3(100f, 10f, 100f));
		gridObject.SetActive(true);

		CreateMapCamera();

		GameObject taskManager = new GameObject("TaskManager");
		taskManager.SetActive(false);
		taskManager.AddComponent<GFFTaskManager>().pathTaskProperties = "Buildings/Tasks";
		taskManager.SetActive(true);
		new GameObject("CityHudFactory").AddComponent<CityHudFactory>();

		Object.Instantiate(Resources.Load<GameObject>("City/Obstacles")).name = "Obstacles";
		Object.Instantiate(Resources.Load<GameObject>("City/ObjectRenderer")).name = "ObjectRenderer";
		Object.Instantiate(Resources.Load<Tutorial>("City/Tutorial")).name = "Tutorial";
		Object.Instantiate(Resources.Load<GameObject>("City/ScenesInfo")).name = "ScenesInfo";
		CityManager city = Object.Instantiate(Resources.Load<CityManager>("City/CityManager"));
		city.name = "CityManager";
		return city;
	}
}
