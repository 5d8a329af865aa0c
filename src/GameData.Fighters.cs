using System;
using System.Collections.Generic;
using UnityEngine;
using Reborn.TaskManaging;

/// <summary>
/// GameData: fighters, unlocked fighter groups, the fighter waiting to be hired, pending skills
/// and the fighters of a match left unfinished.
/// </summary>
public partial class GameData
{
	#region Save data

	public List<FighterData> fighters = new List<FighterData>();

	/// <summary>
	/// Names of the fighters, as sent to the server; refreshed by SetFightersName.
	/// </summary>
	public string fightersName;

	/// <summary>
	/// Fighter groups the player can hire.
	/// </summary>
	public List<FighterTypeUnlockSO.UnlockGroup> fightersUnlocked = new List<FighterTypeUnlockSO.UnlockGroup>();

	/// <summary>
	/// Fighter groups bought in the shop whose first fighter has not been received yet.
	/// </summary>
	public List<FighterTypeUnlockSO.UnlockGroup> fightersReceivedFromInApp = new List<FighterTypeUnlockSO.UnlockGroup>();

	/// <summary>
	/// The fighter shown by the hiring window until it is hired, sold or re-rolled; null when none.
	/// </summary>
	public FighterData pendingFighterToHire;

	/// <summary>
	/// Skills offered to each fighter (by fighter id) and not chosen yet, with the level they come
	/// at.
	/// </summary>
	public Dictionary<string, string[]> pendingSkillsToSelect = new Dictionary<string, string[]>();
	public int pendingSkillsLevel;

	#endregion

	private const int BEST_FIGHTERS_COUNT = 3;

	private static readonly string ONGOING_MATCH_FIGHTERS_KEY = "ONGOING_MATCH_FIGHTERS";
	private static readonly string ONGOING_MATCH_FAME_KEY = "ONGOING_MATCH_FAME";
	private static readonly string MULTIPLAYER_TIME_OUT_KEY = "MULTIPLAYER_TIME_OUT";

	#region Fighters

	public void AddFighter(FighterData _fighter)
	{
		if (!fighters.Contains(_fighter))
		{
			fighters.Add(_fighter);
		}
	}

	/// <summary>
	/// Also forgets the skills still offered to it.
	/// </summary>
	public void RemoveFighter(FighterData _fighter)
	{
		fighters.Remove(_fighter);
		pendingSkillsToSelect.Remove(_fighter.id);
	}

	/// <summary>
	/// Null when no fighter has this id.
	/// </summary>
	public FighterData GetFighter(string _id)
	{
		return fighters.Find(x => x.id == _id);
	}

	/// <summary>
	/// Type of the unfinished task aimed at this fighter (training, healing...), NONE when it is
	/// free.
	/// </summary>
	public TaskTypes GetFighterCurrentTask(FighterData _fighter)
	{
		if (_fighter == null || taskSaveGame == null || taskSaveGame.activeTasks == null)
		{
			return TaskTypes.NONE;
		}

		foreach (Task<TaskTypes> task in taskSaveGame.activeTasks.Values)
		{
			if (task == null || task.targetId != _fighter.id)
			{
				continue;
			}

			if (task.status == Status.CANCELLED || task.status == Status.COMPLETED || task.status == Status.QUICK_COMPLETED)
			{
				continue;
			}

			return task.type;
		}

		return TaskTypes.NONE;
	}

	public void SetFightersName()
	{
		List<string> names = new List<string>();
		for (int i = 0; i < fighters.Count; i++)
		{
			names.Add(fighters[i].name);
		}

		fightersName = string.Join(",", names.ToArray());
	}

	public string GetFightersName()
	{
		if (fightersName == null)
		{
			SetFightersName();
		}

		return fightersName;
	}

	/// <summary>
	/// The three strongest fighters that carry equipment (heroes left out), strongest first.
	/// </summary>
	public List<FighterData> GetBest3Fighters()
	{
		return GetBestFighters(false);
	}

