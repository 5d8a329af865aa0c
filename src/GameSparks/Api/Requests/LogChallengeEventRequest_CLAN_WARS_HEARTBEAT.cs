/*
 * Builds a "LogChallengeEventRequest" with eventKey CLAN_WARS_HEARTBEAT. Chained setters add a
 * challenge instance id, an owner team id and a numeric force value, and the reply is wrapped as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_HEARTBEAT : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_HEARTBEAT, LogChallengeEventResponse>
	{
		/// <summary>
		/// eventKey is added after the base constructor, so every instance of this class carries
		/// the same key.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_HEARTBEAT() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_HEARTBEAT");
		}
		
		/// <summary>
		/// Wraps the raw reply after casting it to GSData, which it must be at run time.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_HEARTBEAT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CLAN_WARS_HEARTBEAT Set_ownerTeamId( string value )
		{
			request.AddString("ownerTeamId", value);
			return this;
		}
			
		/// <summary>
		/// force is a long sent as a number, for example Set_force(0) adds force = 0.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_HEARTBEAT Set_force( long value )
		{
			request.AddNumber("force", value);
			return this;
		}
			
	}
}
