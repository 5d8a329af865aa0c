/*
 * Builds a "LogChallengeEventRequest" with eventKey "SHOW_EVENT_FAME_LB", a challenge instance id
 * and two numeric fields, SCORE1 and SCORE2, and wraps the reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SHOW_EVENT_FAME_LB : GSTypedRequest<LogChallengeEventRequest_SHOW_EVENT_FAME_LB, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SHOW_EVENT_FAME_LB() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SHOW_EVENT_FAME_LB");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SHOW_EVENT_FAME_LB SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// For example, Set_SCORE1(10).Set_SCORE2(20) adds SCORE1 = 10 and SCORE2 = 20; neither
		/// setter requires the other to be called.
		/// </summary>
		public LogChallengeEventRequest_SHOW_EVENT_FAME_LB Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
		
		public LogChallengeEventRequest_SHOW_EVENT_FAME_LB Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}

	}
}
