using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The saved game: the city, the fighters, the inventories, the progress and everything else the
/// player owns. SaveGameManager writes it with GFFSerializator (Newtonsoft.Json, every public field,
/// type names included) and LocalSaveGame reads it back. A new instance is the empty game of a first
/// run: every list and dictionary exists and is empty.
/// The members are split by topic over the GameData.*.cs partial files.
/// </summary>
[Serializable]
public partial class GameData
{
	#region Save data

	/// <summary>
	/// Version of the build that wrote this save. "0" marks a save that was never written, which
	/// DoNewVersionOperations treats as a first load.
	/// </summary>
	public string gameVersion = "0";

	public string uniqueDeviceId;

	/// <summary>
	/// City buildings by entity id.
	/// </summary>
	public Dictionary<string, BuildingData> buildings = new Dictionary<string, BuildingData>();

	/// <summary>
	/// Ids of the city obstacles the player has already cleared.
	/// </summary>
	public List<string> removedObstacles = new List<string>();

	/// <summary>
	/// Resources and orbs by type name, copied in from the managers just before each save.
	/// </summary>
	public Dictionary<string, int> resources = new Dictionary<string, int>();
	public Dictionary<string, ScrambledInt> scrambledData = new Dictionary<string, ScrambledInt>();
	public Dictionary<string, int> orbs = new Dictionary<string, int>();
	public Dictionary<string, ScrambledInt> scrambledOrbs = new Dictionary<string, ScrambledInt>();

	public GameProgress progress = new GameProgress();

	/// <summary>
	/// The city's tasks (building, training, healing...), which the task manager runs. Saves written
	/// as plain TaskManagerData are read through OnlineTaskManagerDataConverter.
	/// </summary>
	public OnlineTaskManagerData taskSaveGame = new OnlineTaskManagerData();

	/// <summary>
	/// Save info of every tutorial stage, by stage type.
	/// </summary>
	public Dictionary<Type, Tutorial.TutorialSaveInfo> tutorialStages = new Dictionary<Type, Tutorial.TutorialSaveInfo>();

	/// <summary>
	/// Number of online uploads by reason.
	/// </summary>
	public Dictionary<string, int> saveGameStats = new Dictionary<string, int>();

	/// <summary>
	/// Copy of the player's profile stored with snapshots (see FillExtraData).
	/// </summary>
	public UserInfo extraUserInfo;

	/// <summary>
	/// Times the AR fighter and AR combat tutorials have been shown.
	/// </summary>
	public int fighterArTutorialDone;
	public int combatArTutorialDone;

	/// <summary>
	/// Name of the last world map boss match the player was shown.
	/// </summary>
	public string currentBossLevel;

	/// <summary>
	/// Name of the last story mission available on the world map; null when none.
	/// </summary>
	public string lastAvailableStoryMission;

	#endregion

	public GameData()
	{
		// Overflow keeps items that do not fit and lets sold items be bought back.
		armory.overflowEnabled = true;
		inventoryConsumable.overflowEnabled = true;
	}

	#region Serialization

