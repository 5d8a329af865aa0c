/*
 * Builds a "LogChallengeEventRequest" with eventKey CLAN_WARS_GET_DETAILS. Chained setters add a
 * challenge instance id, a team id and a last-event-seen number, and the reply comes back as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_GET_DETAILS : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_GET_DETAILS, LogChallengeEventResponse>
	{
		/// <summary>
		/// eventKey is written just after the base constructor names the request, so callers never
		/// supply it.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GET_DETAILS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_DETAILS");
		}
		
		/// <summary>
		/// Casts the raw reply to GSData before wrapping it in the typed response.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_GET_DETAILS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CLAN_WARS_GET_DETAILS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Adds the long as a number, for example Set_lastEventSeen(42) adds lastEventSeen = 42.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GET_DETAILS Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
			
	}
}
