// The start's part for the "City" scene: what that scene holds.
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
	/// <summary>What the City scene holds: the grid, the city's camera, the task manager (its task properties load
	/// from Buildings/Tasks), the HUD's factory (it loads the CityHud prefab and hands it the city's 3D name label; the
	/// HUD's canvas is tagged "HudCamera"), the obstacles (City/Obstacles), the camera that renders a building or a
	/// fighter into a window (City/ObjectRenderer), the tutorial with its stages (City/Tutorial), the scenes a player
	/// can visit as the windows show them (City/ScenesInfo) and the CityManager object (City/CityManager, with the
	/// prefabs and data it reads: the headquarters, the moving building grids, the level-up rewards, the league event),
	/// with the merchant among its special buildings (Buildings/Logic/Merchant, built at the place the scene marks).</summary>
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
		// The city's 3D name label, which the HUD's factory hands to the HUD; the HUD's canvas, found by its tag, whose
		// camera sizes the thumbnails and places the floating buttons.
		GameObject factory = new GameObject("CityHudFactory");
		factory.SetActive(false);
		SetSerialized(factory.AddComponent<CityHudFactory>(), "m_userName3d", new GameObject("UserName3d").AddComponent<Text>());
		factory.SetActive(true);
		Canvas hudCanvas = CityHud.Instance.GetComponent<Canvas>();
		hudCanvas.worldCamera = CityHud.Instance.hudCamera;
		hudCanvas.gameObject.tag = "HudCamera";

		Object.Instantiate(Resources.Load<GameObject>("City/Obstacles")).name = "Obstacles";
		Object.Instantiate(Resources.Load<GameObject>("City/ObjectRenderer")).name = "ObjectRenderer";
		Object.Instantiate(Resources.Load<Tutorial>("City/Tutorial")).name = "Tutorial";
		Object.Instantiate(Resources.Load<GameObject>("City/ScenesInfo")).name = "ScenesInfo";
		CityManager city = Object.Instantiate(Resources.Load<CityManager>("City/CityManager"));
		city.name = "CityManager";
		// The merchant, which the CityManager builds where the scene marks it.
		GameObject merchantPlace = new GameObject("MerchantPlace");
		merchantPlace.transform.position = new Vector3(34f, 0f, 50f);
		city.specialBuildings.Add(new SpecialsBuildingToBuildAutomactlyAtTheBeginning { building = Resources.Load<Building>("Buildings/Logic/Merchant"), positioToBuild = merchantPlace.transform });
		return city;
	}
}
