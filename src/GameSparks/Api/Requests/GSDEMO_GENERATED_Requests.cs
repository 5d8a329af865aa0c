/*
 * Typed request builders for server-side events. Each class picks a request type through its base
 * constructor, either LogEventRequest or LogChallengeEventRequest, and writes a fixed eventKey
 * into the inherited request data to name the event. The Set_ methods then add named string or
 * numeric fields to that same data and return the instance, so calls chain into one expression
 * before the request is sent. BuildResponse, which overrides a base-class hook, wraps the raw
 * GSObject reply as GSData in the response type that matches the request type. The challenge
 * variants differ from their plain twins only by SetChallengeInstanceId, which adds the challenge
 * instance id alongside the event's own fields.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// Sends DELETE_LEADERBOARD_ENTRY as a plain LogEventRequest. The class names itself as the
	/// first type argument of GSTypedRequest and names LogEventResponse as the second, which is the
	/// type BuildResponse below returns.
	/// </summary>
	public class LogEventRequest_DELETE_LEADERBOARD_ENTRY : GSTypedRequest<LogEventRequest_DELETE_LEADERBOARD_ENTRY,LogEventResponse>
	{
		/// <summary>
		/// The string passed to base selects the server request type, and the eventKey written next
		/// chooses which event that request triggers. Changing either one sends a different request
		/// or a different event. Fields whose setters are never called are not added by this class,
		/// so only eventKey is guaranteed to be present.
		/// </summary>
		public LogEventRequest_DELETE_LEADERBOARD_ENTRY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_LEADERBOARD_ENTRY");
		}
		/// <summary>
		/// Takes the raw reply object and casts it to GSData to build a LogEventResponse. The
		/// request type chosen in the constructor and the response type built here have to stay
		/// paired: plain events with LogEventResponse, challenge events with
		/// LogChallengeEventResponse.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds leaderboardId as a string field and returns this same instance, so setters can be
		/// chained, for example new
		/// LogEventRequest_DELETE_LEADERBOARD_ENTRY().Set_leaderboardId(a).Set_targetPlayerId(b).
		/// The order of the setter calls does not matter, because each one writes its own key.
		/// </summary>
		public LogEventRequest_DELETE_LEADERBOARD_ENTRY Set_leaderboardId( string value )
		{
			request.AddString("leaderboardId", value);
			return this;
		}
		
		public LogEventRequest_DELETE_LEADERBOARD_ENTRY Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Uses the same event key as the class above but goes through LogChallengeEventRequest. Its
	/// reply is therefore a LogChallengeEventResponse, and a challenge instance id can be attached
	/// to it.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_LEADERBOARD_ENTRY : GSTypedRequest<LogChallengeEventRequest_DELETE_LEADERBOARD_ENTRY,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_LEADERBOARD_ENTRY() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_LEADERBOARD_ENTRY");
		}
		/// <summary>
		/// Same wrapping as the plain variant, except the GSData goes into a
		/// LogChallengeEventResponse to match the base request type passed to the constructor.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds challengeInstanceId to the request data and returns this for chaining. It is the
		/// one setter this challenge variant has beyond the plain event's fields, and every
		/// challenge class here defines it the same way.
		/// </summary>
		public LogChallengeEventRequest_DELETE_LEADERBOARD_ENTRY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DELETE_LEADERBOARD_ENTRY Set_leaderboardId( string value )
		{
			request.AddString("leaderboardId", value);
			return this;
		}
		
		public LogChallengeEventRequest_DELETE_LEADERBOARD_ENTRY Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Builds the DELETE_MATCH_RESULTS event, which carries two numeric fields, entryCount and
	/// expiryDays, plus one string field, collectionName.
	/// </summary>
	public class LogEventRequest_DELETE_MATCH_RESULTS : GSTypedRequest<LogEventRequest_DELETE_MATCH_RESULTS,LogEventResponse>
	{
		public LogEventRequest_DELETE_MATCH_RESULTS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_MATCH_RESULTS");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Stores the long through AddNumber, so entryCount reaches the request data as a number
		/// rather than as text. Nothing here checks its range, so zero or negative values pass
		/// through unchanged.
		/// </summary>
		public LogEventRequest_DELETE_MATCH_RESULTS Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
		
		public LogEventRequest_DELETE_MATCH_RESULTS Set_expiryDays( long value )
		{
			request.AddNumber("expiryDays", value);
			return this;
		}
		
		/// <summary>
		/// collectionName is forwarded exactly as given; this builder does not validate it or check
		/// it for null.
		/// </summary>
		public LogEventRequest_DELETE_MATCH_RESULTS Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DELETE_MATCH_RESULTS, with the same three fields plus the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_MATCH_RESULTS : GSTypedRequest<LogChallengeEventRequest_DELETE_MATCH_RESULTS,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_MATCH_RESULTS() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_MATCH_RESULTS");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELETE_MATCH_RESULTS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DELETE_MATCH_RESULTS Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
		
		public LogChallengeEventRequest_DELETE_MATCH_RESULTS Set_expiryDays( long value )
		{
			request.AddNumber("expiryDays", value);
			return this;
		}
		
		public LogChallengeEventRequest_DELETE_MATCH_RESULTS Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DELETE_OLD_MATCH_RESULTS_FILES has no setters of its own, so the constructor alone produces
	/// the complete payload: the request type and its eventKey.
	/// </summary>
	public class LogEventRequest_DELETE_OLD_MATCH_RESULTS_FILES : GSTypedRequest<LogEventRequest_DELETE_OLD_MATCH_RESULTS_FILES,LogEventResponse>
	{
		public LogEventRequest_DELETE_OLD_MATCH_RESULTS_FILES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_OLD_MATCH_RESULTS_FILES");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge form of the field-less event above; its only optional field is the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_OLD_MATCH_RESULTS_FILES : GSTypedRequest<LogChallengeEventRequest_DELETE_OLD_MATCH_RESULTS_FILES,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_OLD_MATCH_RESULTS_FILES() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_OLD_MATCH_RESULTS_FILES");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELETE_OLD_MATCH_RESULTS_FILES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
	
	/// <summary>
	/// DELETE_OLD_MESSAGES carries two separate numeric day counts, expiryDays and consumedDays,
	/// plus a string typeFilter.
	/// </summary>
	public class LogEventRequest_DELETE_OLD_MESSAGES : GSTypedRequest<LogEventRequest_DELETE_OLD_MESSAGES,LogEventResponse>
	{
		public LogEventRequest_DELETE_OLD_MESSAGES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_OLD_MESSAGES");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Like the other numeric setters, this takes a long and forwards it through AddNumber
		/// without any bounds check or unit conversion.
		/// </summary>
		public LogEventRequest_DELETE_OLD_MESSAGES Set_expiryDays( long value )
		{
			request.AddNumber("expiryDays", value);
			return this;
		}
		
		/// <summary>
		/// consumedDays is a field separate from expiryDays; this builder does not relate or
		/// compare the two values.
		/// </summary>
		public LogEventRequest_DELETE_OLD_MESSAGES Set_consumedDays( long value )
		{
			request.AddNumber("consumedDays", value);
			return this;
		}
		
		/// <summary>
		/// typeFilter is sent as a single string and is not parsed or split here.
		/// </summary>
		public LogEventRequest_DELETE_OLD_MESSAGES Set_typeFilter( string value )
		{
			request.AddString("typeFilter", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DELETE_OLD_MESSAGES with the same three fields.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_OLD_MESSAGES : GSTypedRequest<LogChallengeEventRequest_DELETE_OLD_MESSAGES,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_OLD_MESSAGES() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_OLD_MESSAGES");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELETE_OLD_MESSAGES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DELETE_OLD_MESSAGES Set_expiryDays( long value )
		{
			request.AddNumber("expiryDays", value);
			return this;
		}
		
		public LogChallengeEventRequest_DELETE_OLD_MESSAGES Set_consumedDays( long value )
		{
			request.AddNumber("consumedDays", value);
			return this;
		}
		
		public LogChallengeEventRequest_DELETE_OLD_MESSAGES Set_typeFilter( string value )
		{
			request.AddString("typeFilter", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DELETE_ORB_REQUEST identifies its target with two string ids, teamId and messageId.
	/// </summary>
	public class LogEventRequest_DELETE_ORB_REQUEST : GSTypedRequest<LogEventRequest_DELETE_ORB_REQUEST,LogEventResponse>
	{
		public LogEventRequest_DELETE_ORB_REQUEST() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_ORB_REQUEST");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// The key here is teamId with a lower-case t. The team-info events use TeamId, and since
		/// keys are sent exactly as written, the two are distinct field names.
		/// </summary>
		public LogEventRequest_DELETE_ORB_REQUEST Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		
		public LogEventRequest_DELETE_ORB_REQUEST Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DELETE_ORB_REQUEST, with the same teamId and messageId keys.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_ORB_REQUEST : GSTypedRequest<LogChallengeEventRequest_DELETE_ORB_REQUEST,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_ORB_REQUEST() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_ORB_REQUEST");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELETE_ORB_REQUEST SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DELETE_ORB_REQUEST Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		
		public LogChallengeEventRequest_DELETE_ORB_REQUEST Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DELETE_ORPHAN_FILES is another field-less event; only the eventKey set in the constructor is
	/// sent.
	/// </summary>
	public class LogEventRequest_DELETE_ORPHAN_FILES : GSTypedRequest<LogEventRequest_DELETE_ORPHAN_FILES,LogEventResponse>
	{
		public LogEventRequest_DELETE_ORPHAN_FILES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_ORPHAN_FILES");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge form of DELETE_ORPHAN_FILES; apart from eventKey, it can carry only the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_ORPHAN_FILES : GSTypedRequest<LogChallengeEventRequest_DELETE_ORPHAN_FILES,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_ORPHAN_FILES() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_ORPHAN_FILES");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELETE_ORPHAN_FILES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
	
	/// <summary>
	/// DELETE_REDIS_KEY carries a single string field whose name is the literal key.
	/// </summary>
	public class LogEventRequest_DELETE_REDIS_KEY : GSTypedRequest<LogEventRequest_DELETE_REDIS_KEY,LogEventResponse>
	{
		public LogEventRequest_DELETE_REDIS_KEY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_REDIS_KEY");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// The value is forwarded unmodified; no escaping or formatting is applied before it goes
		/// into the request data.
		/// </summary>
		public LogEventRequest_DELETE_REDIS_KEY Set_key( string value )
		{
			request.AddString("key", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DELETE_REDIS_KEY, using the same key field.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_REDIS_KEY : GSTypedRequest<LogChallengeEventRequest_DELETE_REDIS_KEY,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_REDIS_KEY() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_REDIS_KEY");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELETE_REDIS_KEY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DELETE_REDIS_KEY Set_key( string value )
		{
			request.AddString("key", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DELETE_TEAM_INFO carries one string field, spelled TeamId.
	/// </summary>
	public class LogEventRequest_DELETE_TEAM_INFO : GSTypedRequest<LogEventRequest_DELETE_TEAM_INFO,LogEventResponse>
	{
		public LogEventRequest_DELETE_TEAM_INFO() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_TEAM_INFO");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// This field is TeamId with a capital T, unlike the teamId key used by DELETE_ORB_REQUEST
		/// and DONATE_ORBS. Renaming either spelling changes which field the receiving side finds.
		/// </summary>
		public LogEventRequest_DELETE_TEAM_INFO Set_TeamId( string value )
		{
			request.AddString("TeamId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DELETE_TEAM_INFO, which keeps the capitalised TeamId key.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_TEAM_INFO : GSTypedRequest<LogChallengeEventRequest_DELETE_TEAM_INFO,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_TEAM_INFO() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_TEAM_INFO");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELETE_TEAM_INFO SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DELETE_TEAM_INFO Set_TeamId( string value )
		{
			request.AddString("TeamId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DELETE_UPLOAD carries a single string field, uploadId.
	/// </summary>
	public class LogEventRequest_DELETE_UPLOAD : GSTypedRequest<LogEventRequest_DELETE_UPLOAD,LogEventResponse>
	{
		public LogEventRequest_DELETE_UPLOAD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_UPLOAD");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_DELETE_UPLOAD Set_uploadId( string value )
		{
			request.AddString("uploadId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DELETE_UPLOAD.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_UPLOAD : GSTypedRequest<LogChallengeEventRequest_DELETE_UPLOAD,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_UPLOAD() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_UPLOAD");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELETE_UPLOAD SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DELETE_UPLOAD Set_uploadId( string value )
		{
			request.AddString("uploadId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DELETE_USER_INFO carries a numeric areYouSure field and a string targetPlayerId.
	/// </summary>
	public class LogEventRequest_DELETE_USER_INFO : GSTypedRequest<LogEventRequest_DELETE_USER_INFO,LogEventResponse>
	{
		public LogEventRequest_DELETE_USER_INFO() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_USER_INFO");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// areYouSure is sent as a number built from a long, not as a boolean, so callers pass a
		/// numeric value. Nothing here limits which values are accepted.
		/// </summary>
		public LogEventRequest_DELETE_USER_INFO Set_areYouSure( long value )
		{
			request.AddNumber("areYouSure", value);
			return this;
		}
		
		public LogEventRequest_DELETE_USER_INFO Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DELETE_USER_INFO, with the same numeric and string fields.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_USER_INFO : GSTypedRequest<LogChallengeEventRequest_DELETE_USER_INFO,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_USER_INFO() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELETE_USER_INFO");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELETE_USER_INFO SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DELETE_USER_INFO Set_areYouSure( long value )
		{
			request.AddNumber("areYouSure", value);
			return this;
		}
		
		public LogChallengeEventRequest_DELETE_USER_INFO Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DELIVER_DIRECT_MESSAGE carries a recipients string, the message text and a numeric delay.
	/// </summary>
	public class LogEventRequest_DELIVER_DIRECT_MESSAGE : GSTypedRequest<LogEventRequest_DELIVER_DIRECT_MESSAGE,LogEventResponse>
	{
		public LogEventRequest_DELIVER_DIRECT_MESSAGE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELIVER_DIRECT_MESSAGE");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// playerIDs is one string, not a collection. No joining or splitting happens here, so the
		/// value goes out exactly as the caller formatted it.
		/// </summary>
		public LogEventRequest_DELIVER_DIRECT_MESSAGE Set_playerIDs( string value )
		{
			request.AddString("playerIDs", value);
			return this;
		}
		
		public LogEventRequest_DELIVER_DIRECT_MESSAGE Set_messageText( string value )
		{
			request.AddString("messageText", value);
			return this;
		}
		
		/// <summary>
		/// delaySeconds is numeric; its unit comes only from the field name, and this setter does
		/// no conversion.
		/// </summary>
		public LogEventRequest_DELIVER_DIRECT_MESSAGE Set_delaySeconds( long value )
		{
			request.AddNumber("delaySeconds", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DELIVER_DIRECT_MESSAGE, with the same three fields.
	/// </summary>
	public class LogChallengeEventRequest_DELIVER_DIRECT_MESSAGE : GSTypedRequest<LogChallengeEventRequest_DELIVER_DIRECT_MESSAGE,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELIVER_DIRECT_MESSAGE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DELIVER_DIRECT_MESSAGE");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DELIVER_DIRECT_MESSAGE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DELIVER_DIRECT_MESSAGE Set_playerIDs( string value )
		{
			request.AddString("playerIDs", value);
			return this;
		}
		
		public LogChallengeEventRequest_DELIVER_DIRECT_MESSAGE Set_messageText( string value )
		{
			request.AddString("messageText", value);
			return this;
		}
		
		public LogChallengeEventRequest_DELIVER_DIRECT_MESSAGE Set_delaySeconds( long value )
		{
			request.AddNumber("delaySeconds", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DEVICE_LOG carries two string fields, message and level.
	/// </summary>
	public class LogEventRequest_DEVICE_LOG : GSTypedRequest<LogEventRequest_DEVICE_LOG,LogEventResponse>
	{
		public LogEventRequest_DEVICE_LOG() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DEVICE_LOG");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_DEVICE_LOG Set_message( string value )
		{
			request.AddString("message", value);
			return this;
		}
		
		/// <summary>
		/// level is a free-form string; this builder does not enforce any set of allowed values.
		/// </summary>
		public LogEventRequest_DEVICE_LOG Set_level( string value )
		{
			request.AddString("level", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DEVICE_LOG.
	/// </summary>
	public class LogChallengeEventRequest_DEVICE_LOG : GSTypedRequest<LogChallengeEventRequest_DEVICE_LOG,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEVICE_LOG() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEVICE_LOG");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DEVICE_LOG SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DEVICE_LOG Set_message( string value )
		{
			request.AddString("message", value);
			return this;
		}
		
		public LogChallengeEventRequest_DEVICE_LOG Set_level( string value )
		{
			request.AddString("level", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DONATE_ORBS has the most fields of any event in this set: four strings (teamId,
	/// targetPlayerId, orbColor and messageId) and two numbers (orbsDonated and maxDonations).
	/// </summary>
	public class LogEventRequest_DONATE_ORBS : GSTypedRequest<LogEventRequest_DONATE_ORBS,LogEventResponse>
	{
		public LogEventRequest_DONATE_ORBS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DONATE_ORBS");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_DONATE_ORBS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		
		public LogEventRequest_DONATE_ORBS Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		
		/// <summary>
		/// orbColor is sent as a plain string and is not checked against any list of colours here.
		/// </summary>
		public LogEventRequest_DONATE_ORBS Set_orbColor( string value )
		{
			request.AddString("orbColor", value);
			return this;
		}
		
		/// <summary>
		/// orbsDonated and maxDonations are separate numeric fields. The builder neither compares
		/// them nor requires one to be set when the other is.
		/// </summary>
		public LogEventRequest_DONATE_ORBS Set_orbsDonated( long value )
		{
			request.AddNumber("orbsDonated", value);
			return this;
		}
		
		/// <summary>
		/// Uses the same lower-case messageId key as DELETE_ORB_REQUEST.
		/// </summary>
		public LogEventRequest_DONATE_ORBS Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
		
		public LogEventRequest_DONATE_ORBS Set_maxDonations( long value )
		{
			request.AddNumber("maxDonations", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of DONATE_ORBS, with all six fields plus the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_DONATE_ORBS : GSTypedRequest<LogChallengeEventRequest_DONATE_ORBS,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DONATE_ORBS() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DONATE_ORBS");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DONATE_ORBS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_DONATE_ORBS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		
		public LogChallengeEventRequest_DONATE_ORBS Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		
		public LogChallengeEventRequest_DONATE_ORBS Set_orbColor( string value )
		{
			request.AddString("orbColor", value);
			return this;
		}
		
		public LogChallengeEventRequest_DONATE_ORBS Set_orbsDonated( long value )
		{
			request.AddNumber("orbsDonated", value);
			return this;
		}
		
		public LogChallengeEventRequest_DONATE_ORBS Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
		
		public LogChallengeEventRequest_DONATE_ORBS Set_maxDonations( long value )
		{
			request.AddNumber("maxDonations", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// DOWNLOAD_LOCALIZATION_DELTA is field-less; the constructor supplies everything this plain
	/// variant sends.
	/// </summary>
	public class LogEventRequest_DOWNLOAD_LOCALIZATION_DELTA : GSTypedRequest<LogEventRequest_DOWNLOAD_LOCALIZATION_DELTA,LogEventResponse>
	{
		public LogEventRequest_DOWNLOAD_LOCALIZATION_DELTA() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DOWNLOAD_LOCALIZATION_DELTA");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge form of DOWNLOAD_LOCALIZATION_DELTA; its only optional field is the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_DOWNLOAD_LOCALIZATION_DELTA : GSTypedRequest<LogChallengeEventRequest_DOWNLOAD_LOCALIZATION_DELTA,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DOWNLOAD_LOCALIZATION_DELTA() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DOWNLOAD_LOCALIZATION_DELTA");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_DOWNLOAD_LOCALIZATION_DELTA SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
	
	/// <summary>
	/// END_LEADERBOARD_SEASON takes two options, force and clearLeaderboards. Both are numeric
	/// fields built from longs rather than booleans.
	/// </summary>
	public class LogEventRequest_END_LEADERBOARD_SEASON : GSTypedRequest<LogEventRequest_END_LEADERBOARD_SEASON,LogEventResponse>
	{
		public LogEventRequest_END_LEADERBOARD_SEASON() : base("LogEventRequest")
		{
			request.AddString("eventKey", "END_LEADERBOARD_SEASON");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// force goes through AddNumber, so a caller wanting an on or off setting passes a number;
		/// no mapping to true or false happens here.
		/// </summary>
		public LogEventRequest_END_LEADERBOARD_SEASON Set_force( long value )
		{
			request.AddNumber("force", value);
			return this;
		}
		
		public LogEventRequest_END_LEADERBOARD_SEASON Set_clearLeaderboards( long value )
		{
			request.AddNumber("clearLeaderboards", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// Challenge form of END_LEADERBOARD_SEASON, with the same two numeric options.
	/// </summary>
	public class LogChallengeEventRequest_END_LEADERBOARD_SEASON : GSTypedRequest<LogChallengeEventRequest_END_LEADERBOARD_SEASON,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_END_LEADERBOARD_SEASON() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "END_LEADERBOARD_SEASON");
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_END_LEADERBOARD_SEASON SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_END_LEADERBOARD_SEASON Set_force( long value )
		{
			request.AddNumber("force", value);
			return this;
		}
		
		public LogChallengeEventRequest_END_LEADERBOARD_SEASON Set_clearLeaderboards( long value )
		{
			request.AddNumber("clearLeaderboards", value);
			return this;
		}
		
	}
	
	/// <summary>
	/// FILL_LEADERBOARD is a field-less LogEventRequest, so the constructor supplies the whole
	/// payload.
	/// </summary>
	public class LogEventRequest_FILL_LEADERBOARD : GSTypedRequest<LogEventRequest_FILL_LEADERBOARD,LogEventResponse>
	{
		public LogEventRequest_FILL_LEADERBOARD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "FILL_LEADERBOARD");
		}
		/// <summary>
		/// Wraps the reply as a LogEventResponse, the same way as every other plain event in this
		/// set.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			 return new LogEventResponse((GSData)response);
		}
	}
}