	/// <summary>
	/// Power of the three strongest fighters added up.
	/// </summary>
	public int GetBestFightersPower(bool _includeHeroes)
	{
		int power = 0;
		List<FighterData> best = GetBestFighters(_includeHeroes);
		for (int i = 0; i < best.Count; i++)
		{
			power += best[i].power;
		}

		return power;
	}

	/// <summary>
	/// Average meta level of the three strongest fighters, 0 without fighters.
	/// </summary>
	public int GetBestFightersAverageMetalevel()
	{
		return GetAverageMetalevel(GetBest3Fighters());
	}

	/// <summary>
	/// Average meta level of all the fighters (heroes left out), 0 without fighters.
	/// </summary>
	public int GetFightersAverageMetalevel()
	{
		return GetAverageMetalevel(fighters.FindAll(x => x.type != FighterTypes.HERO));
	}

	/// <summary>
	/// Meta level rewards are generated at: the average of the three highest fighter meta levels
	/// (heroes left out), rounded up, so one strong fighter lifts the rewards.
	/// </summary>
	public int GetFightersTweakedMetalevel()
	{
		List<FighterData> candidates = fighters.FindAll(x => x.type != FighterTypes.HERO);
		candidates.Sort((x, y) => y.GetMetaLevel().CompareTo(x.GetMetaLevel()));
		if (candidates.Count > BEST_FIGHTERS_COUNT)
		{
			candidates.RemoveRange(BEST_FIGHTERS_COUNT, candidates.Count - BEST_FIGHTERS_COUNT);
		}

		if (candidates.Count == 0)
		{
			return 0;
		}

		float sum = 0;
		for (int i = 0; i < candidates.Count; i++)
		{
			sum += candidates[i].GetMetaLevel();
		}

		return Mathf.CeilToInt(sum / candidates.Count);
	}

	private List<FighterData> GetBestFighters(bool _includeHeroes)
	{
		List<FighterData> best = _includeHeroes ? new List<FighterData>(fighters) : fighters.FindAll(x => x.type != FighterTypes.HERO);
		best.Sort(new FighterData.FighterDataPowerComparer());
		if (best.Count > BEST_FIGHTERS_COUNT)
		{
			best.RemoveRange(BEST_FIGHTERS_COUNT, best.Count - BEST_FIGHTERS_COUNT);
		}

		return best;
	}

	private int GetAverageMetalevel(List<FighterData> _fighters)
	{
		if (_fighters.Count == 0)
		{
			return 0;
		}

		float sum = 0;
		for (int i = 0; i < _fighters.Count; i++)
		{
			sum += _fighters[i].GetMetaLevel();
		}

		return Mathf.RoundToInt(sum / _fighters.Count);
	}

	#endregion

	#region Fighter groups

	public bool IsFighterUnlocked(FighterTypeUnlockSO.UnlockGroup _group)
	{
		return fightersUnlocked.Contains(_group);
	}

	public void RegisterNewFighterUnlocked(FighterTypeUnlockSO.UnlockGroup _group)
	{
		if (!fightersUnlocked.Contains(_group))
		{
			fightersUnlocked.Add(_group);
		}
	}

	public void RegisterNewFighterUnlockedByInApp(FighterTypeUnlockSO.UnlockGroup _group)
	{
		if (!fightersReceivedFromInApp.Contains(_group))
		{
			fightersReceivedFromInApp.Add(_group);
		}
	}

	public bool IsThisFigtherUnlockByInApp(FighterTypeUnlockSO.UnlockGroup _group)
	{
		return fightersReceivedFromInApp.Contains(_group);
	}

	public void RemoveFigtherUnlockedByInApp(FighterTypeUnlockSO.UnlockGroup _group)
	{
		fightersReceivedFromInApp.Remove(_group);
	}

	public bool ThereIsNewFighterTypeUnlockByInApp()
	{
		return fightersReceivedFromInApp.Count > 0;
	}

	#endregion

	#region Fighter to hire

	public void SetPendingFighterToHire(FighterData _fighter)
	{
		pendingFighterToHire = _fighter;
	}

