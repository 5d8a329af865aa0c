/*
 * Builds a "LogChallengeEventRequest" with eventKey CLAN_WARS_FIND_PLAYERS. Chained setters add a
 * challenge instance id, a team id, a player power and the largest allowed power difference. Its
 * reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_FIND_PLAYERS : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_FIND_PLAYERS, LogChallengeEventResponse>
	{
		/// <summary>
		/// After the base constructor records the request type, the fixed eventKey is written so
		/// each instance carries it before any setter.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_FIND_PLAYERS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_FIND_PLAYERS");
		}
		
		/// <summary>
		/// Casts the raw reply to GSData and wraps it; a reply that is not a GSData fails the cast.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_FIND_PLAYERS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CLAN_WARS_FIND_PLAYERS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Stores the power as a number, for example Set_playerPower(800) adds playerPower = 800.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_FIND_PLAYERS Set_playerPower( long value )
		{
			request.AddNumber("playerPower", value);
			return this;
		}
			
		/// <summary>
		/// The value is passed on unchecked, so a negative delta goes out as given.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_FIND_PLAYERS Set_maxPowerDelta( long value )
		{
			request.AddNumber("maxPowerDelta", value);
			return this;
		}
			
	}
}
