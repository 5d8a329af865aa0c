// The start's part for the "ClanWarsMap" scene: what that scene holds.
using UnityEngine;

public static partial class Program
{
	/// <summary>What the clan wars map holds: the map's camera, the map with its capture points and the paths between
	/// them (src/Resources/ClanWars/ClanWarsMap.prefab.json), the HUD with its windows (ClanWars/ClanWarsHud) and the
	/// ClanWarsScene object, which the clan wars state initialises.</summary>
	static partial void CreateClanWarsScene(string _scene)
	{
		if (_scene != GameFSM.CLAN_WARS_SCENE)
		{
			return;
		}
		CreateMapCamera();

		ClanWarsMap map = Object.Instantiate(Resources.Load<ClanWarsMap>("ClanWars/ClanWarsMap"));
		map.name = "ClanWarsMap";
		ClanWarsHud hud = Object.Instantiate(Resources.Load<ClanWarsHud>("ClanWars/ClanWarsHud"));
		hud.name = "ClanWarsHud";

		GameObject root = new GameObject("ClanWarsScene");
		root.SetActive(false);
		ClanWarsScene scene = root.AddComponent<ClanWarsScene>();
		GameObject resolution = EngineLoop.NewPrefab("ScreenResolutionChanger");
		resolution.AddComponent<Camera>();
		scene.screenResolutionChanger = resolution.AddComponent<ScreenResolutionChanger>();
		SetSerialized(scene, "clanWarsMap", map);
		root.SetActive(true);
	}
}
