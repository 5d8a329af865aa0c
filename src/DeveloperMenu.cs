using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Developer tools on the start screen: fighter list and editor, heroes panel, city presets and
/// shortcuts into the game. Everything stays off unless DeveloperMenuEnabled is set.
/// </summary>
public class DeveloperMenu : MonoBehaviour
{
	public static DeveloperMenu instance;

	/// <summary>
	/// Turns the developer options on; false in every normal build.
	/// </summary>
	public static bool DeveloperMenuEnabled = false;

	/// <summary>
	/// Hides debug overlays (FPS, debug HUD) for recording videos.
	/// </summary>
	public static bool VideoMode = false;

	/// <summary>
	/// Whether the game started from this menu runs the tutorials.
	/// </summary>
	public static bool TutorialEnabled = true;

	public FighterDeveloperWindow fighterDeveloperWindow;
	public DeveloperHeroesPanel heroesPanel;
	public MapManager mapManager;
	public FighterDeveloperInfo fighterInfoTemplate;

	private List<FighterDeveloperInfo> fighterInfos = new List<FighterDeveloperInfo>();

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Applies the menu's options to the game before leaving for another scene.
	/// </summary>
	public void ConfigureGameFSMBeforeExitting()
	{
		GameFSM.Instance.enableTutorial = TutorialEnabled;
	}

	public void ToCity()
	{
		ConfigureGameFSMBeforeExitting();
		GameFSM.Instance.GoToCityScene();
	}

	/// <summary>
	/// Gives the city exactly the experience at which the level starts (levels start at 1).
	/// </summary>
	public void CreateCityTolevel(int _level)
	{
		ExperienceModuleGeneric experience = GameFSM.Instance.prefabs.cityExperienceModule;
		int xp = Mathf.CeilToInt(experience.GetLevelTotalExp(Mathf.Max(0, _level - 1)));
		GameFSM.userSaveGame.GetUserInfo().OverrideXp(xp);
	}

	/// <summary>
	/// Rebuilds one entry per owned fighter.
	/// </summary>
	public void RefreshFightersInfos()
	{
		foreach (FighterDeveloperInfo info in fighterInfos)
		{
			if (info != null)
			{
				Destroy(info.gameObject);
			}
		}
		fighterInfos.Clear();

		if (fighterInfoTemplate == null)
			return;

		fighterInfoTemplate.gameObject.SetActive(true);
		foreach (FighterData fighter in GameFSM.gameData.fighters)
		{
			FighterDeveloperInfo info = Instantiate(fighterInfoTemplate);
			info.transform.SetParent(fighterInfoTemplate.transform.parent, false);
			info.Initialize(fighter, this);
			fighterInfos.Add(info);
		}
		fighterInfoTemplate.gameObject.SetActive(false);
	}
}
