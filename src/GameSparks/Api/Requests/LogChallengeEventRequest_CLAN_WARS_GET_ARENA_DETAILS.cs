/*
 * Builds a "LogChallengeEventRequest" with eventKey CLAN_WARS_GET_ARENA_DETAILS. Chained setters
 * add a challenge instance id, a team id, an arena index and a last-event-seen number, and the
 * reply is wrapped in a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_GET_ARENA_DETAILS : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_GET_ARENA_DETAILS, LogChallengeEventResponse>
	{
		/// <summary>
		/// Runs the base constructor with the request type name and then adds eventKey, so the key
		/// is in place for every instance.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GET_ARENA_DETAILS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_ARENA_DETAILS");
		}
		
		/// <summary>
		/// Wraps the reply after casting it to GSData, which it must be at run time.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_GET_ARENA_DETAILS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CLAN_WARS_GET_ARENA_DETAILS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// The index is a long added as a number, so Set_arenaIndex(0) adds arenaIndex = 0.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GET_ARENA_DETAILS Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}
			
		/// <summary>
		/// Adds lastEventSeen as a number; the code does nothing to compare or check it.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GET_ARENA_DETAILS Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
			
	}
}
