/*
 * Builds a "LogChallengeEventRequest" with eventKey CLAN_WARS_GET_MATCH_HISTORY. Chained setters
 * add a challenge instance id, a team id and three numbers: an entry count, an offset and a
 * compact value. The reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_GET_MATCH_HISTORY : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_GET_MATCH_HISTORY, LogChallengeEventResponse>
	{
		/// <summary>
		/// The base constructor sets the request type, then the fixed eventKey is added ahead of
		/// any setter.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GET_MATCH_HISTORY() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_MATCH_HISTORY");
		}
		
		/// <summary>
		/// Wraps the reply; the explicit cast requires a GSData at run time.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_GET_MATCH_HISTORY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Adds entryCount as a number, for example Set_entryCount(20) adds entryCount = 20, with
		/// no range check here.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
			
		/// <summary>
		/// offset is added as a number alongside entryCount; the code checks neither value.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}
			
		/// <summary>
		/// compact is sent as a long number rather than a bool, so Set_compact(1) adds compact = 1.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_compact( long value )
		{
			request.AddNumber("compact", value);
			return this;
		}
			
	}
}