	/// <summary>
	/// The whole game as a base64 string of the compressed JSON, as snapshots and the recovery tools
	/// send it.
	/// </summary>
	public string Serialize()
	{
		byte[] bytes = GFFSerializator<GameData>.SerializedAndConvert(this, ConversionMode.Compressed);
		return Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// Reads a string made by Serialize into this instance. Returns false, and leaves this instance
	/// as it was, when the string cannot be read.
	/// </summary>
	public bool Deserialize(string _base64)
	{
		if (string.IsNullOrEmpty(_base64))
		{
			return false;
		}

		byte[] bytes;
		try
		{
			bytes = Convert.FromBase64String(_base64);
		}
		catch (FormatException)
		{
			return false;
		}

		bool hasErrors;
		GameData loaded = GFFSerializator<GameData>.TryToDeserialize(bytes, out hasErrors, ConversionMode.Compressed);

		if (hasErrors || loaded == null)
		{
			return false;
		}

		CopyFrom(loaded);
		return true;
	}

	/// <summary>
	/// Replaces the current game with the one in the string, hands its resources and orbs to their
	/// managers, saves it, uploads it and restarts the game on it. Nothing changes when the string
	/// cannot be read.
	/// </summary>
	public static void DeserializeAndReload(string _base64)
	{
		GameData loaded = new GameData();
		if (!loaded.Deserialize(_base64))
		{
			return;
		}

		GameFSM.gameData = LocalSaveGame<GameData>.OverwriteData(loaded);

		GFFResourcesManager.Instance.OverwriteResources(loaded);
		OrbManager.Instance.OverwriteResources(loaded);

		GameFSM.Instance.EnableSaveGame = true;
		SaveGameManager.Instance.SaveGameAndUpload("RESTORE");

		GameFSM.Instance.RestartGame("Splash");
	}

	/// <summary>
	/// Stores the player's profile with the game, so a serialized snapshot carries it.
	/// </summary>
	public void FillExtraData(UserInfo _userInfo)
	{
		extraUserInfo = _userInfo;
	}

	/// <summary>
	/// Takes every public field of the other instance; the event subscribers of this one stay.
	/// </summary>
	private void CopyFrom(GameData _other)
	{
		foreach (FieldInfo field in typeof(GameData).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			field.SetValue(this, field.GetValue(_other));
		}
	}

	#endregion

	#region Device id

	public bool HasUniqueId()
	{
		return !string.IsNullOrEmpty(uniqueDeviceId);
	}

	public string GetUniqueDeviceId()
	{
		return uniqueDeviceId;
	}

	public void SetNewUniqueDeviceId(string _uniqueId)
	{
		uniqueDeviceId = _uniqueId;
	}

	#endregion

	#region Resources and orbs

	public void SetResources(Dictionary<string, int> _resources)
	{
		resources = new Dictionary<string, int>(_resources);
	}

	public void SetOrbs(Dictionary<string, int> _orbs)
	{
		orbs = new Dictionary<string, int>(_orbs);
	}

	#endregion

	#region Buildings and obstacles

	/// <summary>
	/// Adding an id that is already stored replaces its data.
	/// </summary>
	public void AddBuilding(string _id, BuildingData _buildingData)
	{
		buildings[_id] = _buildingData;
	}

	public void RemoveBuilding(string _id)
	{
		buildings.Remove(_id);
	}

	/// <summary>
	/// Null when no building has this id.
	/// </summary>
	public BuildingData GetBuilding(string _id)
	{
		BuildingData data = null;
		buildings.TryGetValue(_id, out data);
		return data;
	}

	/// <summary>
	/// The stored dictionary itself.
	/// </summary>
	public Dictionary<string, BuildingData> GetAllBuildings()
	{
		return buildings;
	}

	/// <summary>
	/// Every building made from the prefab with this name; an empty array when there is none.
	/// </summary>
	public BuildingData[] GetBuildingsByName(string _prefabName)
	{
		List<BuildingData> result = new List<BuildingData>();
		foreach (BuildingData data in buildings.Values)
		{
			if (data != null && data.originalPrefab == _prefabName)
			{
				result.Add(data);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Levels of the buildings made from the prefab with this name, in the same order as
	/// GetBuildingsByName.
	/// </summary>
	public int[] GetBuildingLevels(string _prefabName)
	{
		BuildingData[] found = GetBuildingsByName(_prefabName);
		int[] levels = new int[found.Length];
		for (int i = 0; i < found.Length; i++)
		{
			levels[i] = found[i].level;
		}

		return levels;
	}

	/// <summary>
	/// Level of the headquarters, 0 while the city has none.
	/// </summary>
	public int GetHqLevel()
	{
		int hqLevel = 0;
		int[] levels = GetBuildingLevels(HQ_PREFAB_NAME);
		for (int i = 0; i < levels.Length; i++)
		{
			if (levels[i] > hqLevel)
			{
				hqLevel = levels[i];
			}
		}

		return hqLevel;
	}

	private static readonly string HQ_PREFAB_NAME = "Headquarters";

	public bool IsObstacleRemoved(string _obstacleId)
	{
		return removedObstacles.Contains(_obstacleId);
	}

	public void RemoveObstacle(string _obstacleId)
	{
		if (!removedObstacles.Contains(_obstacleId))
		{
			removedObstacles.Add(_obstacleId);
		}
	}

	#endregion

	#region Campaign progress

	public void SetCampaignProgress(string _campaignId, GameProgress.CampaignProgress _campaignProgress)
	{
		progress.campaignProgress[_campaignId] = _campaignProgress;
	}

	/// <summary>
	/// Creates the campaign progress when it is missing. Returns true when the path was newly
	/// unlocked.
	/// </summary>
	public bool UnlockCampaignPathIfNeeded(string _campaignId, string _pathId)
	{
		GameProgress.CampaignProgress campaign = progress.GetCampaignProgress(_campaignId);
		if (campaign == null)
		{
			campaign = new GameProgress.CampaignProgress();
			SetCampaignProgress(_campaignId, campaign);
		}

		return campaign.UnlockPathIfNeeded(_pathId);
	}

	public void CampaignProgressClaimChest(string _campaignId, string _pathId, string _chestId)
	{
		GameProgress.CampaignProgress campaign = progress.GetCampaignProgress(_campaignId);
		if (campaign != null)
		{
			campaign.ClaimChest(_pathId, _chestId);
		}
	}

	public void RemoveCampaignProgressRandomMatch(string _campaignId, string _matchId)
	{
		GameProgress.CampaignProgress campaign = progress.GetCampaignProgress(_campaignId);
		if (campaign != null)
		{
			campaign.RemoveRandomMatch(_matchId);
		}
	}

	/// <summary>
	/// The player's campaign progress as one number: the stars won over every campaign mission.
	/// </summary>
	public int GetProgressValue()
	{
		int stars = 0;
		foreach (GameProgress.CampaignProgress campaign in progress.campaignProgress.Values)
		{
			if (campaign == null)
			{
				continue;
			}

			foreach (GameProgress.CampaignProgress.PathProgress path in campaign.pathProgress.Values)
			{
				if (path == null)
				{
					continue;
				}

				foreach (GameProgress.CampaignResultData result in path.missionsData.Values)
				{
					if (result != null)
					{
						stars += result.stars;
					}
				}
			}
		}

		return stars;
	}

	#endregion

	#region Tutorials

	public void AddTutorialStage(Type _stage, Tutorial.TutorialSaveInfo _saveInfo)
	{
		tutorialStages[_stage] = _saveInfo;
	}

	public void MarkTutorialStageAddedResources(Type _stage)
	{
		GetOrAddTutorialStage(_stage).hasAddedResources = true;
	}

	public void MarkTutorialStageConsumed(Type _stage)
	{
		GetOrAddTutorialStage(_stage).consumed = true;
	}

	public bool IsTutorialCompleted(Type _stage)
	{
		Tutorial.TutorialSaveInfo info;
		return tutorialStages.TryGetValue(_stage, out info) && info != null && info.consumed;
	}

	/// <summary>
	/// Same as the Type overload, for a stage given by its class name.
	/// </summary>
	public bool IsTutorialCompleted(string _stageName)
	{
		foreach (KeyValuePair<Type, Tutorial.TutorialSaveInfo> stage in tutorialStages)
		{
			if (stage.Key != null && (stage.Key.Name == _stageName || stage.Key.FullName == _stageName))
			{
				return stage.Value != null && stage.Value.consumed;
			}
		}

		return false;
	}

	private Tutorial.TutorialSaveInfo GetOrAddTutorialStage(Type _stage)
	{
		Tutorial.TutorialSaveInfo info;
		if (!tutorialStages.TryGetValue(_stage, out info) || info == null)
		{
			info = new Tutorial.TutorialSaveInfo();
			tutorialStages[_stage] = info;
		}

		return info;
	}

	#endregion
}
