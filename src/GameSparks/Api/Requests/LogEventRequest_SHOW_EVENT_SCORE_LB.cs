/*
 * Builds a "LogEventRequest" with eventKey "SHOW_EVENT_SCORE_LB" and numeric SCORE1 and SCORE2
 * fields, and wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SHOW_EVENT_SCORE_LB : GSTypedRequest<LogEventRequest_SHOW_EVENT_SCORE_LB, LogEventResponse>
	{
		public LogEventRequest_SHOW_EVENT_SCORE_LB() : 
				base("LogEventRequest")
		{
			// This eventKey is the only difference from the SHOW_EVENT_FAME_LB request, which sets
			// the same two score fields.
			request.AddString("eventKey", "SHOW_EVENT_SCORE_LB");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		public LogEventRequest_SHOW_EVENT_SCORE_LB Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		public LogEventRequest_SHOW_EVENT_SCORE_LB Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}

	}
}
