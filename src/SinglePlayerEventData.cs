/*
 * Holds one player's progress in a single-player event: score, stage reached, join and claim
 * flags, HQ level at join time, and path and city transform ids. A string dictionary holds any
 * extra values, which are set, read and updated by key.
 */
using UnityEngine;
using System.Collections.Generic;

public class SinglePlayerEventData 
{
	public string eventId = null;
	public int currentScore = 0;
	public int stageIndex = -1; 									// -1 means not joined yet
	public bool isCompleted = false;
	public MatchsFactory.GenerationDataForSnapshots generationDataForSnapshots;
	
	public Dictionary<string, string> extraData = new Dictionary<string, string>();

	public bool joined = false;
	public bool isNew = false; 										// is shown in the city with the new event item
	public bool isClaimed = false;
	public bool hasRewardToBeClaimed = false;

	public string pathTransformId = null;
	public string cityTransformId = null; 
	
	public int playerHqLevelWhenJoined = -1;
	
	public string GetPathId()
	{
		return pathTransformId;
	}

	public string GetCityId()
	{
		return cityTransformId;
	}
	
	public void SetPathAndCityTrasnformId(string _path, string _city)
	{
		pathTransformId = _path;
		cityTransformId = _city;
	}

	public void SetHqLevelForThisEvent(int _hqLevel)
	{
		playerHqLevelWhenJoined = _hqLevel;
	}

	public bool HasExtraData (string _key)
	{
		return extraData.ContainsKey(_key);
	}

	/// <summary>
	/// Inserts or overwrites: a missing key is added first, then the value is set either way.
	/// </summary>
	public void RegisterExtraData (string _key, string _value)
	{
		if (!extraData.ContainsKey(_key))
		{
			extraData.Add(_key, null);
		}

		extraData[_key] = _value;
	}

	/// <summary>
	/// Returns null for a missing key, so a missing key and a null value look the same.
	/// HasExtraData tells them apart.
	/// </summary>
	public string GetExtraData (string _key)
	{
		string value = null;
		extraData.TryGetValue(_key, out value);
		return value;
	}

	/// <summary>
	/// Unlike RegisterExtraData, silently ignores keys that are not already present.
	/// </summary>
	public void UpdateExtraData (string _key, string _value)
	{
		if (extraData.ContainsKey(_key))
		{
			extraData[_key] = _value;
		}
	}
}
