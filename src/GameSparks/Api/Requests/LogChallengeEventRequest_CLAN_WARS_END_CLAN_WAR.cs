/*
 * Builds a "LogChallengeEventRequest" with eventKey CLAN_WARS_END_CLAN_WAR and adds a challenge
 * instance id, an owner team id and a numeric force value through chained setters. The reply
 * becomes a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_END_CLAN_WAR : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_END_CLAN_WAR, LogChallengeEventResponse>
	{
		/// <summary>
		/// The eventKey is set once here, after the base constructor, so every instance of this
		/// class sends the same key.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_END_CLAN_WAR() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_END_CLAN_WAR");
		}
		
		/// <summary>
		/// Casts the raw GSObject to GSData before wrapping it; a reply of another type would fail
		/// the cast.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_END_CLAN_WAR SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CLAN_WARS_END_CLAN_WAR Set_ownerTeamId( string value )
		{
			request.AddString("ownerTeamId", value);
			return this;
		}
			
		/// <summary>
		/// force travels as a number, not a flag, so Set_force(1) adds force = 1.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_END_CLAN_WAR Set_force( long value )
		{
			request.AddNumber("force", value);
			return this;
		}
			
	}
}
