/*
 * Builds a "LogChallengeEventRequest" with eventKey "SetClanWarsMatchmakingScore", carrying a
 * challenge instance id and five numeric fields, SCORE1 to SCORE5. Every setter adds one field and
 * returns the same instance, so any subset can be chained in any order. The reply is wrapped as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SetClanWarsMatchmakingScore : GSTypedRequest<LogChallengeEventRequest_SetClanWarsMatchmakingScore, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SetClanWarsMatchmakingScore() : 
				base("LogChallengeEventRequest")
		{
			// This eventKey is in mixed case, unlike upper-case keys such as "SET_USER_BAN", and
			// it is sent exactly as written.
			request.AddString("eventKey", "SetClanWarsMatchmakingScore");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScore SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScore Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScore Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScore Set_SCORE3( long value )
		{
			request.AddNumber("SCORE3", value);
			return this;
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScore Set_SCORE4( long value )
		{
			request.AddNumber("SCORE4", value);
			return this;
		}
		
		/// <summary>
		/// SCORE5 is the last score field that this class exposes.
		/// </summary>
		public LogChallengeEventRequest_SetClanWarsMatchmakingScore Set_SCORE5( long value )
		{
			request.AddNumber("SCORE5", value);
			return this;
		}

	}
}
