using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Holds the achievement missions and their saved progress. Values are counted into a mission by
/// its id; a mission reaching a tier raises AchievementUnlockedEvent. While the system is toggled
/// off (first combats, tutorials) nothing is counted.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
	private const string SAVE_KEY = "AchievementsData";
	private const string CITY_LEVEL_ACHIEVEMENT_KEY = "CITY_LEVEL_ACHIEVEMENT";

	public static AchievementsManager Instance { get; private set; }

	public delegate void AchievementUnlockedHandler(AchievementMission _mission);
	/// <summary>
	/// Raised when any mission reaches the target of its current tier.
	/// </summary>
	public event AchievementUnlockedHandler AchievementUnlockedEvent;

	/// <summary>
	/// Every mission, as set on the prefab.
	/// </summary>
	public List<AchievementMission> missions = new List<AchievementMission>();
	/// <summary>
	/// Cheat: every mission reads as completed.
	/// </summary>
	public bool allCompleted;
	/// <summary>
	/// Tag in mission descriptions replaced by the target quantity.
	/// </summary>
	public string quantityLocalizationTag = "[VALUE]";

	/// <summary>
	/// Saved progress and pending rewards of every mission, by mission id.
	/// </summary>
	public AchievementsDataModel SavedData { get; private set; }

	private bool achievementsSystemEnabled = true;
	private List<AchievementMission> registeredMissions = new List<AchievementMission>();
	private List<AchievementMission> completedInLastGame = new List<AchievementMission>();

	//----------------------------------------------------------------------------------------------
	protected void Awake()
	{
		Instance = this;
		SavedData = null;
		if (PlayerPrefs.HasKey(SAVE_KEY))
		{
			SavedData = JsonConvert.DeserializeObject<AchievementsDataModel>(PlayerPrefs.GetString(SAVE_KEY));
		}
		if (SavedData == null)
		{
			SavedData = new AchievementsDataModel();
		}
	}

	protected void OnDestroy()
	{
		Save();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnApplicationPause(bool _paused)
	{
		if (_paused)
		{
			Save();
		}
	}

	//----------------------------------------------------------------------------------------------
	/// <summary>
	/// Adds _value to the mission with this id; ignored while the system is off or when no mission
	/// has the id.
	/// </summary>
	public void IncreaseValue(string _achievementId, float _value)
	{
		if (!achievementsSystemEnabled)
		{
			return;
		}
		AchievementMission mission = GetMission(_achievementId);
		if (mission != null && mission.IncreaseValue(_value))
		{
			Save();
		}
	}

	/// <summary>
	/// Raises the mission's total to _value when it is higher (levels reached, counts owned).
	/// </summary>
	public void IncreaseValueTo(string _achievementId, float _value)
	{
		if (!achievementsSystemEnabled)
		{
			return;
		}
		AchievementMission mission = GetMission(_achievementId);
		if (mission != null && _value > mission.GetAccumulatedQuantity() && mission.SetValue(_value))
		{
			Save();
		}
	}

	/// <summary>
	/// Developer tool: sets the mission's total, even below its tiers already reached.
	/// </summary>
	public void SetValue(string _achievementId, float _value)
	{
		AchievementMission mission = GetMission(_achievementId);
		if (mission != null)
		{
			mission.SetValue(_value, true);
			Save();
		}
	}

	public void SetCityLevel(int _cityLevel)
	{
		IncreaseValueTo(CITY_LEVEL_ACHIEVEMENT_KEY, _cityLevel);
	}

	//----------------------------------------------------------------------------------------------
	public void ToggleAchievementsSystem(bool _enabled)
	{
		achievementsSystemEnabled = _enabled;
	}

	public bool GetToggleAchievementsSystem()
	{
		return achievementsSystemEnabled;
	}

	//----------------------------------------------------------------------------------------------
	public List<AchievementMission> GetListByCategory(AchievementMission.GLOBAL_DIFFICULTY _category)
	{
		List<AchievementMission> result = new List<AchievementMission>();
		foreach (AchievementMission mission in missions)
		{
			if (mission != null && mission.category == _category)
			{
				Register(mission);
				result.Add(mission);
			}
		}
		return result;
	}

	/// <summary>
	/// True when the mission reached a tier during this run of the game.
	/// </summary>
	public bool AchievementWasCompletedInLastGame(AchievementMission _mission)
	{
		return completedInLastGame.Contains(_mission);
	}

	//----------------------------------------------------------------------------------------------
	/// <summary>
	/// Missions are found by id (or asset name) and set up from the saved data on first use.
	/// </summary>
	private AchievementMission GetMission(string _achievementId)
	{
		foreach (AchievementMission mission in missions)
		{
			if (mission != null && (mission.achievementUniqueId == _achievementId || mission.name == _achievementId))
			{
				Register(mission);
				return mission;
			}
		}
		return null;
	}

	private void Register(AchievementMission _mission)
	{
		if (registeredMissions.Contains(_mission))
		{
			return;
		}
		registeredMissions.Add(_mission);

		// The mission writes its lock and value into this entry, so it must exist before counting.
		AchievementsDataModel.AchievementData data;
		if (!SavedData.achievements.TryGetValue(_mission.achievementUniqueId, out data))
		{
			data = new AchievementsDataModel.AchievementData();
			SavedData.achievements.Add(_mission.achievementUniqueId, data);
		}
		_mission._Initialize(data);
		_mission.MissionUnlockedEvent += HandleOnMissionUnlocked;
	}

	private void HandleOnMissionUnlocked(AchievementMission _mission)
	{
		if (!completedInLastGame.Contains(_mission))
		{
			completedInLastGame.Add(_mission);
		}
		if (AchievementUnlockedEvent != null)
		{
			AchievementUnlockedEvent(_mission);
		}
	}

	/// <summary>
	/// Writes the saved data to PlayerPrefs: on a counted gain, a claim, a pause and on destroy.
	/// </summary>
	public void Save()
	{
		if (SavedData != null)
		{
			PlayerPrefs.SetString(SAVE_KEY, JsonConvert.SerializeObject(SavedData));
		}
	}
}
