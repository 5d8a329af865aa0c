/*
 * Builds typed requests for a fixed set of server events and for one leaderboard, each ready to
 * fill before use. Each class hands a request type name to its GSTypedRequest base, and its
 * constructor then writes a fixed eventKey or leaderboardShortCode into the inherited request
 * object before any setter can run. Setters each add one named field to that same object and
 * return the instance, so calls chain in any order after construction. BuildResponse is the
 * override hook that wraps a raw GSObject reply in the response type named as the second generic
 * argument. Log events come in pairs: the LogChallengeEventRequest twin of each event also offers
 * SetChallengeInstanceId.
 */
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// The first generic argument is the class itself and the second is the response type that
	/// BuildResponse must return, so the two must be changed together.
	/// </summary>
	public class LogChallengeEventRequest_SHOW_EVENT_SCORE_LB : GSTypedRequest<LogChallengeEventRequest_SHOW_EVENT_SCORE_LB, LogChallengeEventResponse>
	{
		/// <summary>
		/// The string given to base names the request type; the eventKey written in the body then
		/// selects which event of that type the request carries.
		/// </summary>
		public LogChallengeEventRequest_SHOW_EVENT_SCORE_LB() : 
				base("LogChallengeEventRequest")
		{
			// Written in the constructor, so every instance already carries its eventKey even when
			// no setter is ever called.
			request.AddString("eventKey", "SHOW_EVENT_SCORE_LB");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			// The raw reply is cast to GSData before being wrapped, because
			// LogChallengeEventResponse is built from GSData here rather than from the GSObject
			// itself.
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_SHOW_EVENT_SCORE_LB SetChallengeInstanceId(string challengeInstanceId) {
			// Stored as a string field on the shared request object; returning this allows
			// chaining, e.g. new
			// LogChallengeEventRequest_SHOW_EVENT_SCORE_LB().SetChallengeInstanceId(id).Set_SCORE1(1500).
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_SHOW_EVENT_SCORE_LB Set_SCORE1(long value) {
			// Written through AddNumber with a long, so a score such as 1500 is stored as a number
			// and not as the text "1500".
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_SHOW_EVENT_SCORE_LB Set_SCORE2(long value) {
			// Independent of SCORE1: each key is written only by its own setter, so a request may
			// carry either, both or neither.
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// This event has no parameters of its own, so the eventKey set in the constructor is the whole
	/// request body.
	/// </summary>
	public class LogEventRequest_STOP_SEASON_CALENDAR : GSTypedRequest<LogEventRequest_STOP_SEASON_CALENDAR, LogEventResponse>
	{
		public LogEventRequest_STOP_SEASON_CALENDAR() : 
				base("LogEventRequest")
		{
			// The event key string is the only thing that tells this request apart from the other
			// LogEventRequest classes, which share the same base request type.
			request.AddString("eventKey", "STOP_SEASON_CALENDAR");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			// Plain log requests wrap the reply in LogEventResponse; the challenge twin of each
			// event uses LogChallengeEventResponse instead.
			return new LogEventResponse((GSData)response);
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_STOP_SEASON_CALENDAR: same eventKey, but a different base
	/// request type, a different response type and an extra challenge id setter.
	/// </summary>
	public class LogChallengeEventRequest_STOP_SEASON_CALENDAR : GSTypedRequest<LogChallengeEventRequest_STOP_SEASON_CALENDAR, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_STOP_SEASON_CALENDAR() : 
				base("LogChallengeEventRequest")
		{
			// Must stay identical to the eventKey of the plain twin if both are meant to raise the
			// same event.
			request.AddString("eventKey", "STOP_SEASON_CALENDAR");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			// Same cast to GSData as the other challenge log requests before wrapping.
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_STOP_SEASON_CALENDAR SetChallengeInstanceId(string challengeInstanceId) {
			// The only setter here, so a caller who wants to name a challenge instance has to call
			// it after construction.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for the SUBTRACT_SHIELD event with two optional string fields, both added to the
	/// same request object as the eventKey.
	/// </summary>
	public class LogEventRequest_SUBTRACT_SHIELD : GSTypedRequest<LogEventRequest_SUBTRACT_SHIELD, LogEventResponse>
	{
		public LogEventRequest_SUBTRACT_SHIELD() : 
				base("LogEventRequest")
		{
			// Fixed at construction; the setters below never touch eventKey, so it cannot be
			// changed through this class.
			request.AddString("eventKey", "SUBTRACT_SHIELD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			// Wraps the reply in LogEventResponse after casting it to GSData.
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_SUBTRACT_SHIELD Set_hours(string value) {
			// hours goes through AddString, not AddNumber, so a caller holding a number must pass
			// its text, e.g. 12 is passed as "12".
			request.AddString("hours", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_SUBTRACT_SHIELD Set_targetPlayerId(string value) {
			// Player id is written as a plain string under targetPlayerId; nothing in this class
			// checks its format.
			request.AddString("targetPlayerId", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_SUBTRACT_SHIELD, with the same two optional fields plus
	/// the challenge id.
	/// </summary>
	public class LogChallengeEventRequest_SUBTRACT_SHIELD : GSTypedRequest<LogChallengeEventRequest_SUBTRACT_SHIELD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SUBTRACT_SHIELD() : 
				base("LogChallengeEventRequest")
		{
			// Uses the same eventKey as the plain twin; only the base request type set by base
			// differs.
			request.AddString("eventKey", "SUBTRACT_SHIELD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_SUBTRACT_SHIELD SetChallengeInstanceId(string challengeInstanceId) {
			// Written with the same key name used by every challenge log request in this file.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_SUBTRACT_SHIELD Set_hours(string value) {
			// As in the plain twin, hours is a string field here.
			request.AddString("hours", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_SUBTRACT_SHIELD Set_targetPlayerId(string value) {
			// Same key as the plain twin, so server-side handling can read it under one name for
			// both request types.
			request.AddString("targetPlayerId", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for TEST_EVENT that carries two string ids and two long amounts, each written
	/// under its own key.
	/// </summary>
	public class LogEventRequest_TEST_EVENT : GSTypedRequest<LogEventRequest_TEST_EVENT, LogEventResponse>
	{
		public LogEventRequest_TEST_EVENT() : 
				base("LogEventRequest")
		{
			// Set once here; every setter below only adds its own key next to it.
			request.AddString("eventKey", "TEST_EVENT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_TEST_EVENT Set_targetId(string value) {
			// Written as a string under targetId.
			request.AddString("targetId", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_TEST_EVENT Set_targetId2(string value) {
			// A separate key from targetId, so setting one never affects the other.
			request.AddString("targetId2", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_TEST_EVENT Set_amount1(long value) {
			// amount1 is written through AddNumber with a long, unlike the two id fields, which
			// are strings.
			request.AddNumber("amount1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_TEST_EVENT Set_amount2(long value) {
			// Same numeric handling as amount1, under the key amount2.
			request.AddNumber("amount2", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_TEST_EVENT with the same four optional fields plus the
	/// challenge id.
	/// </summary>
	public class LogChallengeEventRequest_TEST_EVENT : GSTypedRequest<LogChallengeEventRequest_TEST_EVENT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TEST_EVENT() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "TEST_EVENT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			// Cast to GSData and wrapped in LogChallengeEventResponse like the other challenge log
			// requests.
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_TEST_EVENT SetChallengeInstanceId(string challengeInstanceId) {
			// Written under challengeInstanceId, the key every challenge log request in this file
			// uses.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_TEST_EVENT Set_targetId(string value) {
			request.AddString("targetId", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_TEST_EVENT Set_targetId2(string value) {
			request.AddString("targetId2", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_TEST_EVENT Set_amount1(long value) {
			// Numeric field, matching the long type used in the plain twin.
			request.AddNumber("amount1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_TEST_EVENT Set_amount2(long value) {
			request.AddNumber("amount2", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for TEST_PUSH_MESSAGE with two optional string fields: a target player and a
	/// message text.
	/// </summary>
	public class LogEventRequest_TEST_PUSH_MESSAGE : GSTypedRequest<LogEventRequest_TEST_PUSH_MESSAGE, LogEventResponse>
	{
		public LogEventRequest_TEST_PUSH_MESSAGE() : 
				base("LogEventRequest")
		{
			// Fixed event key; the message fields below are added only when their setters are
			// called.
			request.AddString("eventKey", "TEST_PUSH_MESSAGE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_TEST_PUSH_MESSAGE Set_targetPlayerId(string value) {
			// Written as a string under targetPlayerId, the same key SUBTRACT_SHIELD uses.
			request.AddString("targetPlayerId", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_TEST_PUSH_MESSAGE Set_messageText(string value) {
			// The text is added unchanged through AddString; this class does no length check,
			// trimming or escaping of it.
			request.AddString("messageText", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_TEST_PUSH_MESSAGE.
	/// </summary>
	public class LogChallengeEventRequest_TEST_PUSH_MESSAGE : GSTypedRequest<LogChallengeEventRequest_TEST_PUSH_MESSAGE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TEST_PUSH_MESSAGE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "TEST_PUSH_MESSAGE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_TEST_PUSH_MESSAGE SetChallengeInstanceId(string challengeInstanceId) {
			// Challenge id is written the same way here as in every other challenge log request.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_TEST_PUSH_MESSAGE Set_targetPlayerId(string value) {
			request.AddString("targetPlayerId", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_TEST_PUSH_MESSAGE Set_messageText(string value) {
			// Same unchanged string handling as the plain twin.
			request.AddString("messageText", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for UNLOCK_USER with one optional string field naming the player.
	/// </summary>
	public class LogEventRequest_UNLOCK_USER : GSTypedRequest<LogEventRequest_UNLOCK_USER, LogEventResponse>
	{
		public LogEventRequest_UNLOCK_USER() : 
				base("LogEventRequest")
		{
			// Fixed event key for this request.
			request.AddString("eventKey", "UNLOCK_USER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UNLOCK_USER Set_playerIdUnlock(string value) {
			// Uses the key playerIdUnlock, not targetPlayerId as the other player-targeted events
			// do, so the two names are not interchangeable.
			request.AddString("playerIdUnlock", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_UNLOCK_USER.
	/// </summary>
	public class LogChallengeEventRequest_UNLOCK_USER : GSTypedRequest<LogChallengeEventRequest_UNLOCK_USER, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UNLOCK_USER() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UNLOCK_USER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_UNLOCK_USER SetChallengeInstanceId(string challengeInstanceId) {
			// Written under challengeInstanceId like the other challenge log requests.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UNLOCK_USER Set_playerIdUnlock(string value) {
			// Same key name as the plain twin.
			request.AddString("playerIdUnlock", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for UpdateLeagueScoresQuarantine; it has the same two score setters as
	/// UpdateLeagueScores and differs only in its eventKey string.
	/// </summary>
	public class LogEventRequest_UpdateLeagueScoresQuarantine : GSTypedRequest<LogEventRequest_UpdateLeagueScoresQuarantine, LogEventResponse>
	{
		public LogEventRequest_UpdateLeagueScoresQuarantine() : 
				base("LogEventRequest")
		{
			// The eventKey is mixed case, unlike the upper-case keys of the other events, and is
			// passed exactly as written.
			request.AddString("eventKey", "UpdateLeagueScoresQuarantine");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresQuarantine Set_SCORE1(long value) {
			// Long score written through AddNumber under SCORE1.
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresQuarantine Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_UpdateLeagueScoresQuarantine.
	/// </summary>
	public class LogChallengeEventRequest_UpdateLeagueScoresQuarantine : GSTypedRequest<LogChallengeEventRequest_UpdateLeagueScoresQuarantine, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateLeagueScoresQuarantine() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UpdateLeagueScoresQuarantine");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresQuarantine SetChallengeInstanceId(string challengeInstanceId) {
			// Written under challengeInstanceId like the other challenge log requests.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresQuarantine Set_SCORE1(long value) {
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresQuarantine Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for UpdateLeagueScoresLocalQuarantine: the two scores of the quarantine variant
	/// plus a COUNTRY string.
	/// </summary>
	public class LogEventRequest_UpdateLeagueScoresLocalQuarantine : GSTypedRequest<LogEventRequest_UpdateLeagueScoresLocalQuarantine, LogEventResponse>
	{
		public LogEventRequest_UpdateLeagueScoresLocalQuarantine() : 
				base("LogEventRequest")
		{
			// Fixed event key for the local quarantine variant.
			request.AddString("eventKey", "UpdateLeagueScoresLocalQuarantine");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresLocalQuarantine Set_SCORE1(long value) {
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresLocalQuarantine Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresLocalQuarantine Set_COUNTRY(string value) {
			// COUNTRY is a string field added beside the two numeric scores; this class applies no
			// format check to it.
			request.AddString("COUNTRY", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_UpdateLeagueScoresLocalQuarantine, with the same three
	/// optional fields.
	/// </summary>
	public class LogChallengeEventRequest_UpdateLeagueScoresLocalQuarantine : GSTypedRequest<LogChallengeEventRequest_UpdateLeagueScoresLocalQuarantine, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateLeagueScoresLocalQuarantine() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UpdateLeagueScoresLocalQuarantine");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresLocalQuarantine SetChallengeInstanceId(string challengeInstanceId) {
			// Written under challengeInstanceId like the other challenge log requests.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresLocalQuarantine Set_SCORE1(long value) {
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresLocalQuarantine Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresLocalQuarantine Set_COUNTRY(string value) {
			// Same COUNTRY key and string handling as the plain twin.
			request.AddString("COUNTRY", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for UpdateLeagueScoresDelta with the same two score fields as the other league
	/// score events.
	/// </summary>
	public class LogEventRequest_UpdateLeagueScoresDelta : GSTypedRequest<LogEventRequest_UpdateLeagueScoresDelta, LogEventResponse>
	{
		public LogEventRequest_UpdateLeagueScoresDelta() : 
				base("LogEventRequest")
		{
			// Only this eventKey separates the Delta request from UpdateLeagueScores; their fields
			// are the same.
			request.AddString("eventKey", "UpdateLeagueScoresDelta");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresDelta Set_SCORE1(long value) {
			// Whatever long is passed is stored unchanged, negative values included; this class
			// does not compute a difference itself.
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresDelta Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_UpdateLeagueScoresDelta.
	/// </summary>
	public class LogChallengeEventRequest_UpdateLeagueScoresDelta : GSTypedRequest<LogChallengeEventRequest_UpdateLeagueScoresDelta, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateLeagueScoresDelta() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UpdateLeagueScoresDelta");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresDelta SetChallengeInstanceId(string challengeInstanceId) {
			// Written under challengeInstanceId like the other challenge log requests.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresDelta Set_SCORE1(long value) {
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresDelta Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for UPDATE_ONGOING_MATCH_SIMULATION_DATA, carrying a match id and simulation
	/// data as two string fields.
	/// </summary>
	public class LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA : GSTypedRequest<LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA, LogEventResponse>
	{
		public LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA() : 
				base("LogEventRequest")
		{
			// Fixed event key for this request.
			request.AddString("eventKey", "UPDATE_ONGOING_MATCH_SIMULATION_DATA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA Set_ongoingMatchId(string value) {
			// Match id is written as a string under ongoingMatchId.
			request.AddString("ongoingMatchId", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA Set_combatSimulationDataJson(string value) {
			// The data is passed as one string, so any JSON must already be serialized by the
			// caller; this class does not parse or check it.
			request.AddString("combatSimulationDataJson", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA.
	/// </summary>
	public class LogChallengeEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA : GSTypedRequest<LogChallengeEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UPDATE_ONGOING_MATCH_SIMULATION_DATA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA SetChallengeInstanceId(string challengeInstanceId) {
			// Written under challengeInstanceId like the other challenge log requests.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA Set_ongoingMatchId(string value) {
			request.AddString("ongoingMatchId", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA Set_combatSimulationDataJson(string value) {
			// Same single-string handling of the simulation data as the plain twin.
			request.AddString("combatSimulationDataJson", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for UpdateLeagueScores with two optional long score fields.
	/// </summary>
	public class LogEventRequest_UpdateLeagueScores : GSTypedRequest<LogEventRequest_UpdateLeagueScores, LogEventResponse>
	{
		public LogEventRequest_UpdateLeagueScores() : 
				base("LogEventRequest")
		{
			// Fixed event key; the Local, Delta and Quarantine variants differ from this one only
			// in this string and, for Local variants, the COUNTRY field.
			request.AddString("eventKey", "UpdateLeagueScores");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScores Set_SCORE1(long value) {
			// Long score written through AddNumber under SCORE1.
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScores Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_UpdateLeagueScores.
	/// </summary>
	public class LogChallengeEventRequest_UpdateLeagueScores : GSTypedRequest<LogChallengeEventRequest_UpdateLeagueScores, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateLeagueScores() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UpdateLeagueScores");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScores SetChallengeInstanceId(string challengeInstanceId) {
			// Written under challengeInstanceId like the other challenge log requests.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScores Set_SCORE1(long value) {
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScores Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for UpdateLeagueScoresLocal: the two scores plus a COUNTRY string.
	/// </summary>
	public class LogEventRequest_UpdateLeagueScoresLocal : GSTypedRequest<LogEventRequest_UpdateLeagueScoresLocal, LogEventResponse>
	{
		public LogEventRequest_UpdateLeagueScoresLocal() : 
				base("LogEventRequest")
		{
			// Fixed event key for the local variant.
			request.AddString("eventKey", "UpdateLeagueScoresLocal");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresLocal Set_SCORE1(long value) {
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresLocal Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UpdateLeagueScoresLocal Set_COUNTRY(string value) {
			// COUNTRY is written as a plain string beside the numeric scores.
			request.AddString("COUNTRY", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_UpdateLeagueScoresLocal.
	/// </summary>
	public class LogChallengeEventRequest_UpdateLeagueScoresLocal : GSTypedRequest<LogChallengeEventRequest_UpdateLeagueScoresLocal, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateLeagueScoresLocal() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UpdateLeagueScoresLocal");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresLocal SetChallengeInstanceId(string challengeInstanceId) {
			// Written under challengeInstanceId like the other challenge log requests.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresLocal Set_SCORE1(long value) {
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresLocal Set_SCORE2(long value) {
			request.AddNumber("SCORE2", value);
			return this;
		}
		
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UpdateLeagueScoresLocal Set_COUNTRY(string value) {
			request.AddString("COUNTRY", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Log request for UPLOAD_LOCALIZATION_DELTA with one optional string field holding base64
	/// text.
	/// </summary>
	public class LogEventRequest_UPLOAD_LOCALIZATION_DELTA : GSTypedRequest<LogEventRequest_UPLOAD_LOCALIZATION_DELTA, LogEventResponse>
	{
		public LogEventRequest_UPLOAD_LOCALIZATION_DELTA() : 
				base("LogEventRequest")
		{
			// Fixed event key for the upload.
			request.AddString("eventKey", "UPLOAD_LOCALIZATION_DELTA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogEventRequest_UPLOAD_LOCALIZATION_DELTA Set_base64(string value) {
			// The value is written unchanged; this class neither encodes nor checks it, so the
			// caller must pass text that is already base64.
			request.AddString("base64", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Challenge twin of LogEventRequest_UPLOAD_LOCALIZATION_DELTA.
	/// </summary>
	public class LogChallengeEventRequest_UPLOAD_LOCALIZATION_DELTA : GSTypedRequest<LogChallengeEventRequest_UPLOAD_LOCALIZATION_DELTA, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UPLOAD_LOCALIZATION_DELTA() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UPLOAD_LOCALIZATION_DELTA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Required - Id of the challenge instance
		/// 
		/// </summary>
		public LogChallengeEventRequest_UPLOAD_LOCALIZATION_DELTA SetChallengeInstanceId(string challengeInstanceId) {
			// Written under challengeInstanceId like the other challenge log requests.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Optional parameter
		/// 
		/// </summary>
		public LogChallengeEventRequest_UPLOAD_LOCALIZATION_DELTA Set_base64(string value) {
			// Same unchanged string handling as the plain twin.
			request.AddString("base64", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Leaderboard query for CLAN_MATCHMAKING: its constructor fixes leaderboardShortCode instead
	/// of an eventKey, and its reply type is specific to this leaderboard.
	/// </summary>
	public class LeaderboardDataRequest_CLAN_MATCHMAKING : GSTypedRequest<LeaderboardDataRequest_CLAN_MATCHMAKING, LeaderboardDataResponse_CLAN_MATCHMAKING>
	{
		public LeaderboardDataRequest_CLAN_MATCHMAKING() : 
				base("LeaderboardDataRequest")
		{
			// The short code is fixed here, so this class always queries the CLAN_MATCHMAKING
			// board.
			request.AddString("leaderboardShortCode", "CLAN_MATCHMAKING");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// No cast here: the GSObject is handed straight to the response constructor, unlike
			// the log requests, which cast to GSData first.
			return new LeaderboardDataResponse_CLAN_MATCHMAKING(response);
		}

		/// <summary>
		/// Override any previous connection between this query and a challenge instance
		/// 
		/// </summary>
		public LeaderboardDataRequest_CLAN_MATCHMAKING SetChallengeInstanceId(string challengeInstanceId) {
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// The number of results to return in each page (defaults to 50, maximum value is 500)
		/// 
		/// </summary>
		public LeaderboardDataRequest_CLAN_MATCHMAKING SetEntryCount(long entryCount) {
			// The value is written unchanged through AddNumber; this class does not clamp it to
			// the documented range.
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		/// <summary>
		/// A list of friends to filter the leaderboard to only include those friends
		/// 
		/// </summary>
		public LeaderboardDataRequest_CLAN_MATCHMAKING SetFriendIds(List<string> friendIds) {
			// The whole list is written through AddStringList under one key.
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		/// <summary>
		/// The number of results above the player's results that should be included in the response
		/// 
		/// </summary>
		public LeaderboardDataRequest_CLAN_MATCHMAKING SetIncludeFirst(long includeFirst) {
			// Written as a long under includeFirst.
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		/// <summary>
		/// The number of results below the player's results that should be included in the response
		/// 
		/// </summary>
		public LeaderboardDataRequest_CLAN_MATCHMAKING SetIncludeLast(long includeLast) {
			// Written as a long under includeLast, independent of includeFirst.
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		/// <summary>
		/// The offset into the set of leaderboards returned
		/// 
		/// </summary>
		public LeaderboardDataRequest_CLAN_MATCHMAKING SetOffset(long offset) {
			// Written as a long under offset; only this class offers it, not the AroundMe variant.
			request.AddNumber("offset", offset);
			return this;
		}
		
		/// <summary>
		/// Flag indicating whether this leaderboard should use social even if friendIds is not specified
		/// 
		/// </summary>
		public LeaderboardDataRequest_CLAN_MATCHMAKING SetSocial(bool social) {
			// The only boolean field; it goes through AddBoolean rather than AddNumber or
			// AddString.
			request.AddBoolean("social", social);
			return this;
		}
		
		/// <summary>
		/// a list of teams to filter the leaderboard to only include those teams
		/// 
		/// </summary>
		public LeaderboardDataRequest_CLAN_MATCHMAKING SetTeamIds(List<string> teamIds) {
			// Written as a string list under teamIds, separate from teamTypes.
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		/// <summary>
		/// The team type to filter the leaderboard by
		/// 
		/// </summary>
		public LeaderboardDataRequest_CLAN_MATCHMAKING SetTeamTypes(List<string> teamTypes) {
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using System.Collections.Generic;

	/// <summary>
	/// Around-me query for the same CLAN_MATCHMAKING board; it uses a different base request type
	/// and has no offset or challenge id setter.
	/// </summary>
	public class AroundMeLeaderboardRequest_CLAN_MATCHMAKING : GSTypedRequest<AroundMeLeaderboardRequest_CLAN_MATCHMAKING, AroundMeLeaderboardResponse_CLAN_MATCHMAKING>
	{
		public AroundMeLeaderboardRequest_CLAN_MATCHMAKING() : 
				base("AroundMeLeaderboardRequest")
		{
			// Same short code as LeaderboardDataRequest_CLAN_MATCHMAKING, so both query the same
			// board.
			request.AddString("leaderboardShortCode", "CLAN_MATCHMAKING");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Passes the GSObject uncast, as the LeaderboardDataRequest variant does.
			return new AroundMeLeaderboardResponse_CLAN_MATCHMAKING(response);
		}

		/// <summary>
		/// The number of results to return in each page (defaults to 50, maximum value is 500)
		/// 
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_MATCHMAKING SetEntryCount(long entryCount) {
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		/// <summary>
		/// A list of friends to filter the leaderboard to only include those friends
		/// 
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_MATCHMAKING SetFriendIds(List<string> friendIds) {
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		/// <summary>
		/// The number of results above the player's results that should be included in the response
		/// 
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_MATCHMAKING SetIncludeFirst(long includeFirst) {
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		/// <summary>
		/// The number of results below the player's results that should be included in the response
		/// 
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_MATCHMAKING SetIncludeLast(long includeLast) {
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		/// <summary>
		/// Flag indicating whether this leaderboard should use social even if friendIds is not specified
		/// 
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_MATCHMAKING SetSocial(bool social) {
			// Boolean written through AddBoolean under social.
			request.AddBoolean("social", social);
			return this;
		}
		
		/// <summary>
		/// a list of teams to filter the leaderboard to only include those teams
		/// 
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_MATCHMAKING SetTeamIds(List<string> teamIds) {
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		/// <summary>
		/// The team type to filter the leaderboard by
		/// 
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_MATCHMAKING SetTeamTypes(List<string> teamTypes) {
			// Written as a string list under teamTypes.
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
