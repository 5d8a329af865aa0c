/*
 * Builds a "LogChallengeEventRequest" tagged with eventKey CLAN_WARS_CANCEL_MATCHMAKING, carrying
 * only a challenge instance id and a team id. Its reply is wrapped in a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_CANCEL_MATCHMAKING : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_CANCEL_MATCHMAKING, LogChallengeEventResponse>
	{
		/// <summary>
		/// Writes the fixed eventKey right after the base constructor names the request type, so no
		/// caller has to set it.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_CANCEL_MATCHMAKING() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_CANCEL_MATCHMAKING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_CANCEL_MATCHMAKING SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// Each setter returns this, so calls chain, for example new
		/// ...().SetChallengeInstanceId(id).Set_teamId(t).
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_CANCEL_MATCHMAKING Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
	}
}
