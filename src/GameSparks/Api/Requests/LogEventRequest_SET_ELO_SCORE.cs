/*
 * Builds a "LogEventRequest" with eventKey "SET_ELO_SCORE" and one numeric elo field, and wraps
 * the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_ELO_SCORE : GSTypedRequest<LogEventRequest_SET_ELO_SCORE, LogEventResponse>
	{
		public LogEventRequest_SET_ELO_SCORE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_ELO_SCORE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		/// <summary>
		/// For example, Set_elo(1200) adds elo = 1200 next to the eventKey.
		/// </summary>
		public LogEventRequest_SET_ELO_SCORE Set_elo( long value )
		{
			request.AddNumber("elo", value);
			return this;
		}

	}
}
