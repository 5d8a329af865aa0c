/*
 * Builds a "LogEventRequest" with eventKey "SetClanWarsMatchmakingScore" and five numeric fields,
 * SCORE1 to SCORE5. Each setter adds one field and returns the instance, so any subset can be
 * chained in any order, and the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SetClanWarsMatchmakingScore : GSTypedRequest<LogEventRequest_SetClanWarsMatchmakingScore, LogEventResponse>
	{
		public LogEventRequest_SetClanWarsMatchmakingScore() : 
				base("LogEventRequest")
		{
			// This mixed-case eventKey is sent exactly as written, unlike the upper-case keys of
			// the other requests.
			request.AddString("eventKey", "SetClanWarsMatchmakingScore");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		public LogEventRequest_SetClanWarsMatchmakingScore Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		public LogEventRequest_SetClanWarsMatchmakingScore Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
		
		public LogEventRequest_SetClanWarsMatchmakingScore Set_SCORE3( long value )
		{
			request.AddNumber("SCORE3", value);
			return this;
		}
		
		public LogEventRequest_SetClanWarsMatchmakingScore Set_SCORE4( long value )
		{
			request.AddNumber("SCORE4", value);
			return this;
		}
		
		public LogEventRequest_SetClanWarsMatchmakingScore Set_SCORE5( long value )
		{
			request.AddNumber("SCORE5", value);
			return this;
		}

	}
}
