// The start's part for the battle scenes ("Battle_Arena_1" and the other arenas a match names, "Battle_Intro" the opening
// fight's): what such a scene holds.
using UnityEngine;

public static partial class Program
{
	/// <summary>Scenes whose name starts with this are battle arenas.</summary>
	public const string BattleScenePrefix = "Battle_";

	/// <summary>The opening fight's arena, whose tutorial holds the intros' lessons.</summary>
	public const string IntroBattleScene = "Battle_Intro";

	/// <summary>The arena's objects the code finds by a tag of their own name: the drag area, the camera and
	/// fighter anchors of the results and chest shots, and the intro's camera anchor.</summary>
	static readonly string[] BattleTaggedObjects =
	{
		"DragFighterArea", "ShowingChestPositionAnchor", "ShowingResultsFighterPositionLeft", "ShowingResultsFighterPositionRight",
		"ShowingResultsPositionAnchor", "ShowingResultsLookAtAnchor", "ShowingChestCameraPositionAnchor", "ShowingChestCameraLookAtAnchor",
		"ShowingMultiChestsCameraPositionAnchor", "ShowingMultiChestsCameraLookAtAnchor", "IntroCameraAnchor",
	};

	/// <summary>What a battle scene holds: the arena (src/Resources/Combat/Battle.prefab.json: camera, grid, turns,
	/// skills, AI director, combat manager and the anchors it finds by tag; the floor's collider) and the combat HUD
	/// (Combat/CombatHud.prefab.json) and the battle's tutorial (Combat/Tutorial, its stages; in the opening fight's arena
	/// Combat/IntroTutorial, the intros' lessons). The tags the code finds
	/// objects by are set here, as the scene file sets them.</summary>
	static partial void CreateBattleScene(string _scene)
	{
		if (!_scene.StartsWith(BattleScenePrefix))
		{
			return;
		}
		GameObject battle = Object.Instantiate(Resources.Load<GameObject>("Combat/Battle"));
		battle.name = "Battle";
		Tag(battle, "Main Camera", "MainCamera");
		foreach (string tagged in BattleTaggedObjects)
		{
			Tag(battle, tagged, tagged);
		}
		GameObject hud = Resources.Load<GameObject>("Combat/CombatHud");
		hud.SetActive(false);
		hud = Object.Instantiate(hud);
		hud.name = "CombatHud";
		hud.tag = "HudCamera";
		// The arena's floor: the grid's collider on the floor layer, which the skills' and orders' taps hit.
		GameObject grid = battle.transform.Find("Grid").gameObject;
		grid.layer = LayerMask.NameToLayer("Floor");
		grid.AddComponent<BoxCollider>().size = new Vector3(60f, 0.02f, 60f);
		battle.transform.Find("SkillsManager").GetComponent<SkillsManager>().floorMask = 1 << grid.layer;
		EngineLoop.ActivateSceneRoots(battle, hud);
		Object.Instantiate(Resources.Load<Tutorial>(_scene == IntroBattleScene ? "Combat/IntroTutorial" : "Combat/Tutorial")).name = "Tutorial";
	}

	static void Tag(GameObject _root, string _child, string _tag)
	{
		_root.transform.Find(_child).gameObject.tag = _tag;
	}
}
