#pragma warning disable 1591

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Api.Messages;

	/// <summary>
	/// Typed builder for the REBUILD_LEADERBOARD event, sent as a challenge event rather than a
	/// plain event. The class is its own first generic argument, so the base class's chained calls
	/// return this type and not a base type.
	/// </summary>
	public class LogChallengeEventRequest_REBUILD_LEADERBOARD : GSTypedRequest<LogChallengeEventRequest_REBUILD_LEADERBOARD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_REBUILD_LEADERBOARD() : 
				base("LogChallengeEventRequest")
		{
			// The event key has to match the key of the event defined on the backend. Changing
			// this string sends the request to a different event handler, or to none.
			request.AddString("eventKey", "REBUILD_LEADERBOARD");
		}
		
		/// <summary>
		/// The response type follows the request name passed to the base constructor. A challenge
		/// request is wrapped as a LogChallengeEventResponse, and the cast to GSData assumes the
		/// SDK hands back a GSData instance.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_REBUILD_LEADERBOARD SetChallengeInstanceId(string challengeInstanceId)
		{
			// The id of the challenge instance this event is logged against. Each setter writes
			// into the same request object and returns this, so several calls can be chained
			// before the request is sent.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// playerShortCode parameter of REBUILD_LEADERBOARD event
		/// </summary>
		public LogChallengeEventRequest_REBUILD_LEADERBOARD Set_shortCode(string value)
		{
			// The key sent is "shortCode", although the summary above calls it playerShortCode.
			// The backend reads the key as it is written on this line.
			request.AddString("shortCode", value);
			return this;
		}
	}

	/// <summary>
	/// Plain LogEventRequest for REGISTER_USER_DEVICE. Unlike the challenge variant that follows,
	/// it carries no challenge instance id.
	/// </summary>
	public class LogEventRequest_REGISTER_USER_DEVICE : GSTypedRequest<LogEventRequest_REGISTER_USER_DEVICE, LogEventResponse>
	{
		public LogEventRequest_REGISTER_USER_DEVICE() : 
				base("LogEventRequest")
		{
			// The base constructor names the request type, and the event key picks the handler
			// within it. Both have to agree with the backend event definition.
			request.AddString("eventKey", "REGISTER_USER_DEVICE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// deviceId parameter of REGISTER_USER_DEVICE event
		/// </summary>
		public LogEventRequest_REGISTER_USER_DEVICE Set_deviceId(string value)
		{
			request.AddString("deviceId", value);
			return this;
		}
	}

	/// <summary>
	/// Challenge variant of REGISTER_USER_DEVICE. It takes the same deviceId parameter but is
	/// logged against a challenge instance.
	/// </summary>
	public class LogChallengeEventRequest_REGISTER_USER_DEVICE : GSTypedRequest<LogChallengeEventRequest_REGISTER_USER_DEVICE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_REGISTER_USER_DEVICE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "REGISTER_USER_DEVICE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_REGISTER_USER_DEVICE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// deviceId parameter of REGISTER_USER_DEVICE event
		/// </summary>
		public LogChallengeEventRequest_REGISTER_USER_DEVICE Set_deviceId(string value)
		{
			request.AddString("deviceId", value);
			return this;
		}
	}

	/// <summary>
	/// REPLACE_BATCH_UPLOAD carries one parameter, batchId, which is sent as text.
	/// </summary>
	public class LogEventRequest_REPLACE_BATCH_UPLOAD : GSTypedRequest<LogEventRequest_REPLACE_BATCH_UPLOAD, LogEventResponse>
	{
		public LogEventRequest_REPLACE_BATCH_UPLOAD() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "REPLACE_BATCH_UPLOAD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// batchId parameter of REPLACE_BATCH_UPLOAD event
		/// </summary>
		public LogEventRequest_REPLACE_BATCH_UPLOAD Set_batchId(string value)
		{
			request.AddString("batchId", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_REPLACE_BATCH_UPLOAD : GSTypedRequest<LogChallengeEventRequest_REPLACE_BATCH_UPLOAD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_REPLACE_BATCH_UPLOAD() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "REPLACE_BATCH_UPLOAD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_REPLACE_BATCH_UPLOAD SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// batchId parameter of REPLACE_BATCH_UPLOAD event
		/// </summary>
		public LogChallengeEventRequest_REPLACE_BATCH_UPLOAD Set_batchId(string value)
		{
			request.AddString("batchId", value);
			return this;
		}
	}

	/// <summary>
	/// REPLACE_PLAYER_FILES takes only the player id of the source. No target player is set on this
	/// request.
	/// </summary>
	public class LogEventRequest_REPLACE_PLAYER_FILES : GSTypedRequest<LogEventRequest_REPLACE_PLAYER_FILES, LogEventResponse>
	{
		public LogEventRequest_REPLACE_PLAYER_FILES() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "REPLACE_PLAYER_FILES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// sourcePlayerId parameter of REPLACE_PLAYER_FILES event
		/// </summary>
		public LogEventRequest_REPLACE_PLAYER_FILES Set_sourcePlayerId(string value)
		{
			request.AddString("sourcePlayerId", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_REPLACE_PLAYER_FILES : GSTypedRequest<LogChallengeEventRequest_REPLACE_PLAYER_FILES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_REPLACE_PLAYER_FILES() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "REPLACE_PLAYER_FILES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_REPLACE_PLAYER_FILES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// sourcePlayerId parameter of REPLACE_PLAYER_FILES event
		/// </summary>
		public LogChallengeEventRequest_REPLACE_PLAYER_FILES Set_sourcePlayerId(string value)
		{
			request.AddString("sourcePlayerId", value);
			return this;
		}
	}

	/// <summary>
	/// Builder for REQUEST_ORBS. It takes a team id, a count, a free-text message and a cooldown.
	/// The numeric values go through AddNumber, and the text values go through AddString.
	/// </summary>
	public class LogEventRequest_REQUEST_ORBS : GSTypedRequest<LogEventRequest_REQUEST_ORBS, LogEventResponse>
	{
		public LogEventRequest_REQUEST_ORBS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "REQUEST_ORBS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// teamId parameter of REQUEST_ORBS event
		/// </summary>
		public LogEventRequest_REQUEST_ORBS Set_teamId(string value)
		{
			request.AddString("teamId", value);
			return this;
		}
		/// <summary>
		/// totalRequested parameter of REQUEST_ORBS event
		/// </summary>
		public LogEventRequest_REQUEST_ORBS Set_totalRequested(long value)
		{
			// The count is sent as a number. No range is checked here, so zero or a negative value
			// is passed on unchanged.
			request.AddNumber("totalRequested", value);
			return this;
		}
		/// <summary>
		/// customMessage parameter of REQUEST_ORBS event
		/// </summary>
		public LogEventRequest_REQUEST_ORBS Set_customMessage(string value)
		{
			// The custom message text is passed through exactly as given, with no length limit
			// applied in this class.
			request.AddString("customMessage", value);
			return this;
		}
		/// <summary>
		/// cooldown parameter of REQUEST_ORBS event
		/// </summary>
		public LogEventRequest_REQUEST_ORBS Set_cooldown(long value)
		{
			// The cooldown is sent as a bare number. This class fixes no unit for it.
			request.AddNumber("cooldown", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_REQUEST_ORBS : GSTypedRequest<LogChallengeEventRequest_REQUEST_ORBS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_REQUEST_ORBS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "REQUEST_ORBS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_REQUEST_ORBS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// teamId parameter of REQUEST_ORBS event
		/// </summary>
		public LogChallengeEventRequest_REQUEST_ORBS Set_teamId(string value)
		{
			request.AddString("teamId", value);
			return this;
		}
		/// <summary>
		/// totalRequested parameter of REQUEST_ORBS event
		/// </summary>
		public LogChallengeEventRequest_REQUEST_ORBS Set_totalRequested(long value)
		{
			request.AddNumber("totalRequested", value);
			return this;
		}
		/// <summary>
		/// customMessage parameter of REQUEST_ORBS event
		/// </summary>
		public LogChallengeEventRequest_REQUEST_ORBS Set_customMessage(string value)
		{
			request.AddString("customMessage", value);
			return this;
		}
		/// <summary>
		/// cooldown parameter of REQUEST_ORBS event
		/// </summary>
		public LogChallengeEventRequest_REQUEST_ORBS Set_cooldown(long value)
		{
			request.AddNumber("cooldown", value);
			return this;
		}
	}

	/// <summary>
	/// RESET_MY_ORB_REQUESTS carries no parameters beyond the event key. It applies to whichever
	/// player the session sends it as.
	/// </summary>
	public class LogEventRequest_RESET_MY_ORB_REQUESTS : GSTypedRequest<LogEventRequest_RESET_MY_ORB_REQUESTS, LogEventResponse>
	{
		public LogEventRequest_RESET_MY_ORB_REQUESTS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "RESET_MY_ORB_REQUESTS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}

	/// <summary>
	/// Challenge variant of the reset. Its only extra parameter is the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_RESET_MY_ORB_REQUESTS : GSTypedRequest<LogChallengeEventRequest_RESET_MY_ORB_REQUESTS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RESET_MY_ORB_REQUESTS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RESET_MY_ORB_REQUESTS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_RESET_MY_ORB_REQUESTS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}

	public class LogEventRequest_RETRIEVE_MATCH_RESULTS : GSTypedRequest<LogEventRequest_RETRIEVE_MATCH_RESULTS, LogEventResponse>
	{
		public LogEventRequest_RETRIEVE_MATCH_RESULTS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "RETRIEVE_MATCH_RESULTS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// deleteResults parameter of RETRIEVE_MATCH_RESULTS event
		/// </summary>
		public LogEventRequest_RETRIEVE_MATCH_RESULTS Set_deleteResults(long value)
		{
			// deleteResults is sent as a number. Its meaning for nonzero values is decided by the
			// backend.
			request.AddNumber("deleteResults", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_RETRIEVE_MATCH_RESULTS : GSTypedRequest<LogChallengeEventRequest_RETRIEVE_MATCH_RESULTS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RETRIEVE_MATCH_RESULTS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RETRIEVE_MATCH_RESULTS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_RETRIEVE_MATCH_RESULTS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// deleteResults parameter of RETRIEVE_MATCH_RESULTS event
		/// </summary>
		public LogChallengeEventRequest_RETRIEVE_MATCH_RESULTS Set_deleteResults(long value)
		{
			request.AddNumber("deleteResults", value);
			return this;
		}
	}

	public class LogEventRequest_RETRIEVE_ONGOING_MATCHES : GSTypedRequest<LogEventRequest_RETRIEVE_ONGOING_MATCHES, LogEventResponse>
	{
		public LogEventRequest_RETRIEVE_ONGOING_MATCHES() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "RETRIEVE_ONGOING_MATCHES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// wantToDeleteResults parameter of RETRIEVE_ONGOING_MATCHES event
		/// </summary>
		public LogEventRequest_RETRIEVE_ONGOING_MATCHES Set_wantToDeleteResults(string value)
		{
			// The similarly named wantToDeleteResults is sent as a string, while deleteResults in
			// RETRIEVE_MATCH_RESULTS is sent as a number. Callers must pass each one in its own
			// type.
			request.AddString("wantToDeleteResults", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_RETRIEVE_ONGOING_MATCHES : GSTypedRequest<LogChallengeEventRequest_RETRIEVE_ONGOING_MATCHES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RETRIEVE_ONGOING_MATCHES() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RETRIEVE_ONGOING_MATCHES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_RETRIEVE_ONGOING_MATCHES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// wantToDeleteResults parameter of RETRIEVE_ONGOING_MATCHES event
		/// </summary>
		public LogChallengeEventRequest_RETRIEVE_ONGOING_MATCHES Set_wantToDeleteResults(string value)
		{
			request.AddString("wantToDeleteResults", value);
			return this;
		}
	}

	public class LogEventRequest_RETRIEVE_USER_NAME : GSTypedRequest<LogEventRequest_RETRIEVE_USER_NAME, LogEventResponse>
	{
		public LogEventRequest_RETRIEVE_USER_NAME() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "RETRIEVE_USER_NAME");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// playerID parameter of RETRIEVE_USER_NAME event
		/// </summary>
		public LogEventRequest_RETRIEVE_USER_NAME Set_playerID(string value)
		{
			// The key is "playerID", with a capital D. Key names are case-sensitive, so a
			// different spelling would be read as a separate parameter.
			request.AddString("playerID", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_RETRIEVE_USER_NAME : GSTypedRequest<LogChallengeEventRequest_RETRIEVE_USER_NAME, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RETRIEVE_USER_NAME() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RETRIEVE_USER_NAME");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_RETRIEVE_USER_NAME SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// playerID parameter of RETRIEVE_USER_NAME event
		/// </summary>
		public LogChallengeEventRequest_RETRIEVE_USER_NAME Set_playerID(string value)
		{
			request.AddString("playerID", value);
			return this;
		}
	}

	/// <summary>
	/// SAVE_COLLECTION_ENTRY sends a collection name together with a structured entry.
	/// </summary>
	public class LogEventRequest_SAVE_COLLECTION_ENTRY : GSTypedRequest<LogEventRequest_SAVE_COLLECTION_ENTRY, LogEventResponse>
	{
		public LogEventRequest_SAVE_COLLECTION_ENTRY() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_COLLECTION_ENTRY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// collectionName parameter of SAVE_COLLECTION_ENTRY event
		/// </summary>
		public LogEventRequest_SAVE_COLLECTION_ENTRY Set_collectionName(string value)
		{
			request.AddString("collectionName", value);
			return this;
		}
		/// <summary>
		/// jsonEntry parameter of SAVE_COLLECTION_ENTRY event
		/// </summary>
		public LogEventRequest_SAVE_COLLECTION_ENTRY Set_jsonEntry(GSData value)
		{
			// jsonEntry is added as a nested object through AddObject, not as a serialized string.
			// Its fields therefore reach the backend as structured data.
			request.AddObject("jsonEntry", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_SAVE_COLLECTION_ENTRY : GSTypedRequest<LogChallengeEventRequest_SAVE_COLLECTION_ENTRY, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SAVE_COLLECTION_ENTRY() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SAVE_COLLECTION_ENTRY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_SAVE_COLLECTION_ENTRY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// collectionName parameter of SAVE_COLLECTION_ENTRY event
		/// </summary>
		public LogChallengeEventRequest_SAVE_COLLECTION_ENTRY Set_collectionName(string value)
		{
			request.AddString("collectionName", value);
			return this;
		}
		/// <summary>
		/// jsonEntry parameter of SAVE_COLLECTION_ENTRY event
		/// </summary>
		public LogChallengeEventRequest_SAVE_COLLECTION_ENTRY Set_jsonEntry(GSData value)
		{
			request.AddObject("jsonEntry", value);
			return this;
		}
	}

	/// <summary>
	/// SAVE_SNAPSHOT sends the serialized game data as text, along with numeric summary values.
	/// </summary>
	public class LogEventRequest_SAVE_SNAPSHOT : GSTypedRequest<LogEventRequest_SAVE_SNAPSHOT, LogEventResponse>
	{
		public LogEventRequest_SAVE_SNAPSHOT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_SNAPSHOT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// gameData parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_gameData(string value)
		{
			// gameData travels as one string inside the request.
			request.AddString("gameData", value);
			return this;
		}
		/// <summary>
		/// level parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_level(long value)
		{
			request.AddNumber("level", value);
			return this;
		}
		/// <summary>
		/// fame parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_fame(long value)
		{
			request.AddNumber("fame", value);
			return this;
		}
		/// <summary>
		/// prestige parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_prestige(long value)
		{
			request.AddNumber("prestige", value);
			return this;
		}
		/// <summary>
		/// power parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_power(long value)
		{
			request.AddNumber("power", value);
			return this;
		}
		/// <summary>
		/// progress parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_progress(long value)
		{
			request.AddNumber("progress", value);
			return this;
		}
		/// <summary>
		/// fileSize parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_fileSize(long value)
		{
			// fileSize is sent as given. It is not computed from gameData here, so the caller has
			// to keep the two consistent.
			request.AddNumber("fileSize", value);
			return this;
		}
		/// <summary>
		/// cityLevel parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_cityLevel(long value)
		{
			// cityLevel is a number here. In SAVE_MATCH_RESULT the city level values are sent as
			// strings.
			request.AddNumber("cityLevel", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_SAVE_SNAPSHOT : GSTypedRequest<LogChallengeEventRequest_SAVE_SNAPSHOT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SAVE_SNAPSHOT() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SAVE_SNAPSHOT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_SAVE_SNAPSHOT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// gameData parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogChallengeEventRequest_SAVE_SNAPSHOT Set_gameData(string value)
		{
			request.AddString("gameData", value);
			return this;
		}
		/// <summary>
		/// level parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogChallengeEventRequest_SAVE_SNAPSHOT Set_level(long value)
		{
			request.AddNumber("level", value);
			return this;
		}
		/// <summary>
		/// fame parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogChallengeEventRequest_SAVE_SNAPSHOT Set_fame(long value)
		{
			request.AddNumber("fame", value);
			return this;
		}
		/// <summary>
		/// prestige parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogChallengeEventRequest_SAVE_SNAPSHOT Set_prestige(long value)
		{
			request.AddNumber("prestige", value);
			return this;
		}
		/// <summary>
		/// power parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogChallengeEventRequest_SAVE_SNAPSHOT Set_power(long value)
		{
			request.AddNumber("power", value);
			return this;
		}
		/// <summary>
		/// progress parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogChallengeEventRequest_SAVE_SNAPSHOT Set_progress(long value)
		{
			request.AddNumber("progress", value);
			return this;
		}
		/// <summary>
		/// fileSize parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogChallengeEventRequest_SAVE_SNAPSHOT Set_fileSize(long value)
		{
			request.AddNumber("fileSize", value);
			return this;
		}
		/// <summary>
		/// cityLevel parameter of SAVE_SNAPSHOT event
		/// </summary>
		public LogChallengeEventRequest_SAVE_SNAPSHOT Set_cityLevel(long value)
		{
			request.AddNumber("cityLevel", value);
			return this;
		}
	}

	/// <summary>
	/// SAVE_MATCH_RESULT mostly sends values as strings, even those that look numeric, such as city
	/// level, fame and total power. The parameters that go through AddNumber are rewardClaimed,
	/// compatibilityVersion, the two PlayerPower values, the two CombatPowerMean values and
	/// attackerFameDiff.
	/// </summary>
	public class LogEventRequest_SAVE_MATCH_RESULT : GSTypedRequest<LogEventRequest_SAVE_MATCH_RESULT, LogEventResponse>
	{
		public LogEventRequest_SAVE_MATCH_RESULT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_MATCH_RESULT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// attackerName parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerName(string value)
		{
			request.AddString("attackerName", value);
			return this;
		}
		/// <summary>
		/// defenderName parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderName(string value)
		{
			request.AddString("defenderName", value);
			return this;
		}
		/// <summary>
		/// attackerCityLevel parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerCityLevel(string value)
		{
			request.AddString("attackerCityLevel", value);
			return this;
		}
		/// <summary>
		/// defenderCityLevel parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderCityLevel(string value)
		{
			request.AddString("defenderCityLevel", value);
			return this;
		}
		/// <summary>
		/// attackerMetalevel parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerMetalevel(string value)
		{
			request.AddString("attackerMetalevel", value);
			return this;
		}
		/// <summary>
		/// defenderMetalevel parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderMetalevel(string value)
		{
			request.AddString("defenderMetalevel", value);
			return this;
		}
		/// <summary>
		/// Fame before match
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerFame(string value)
		{
			// This fame value is the value before the match. The change from the match is sent
			// separately through attackerFameDiff.
			request.AddString("attackerFame", value);
			return this;
		}
		/// <summary>
		/// Fame before match
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderFame(string value)
		{
			request.AddString("defenderFame", value);
			return this;
		}
		/// <summary>
		/// attackerTotalPower parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerTotalPower(string value)
		{
			request.AddString("attackerTotalPower", value);
			return this;
		}
		/// <summary>
		/// defenderTotalPower parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderTotalPower(string value)
		{
			request.AddString("defenderTotalPower", value);
			return this;
		}
		/// <summary>
		/// attackerRemainingLifePercentage parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerRemainingLifePercentage(string value)
		{
			// The remaining life percentage is sent as text. No range is enforced in this class.
			request.AddString("attackerRemainingLifePercentage", value);
			return this;
		}
		/// <summary>
		/// defenderRemainingLifePercentage parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderRemainingLifePercentage(string value)
		{
			request.AddString("defenderRemainingLifePercentage", value);
			return this;
		}
		/// <summary>
		/// attackerId parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerId(string value)
		{
			request.AddString("attackerId", value);
			return this;
		}
		/// <summary>
		/// defenderId parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderId(string value)
		{
			request.AddString("defenderId", value);
			return this;
		}
		/// <summary>
		/// Reward claimed parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_rewardClaimed(long value)
		{
			// rewardClaimed is numeric, while revengeTaken below is sent as a string.
			request.AddNumber("rewardClaimed", value);
			return this;
		}
		/// <summary>
		/// revengeTaken parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_revengeTaken(string value)
		{
			request.AddString("revengeTaken", value);
			return this;
		}
		/// <summary>
		/// uploadId parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_uploadId(string value)
		{
			request.AddString("uploadId", value);
			return this;
		}
		/// <summary>
		/// eventId parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_eventId(string value)
		{
			request.AddString("eventId", value);
			return this;
		}
		/// <summary>
		/// attackerId or defenderId parameter of SAVE_MATCH_RESULT event
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_winnerId(string value)
		{
			// Per its summary, winnerId holds the same value as either attackerId or defenderId.
			// This class does not check that it matches one of them.
			request.AddString("winnerId", value);
			return this;
		}
		/// <summary>
		/// Player's ongoing match GS data entry id
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_ongoingMatchId(string value)
		{
			// Links this result to the player's ongoing match entry on the backend.
			request.AddString("ongoingMatchId", value);
			return this;
		}
		/// <summary>
		/// Game version for logging
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_gameVersion(string value)
		{
			request.AddString("gameVersion", value);
			return this;
		}
		/// <summary>
		/// Compatibility version for logging
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_compatibilityVersion(long value)
		{
			// compatibilityVersion is a number, while gameVersion above is a string.
			request.AddNumber("compatibilityVersion", value);
			return this;
		}
		/// <summary>
		/// Shield time multiplier for testing purposes.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_shieldTimeMultiplier(string value)
		{
			// The shield time multiplier is sent as text and is not parsed here.
			request.AddString("shieldTimeMultiplier", value);
			return this;
		}
		/// <summary>
		/// ID of the GS data document that contains the attacker & defender snapshot
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_matchSnapshotId(string value)
		{
			// Refers to the backend document that holds both snapshots for this match.
			request.AddString("matchSnapshotId", value);
			return this;
		}
		/// <summary>
		/// Difficulty of the match
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_matchDifficulty(string value)
		{
			request.AddString("matchDifficulty", value);
			return this;
		}
		/// <summary>
		/// Combat Power total of Attacker as per at the end of the Battle
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerPlayerPower(long value)
		{
			request.AddNumber("attackerPlayerPower", value);
			return this;
		}
		/// <summary>
		/// Combat Power total of Defender as per at the end of the Battle
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderPlayerPower(long value)
		{
			request.AddNumber("defenderPlayerPower", value);
			return this;
		}
		/// <summary>
		/// Attacker's mean combat power
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerCombatPowerMean(long value)
		{
			request.AddNumber("attackerCombatPowerMean", value);
			return this;
		}
		/// <summary>
		/// Defender's mean combat power
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderCombatPowerMean(long value)
		{
			request.AddNumber("defenderCombatPowerMean", value);
			return this;
		}
		/// <summary>
		/// Attacker's Fame Difference at the end of the match (+fame / -fame)
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerFameDiff(long value)
		{
			// A signed value, such as +25 for a gain or -25 for a loss. Unlike the fame values
			// above, it is sent as a number.
			request.AddNumber("attackerFameDiff", value);
			return this;
		}
	}
}
