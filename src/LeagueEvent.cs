/*
 * Defines a league-style event whose divisions, indexed by the user's division number, bound
 * reward and loot levels, hold season configs and set the fame thresholds for moving up or down.
 * Fixed rewards and loot level both start from the average enemy meta level, capped by the current
 * division, and rewards get per-difficulty extras appended. Total power scales the player's best
 * fighters by a per-difficulty curve evaluated at the user's fame or power. GetDivisionInfoAtIndex
 * clamps indexes past the end to the last division.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeagueEvent : MultiplayerEvent
{

	/// <summary>
	/// Cap on opponent searches for difficulties above NORMAL.
	/// </summary>
	static readonly int MAX_OPPONENT_SEARCH_FOR_HARD_AND_EPIC_DIFFICULTIES = 3;
	
	[Serializable]
	public class DivisionInfo {
		public int minMetaLevel;
		public int fameToFallDivision;
		public int fameToAscendDivision;
		public string divisionNameKey;
		public Sprite divisionSmallIcon;
		public SeasonConfig[] seasonsConfigs;

		/// <summary>
		/// Upper clamp for reward and loot meta levels in this division.
		/// </summary>
		public int maxMetaLevel = 1;

		public Sprite GetDivisionBigIcon() {
			return divisionSmallIcon;
		}

		/// <summary>
		/// 0 at fameToFallDivision, 1 at fameToAscendDivision, and clamped outside that range; for
		/// example, thresholds 100 and 300 with 250 fame give 0.75.
		/// </summary>
		public float GetDivisionProgress(int _fame) {
			return Mathf.InverseLerp(fameToFallDivision, fameToAscendDivision, _fame);
		}
	}

	[Serializable]
	public class CostByDifficulty
	{
		public MatchDifficulties difficulty;
		public GFFResourcesCollection[] costs;
	}

	public DivisionInfo[] divisions;
	public CostByDifficulty[] costsByDifficulty;
	public RewardCollection[] extraRewardForNormalMultiplayerEvent;
	public RewardCollection[] extraRewardForHardMultiplayerEvent;
	public RewardCollection[] extraRewardForEpicMultiplayerEvent;
	/// <summary>
	/// Indexed by (int) difficulty; each curve maps the matchmaking score to a multiplier on the
	/// best fighters' power.
	/// </summary>
	public AnimationCurve[] difficultyMultipliers;

	/// <summary>
	/// Truncates the average enemy meta level and caps it at the division's maxMetaLevel, with no
	/// lower bound. Example: levels 2, 3 and 3 average 2.67, giving 2.
	/// </summary>
	public override int GetLootMetalevel(MatchSnapshot _snapshot) {
		float sumMetaLevels = 0f;
		foreach( KeyValuePair<string, FighterData> pair in _snapshot.enemyInfo.fighters ) {
			sumMetaLevels += pair.Value.GetMetaLevel();
		}
		sumMetaLevels = sumMetaLevels / _snapshot.enemyInfo.fighters.Count;
		DivisionInfo division = GetDivisionInfoAtIndex(GameFSM.userSaveGame.GetUserInfo().GetDivision());
		return Mathf.Min((int)sumMetaLevels, division.maxMetaLevel);
	}

	/// <summary>
	/// The score read depends on matchmakingLeaderboard.mainScore: SCORE1 is fame, SCORE2 is player
	/// power, and any other value leaves it at 0. A difficulty without a curve keeps the multiplier
	/// at 1. Example: power 1200 with a curve value of 1.25 gives 1500.
	/// </summary>
	public override int GetTotalPower(MatchDifficulties _difficulty) {

		float totalLevelOffset = 1f;
		float fame = 0f;
		if(matchmakingLeaderboard.mainScore == MainScore.SCORE1) {
			fame = GetScore1(matchmakingLeaderboard.leaderboardName, false);
		}
		else if (matchmakingLeaderboard.mainScore == MainScore.SCORE2) {
			fame = GetScore2(matchmakingLeaderboard.leaderboardName, false);
		}
		int diffIndex = (int) _difficulty;
		if(diffIndex < difficultyMultipliers.Length){
			totalLevelOffset = difficultyMultipliers[diffIndex].Evaluate(fame);	
		}

		return Mathf.FloorToInt(GameFSM.gameData.GetBestFightersPower(false) * totalLevelOffset);
	}

	public override RewardCollection[] GetFixedRewardsSkippingHardCoinsIfNeeded(MatchSnapshot _snapshot) {
		RewardCollection[] fixedRewards = null;
		float sumMetaLevels = 0f;
		foreach( KeyValuePair<string, FighterData> pair in _snapshot.enemyInfo.fighters ) {
			sumMetaLevels += pair.Value.GetMetaLevel();
		}
		sumMetaLevels = sumMetaLevels / _snapshot.enemyInfo.fighters.Count;
		DivisionInfo division = GetDivisionInfoAtIndex(GameFSM.userSaveGame.GetUserInfo().GetDivision());

		int levelIndex = Mathf.Clamp((int)sumMetaLevels, division.minMetaLevel, division.maxMetaLevel);
		if(levelIndex >= fixedRewardsTable.levels.Length) {
			levelIndex = fixedRewardsTable.levels.Length-1;
		}
		fixedRewards = fixedRewardsTable.levels[levelIndex].fixedRewards.array;

		RewardCollection[] fixedRewardsToAdd = null;
		// Only NORMAL, HARD and EPIC add extras; any other difficulty returns the table row's own
		// array.
		switch( _snapshot.difficulty ) {
			case MatchDifficulties.NORMAL: {
				fixedRewardsToAdd = extraRewardForNormalMultiplayerEvent;
			}break;
			case MatchDifficulties.HARD: {
				fixedRewardsToAdd = extraRewardForHardMultiplayerEvent;
			}break;
			case MatchDifficulties.EPIC: {
				fixedRewardsToAdd = extraRewardForEpicMultiplayerEvent;
			}break;
		}

		if(fixedRewardsToAdd != null) {
			int initialFixedRewardsLength = fixedRewards.Length;
			// Resize copies into a new array, so the shared table row is not modified.
			Array.Resize(ref fixedRewards, fixedRewards.Length + fixedRewardsToAdd.Length);
			for(int i=0; i<fixedRewardsToAdd.Length; i++) {
				fixedRewards[initialFixedRewardsLength+i] = fixedRewardsToAdd[i];
			}
		}
		return fixedRewards;
	}

	public override int GetScore1(string _leaderaboardId, bool _accumulated) {
		return GameFSM.userSaveGame.GetUserInfo().GetFame();
	}

	public override int GetScore2(string _leaderaboardId, bool _accumulated) {
		return GameFSM.userSaveGame.GetUserInfo().GetPlayerPower();
	}

	public override bool HasOpponentSearchLimit( MatchDifficulties _matchDifficulty ) {
		bool hasOppenentSearchLimit = false;
		if(_matchDifficulty != MatchDifficulties.NONE && _matchDifficulty > MatchDifficulties.NORMAL) {
			hasOppenentSearchLimit = true;
		}
		return hasOppenentSearchLimit;
	}

	public override int GetOpponentSearchLimit( MatchDifficulties _matchDifficulty ) {
		int opponentSearchLimit = -1;
		if(_matchDifficulty != MatchDifficulties.NONE && _matchDifficulty > MatchDifficulties.NORMAL) {
			opponentSearchLimit = MAX_OPPONENT_SEARCH_FOR_HARD_AND_EPIC_DIFFICULTIES;
		}
		return opponentSearchLimit;
	}

	/// <summary>
	/// With _startAtOne this is the division count; otherwise it is the last valid index.
	/// </summary>
	public int GetMaxDivisions(bool _startAtOne = true) {
		return _startAtOne ? divisions.Length : divisions.Length-1;
	}

	/// <summary>
	/// Indexes at or past the count are clamped to the last division.
	/// </summary>
	public DivisionInfo GetDivisionInfoAtIndex(int _division) {
		if(_division >= GetMaxDivisions(true)) {
			_division = GetMaxDivisions(false);
		}
		return divisions[_division];
	}

	/// <summary>
	/// Moves at most one division per call, then recurses from the new division until fame lies
	/// strictly between its thresholds or an end division is reached. It returns that division's
	/// info and index, so a large fame change can cross several divisions in one call.
	/// </summary>
	public DivisionInfo CheckDivisionChange(int _fame, int _currentDivisionIndex, out int _newDivisionIndex) {
		DivisionInfo currentDivisionInfo = GetDivisionInfoAtIndex(_currentDivisionIndex);
		_newDivisionIndex = _currentDivisionIndex;
		if( _fame <= currentDivisionInfo.fameToFallDivision) {
			_newDivisionIndex = Mathf.Clamp(_currentDivisionIndex-1, 0, GetMaxDivisions(false));
		}
		else if( _fame >= currentDivisionInfo.fameToAscendDivision) {
			_newDivisionIndex = Mathf.Clamp(_currentDivisionIndex+1, 0, GetMaxDivisions(false));
		}
		DivisionInfo result = currentDivisionInfo;

		//Check division change again after previous change!
		if(_newDivisionIndex != _currentDivisionIndex) {
			result = CheckDivisionChange(_fame, _newDivisionIndex, out _newDivisionIndex);
		}
		return result;
	}

	/// <summary>
	/// Counts the leading divisions whose fameToAscendDivision the fame reaches, so the result can
	/// equal divisions.Length. Example: thresholds 100, 250 and 400 with fame 300 give 2.
	/// </summary>
	public int GetDivisionBasedOnFame( int _fame) {
		int division = 0;
		foreach( DivisionInfo info in divisions) {
			if( _fame < info.fameToAscendDivision) {
				break;
			}
			division++;
		}
		return division;
	}

	/// <summary>
	/// Past the end of the division's season list the last config is used; an empty list yields
	/// null.
	/// </summary>
	public override SeasonConfig GetCurrentSeasonConfig(UserInfo _user, DateTime _dateFromServer) {
		int seasonConfigIndex = GetCurrentSeasonConfigIndex(_user, _dateFromServer);
		int division = _user.GetDivision();
		DivisionInfo divisionInfo = GetDivisionInfoAtIndex(division);
		SeasonConfig seasonsConfig = null;
		if(seasonConfigIndex >= divisionInfo.seasonsConfigs.Length) {
			seasonConfigIndex = divisionInfo.seasonsConfigs.Length -1;
			if(seasonConfigIndex >= 0) {
				seasonsConfig = divisionInfo.seasonsConfigs[seasonConfigIndex];
			}
		}
		else {
			seasonsConfig = divisionInfo.seasonsConfigs[seasonConfigIndex];
		}
		return seasonsConfig;
	}

	public override int GetMaxSeasons(UserInfo _user) {
		int division = _user.GetDivision();
		DivisionInfo divisionInfo = GetDivisionInfoAtIndex(division);
		return divisionInfo.seasonsConfigs.Length;
	}
		
	/// <summary>
	/// Linear scan: if a difficulty is listed twice, the last entry wins, and if none is found the
	/// result is null.
	/// </summary>
	private GFFResourcesCollection[] GetCostsByDifficulty( MatchDifficulties _difficulty ) {
		GFFResourcesCollection[] completeCost = null;
		for( int i=0; i<costsByDifficulty.Length; i++) {
			if( _difficulty == costsByDifficulty[i].difficulty ) {
				completeCost = costsByDifficulty[i].costs;
			}
		}
		return completeCost;
	}

	/// <summary>
	/// NORMAL costs come from the base event and other difficulties from costsByDifficulty; a null
	/// result falls back to 1 GOLD.
	/// </summary>
	public override GFFResourcesCollection[] GetCosts( MatchDifficulties _difficulty ) {
		GFFResourcesCollection[] completeCost = null;	
		if( _difficulty == MatchDifficulties.NORMAL ) {
			completeCost = base.GetCosts(_difficulty);
		}
		else {
			completeCost = GetCostsByDifficulty(_difficulty);
		}
		if(completeCost == null) {
			completeCost = new GFFResourcesCollection[]{new GFFResourcesCollection(ResourceTypes.GOLD, 1)};
		}
		return completeCost;
	}
}
