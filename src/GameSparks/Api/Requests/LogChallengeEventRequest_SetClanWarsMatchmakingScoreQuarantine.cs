/*
 * Builds a "LogChallengeEventRequest" with eventKey "SetClanWarsMatchmakingScoreQuarantine". Its
 * challenge instance id and SCORE1 to SCORE5 numeric setters are the same as those of
 * LogChallengeEventRequest_SetClanWarsMatchmakingScore, so only the eventKey string differs.
 * Setters chain on one instance, and the reply is cast to GSData and wrapped as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SetClanWarsMatchmakingScoreQuarantine : GSTypedRequest<LogChallengeEventRequest_SetClanWarsMatchmakingScoreQuarantine, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SetClanWarsMatchmakingScoreQuarantine() : 
				base("LogChallengeEventRequest")
		{
			// The fields added below are identical to the other matchmaking score class, so this
			// eventKey is the only field that tells the two classes' requests apart.
			request.AddString("eventKey", "SetClanWarsMatchmakingScoreQuarantine");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScoreQuarantine SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// Like every setter here, this adds the long through AddNumber with no range check.
		/// </summary>
		public LogChallengeEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE3( long value )
		{
			request.AddNumber("SCORE3", value);
			return this;
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE4( long value )
		{
			request.AddNumber("SCORE4", value);
			return this;
		}
		
		public LogChallengeEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE5( long value )
		{
			request.AddNumber("SCORE5", value);
			return this;
		}

	}
}