	public FighterData GetPendingFighterToHire()
	{
		return pendingFighterToHire;
	}

	public bool ThereIsAPendingFighterToHire()
	{
		return pendingFighterToHire != null;
	}

	public void RemovePendingFighterToHire()
	{
		pendingFighterToHire = null;
	}

	#endregion

	#region Pending skills

	/// <summary>
	/// Replaces the skills offered to this fighter; the level is shared by every pending offer.
	/// </summary>
	public void AddPendingSkill(string _fighterId, string[] _skills, int _level)
	{
		pendingSkillsToSelect[_fighterId] = _skills;
		pendingSkillsLevel = _level;
	}

	/// <summary>
	/// Null when the fighter has nothing pending.
	/// </summary>
	public string[] GetPendingSkills(string _fighterId)
	{
		string[] skills = null;
		pendingSkillsToSelect.TryGetValue(_fighterId, out skills);
		return skills;
	}

	public int GetPendingSkillsLevel()
	{
		return pendingSkillsLevel;
	}

	/// <summary>
	/// The stored dictionary itself.
	/// </summary>
	public Dictionary<string, string[]> GetAllPendingSkills()
	{
		return pendingSkillsToSelect;
	}

	public void RemovePendingSkills(string _fighterId)
	{
		pendingSkillsToSelect.Remove(_fighterId);
	}

	public bool FighterHasPendingSkills(string _fighterId)
	{
		return pendingSkillsToSelect.ContainsKey(_fighterId);
	}

	#endregion

	#region Unfinished match

	/// <summary>
	/// Records the fighters of a match the player is leaving, and the fame it costs, in PlayerPrefs:
	/// this runs while the app is closing, when the save file may not get written.
	/// </summary>
	public void SetFightersForOnGoingMatch_PlayerPrefs(AbstractFighter[] _fighters, int _fameToRemove)
	{
		List<string> ids = new List<string>();
		if (_fighters != null)
		{
			for (int i = 0; i < _fighters.Length; i++)
			{
				if (_fighters[i] != null && _fighters[i].Data != null)
				{
					ids.Add(_fighters[i].Data.id);
				}
			}
		}

		PlayerPrefs.SetString(ONGOING_MATCH_FIGHTERS_KEY, string.Join(",", ids.ToArray()));
		PlayerPrefs.SetInt(ONGOING_MATCH_FAME_KEY, _fameToRemove);
		PlayerPrefs.Save();
	}

	public void ClearFightersForOnGoingMatch()
	{
		PlayerPrefs.DeleteKey(ONGOING_MATCH_FIGHTERS_KEY);
		PlayerPrefs.DeleteKey(ONGOING_MATCH_FAME_KEY);
		PlayerPrefs.Save();
	}

	public bool ThereIsAnOnGoingMatch()
	{
		return !string.IsNullOrEmpty(PlayerPrefs.GetString(ONGOING_MATCH_FIGHTERS_KEY, string.Empty));
	}

	public List<string> GetFighterIdsForPenalty()
	{
		List<string> ids = new List<string>();
		string stored = PlayerPrefs.GetString(ONGOING_MATCH_FIGHTERS_KEY, string.Empty);
		if (!string.IsNullOrEmpty(stored))
		{
			ids.AddRange(stored.Split(','));
		}

		return ids;
	}

	public int GetFamePenalty()
	{
		return PlayerPrefs.GetInt(ONGOING_MATCH_FAME_KEY, 0);
	}

	/// <summary>
	/// 1 marks a multiplayer match lost by staying away too long; 0 clears the mark.
	/// </summary>
	public void SetMultiplayerTimeOut(int _value)
	{
		PlayerPrefs.SetInt(MULTIPLAYER_TIME_OUT_KEY, _value);
		PlayerPrefs.Save();
	}

	public bool LastMultiplayerOverTimeOut()
	{
		return PlayerPrefs.GetInt(MULTIPLAYER_TIME_OUT_KEY, 0) == 1;
	}

	#endregion
}
