/*
 * Builds the request that logs the event keyed SHOW_EVENT_SCORE_LB_LOCAL, in a plain form and a
 * challenge-scoped form. It carries the same three fields as POST_FAME_AND_POWER: SCORE1 and
 * SCORE2 as numbers and COUNTRY as a string. The event key alone separates the two events. Each
 * setter adds its field to the inherited request object and returns the instance for chaining.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SHOW_EVENT_SCORE_LB_LOCAL : GSTypedRequest<LogEventRequest_SHOW_EVENT_SCORE_LB_LOCAL, LogEventResponse>
	{
		public LogEventRequest_SHOW_EVENT_SCORE_LB_LOCAL() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SHOW_EVENT_SCORE_LB_LOCAL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// AddNumber with a long; Set_SCORE1(3).Set_SCORE2(9) adds SCORE1 3 and SCORE2 9.
		/// </summary>
		public LogEventRequest_SHOW_EVENT_SCORE_LB_LOCAL Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogEventRequest_SHOW_EVENT_SCORE_LB_LOCAL Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
			
		/// <summary>
		/// COUNTRY is passed through as a string with no checking in this code.
		/// </summary>
		public LogEventRequest_SHOW_EVENT_SCORE_LB_LOCAL Set_COUNTRY( string value )
		{
			request.AddString("COUNTRY", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_SHOW_EVENT_SCORE_LB_LOCAL : GSTypedRequest<LogChallengeEventRequest_SHOW_EVENT_SCORE_LB_LOCAL, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_SHOW_EVENT_SCORE_LB_LOCAL() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SHOW_EVENT_SCORE_LB_LOCAL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Throws InvalidCastException if the reply is not a GSData.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_SHOW_EVENT_SCORE_LB_LOCAL SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_SHOW_EVENT_SCORE_LB_LOCAL Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogChallengeEventRequest_SHOW_EVENT_SCORE_LB_LOCAL Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
			
		public LogChallengeEventRequest_SHOW_EVENT_SCORE_LB_LOCAL Set_COUNTRY( string value )
		{
			request.AddString("COUNTRY", value);
			return this;
		}
	}
}
