/*
 * Builds the request that logs the event keyed POST_FAME_AND_POWER, in a plain form and a
 * challenge-scoped form. Each constructor fixes the request type and event key. Then the setters
 * add SCORE1 and SCORE2 as numbers and COUNTRY as a string, each returning the same instance for
 * chaining. BuildResponse wraps the reply in LogEventResponse or LogChallengeEventResponse to
 * match the form.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_POST_FAME_AND_POWER : GSTypedRequest<LogEventRequest_POST_FAME_AND_POWER, LogEventResponse>
	{
		public LogEventRequest_POST_FAME_AND_POWER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "POST_FAME_AND_POWER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Takes a long, so a value such as 1200 is added through AddNumber under the key SCORE1.
		/// </summary>
		public LogEventRequest_POST_FAME_AND_POWER Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogEventRequest_POST_FAME_AND_POWER Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
			
		public LogEventRequest_POST_FAME_AND_POWER Set_COUNTRY( string value )
		{
			// COUNTRY is sent as a plain string; this code does no format check on it.
			request.AddString("COUNTRY", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_POST_FAME_AND_POWER : GSTypedRequest<LogChallengeEventRequest_POST_FAME_AND_POWER, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_POST_FAME_AND_POWER() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "POST_FAME_AND_POWER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Adds challengeInstanceId to the challenge form, which the plain form lacks.
		/// </summary>
		public LogChallengeEventRequest_POST_FAME_AND_POWER SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_POST_FAME_AND_POWER Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogChallengeEventRequest_POST_FAME_AND_POWER Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
			
		public LogChallengeEventRequest_POST_FAME_AND_POWER Set_COUNTRY( string value )
		{
			request.AddString("COUNTRY", value);
			return this;
		}
	}
}
