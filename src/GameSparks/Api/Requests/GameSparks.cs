namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	
	/// <summary>
	/// Typed wrapper that sends a LogChallengeEventRequest with the event key fixed to
	/// SAVE_MATCH_RESULT. The backend picks the event script by that key, so the class name and the
	/// key string must stay in step. Every setter returns this, so calls can be chained before
	/// Send.
	/// </summary>
	public class LogChallengeEventRequest_SAVE_MATCH_RESULT : GSTypedRequest<LogChallengeEventRequest_SAVE_MATCH_RESULT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SAVE_MATCH_RESULT() : 
				base("LogChallengeEventRequest")
		{
			// The key is written once in the constructor, before any setter runs. A setter that
			// wrote "eventKey" would replace it and send the request to a different event.
			request.AddString("eventKey", "SAVE_MATCH_RESULT");
		}
		
		/// <summary>
		/// The generic response type is LogChallengeEventResponse, so the raw GSObject is wrapped
		/// as GSData in that type. Changing the response class here without changing the generic
		/// argument would break the typed callback.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		/// <summary>
		/// Challenge-scoped events need the challenge instance to log against. Only the challenge
		/// variants of each event have this setter.
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Name of the attacker
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerName(string value)
		{
			this.request.AddString("attackerName", value);
			return this;
		}
			
		/// <summary>
		/// Name of the defender
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_defenderName(string value)
		{
			this.request.AddString("defenderName", value);
			return this;
		}
			
		/// <summary>
		/// mileStone of the attacker city when match was happening
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerCityLevel(string value)
		{
			// City level, prestige, fame, power and remaining life are sent as strings, not
			// numbers. The backend reads whatever JSON type arrives, so switching one of these to
			// AddNumber changes the stored type.
			this.request.AddString("attackerCityLevel", value);
			return this;
		}
			
		/// <summary>
		/// mileStone of the defender city when match was happening
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_defenderCityLevel(string value)
		{
			this.request.AddString("defenderCityLevel", value);
			return this;
		}
			
		/// <summary>
		/// prestige level of the attack when attack was happening
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerMetalevel(string value)
		{
			this.request.AddString("attackerMetalevel", value);
			return this;
		}
			
		/// <summary>
		/// prestige level of the defender when attack was happening
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_defenderMetalevel(string value)
		{
			this.request.AddString("defenderMetalevel", value);
			return this;
		}
			
		/// <summary>
		/// Attacker city fame when match was happening
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerFame(string value)
		{
			this.request.AddString("attackerFame", value);
			return this;
		}
			
		/// <summary>
		/// Defender city fame wehn match was happening
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_defenderFame(string value)
		{
			this.request.AddString("defenderFame", value);
			return this;
		}
			
		/// <summary>
		/// Total gladitor power of attacker when match was happening
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerTotalPower(string value)
		{
			this.request.AddString("attackerTotalPower", value);
			return this;
		}
			
		/// <summary>
		/// Total gladitor power of defender when match was happening
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_defenderTotalPower(string value)
		{
			this.request.AddString("defenderTotalPower", value);
			return this;
		}
			
		/// <summary>
		/// Remaining life precentage sum of alive attacker when match over
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerRemainingLifePercentage(string value)
		{
			this.request.AddString("attackerRemainingLifePercentage", value);
			return this;
		}
			
		/// <summary>
		/// Remaining life precentage sum of alive defenders when match over
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_defenderRemainingLifePercentage(string value)
		{
			this.request.AddString("defenderRemainingLifePercentage", value);
			return this;
		}
			
		/// <summary>
		/// attacker id
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerId(string value)
		{
			this.request.AddString("attackerId", value);
			return this;
		}
			
		/// <summary>
		/// defender id
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_defenderId(string value)
		{
			this.request.AddString("defenderId", value);
			return this;
		}
			
		/// <summary>
		/// Coins reward claimed by winner
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_rewardClaimed(long value)
		{
			// Sent as a JSON number, unlike most fields in this event, which are strings.
			this.request.AddNumber("rewardClaimed", value);
			return this;
		}
			
		/// <summary>
		/// revenge taken
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_revengeTaken(string value)
		{
			this.request.AddString("revengeTaken", value);
			return this;
		}
			
		/// <summary>
		/// this is a match snapshot upload id
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_uploadId(string value)
		{
			this.request.AddString("uploadId", value);
			return this;
		}
			
		/// <summary>
		/// this is smae event id which was used to request multiplayer match when both user are online
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_eventId(string value)
		{
			this.request.AddString("eventId", value);
			return this;
		}
			
		/// <summary>
		/// winner id which can be either attacker id or defender id
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_winnerId(string value)
		{
			// Per the summary, this holds either the attackerId or the defenderId value set on
			// this same request.
			this.request.AddString("winnerId", value);
			return this;
		}
			
		/// <summary>
		/// unique match id of an ongoing match
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_ongoingMatchId(string value)
		{
			this.request.AddString("ongoingMatchId", value);
			return this;
		}
			
		/// <summary>
		/// Game version of the game
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_gameVersion(string value)
		{
			this.request.AddString("gameVersion", value);
			return this;
		}
			
		/// <summary>
		/// App version of the game
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_compatibilityVersion(long value)
		{
			// A long number, while gameVersion above is a string, so the two version fields are
			// stored as different JSON types.
			this.request.AddNumber("compatibilityVersion", value);
			return this;
		}
			
		/// <summary>
		/// shield time multiplier from settings
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_shieldTimeMultiplier(string value)
		{
			this.request.AddString("shieldTimeMultiplier", value);
			return this;
		}
			
		/// <summary>
		/// ongoing match snapshot upload id
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_matchSnapshotId(string value)
		{
			this.request.AddString("matchSnapshotId", value);
			return this;
		}
			
		/// <summary>
		/// Match difficulty level during match happened
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_matchDifficulty(string value)
		{
			this.request.AddString("matchDifficulty", value);
			return this;
		}
			
		/// <summary>
		/// attacker combat power value on match start
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerPlayerPower(long value)
		{
			this.request.AddNumber("attackerPlayerPower", value);
			return this;
		}
			
		/// <summary>
		/// defender combat power value on match start
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_defenderPlayerPower(long value)
		{
			this.request.AddNumber("defenderPlayerPower", value);
			return this;
		}
			
		/// <summary>
		/// attacker combat power mean value calculated as (Math.Abs(attackerPlayerPower/defenderPlayerPower) * (attackerPlayerPower + defenderPlayerPower) / 2)
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerCombatPowerMean(long value)
		{
			// The mean is computed by the caller and arrives as a whole number. This setter does
			// no calculation.
			this.request.AddNumber("attackerCombatPowerMean", value);
			return this;
		}
			
		/// <summary>
		/// defender combat power mean value calculated as (Math.Abs(attackerPlayerPower/defenderPlayerPower) * (attackerPlayerPower + defenderPlayerPower) / 2)
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_defenderCombatPowerMean(long value)
		{
			this.request.AddNumber("defenderCombatPowerMean", value);
			return this;
		}
			
		/// <summary>
		/// fame difference between attacker and defender
		/// </summary>
		public LogChallengeEventRequest_SAVE_MATCH_RESULT Set_attackerFameDiff(long value)
		{
			this.request.AddNumber("attackerFameDiff", value);
			return this;
		}
	}
	
	/// <summary>
	/// Plain LogEventRequest form of SAVE_ONGOING_MATCH. It has no challenge instance id and
	/// answers with a LogEventResponse. The field keys are the same as in the challenge variant, so
	/// both reach the backend with the same layout.
	/// </summary>
	public class LogEventRequest_SAVE_ONGOING_MATCH : GSTypedRequest<LogEventRequest_SAVE_ONGOING_MATCH, LogEventResponse>
	{
		public LogEventRequest_SAVE_ONGOING_MATCH() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_ONGOING_MATCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// attacker id
		/// </summary>
		public LogEventRequest_SAVE_ONGOING_MATCH Set_attackerId(string value)
		{
			this.request.AddString("attackerId", value);
			return this;
		}
			
		/// <summary>
		/// defender id
		/// </summary>
		public LogEventRequest_SAVE_ONGOING_MATCH Set_defenderId(string value)
		{
			this.request.AddString("defenderId", value);
			return this;
		}
			
		/// <summary>
		/// snapshot id of the match at start
		/// </summary>
		public LogEventRequest_SAVE_ONGOING_MATCH Set_matchSnapshotUploadId(string value)
		{
			// The key here is matchSnapshotUploadId, while SAVE_MATCH_RESULT carries the same kind
			// of id under matchSnapshotId. The backend tells them apart by key name.
			this.request.AddString("matchSnapshotUploadId", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge-scoped form of SAVE_ONGOING_MATCH, with the same three fields plus the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_SAVE_ONGOING_MATCH : GSTypedRequest<LogChallengeEventRequest_SAVE_ONGOING_MATCH, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SAVE_ONGOING_MATCH() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SAVE_ONGOING_MATCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_SAVE_ONGOING_MATCH SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// attacker id
		/// </summary>
		public LogChallengeEventRequest_SAVE_ONGOING_MATCH Set_attackerId(string value)
		{
			this.request.AddString("attackerId", value);
			return this;
		}
			
		/// <summary>
		/// defender id
		/// </summary>
		public LogChallengeEventRequest_SAVE_ONGOING_MATCH Set_defenderId(string value)
		{
			this.request.AddString("defenderId", value);
			return this;
		}
			
		/// <summary>
		/// snapshot id of the match at start
		/// </summary>
		public LogChallengeEventRequest_SAVE_ONGOING_MATCH Set_matchSnapshotUploadId(string value)
		{
			this.request.AddString("matchSnapshotUploadId", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends SAVE_TEAM_INFO. Its field keys start with a capital letter (TeamType, OwnerId, and so
	/// on). Keys are matched exactly, so the case must stay as written.
	/// </summary>
	public class LogEventRequest_SAVE_TEAM_INFO : GSTypedRequest<LogEventRequest_SAVE_TEAM_INFO, LogEventResponse>
	{
		public LogEventRequest_SAVE_TEAM_INFO() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_TEAM_INFO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// Clan or Guild
		/// </summary>
		public LogEventRequest_SAVE_TEAM_INFO Set_TeamType(string value)
		{
			this.request.AddString("TeamType", value);
			return this;
		}
			
		/// <summary>
		/// name of the team to search
		/// </summary>
		public LogEventRequest_SAVE_TEAM_INFO Set_TeamName(string value)
		{
			this.request.AddString("TeamName", value);
			return this;
		}
			
		/// <summary>
		/// team owner name
		/// </summary>
		public LogEventRequest_SAVE_TEAM_INFO Set_OwnerName(string value)
		{
			this.request.AddString("OwnerName", value);
			return this;
		}
			
		/// <summary>
		/// team owner id
		/// </summary>
		public LogEventRequest_SAVE_TEAM_INFO Set_OwnerId(string value)
		{
			this.request.AddString("OwnerId", value);
			return this;
		}
			
		/// <summary>
		/// Number of members in team
		/// </summary>
		public LogEventRequest_SAVE_TEAM_INFO Set_NumberOfMembers(long value)
		{
			this.request.AddNumber("NumberOfMembers", value);
			return this;
		}
			
		/// <summary>
		/// Is public guild
		/// </summary>
		public LogEventRequest_SAVE_TEAM_INFO Set_IsPublic(string value)
		{
			// The flag is sent as a string, not a boolean, so the backend receives whatever text
			// the caller passes.
			this.request.AddString("IsPublic", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge-scoped form of SAVE_TEAM_INFO, with the same capitalised keys.
	/// </summary>
	public class LogChallengeEventRequest_SAVE_TEAM_INFO : GSTypedRequest<LogChallengeEventRequest_SAVE_TEAM_INFO, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SAVE_TEAM_INFO() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SAVE_TEAM_INFO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_SAVE_TEAM_INFO SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Clan or Guild
		/// </summary>
		public LogChallengeEventRequest_SAVE_TEAM_INFO Set_TeamType(string value)
		{
			this.request.AddString("TeamType", value);
			return this;
		}
			
		/// <summary>
		/// name of the team to search
		/// </summary>
		public LogChallengeEventRequest_SAVE_TEAM_INFO Set_TeamName(string value)
		{
			this.request.AddString("TeamName", value);
			return this;
		}
			
		/// <summary>
		/// team owner name
		/// </summary>
		public LogChallengeEventRequest_SAVE_TEAM_INFO Set_OwnerName(string value)
		{
			this.request.AddString("OwnerName", value);
			return this;
		}
			
		/// <summary>
		/// team owner id
		/// </summary>
		public LogChallengeEventRequest_SAVE_TEAM_INFO Set_OwnerId(string value)
		{
			this.request.AddString("OwnerId", value);
			return this;
		}
			
		/// <summary>
		/// Number of members in team
		/// </summary>
		public LogChallengeEventRequest_SAVE_TEAM_INFO Set_NumberOfMembers(long value)
		{
			this.request.AddNumber("NumberOfMembers", value);
			return this;
		}
			
		/// <summary>
		/// Is public guild
		/// </summary>
		public LogChallengeEventRequest_SAVE_TEAM_INFO Set_IsPublic(string value)
		{
			this.request.AddString("IsPublic", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends SAVE_USER_INFO, the widest profile event. The numeric stats go as longs and the
	/// identifiers as strings.
	/// </summary>
	public class LogEventRequest_SAVE_USER_INFO : GSTypedRequest<LogEventRequest_SAVE_USER_INFO, LogEventResponse>
	{
		public LogEventRequest_SAVE_USER_INFO() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_USER_INFO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// buddy code of gladiator
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_buddyCode(string value)
		{
			this.request.AddString("buddyCode", value);
			return this;
		}
			
		/// <summary>
		/// player power
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_playerPower(long value)
		{
			this.request.AddNumber("playerPower", value);
			return this;
		}
			
		/// <summary>
		/// player xp
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_XP(long value)
		{
			// The key is upper-case "XP" here, while SET_CLAN_SCORES uses lower-case "xp". They
			// are different keys.
			this.request.AddNumber("XP", value);
			return this;
		}
			
		/// <summary>
		/// player level (prestige)
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_level(long value)
		{
			this.request.AddNumber("level", value);
			return this;
		}
			
		/// <summary>
		/// player fame
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_fame(long value)
		{
			this.request.AddNumber("fame", value);
			return this;
		}
			
		/// <summary>
		/// Gladiator nationality
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_nationality(string value)
		{
			this.request.AddString("nationality", value);
			return this;
		}
			
		/// <summary>
		/// Player device name
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_deviceName(string value)
		{
			this.request.AddString("deviceName", value);
			return this;
		}
			
		/// <summary>
		/// Gladiator name to display across game
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_customUserName(string value)
		{
			this.request.AddString("customUserName", value);
			return this;
		}
			
		/// <summary>
		/// opponent prestige
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set__a(long value)
		{
			this.request.AddNumber("_a", value);
			return this;
		}
			
		/// <summary>
		/// Custom data for Gladiator Master
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_multiplayerEvents(GSData value)
		{
			// Adds a nested GSData object rather than a scalar, so the backend receives a
			// sub-document under multiplayerEvents.
			this.request.AddObject("multiplayerEvents", value);
			return this;
		}
			
		/// <summary>
		/// pvp league
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_division(long value)
		{
			this.request.AddNumber("division", value);
			return this;
		}
			
		/// <summary>
		/// custom player id provided to clients sent by client in gameData
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_manteinancePlayerId(string value)
		{
			this.request.AddString("manteinancePlayerId", value);
			return this;
		}
			
		/// <summary>
		/// custom player id provided to clients sent by client in gameData
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_deviceId(string value)
		{
			this.request.AddString("deviceId", value);
			return this;
		}
			
		/// <summary>
		/// device id (PC or Mobile, this is UnityEngine.SystemInfo.deviceModel)
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_force(string value)
		{
			this.request.AddString("force", value);
			return this;
		}
			
		/// <summary>
		/// App version of game
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_compatibilityVersion(long value)
		{
			this.request.AddNumber("compatibilityVersion", value);
			return this;
		}
			
		/// <summary>
		/// game data upload id
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_gameDataUploadId(string value)
		{
			this.request.AddString("gameDataUploadId", value);
			return this;
		}
			
		/// <summary>
		/// primal custom device identifier for primal account
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_primalUniqueDeviceIdentifier(string value)
		{
			// Two separate device-identifier keys are sent. One is primalUniqueDeviceIdentifier
			// and the other is uniqueDeviceIdentifier, and both can be set on the same request.
			this.request.AddString("primalUniqueDeviceIdentifier", value);
			return this;
		}
			
		/// <summary>
		/// custom device identifier
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_uniqueDeviceIdentifier(string value)
		{
			this.request.AddString("uniqueDeviceIdentifier", value);
			return this;
		}
			
		/// <summary>
		/// Game version of the game
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_gameVersion(string value)
		{
			this.request.AddString("gameVersion", value);
			return this;
		}
			
		/// <summary>
		/// game data backup upload id
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_gameDataBackupUploadId(string value)
		{
			// The backup upload id goes under its own key, next to gameDataUploadId. Setting one
			// does not affect the other.
			this.request.AddString("gameDataBackupUploadId", value);
			return this;
		}
			
		/// <summary>
		/// Gladiator Name
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_gladiatorsName(string value)
		{
			this.request.AddString("gladiatorsName", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge-scoped form of SAVE_USER_INFO, with the same keys and types as the plain form.
	/// </summary>
	public class LogChallengeEventRequest_SAVE_USER_INFO : GSTypedRequest<LogChallengeEventRequest_SAVE_USER_INFO, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SAVE_USER_INFO() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SAVE_USER_INFO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_SAVE_USER_INFO SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// buddy code of gladiator
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_buddyCode(string value)
		{
			this.request.AddString("buddyCode", value);
			return this;
		}
			
		/// <summary>
		/// player power
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_playerPower(long value)
		{
			this.request.AddNumber("playerPower", value);
			return this;
		}
			
		/// <summary>
		/// player xp
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_XP(long value)
		{
			this.request.AddNumber("XP", value);
			return this;
		}
			
		/// <summary>
		/// player level (prestige)
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_level(long value)
		{
			this.request.AddNumber("level", value);
			return this;
		}
			
		/// <summary>
		/// player fame
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_fame(long value)
		{
			this.request.AddNumber("fame", value);
			return this;
		}
			
		/// <summary>
		/// Gladiator nationality
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_nationality(string value)
		{
			this.request.AddString("nationality", value);
			return this;
		}
			
		/// <summary>
		/// Player device name
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_deviceName(string value)
		{
			this.request.AddString("deviceName", value);
			return this;
		}
			
		/// <summary>
		/// Gladiator name to display across game
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_customUserName(string value)
		{
			this.request.AddString("customUserName", value);
			return this;
		}
			
		/// <summary>
		/// opponent prestige
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set__a(long value)
		{
			this.request.AddNumber("_a", value);
			return this;
		}
			
		/// <summary>
		/// Custom data for Gladiator Master
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_multiplayerEvents(GSData value)
		{
			this.request.AddObject("multiplayerEvents", value);
			return this;
		}
			
		/// <summary>
		/// pvp league
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_division(long value)
		{
			this.request.AddNumber("division", value);
			return this;
		}
			
		/// <summary>
		/// custom player id provided to clients sent by client in gameData
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_manteinancePlayerId(string value)
		{
			this.request.AddString("manteinancePlayerId", value);
			return this;
		}
			
		/// <summary>
		/// custom player id provided to clients sent by client in gameData
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_deviceId(string value)
		{
			this.request.AddString("deviceId", value);
			return this;
		}
			
		/// <summary>
		/// device id (PC or Mobile, this is UnityEngine.SystemInfo.deviceModel)
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_force(string value)
		{
			this.request.AddString("force", value);
			return this;
		}
			
		/// <summary>
		/// App version of game
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_compatibilityVersion(long value)
		{
			this.request.AddNumber("compatibilityVersion", value);
			return this;
		}
			
		/// <summary>
		/// game data upload id
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_gameDataUploadId(string value)
		{
			this.request.AddString("gameDataUploadId", value);
			return this;
		}
			
		/// <summary>
		/// primal custom device identifier for primal account
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_primalUniqueDeviceIdentifier(string value)
		{
			this.request.AddString("primalUniqueDeviceIdentifier", value);
			return this;
		}
			
		/// <summary>
		/// custom device identifier
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_uniqueDeviceIdentifier(string value)
		{
			this.request.AddString("uniqueDeviceIdentifier", value);
			return this;
		}
			
		/// <summary>
		/// Game version of the game
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_gameVersion(string value)
		{
			this.request.AddString("gameVersion", value);
			return this;
		}
			
		/// <summary>
		/// game data backup upload id
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_gameDataBackupUploadId(string value)
		{
			this.request.AddString("gameDataBackupUploadId", value);
			return this;
		}
			
		/// <summary>
		/// Gladiator Name
		/// </summary>
		public LogChallengeEventRequest_SAVE_USER_INFO Set_gladiatorsName(string value)
		{
			this.request.AddString("gladiatorsName", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends SEND_RECOVERY_SNAPSHOT for the player named by targetPlayerId, with progress figures
	/// taken when the snapshot was sent.
	/// </summary>
	public class LogEventRequest_SEND_RECOVERY_SNAPSHOT : GSTypedRequest<LogEventRequest_SEND_RECOVERY_SNAPSHOT, LogEventResponse>
	{
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SEND_RECOVERY_SNAPSHOT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// target player id
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_targetPlayerId(string value)
		{
			this.request.AddString("targetPlayerId", value);
			return this;
		}
			
		/// <summary>
		/// gameData for rebuilding snapshot
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_gameData(string value)
		{
			// The game data travels as one string value inside the request, not as a nested
			// object.
			this.request.AddString("gameData", value);
			return this;
		}
			
		/// <summary>
		/// city level when snapshot was sent
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_level(long value)
		{
			// Both "level" and "cityLevel" are sent as separate number keys. The summaries
			// describe each as a city level, but the backend reads them independently.
			this.request.AddNumber("level", value);
			return this;
		}
			
		/// <summary>
		/// fame when snapshot was sent
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_fame(long value)
		{
			this.request.AddNumber("fame", value);
			return this;
		}
			
		/// <summary>
		/// prestige when snapshot was sent
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_prestige(long value)
		{
			this.request.AddNumber("prestige", value);
			return this;
		}
			
		/// <summary>
		/// progress when snapshot was sent
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_progress(long value)
		{
			this.request.AddNumber("progress", value);
			return this;
		}
			
		/// <summary>
		/// timestamp when snapshot was sent
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_timestamp(long value)
		{
			// Sent as a long number. The unit is whatever the caller supplies, since this code
			// applies no conversion.
			this.request.AddNumber("timestamp", value);
			return this;
		}
			
		/// <summary>
		/// power when snapshot wad sent
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_power(long value)
		{
			this.request.AddNumber("power", value);
			return this;
		}
			
		/// <summary>
		/// city level
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_cityLevel(long value)
		{
			this.request.AddNumber("cityLevel", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge-scoped form of SEND_RECOVERY_SNAPSHOT, with the same fields.
	/// </summary>
	public class LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT : GSTypedRequest<LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SEND_RECOVERY_SNAPSHOT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// target player id
		/// </summary>
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT Set_targetPlayerId(string value)
		{
			this.request.AddString("targetPlayerId", value);
			return this;
		}
			
		/// <summary>
		/// gameData for rebuilding snapshot
		/// </summary>
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT Set_gameData(string value)
		{
			this.request.AddString("gameData", value);
			return this;
		}
			
		/// <summary>
		/// city level when snapshot was sent
		/// </summary>
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT Set_level(long value)
		{
			this.request.AddNumber("level", value);
			return this;
		}
			
		/// <summary>
		/// fame when snapshot was sent
		/// </summary>
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT Set_fame(long value)
		{
			this.request.AddNumber("fame", value);
			return this;
		}
			
		/// <summary>
		/// prestige when snapshot was sent
		/// </summary>
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT Set_prestige(long value)
		{
			this.request.AddNumber("prestige", value);
			return this;
		}
			
		/// <summary>
		/// progress when snapshot was sent
		/// </summary>
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT Set_progress(long value)
		{
			this.request.AddNumber("progress", value);
			return this;
		}
			
		/// <summary>
		/// timestamp when snapshot was sent
		/// </summary>
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT Set_timestamp(long value)
		{
			this.request.AddNumber("timestamp", value);
			return this;
		}
			
		/// <summary>
		/// power when snapshot wad sent
		/// </summary>
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT Set_power(long value)
		{
			this.request.AddNumber("power", value);
			return this;
		}
			
		/// <summary>
		/// city level
		/// </summary>
		public LogChallengeEventRequest_SEND_RECOVERY_SNAPSHOT Set_cityLevel(long value)
		{
			this.request.AddNumber("cityLevel", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends SET_CLAN_ROLE for one member of the clan given by teamId.
	/// </summary>
	public class LogEventRequest_SET_CLAN_ROLE : GSTypedRequest<LogEventRequest_SET_CLAN_ROLE, LogEventResponse>
	{
		public LogEventRequest_SET_CLAN_ROLE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_CLAN_ROLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// clan id
		/// </summary>
		public LogEventRequest_SET_CLAN_ROLE Set_teamId(string value)
		{
			this.request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// team member
		/// </summary>
		public LogEventRequest_SET_CLAN_ROLE Set_targetPlayerId(string value)
		{
			this.request.AddString("targetPlayerId", value);
			return this;
		}
			
		/// <summary>
		/// Role can be MEMBER,COLEADER,OWNER
		/// </summary>
		public LogEventRequest_SET_CLAN_ROLE Set_role(string value)
		{
			// The role is free text here. The summary lists MEMBER, COLEADER and OWNER, but
			// nothing in this class checks the value.
			this.request.AddString("role", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge-scoped form of SET_CLAN_ROLE.
	/// </summary>
	public class LogChallengeEventRequest_SET_CLAN_ROLE : GSTypedRequest<LogChallengeEventRequest_SET_CLAN_ROLE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_CLAN_ROLE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_CLAN_ROLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_SET_CLAN_ROLE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// clan id
		/// </summary>
		public LogChallengeEventRequest_SET_CLAN_ROLE Set_teamId(string value)
		{
			this.request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// team member
		/// </summary>
		public LogChallengeEventRequest_SET_CLAN_ROLE Set_targetPlayerId(string value)
		{
			this.request.AddString("targetPlayerId", value);
			return this;
		}
			
		/// <summary>
		/// Role can be MEMBER,COLEADER,OWNER
		/// </summary>
		public LogChallengeEventRequest_SET_CLAN_ROLE Set_role(string value)
		{
			this.request.AddString("role", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends SET_CLAN_SCORES, with totals and a mean as whole numbers that the caller computes.
	/// </summary>
	public class LogEventRequest_SET_CLAN_SCORES : GSTypedRequest<LogEventRequest_SET_CLAN_SCORES, LogEventResponse>
	{
		public LogEventRequest_SET_CLAN_SCORES() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_CLAN_SCORES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// total fame
		/// </summary>
		public LogEventRequest_SET_CLAN_SCORES Set_totalFame(long value)
		{
			this.request.AddNumber("totalFame", value);
			return this;
		}
			
		/// <summary>
		/// total power
		/// </summary>
		public LogEventRequest_SET_CLAN_SCORES Set_totalPower(long value)
		{
			this.request.AddNumber("totalPower", value);
			return this;
		}
			
		/// <summary>
		/// mean xp
		/// </summary>
		public LogEventRequest_SET_CLAN_SCORES Set_xp(long value)
		{
			this.request.AddNumber("xp", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge-scoped form of SET_CLAN_SCORES.
	/// </summary>
	public class LogChallengeEventRequest_SET_CLAN_SCORES : GSTypedRequest<LogChallengeEventRequest_SET_CLAN_SCORES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_CLAN_SCORES() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_CLAN_SCORES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_SET_CLAN_SCORES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// total fame
		/// </summary>
		public LogChallengeEventRequest_SET_CLAN_SCORES Set_totalFame(long value)
		{
			this.request.AddNumber("totalFame", value);
			return this;
		}
			
		/// <summary>
		/// total power
		/// </summary>
		public LogChallengeEventRequest_SET_CLAN_SCORES Set_totalPower(long value)
		{
			this.request.AddNumber("totalPower", value);
			return this;
		}
			
		/// <summary>
		/// mean xp
		/// </summary>
		public LogChallengeEventRequest_SET_CLAN_SCORES Set_xp(long value)
		{
			this.request.AddNumber("xp", value);
			return this;
		}
	}
	
	/// <summary>
	/// Uses the same three keys as SET_CLAN_SCORES but a different event key
	/// (SET_CLAN_SCORES_QUARANTINE), so the backend handles it through a separate event. Only the
	/// key string separates the two.
	/// </summary>
	public class LogEventRequest_SET_CLAN_SCORES_QUARANTINE : GSTypedRequest<LogEventRequest_SET_CLAN_SCORES_QUARANTINE, LogEventResponse>
	{
		public LogEventRequest_SET_CLAN_SCORES_QUARANTINE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_CLAN_SCORES_QUARANTINE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// total fame
		/// </summary>
		public LogEventRequest_SET_CLAN_SCORES_QUARANTINE Set_totalFame(long value)
		{
			this.request.AddNumber("totalFame", value);
			return this;
		}
			
		/// <summary>
		/// total power
		/// </summary>
		public LogEventRequest_SET_CLAN_SCORES_QUARANTINE Set_totalPower(long value)
		{
			this.request.AddNumber("totalPower", value);
			return this;
		}
			
		/// <summary>
		/// mean xp
		/// </summary>
		public LogEventRequest_SET_CLAN_SCORES_QUARANTINE Set_xp(long value)
		{
			this.request.AddNumber("xp", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge-scoped form of SET_CLAN_SCORES_QUARANTINE.
	/// </summary>
	public class LogChallengeEventRequest_SET_CLAN_SCORES_QUARANTINE : GSTypedRequest<LogChallengeEventRequest_SET_CLAN_SCORES_QUARANTINE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_CLAN_SCORES_QUARANTINE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_CLAN_SCORES_QUARANTINE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_SET_CLAN_SCORES_QUARANTINE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// total fame
		/// </summary>
		public LogChallengeEventRequest_SET_CLAN_SCORES_QUARANTINE Set_totalFame(long value)
		{
			this.request.AddNumber("totalFame", value);
			return this;
		}
			
		/// <summary>
		/// total power
		/// </summary>
		public LogChallengeEventRequest_SET_CLAN_SCORES_QUARANTINE Set_totalPower(long value)
		{
			this.request.AddNumber("totalPower", value);
			return this;
		}
			
		/// <summary>
		/// mean xp
		/// </summary>
		public LogChallengeEventRequest_SET_CLAN_SCORES_QUARANTINE Set_xp(long value)
		{
			this.request.AddNumber("xp", value);
			return this;
		}
	}
}
