/*
 * Holds a compact record of one finished match between an attacker and a defender. It is built
 * either from a local MatchResult or from server data in GSData. Each side is a UserDetails with
 * stats averaged over its fighters, and the summary adds winner, fame change, revenge state,
 * event, version and difficulty. Query methods compare stored ids with the current user's id, and
 * LoadBaseMatch resolves the stored event id back to an event object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using GameSparks.Core;

public class MatchResultSummary
{
	public class UserDetails {
		public string playerId;
		public string name;
		public int cityLevel;
		public int metalevel;
		public int fame;
		public int totalPower;
		public int playerPower;
		public int combatPowerMean;
		public float remainingLifePercentage;
		public string gameDataUploadId;

		public UserDetails() {}

		/// <summary>
		/// Averages normalized health and level over the fighter results and sums power before
		/// rounding its mean. Example: powers 100, 150 and 205 give totalPower 455 and
		/// combatPowerMean 152; levels 3, 4 and 4 average 3.67, so metalevel is 3.
		/// </summary>
		public UserDetails( MatchSnapshot.MatchPlayerInfo _matchPlayerInfo, Dictionary<string, MatchResult.FighterResult> fighterResults ) {
			cityLevel = _matchPlayerInfo.cityLevel;
			playerId = _matchPlayerInfo.id;
			name = _matchPlayerInfo.name;
			fame = _matchPlayerInfo.fame;
			playerPower = _matchPlayerInfo.bestThreeFightersPowerSum;

			float averageLevel = 0;
			foreach( KeyValuePair<string,MatchResult.FighterResult> keyPair in fighterResults ){
				remainingLifePercentage += keyPair.Value.normalizedHealth;
				averageLevel += keyPair.Value.level;
				this.totalPower += keyPair.Value.power;
			}
			combatPowerMean = Mathf.RoundToInt((float)totalPower / (float)fighterResults.Count);
			averageLevel /= fighterResults.Count;
			metalevel = (int)averageLevel;
			remainingLifePercentage /= fighterResults.Count;
		}

		/// <summary>
		/// Revenge needs the stored game-data upload id, which only the GSData overload of
		/// CreateInstance sets.
		/// </summary>
		public bool DataIsValidForRevenge() {
			return !string.IsNullOrEmpty(gameDataUploadId);
		}
	}

	public UserDetails attacker;
	public UserDetails defender;
	public DateTime matchDate;
	public int attackerFameDiff;
	public bool rewardClaimed;
	public string revengeTaken;
	public bool revengeSuccesful;
	public string winnerId;
    public string eventId;
	public string gameVersion;
	public int compatibilityVersion;
	public string matchSnapshotId;
	public string uploadId = string.Empty;
	public MatchDifficulties difficulty = MatchDifficulties.NONE;

    /// <summary>
    /// Joins both player ids with matchDate.ToString(), so the id follows the current culture's
    /// date format.
    /// </summary>
    public string GetId() {
        return string.Format("{0}_{1}_{2}", attacker.playerId, defender.playerId, matchDate.ToString());
    }

    /// <summary>
    /// Uses the round 0 fighter results for both sides. attackerFameDiff takes the winner's fame
    /// total if the attacker won, otherwise the loser's. revengeTaken is set to the attacker id
    /// only for revenge matches, and uploadId keeps its empty default.
    /// </summary>
    public static MatchResultSummary CreateInstance(MatchResult _result) {
        MatchResultSummary matchResultSummary = new MatchResultSummary();
		UserDetails userDetailsAttacker = new UserDetails( _result.GetAttackerInfo(), _result.GetAttackerFighterResults(0));
		UserDetails userDetailsDefender = new UserDetails( _result.GetDefenderInfo(), _result.GetDefenderFighterResults(0));
        matchResultSummary.winnerId = _result.winner.id;
        matchResultSummary.attacker = userDetailsAttacker;
        matchResultSummary.defender = userDetailsDefender;
		// Stored in UTC, as the GSData overload also produces.
		matchResultSummary.matchDate = _result.matchSnapshot.date.ToUniversalTime();
		matchResultSummary.rewardClaimed = false;
		matchResultSummary.revengeTaken = _result.matchSnapshot.IsRevenge() ? userDetailsAttacker.playerId : null;
		matchResultSummary.eventId = _result.matchSnapshot.LoadBaseMatch<MultiplayerEvent>().GetName();
		matchResultSummary.gameVersion = _result.matchSnapshot.gameVersion;
		matchResultSummary.compatibilityVersion = _result.matchSnapshot.compatibilityVersion;
		matchResultSummary.matchSnapshotId = _result.matchSnapshot.id;
		matchResultSummary.difficulty = _result.matchSnapshot.difficulty;
		if( _result.GetWinnerInfo().id == _result.GetAttackerInfo().id) {
			matchResultSummary.attackerFameDiff = _result.totalWinnerFame;	
		}
		else {
			matchResultSummary.attackerFameDiff = _result.totalLoserFame;
		}
		
       	return matchResultSummary;
	}


	/// <summary>
	/// Many numeric fields arrive as strings and pass through Convert.ToInt32: a missing string
	/// converts to 0, while non-numeric text throws a FormatException. Fields read with GetInt
	/// default to 0 when absent.
	/// </summary>
	public static MatchResultSummary CreateInstance(GSData gsData) {
        MatchResultSummary matchResultSummary = new MatchResultSummary();
		matchResultSummary.attacker = new UserDetails();
		matchResultSummary.defender = new UserDetails();

		matchResultSummary.matchSnapshotId = gsData.GetString("matchSnapshotId");

		matchResultSummary.attacker.cityLevel = Convert.ToInt32(gsData.GetString("attackerCityLevel"));
		matchResultSummary.attacker.fame = Convert.ToInt32(gsData.GetString("attackerFame"));
		matchResultSummary.attacker.metalevel = Convert.ToInt32(gsData.GetString("attackerMetalevel"));
		matchResultSummary.attacker.name = gsData.GetString("attackerName");
		matchResultSummary.attacker.playerId = gsData.GetString("attackerId");
		// Parsed with the invariant culture so the decimal separator is read the same way under
		// every device locale.
		matchResultSummary.attacker.remainingLifePercentage = (float)Convert.ToDouble(gsData.GetString("attackerRemainingLifePercentage"), CultureInfo.InvariantCulture);
		matchResultSummary.attacker.totalPower = Convert.ToInt32(gsData.GetString("attackerTotalPower"));
		matchResultSummary.attacker.playerPower = gsData.GetInt("attackerPlayerPower") != null ? (int)gsData.GetInt("attackerPlayerPower") : 0;
		matchResultSummary.attacker.combatPowerMean = gsData.GetInt("attackerCombatPowerMean") != null ? (int)gsData.GetInt("attackerCombatPowerMean") : 0;

		matchResultSummary.defender.cityLevel = Convert.ToInt32(gsData.GetString("defenderCityLevel"));
		matchResultSummary.defender.fame = Convert.ToInt32(gsData.GetString("defenderFame"));
		matchResultSummary.defender.metalevel = Convert.ToInt32(gsData.GetString("defenderMetalevel"));
		matchResultSummary.defender.name = gsData.GetString("defenderName");
		matchResultSummary.defender.playerId = gsData.GetString("defenderId");
		matchResultSummary.defender.remainingLifePercentage = (float)Convert.ToDouble(gsData.GetString("defenderRemainingLifePercentage"), CultureInfo.InvariantCulture);
		matchResultSummary.defender.totalPower = Convert.ToInt32(gsData.GetString("defenderTotalPower"));
		matchResultSummary.defender.playerPower = gsData.GetInt("defenderPlayerPower") != null ? (int)gsData.GetInt("defenderPlayerPower") : 0;
		matchResultSummary.defender.combatPowerMean = gsData.GetInt("defenderCombatPowerMean") != null ? (int)gsData.GetInt("defenderCombatPowerMean") : 0;

		matchResultSummary.eventId = gsData.GetString("eventId");
		// matchDate arrives as milliseconds since the Unix epoch; a missing value gives the epoch
		// itself.
		matchResultSummary.matchDate = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		matchResultSummary.matchDate = matchResultSummary.matchDate.AddMilliseconds( gsData.GetNumber("matchDate")==null? 0 : (long)gsData.GetNumber("matchDate") );
		matchResultSummary.matchDate = matchResultSummary.matchDate.ToUniversalTime();

		matchResultSummary.revengeTaken = gsData.GetString("revengeTaken");
		// Any nonzero value counts as claimed.
		int rewardClaimed = (int)(gsData.GetInt("rewardClaimed") != null ? gsData.GetInt("rewardClaimed") : 0);
		matchResultSummary.rewardClaimed = ( rewardClaimed != 0 ) ? true : false;
		matchResultSummary.uploadId = gsData.GetString("uploadId");

		matchResultSummary.winnerId = gsData.GetString("winnerId");
		matchResultSummary.attacker.gameDataUploadId = gsData.GetString("attackerGameDataUploadId");
		matchResultSummary.defender.gameDataUploadId = gsData.GetString("defenderGameDataUploadId");
		matchResultSummary.gameVersion = gsData.GetString("gameVersion");
		matchResultSummary.compatibilityVersion = (int)(gsData.GetInt("compatibilityVersion")!=null ? gsData.GetInt("compatibilityVersion") : 0);
		matchResultSummary.attackerFameDiff = (int)(gsData.GetInt("attackerFameDiff")!=null ? gsData.GetInt("attackerFameDiff") : 0);

		// The text must name a MatchDifficulties member exactly, or Enum.Parse throws; a missing
		// or empty value means NORMAL.
		if(gsData.ContainsKey("matchDifficulty") && !string.IsNullOrEmpty(gsData.GetString("matchDifficulty"))) {
			matchResultSummary.difficulty = (MatchDifficulties)Enum.Parse(typeof(MatchDifficulties), gsData.GetString("matchDifficulty"));
		}
		else {
			matchResultSummary.difficulty = MatchDifficulties.NORMAL;
		}
		return matchResultSummary;
	}

	public bool IAmTheWinner() {
		return winnerId == GameFSM.userSaveGame.GetUserInfo().GetUserId();
	}

    /// <summary>
    /// Null, empty and the literal text "null" all count as not avenged.
    /// </summary>
    public bool IsAvenged() {
        return !string.IsNullOrEmpty( revengeTaken ) && revengeTaken != "null";
    }

    public bool IAmTheAvenger() {
        return IsAvenged() && revengeTaken == GameFSM.userSaveGame.GetUserInfo().GetUserId();
    }

	/// <summary>
	/// revengeSuccesful is not read in either CreateInstance, so this is the only place it gets
	/// set.
	/// </summary>
	public void SetAsAvenged( string _attackerId, bool _attackerWon ) {
		revengeTaken = _attackerId;
		revengeSuccesful = _attackerWon;
	}

	/// <summary>
	/// Any winnerId that does not match the attacker, including null, makes the defender the
	/// winner; GetLoser mirrors this.
	/// </summary>
	public UserDetails GetWinner() {
		if( attacker.playerId == winnerId) {
			return attacker;
		}
		return defender;
	}

	public UserDetails GetLoser() {
		if( attacker.playerId == winnerId) {
			return defender;
		}
		return attacker;
	}

	/// <summary>
	/// Event ids containing NAME_SUFFIX_FOR_SERVER_EVENTS are looked up through the multiplayer
	/// events controller, and others are loaded by name. If nothing is found, the cast of null
	/// returns null.
	/// </summary>
	public T LoadBaseMatch<T>() where T : MultiplayerEvent {
		BaseMatch baseMatch = null;
		if (eventId.Contains(MultiplayerEvent.NAME_SUFFIX_FOR_SERVER_EVENTS)) {
			// Esto son eventos con nombre a Server_..., se guarda como un partidazo para evitar problemas de guardado de las calaveras
			baseMatch = BaseMatch.GetBaseMatchFromMultiplayerEventsController(eventId);
		}
		else {
			baseMatch = MultiplayerEvent.LoadEvent<T>(eventId);
		}
		if(baseMatch == null) {
		}
		return (T) baseMatch;
	}

	/// <summary>
	/// Requires an exact match with the running game's compatibilityVersion; GSData records without
	/// that field read as 0.
	/// </summary>
	public bool IsCompatibleWithCurrentVersion() {
		return compatibilityVersion == GameFSM.Instance.compatibilityVersion;
	}
	
}
