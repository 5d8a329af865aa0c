/*
 * Builds a "LogEventRequest" with eventKey "SetClanWarsMatchmakingScoreQuarantine" and the same
 * SCORE1 to SCORE5 numeric setters as the non-quarantine matchmaking score request, chained on one
 * instance, and wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SetClanWarsMatchmakingScoreQuarantine : GSTypedRequest<LogEventRequest_SetClanWarsMatchmakingScoreQuarantine, LogEventResponse>
	{
		public LogEventRequest_SetClanWarsMatchmakingScoreQuarantine() : 
				base("LogEventRequest")
		{
			// This eventKey is the only thing that tells this request apart from
			// LogEventRequest_SetClanWarsMatchmakingScore, so changing it changes which event the
			// request names.
			request.AddString("eventKey", "SetClanWarsMatchmakingScoreQuarantine");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The reply is cast to GSData before it is wrapped.
			return new LogEventResponse((GSData) response);
		}

		
		public LogEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		public LogEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
		
		public LogEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE3( long value )
		{
			request.AddNumber("SCORE3", value);
			return this;
		}
		
		public LogEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE4( long value )
		{
			request.AddNumber("SCORE4", value);
			return this;
		}
		
		public LogEventRequest_SetClanWarsMatchmakingScoreQuarantine Set_SCORE5( long value )
		{
			request.AddNumber("SCORE5", value);
			return this;
		}

	}
}
