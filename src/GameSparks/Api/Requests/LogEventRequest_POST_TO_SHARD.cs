/*
 * Builds the request that logs the event keyed POST_TO_SHARD, in a plain form and a
 * challenge-scoped form. Each form adds its request type and event key in the constructor. The two
 * numeric setters, SCORE1 and SCORE2, return the same instance for chaining. BuildResponse wraps
 * the reply in the typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_POST_TO_SHARD : GSTypedRequest<LogEventRequest_POST_TO_SHARD, LogEventResponse>
	{
		public LogEventRequest_POST_TO_SHARD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "POST_TO_SHARD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Goes through AddNumber with a long; Set_SCORE1(7) adds SCORE1 with the value 7.
		/// </summary>
		public LogEventRequest_POST_TO_SHARD Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogEventRequest_POST_TO_SHARD Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_POST_TO_SHARD : GSTypedRequest<LogChallengeEventRequest_POST_TO_SHARD, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_POST_TO_SHARD() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "POST_TO_SHARD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// This field exists only on the challenge form.
		/// </summary>
		public LogChallengeEventRequest_POST_TO_SHARD SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_POST_TO_SHARD Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogChallengeEventRequest_POST_TO_SHARD Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
}
