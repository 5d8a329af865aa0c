/*
 * Builds a "LogChallengeEventRequest" with eventKey CLAN_WARS_FIND_A_MATCH. Chained setters add a
 * challenge instance id, a team id and three numbers: matchmaking power, how many to find and the
 * largest power difference. The reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_FIND_A_MATCH : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_FIND_A_MATCH, LogChallengeEventResponse>
	{
		/// <summary>
		/// The base constructor names the request type first; eventKey is then added so it is
		/// present whatever setters follow.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_FIND_A_MATCH() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_FIND_A_MATCH");
		}
		
		/// <summary>
		/// Turns the reply into the typed response by casting it to GSData, which it must be at run
		/// time.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_FIND_A_MATCH SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// Takes a long and adds it as a number, so Set_matchmakingPower(1500) adds
		/// matchmakingPower = 1500.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_FIND_A_MATCH Set_matchmakingPower( long value )
		{
			request.AddNumber("matchmakingPower", value);
			return this;
		}
			
		public LogChallengeEventRequest_CLAN_WARS_FIND_A_MATCH Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Adds the count as a number; the code sets no lower or upper bound on it.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_FIND_A_MATCH Set_numberToFind( long value )
		{
			request.AddNumber("numberToFind", value);
			return this;
		}
			
		/// <summary>
		/// Adds maxPowerDelta as a number with no check on its sign or size.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_FIND_A_MATCH Set_maxPowerDelta( long value )
		{
			request.AddNumber("maxPowerDelta", value);
			return this;
		}
			
	}
}
