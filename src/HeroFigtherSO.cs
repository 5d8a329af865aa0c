/*
 * Asset describing one unlockable hero: its name, a Resources path to its fighter preset, unlock
 * costs, sprite paths and normalized preview stats for UI. GetFighterData turns the preset into a
 * new FighterData through FighterManager, loading the preset only for that call. Unlock adds that
 * data to the city or straight to saved game data, may open a presentation window, and reports to
 * EventTracker. isUnlocked and GetCityFighter find the hero among owned fighters by HERO type plus
 * name.
 */
using UnityEngine;

public class HeroFigtherSO : ScriptableObject
{
	[SerializeField] private string m_name = null;

	[SerializeField] private string m_heroPresetPath = null;
	/// <summary>
	/// Cached preset, set by LoadPreset and GetPreset and cleared by UnloadPreset, so it is null
	/// again after GetFighterData returns.
	/// </summary>
	private FighterPresetSO heroPreset = null;

	public GFFResourcesCollection[] costToUnlockByResources = null;
	public GameObject stats = null;

	public FighterTypes figtherType = FighterTypes.HERO;

	public string fullBodyPath;
	public string backgroundPath;

	public string desc_key;

	public bool comingSoon = false;
	public bool notAvailable = false;

	[Range(0.0f, 1.0f)] public float previewLifeStat = 0;
	[Range(0.0f, 1.0f)] public float previewAgility = 0;
	[Range(0.0f, 1.0f)] public float previewOffensive = 0;
	[Range(0.0f, 1.0f)] public float previewDefensive = 0;

	public Sprite bestStatSprite = null;
	public string bestStatKey = null;
	public Sprite worstStatSprite = null;
	public string worstStatKey = null;

	/// <summary>
	/// Rank and level come from FighterManager's new-fighter settings, so the result follows
	/// current game state, and each call builds a separate FighterData.
	/// </summary>
	public FighterData GetFighterData()
	{
		int rank = FighterManager.Instance.GetFighterRankForNewFighters(false);
		FighterData.LevelData ld = FighterManager.Instance.GetLevelData(rank, 0);
		LoadPreset();
		FighterData result = FighterManager.Instance.GenerateAIFighterData(FighterTypes.HERO, 0, ld.metaLvl
		                                                                   , true, 0f, heroPreset, false, rank, null);
		UnloadPreset();
		// Experience is reset to the floored total for the generated meta level, so 1234.7 becomes
		// 1234.
		result.totalExperience = (int)Mathf.Floor
			(FighterManager.ExpModuleHero.GetLevelTotalExp(result.lvlData.metaLvl));
		result.AddHeroUnlocks();
		return result;
	}

	public Sprite GetFullBodySprite()
	{
		return Resources.Load<Sprite>(fullBodyPath);
	}

	public Sprite GetBackgroundSprite()
	{
		return Resources.Load<Sprite>(backgroundPath);
	}

	/// <summary>
	/// Each GetFighterData call below builds a fresh object, so the roster, the window and the
	/// tracker each receive different instances.
	/// </summary>
	public void Unlock()
	{
		GFFWindow.CloseAll(null);

		if(CityManager.Instance != null)
		{
			CityManager.Instance.AddGladiator(GetFighterData(), true);
		}
		else
		{
			GameFSM.gameData.fighters.Add(GetFighterData());
		}

		if(CityHud.Instance != null && CityHud.Instance.transform.root.gameObject.activeSelf)
		{
			CityHud.Instance.OpenGladiatorPresentationWindow(GetFighterData(), false, null, false, true);
		}

		EventTracker.Instance.GladiatorStatueOpen(null, GetFighterData());
	}

	public bool isUnlocked()
	{
		bool result = false;

		var fighters = GameFSM.gameData.fighters;
		for (var i = 0; i < fighters.Count; i++)
		{
			if(fighters[i].type == FighterTypes.HERO &&
			   fighters[i].name == GetName())
			{
				result = true;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Needs CityManager.Instance set; the loop never stops early, so the last match wins, and null
	/// means no match.
	/// </summary>
	public CityFighter GetCityFighter()
	{
		CityFighter result = null;
		var cityFighters = CityManager.Instance.fighterEntities;
		for(var i = 0; i < cityFighters.Count; i++)
		{
			if(cityFighters[i].Data.name == GetName() && cityFighters[i].Data.type == FighterTypes.HERO)
			{
				result = cityFighters[i];
			}
		}
		return result;
	}

	public string GetName()
	{
		return m_name;
	}

	public void LoadPreset()
	{
		heroPreset = Resources.Load<FighterPresetSO>(m_heroPresetPath);
	}

	public void UnloadPreset()
	{
		Resources.UnloadAsset(heroPreset);
		heroPreset = null;
	}

	public FighterPresetSO GetPreset()
	{
		if(heroPreset == null)
		{
			LoadPreset();
		}

		return heroPreset;
	}
}
