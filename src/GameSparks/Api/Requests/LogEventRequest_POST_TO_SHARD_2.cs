/*
 * Builds the request that logs the event keyed POST_TO_SHARD_2, in a plain form and a
 * challenge-scoped form. Field for field it matches the POST_TO_SHARD classes, with numeric SCORE1
 * and SCORE2; only the event key string differs, and that key alone selects which event is logged.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_POST_TO_SHARD_2 : GSTypedRequest<LogEventRequest_POST_TO_SHARD_2, LogEventResponse>
	{
		public LogEventRequest_POST_TO_SHARD_2() : base("LogEventRequest")
		{
			// Keep this key distinct from POST_TO_SHARD, since it is the only thing that tells the
			// two requests apart.
			request.AddString("eventKey", "POST_TO_SHARD_2");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_POST_TO_SHARD_2 Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogEventRequest_POST_TO_SHARD_2 Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_POST_TO_SHARD_2 : GSTypedRequest<LogChallengeEventRequest_POST_TO_SHARD_2, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_POST_TO_SHARD_2() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "POST_TO_SHARD_2");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Throws InvalidCastException if the reply is not a GSData.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_POST_TO_SHARD_2 SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_POST_TO_SHARD_2 Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogChallengeEventRequest_POST_TO_SHARD_2 Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
	}
}
