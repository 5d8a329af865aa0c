/*
 * Wraps GameSparks custom server events as typed, chainable request builders, one class per event
 * key and request kind. Each class derives from GSTypedRequest, passes either "LogEventRequest" or
 * "LogChallengeEventRequest" to the base constructor, and fixes the "eventKey" attribute there, so
 * an instance can only ever target one event. The caller constructs an instance, calls its setters
 * in any order to add attributes to the shared request payload, then sends it through the base
 * class. When a reply arrives, BuildResponse wraps the raw GSObject as a LogEventResponse or
 * LogChallengeEventResponse to match the request kind. Challenge variants also carry a challenge
 * instance id.
 */
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Sends the CLAN_WARS_MATCHMAKE_BY_IDS event as a challenge event. In this file this key has
	/// only this challenge form; no LogEventRequest variant is defined for it.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS, LogChallengeEventResponse>
	{
		/// <summary>
		/// The string given to base selects the server request type, and the eventKey written here
		/// stays fixed for the object's life. The setters below only add attributes next to it, so
		/// one instance cannot be pointed at a different event.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_MATCHMAKE_BY_IDS");
		}
		
		/// <summary>
		/// The base class uses this to turn the raw reply into the typed response named in its
		/// second generic argument. The reply is cast to GSData and wrapped without inspection, so
		/// the fields are read later through LogChallengeEventResponse, not here.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Ties the event to one running challenge by adding "challengeInstanceId" as a string.
		/// Returning this lets the call be chained with the attribute setters, e.g. new
		/// X().SetChallengeInstanceId(id).Set_tier(3).
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		/// <summary>
		/// Adds "teamId1" as a string; together with Set_teamId2 it names the two teams by id,
		/// under two separate keys.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS Set_teamId1( string value )
		{
			request.AddString("teamId1", value);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS Set_teamId2( string value )
		{
			request.AddString("teamId2", value);
			return this;
		}
		/// <summary>
		/// Adds "tier" as a number. The long is passed straight to AddNumber, so for a value such
		/// as 3 the payload holds tier = 3 alongside the two team ids.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS Set_tier( long value )
		{
			request.AddNumber("tier", value);
			return this;
		}
	}
	
	/// <summary>
	/// Plain (non-challenge) form of the CLAN_WARS_MATCHMAKING_TASK event. It defines no setters,
	/// so the payload it sends is only the eventKey fixed in the constructor.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_MATCHMAKING_TASK : GSTypedRequest<LogEventRequest_CLAN_WARS_MATCHMAKING_TASK, LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_MATCHMAKING_TASK() : base("LogEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_MATCHMAKING_TASK");
		}
		
		/// <summary>
		/// Wraps the reply as a LogEventResponse, the response type that matches the
		/// "LogEventRequest" name passed to base.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge form of CLAN_WARS_MATCHMAKING_TASK; compared with the plain form it adds only the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_WARS_MATCHMAKING_TASK : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_MATCHMAKING_TASK, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_WARS_MATCHMAKING_TASK() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_MATCHMAKING_TASK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_MATCHMAKING_TASK SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
	
	/// <summary>
	/// Reports CLAN_WARS_POST_ATTACK_RESULT with up to six attributes. For example, new
	/// LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT().Set_arenaIndex(2).Set_points(150).Set_teamId("t")
	/// builds a payload of eventKey, arenaIndex 2, points 150 and teamId "t"; setters that are not
	/// called add no key.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT : GSTypedRequest<LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT, LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT() : base("LogEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_POST_ATTACK_RESULT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds "arenaIndex" as a number through AddNumber.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}
		/// <summary>
		/// Adds "points" as a number; it sits beside arenaIndex in the same payload.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_points( long value )
		{
			request.AddNumber("points", value);
			return this;
		}
		/// <summary>
		/// Adds "teamId" as a string, so this is the only text attribute of the event.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		/// <summary>
		/// The three reward values go under three separate numeric keys, "reward1" to "reward3",
		/// each written only by its own setter.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_reward1( long value )
		{
			request.AddNumber("reward1", value);
			return this;
		}
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_reward2( long value )
		{
			request.AddNumber("reward2", value);
			return this;
		}
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_reward3( long value )
		{
			request.AddNumber("reward3", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge form of CLAN_WARS_POST_ATTACK_RESULT. Its setters and keys match the plain form
	/// one for one, plus SetChallengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_POST_ATTACK_RESULT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Adds "challengeInstanceId" so the server can link this result to one challenge instance.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_points( long value )
		{
			request.AddNumber("points", value);
			return this;
		}
		/// <summary>
		/// Same "teamId" string key as in the plain form.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_reward1( long value )
		{
			request.AddNumber("reward1", value);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_reward2( long value )
		{
			request.AddNumber("reward2", value);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_reward3( long value )
		{
			request.AddNumber("reward3", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends CLAN_WARS_SETUP_ARENAS with a mix of value kinds: one string id, four numbers and one
	/// nested object holding the arena data.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_SETUP_ARENAS : GSTypedRequest<LogEventRequest_CLAN_WARS_SETUP_ARENAS, LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS() : base("LogEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_SETUP_ARENAS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds "teamId" as a string.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		/// <summary>
		/// Adds "compatVersion" as a number through AddNumber.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_compatVersion( long value )
		{
			request.AddNumber("compatVersion", value);
			return this;
		}
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_tier( long value )
		{
			request.AddNumber("tier", value);
			return this;
		}
		/// <summary>
		/// Adds "deadZone" as a number; like the other numeric setters it takes a long.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_deadZone( long value )
		{
			request.AddNumber("deadZone", value);
			return this;
		}
		/// <summary>
		/// Adds "maxScorePerArena" as a number.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_maxScorePerArena( long value )
		{
			request.AddNumber("maxScorePerArena", value);
			return this;
		}
		/// <summary>
		/// Unlike the other setters this uses AddObject, so the whole GSData passed in is sent as
		/// one nested object under "arenas" rather than as a flat value.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_arenas( GSData value )
		{
			request.AddObject("arenas", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge form of CLAN_WARS_SETUP_ARENAS; the keys and value kinds match the plain form,
	/// plus the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_SETUP_ARENAS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Adds "challengeInstanceId" as a string before or after the arena attributes; order of
		/// setter calls does not matter.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS Set_compatVersion( long value )
		{
			request.AddNumber("compatVersion", value);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS Set_tier( long value )
		{
			request.AddNumber("tier", value);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS Set_deadZone( long value )
		{
			request.AddNumber("deadZone", value);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS Set_maxScorePerArena( long value )
		{
			request.AddNumber("maxScorePerArena", value);
			return this;
		}
		/// <summary>
		/// Nests the given GSData under "arenas" with AddObject, as in the plain form.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_SETUP_ARENAS Set_arenas( GSData value )
		{
			request.AddObject("arenas", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends CLAN_WARS_SKIP_PREVIEW with a single optional "teamId" string.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_SKIP_PREVIEW : GSTypedRequest<LogEventRequest_CLAN_WARS_SKIP_PREVIEW, LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_SKIP_PREVIEW() : base("LogEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_SKIP_PREVIEW");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds "teamId" as a string; without this call the payload holds only the eventKey.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SKIP_PREVIEW Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge form of CLAN_WARS_SKIP_PREVIEW: the same "teamId" attribute plus the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_WARS_SKIP_PREVIEW : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_SKIP_PREVIEW, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_WARS_SKIP_PREVIEW() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_SKIP_PREVIEW");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_SKIP_PREVIEW SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_SKIP_PREVIEW Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends CLAN_WARS_SKIP_WAR; shaped like the skip-preview request, with one "teamId" string.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_SKIP_WAR : GSTypedRequest<LogEventRequest_CLAN_WARS_SKIP_WAR, LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_SKIP_WAR() : base("LogEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_SKIP_WAR");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_CLAN_WARS_SKIP_WAR Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge form of CLAN_WARS_SKIP_WAR, adding the challenge instance id to the same "teamId"
	/// attribute.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_WARS_SKIP_WAR : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_SKIP_WAR, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_WARS_SKIP_WAR() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CLAN_WARS_SKIP_WAR");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_SKIP_WAR SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_CLAN_WARS_SKIP_WAR Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends CLEAN_UP_TASK. Its attributes split into two numbers ("entryCount", "expiryDays") and
	/// three strings ("collectionName", "timestampName", "uploadName").
	/// </summary>
	public class LogEventRequest_CLEAN_UP_TASK : GSTypedRequest<LogEventRequest_CLEAN_UP_TASK, LogEventResponse>
	{
		public LogEventRequest_CLEAN_UP_TASK() : base("LogEventRequest"){
			request.AddString("eventKey", "CLEAN_UP_TASK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds "entryCount" as a number.
		/// </summary>
		public LogEventRequest_CLEAN_UP_TASK Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
		/// <summary>
		/// Adds "expiryDays" as a number.
		/// </summary>
		public LogEventRequest_CLEAN_UP_TASK Set_expiryDays( long value )
		{
			request.AddNumber("expiryDays", value);
			return this;
		}
		/// <summary>
		/// Adds "collectionName" as a string; the same key name is used by DELETE_FROM_COLLECTION
		/// below.
		/// </summary>
		public LogEventRequest_CLEAN_UP_TASK Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
		/// <summary>
		/// Adds "timestampName" as a string.
		/// </summary>
		public LogEventRequest_CLEAN_UP_TASK Set_timestampName( string value )
		{
			request.AddString("timestampName", value);
			return this;
		}
		public LogEventRequest_CLEAN_UP_TASK Set_uploadName( string value )
		{
			request.AddString("uploadName", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge form of CLEAN_UP_TASK with the same five attributes and the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_CLEAN_UP_TASK : GSTypedRequest<LogChallengeEventRequest_CLEAN_UP_TASK, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLEAN_UP_TASK() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CLEAN_UP_TASK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLEAN_UP_TASK SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_CLEAN_UP_TASK Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
		public LogChallengeEventRequest_CLEAN_UP_TASK Set_expiryDays( long value )
		{
			request.AddNumber("expiryDays", value);
			return this;
		}
		public LogChallengeEventRequest_CLEAN_UP_TASK Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
		public LogChallengeEventRequest_CLEAN_UP_TASK Set_timestampName( string value )
		{
			request.AddString("timestampName", value);
			return this;
		}
		/// <summary>
		/// Adds "uploadName" as a string, as in the plain form.
		/// </summary>
		public LogChallengeEventRequest_CLEAN_UP_TASK Set_uploadName( string value )
		{
			request.AddString("uploadName", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends DEBUG_LOG with three string attributes: "type", "message" and "clanId".
	/// </summary>
	public class LogEventRequest_DEBUG_LOG : GSTypedRequest<LogEventRequest_DEBUG_LOG, LogEventResponse>
	{
		public LogEventRequest_DEBUG_LOG() : base("LogEventRequest"){
			request.AddString("eventKey", "DEBUG_LOG");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds "type" as a string.
		/// </summary>
		public LogEventRequest_DEBUG_LOG Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}
		/// <summary>
		/// Adds "message" as a string.
		/// </summary>
		public LogEventRequest_DEBUG_LOG Set_message( string value )
		{
			request.AddString("message", value);
			return this;
		}
		/// <summary>
		/// Adds "clanId" as a string.
		/// </summary>
		public LogEventRequest_DEBUG_LOG Set_clanId( string value )
		{
			request.AddString("clanId", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge form of DEBUG_LOG; same three string keys plus the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_DEBUG_LOG : GSTypedRequest<LogChallengeEventRequest_DEBUG_LOG, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEBUG_LOG() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DEBUG_LOG");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_DEBUG_LOG SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_DEBUG_LOG Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}
		public LogChallengeEventRequest_DEBUG_LOG Set_message( string value )
		{
			request.AddString("message", value);
			return this;
		}
		public LogChallengeEventRequest_DEBUG_LOG Set_clanId( string value )
		{
			request.AddString("clanId", value);
			return this;
		}
	}
	
	/// <summary>
	/// Plain form of DEBUG_CLAN_WARS_SET_SEARCHING. It has no setters, so only the eventKey is
	/// sent.
	/// </summary>
	public class LogEventRequest_DEBUG_CLAN_WARS_SET_SEARCHING : GSTypedRequest<LogEventRequest_DEBUG_CLAN_WARS_SET_SEARCHING, LogEventResponse>
	{
		public LogEventRequest_DEBUG_CLAN_WARS_SET_SEARCHING() : base("LogEventRequest"){
			request.AddString("eventKey", "DEBUG_CLAN_WARS_SET_SEARCHING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge form of DEBUG_CLAN_WARS_SET_SEARCHING; its only optional attribute is the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_DEBUG_CLAN_WARS_SET_SEARCHING : GSTypedRequest<LogChallengeEventRequest_DEBUG_CLAN_WARS_SET_SEARCHING, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEBUG_CLAN_WARS_SET_SEARCHING() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DEBUG_CLAN_WARS_SET_SEARCHING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_DEBUG_CLAN_WARS_SET_SEARCHING SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
	
	/// <summary>
	/// Plain form of DEBUG_END_SHARD_NOW. It has no setters, so the payload is only the eventKey.
	/// </summary>
	public class LogEventRequest_DEBUG_END_SHARD_NOW : GSTypedRequest<LogEventRequest_DEBUG_END_SHARD_NOW, LogEventResponse>
	{
		public LogEventRequest_DEBUG_END_SHARD_NOW() : base("LogEventRequest"){
			request.AddString("eventKey", "DEBUG_END_SHARD_NOW");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge form of DEBUG_END_SHARD_NOW, which can add only the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_DEBUG_END_SHARD_NOW : GSTypedRequest<LogChallengeEventRequest_DEBUG_END_SHARD_NOW, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEBUG_END_SHARD_NOW() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DEBUG_END_SHARD_NOW");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_DEBUG_END_SHARD_NOW SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
	
	/// <summary>
	/// Sends DEBUG_REBUILD_CLAN_LEADERBOARD with three numeric attributes; e.g.
	/// Set_minSeasonIndex(1).Set_entryCount(50).Set_offset(100) sends those three numbers under
	/// their own keys.
	/// </summary>
	public class LogEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD : GSTypedRequest<LogEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD, LogEventResponse>
	{
		public LogEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD() : base("LogEventRequest"){
			request.AddString("eventKey", "DEBUG_REBUILD_CLAN_LEADERBOARD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds "minSeasonIndex" as a number.
		/// </summary>
		public LogEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD Set_minSeasonIndex( long value )
		{
			request.AddNumber("minSeasonIndex", value);
			return this;
		}
		public LogEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
		/// <summary>
		/// Adds "offset" as a number, next to "entryCount" in the same payload.
		/// </summary>
		public LogEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge form of DEBUG_REBUILD_CLAN_LEADERBOARD with the same three numbers plus the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD : GSTypedRequest<LogChallengeEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DEBUG_REBUILD_CLAN_LEADERBOARD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD Set_minSeasonIndex( long value )
		{
			request.AddNumber("minSeasonIndex", value);
			return this;
		}
		public LogChallengeEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
		public LogChallengeEventRequest_DEBUG_REBUILD_CLAN_LEADERBOARD Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}
	}
	
	/// <summary>
	/// Sends DEBUG_SET_FAME_AND_POWER with two numeric attributes, "playerPower" and "fame".
	/// </summary>
	public class LogEventRequest_DEBUG_SET_FAME_AND_POWER : GSTypedRequest<LogEventRequest_DEBUG_SET_FAME_AND_POWER, LogEventResponse>
	{
		public LogEventRequest_DEBUG_SET_FAME_AND_POWER() : base("LogEventRequest"){
			request.AddString("eventKey", "DEBUG_SET_FAME_AND_POWER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds "playerPower" as a number.
		/// </summary>
		public LogEventRequest_DEBUG_SET_FAME_AND_POWER Set_playerPower( long value )
		{
			request.AddNumber("playerPower", value);
			return this;
		}
		/// <summary>
		/// Adds "fame" as a number.
		/// </summary>
		public LogEventRequest_DEBUG_SET_FAME_AND_POWER Set_fame( long value )
		{
			request.AddNumber("fame", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge form of DEBUG_SET_FAME_AND_POWER with the same two numbers and the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_DEBUG_SET_FAME_AND_POWER : GSTypedRequest<LogChallengeEventRequest_DEBUG_SET_FAME_AND_POWER, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEBUG_SET_FAME_AND_POWER() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DEBUG_SET_FAME_AND_POWER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_DEBUG_SET_FAME_AND_POWER SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_DEBUG_SET_FAME_AND_POWER Set_playerPower( long value )
		{
			request.AddNumber("playerPower", value);
			return this;
		}
		public LogChallengeEventRequest_DEBUG_SET_FAME_AND_POWER Set_fame( long value )
		{
			request.AddNumber("fame", value);
			return this;
		}
	}
	
	/// <summary>
	/// Plain form of DELETE_APP_ORPHAN_FILES. It has no setters, so only the eventKey is sent.
	/// </summary>
	public class LogEventRequest_DELETE_APP_ORPHAN_FILES : GSTypedRequest<LogEventRequest_DELETE_APP_ORPHAN_FILES, LogEventResponse>
	{
		public LogEventRequest_DELETE_APP_ORPHAN_FILES() : base("LogEventRequest"){
			request.AddString("eventKey", "DELETE_APP_ORPHAN_FILES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge form of DELETE_APP_ORPHAN_FILES, adding only the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_APP_ORPHAN_FILES : GSTypedRequest<LogChallengeEventRequest_DELETE_APP_ORPHAN_FILES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_APP_ORPHAN_FILES() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DELETE_APP_ORPHAN_FILES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_DELETE_APP_ORPHAN_FILES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
	
	/// <summary>
	/// Sends DELETE_FROM_COLLECTION with four string attributes: a collection name, a field name, a
	/// field value and "magicWord".
	/// </summary>
	public class LogEventRequest_DELETE_FROM_COLLECTION : GSTypedRequest<LogEventRequest_DELETE_FROM_COLLECTION, LogEventResponse>
	{
		public LogEventRequest_DELETE_FROM_COLLECTION() : base("LogEventRequest"){
			request.AddString("eventKey", "DELETE_FROM_COLLECTION");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds "fieldValue" as a string; even when the value is numeric it is sent as text.
		/// </summary>
		public LogEventRequest_DELETE_FROM_COLLECTION Set_fieldValue( string value )
		{
			request.AddString("fieldValue", value);
			return this;
		}
		/// <summary>
		/// Adds "collectionName" as a string.
		/// </summary>
		public LogEventRequest_DELETE_FROM_COLLECTION Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
		/// <summary>
		/// Adds "fieldName" as a string.
		/// </summary>
		public LogEventRequest_DELETE_FROM_COLLECTION Set_fieldName( string value )
		{
			request.AddString("fieldName", value);
			return this;
		}
		/// <summary>
		/// Adds "magicWord" as a plain string attribute, like the others.
		/// </summary>
		public LogEventRequest_DELETE_FROM_COLLECTION Set_magicWord( string value )
		{
			request.AddString("magicWord", value);
			return this;
		}
	}
	
	/// <summary>
	/// Challenge form of DELETE_FROM_COLLECTION; the same four string keys plus the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_DELETE_FROM_COLLECTION : GSTypedRequest<LogChallengeEventRequest_DELETE_FROM_COLLECTION, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DELETE_FROM_COLLECTION() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DELETE_FROM_COLLECTION");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_DELETE_FROM_COLLECTION SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_DELETE_FROM_COLLECTION Set_fieldValue( string value )
		{
			request.AddString("fieldValue", value);
			return this;
		}
		public LogChallengeEventRequest_DELETE_FROM_COLLECTION Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
		public LogChallengeEventRequest_DELETE_FROM_COLLECTION Set_fieldName( string value )
		{
			request.AddString("fieldName", value);
			return this;
		}
		/// <summary>
		/// Adds "magicWord" as a string, as in the plain form.
		/// </summary>
		public LogChallengeEventRequest_DELETE_FROM_COLLECTION Set_magicWord( string value )
		{
			request.AddString("magicWord", value);
			return this;
		}
	}
	

}
