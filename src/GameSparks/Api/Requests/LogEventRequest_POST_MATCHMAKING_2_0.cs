/*
 * Builds the request that logs the event keyed POST_MATCHMAKING_2_0, in a plain form and a
 * challenge-scoped form. The constructor adds the request type and event key. Then three setters
 * add the numeric fields SCORE1, SCORE2 and SCORE3, each returning the instance for chaining.
 * BuildResponse casts the reply to GSData and wraps it in the typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_POST_MATCHMAKING_2_0 : GSTypedRequest<LogEventRequest_POST_MATCHMAKING_2_0, LogEventResponse>
	{
		public LogEventRequest_POST_MATCHMAKING_2_0() : base("LogEventRequest")
		{
			request.AddString("eventKey", "POST_MATCHMAKING_2_0");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Each score setter goes through AddNumber with a long, so new
		/// LogEventRequest_POST_MATCHMAKING_2_0().Set_SCORE1(10).Set_SCORE2(20) adds SCORE1 10 and
		/// SCORE2 20 beside the event key.
		/// </summary>
		public LogEventRequest_POST_MATCHMAKING_2_0 Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogEventRequest_POST_MATCHMAKING_2_0 Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
			
		public LogEventRequest_POST_MATCHMAKING_2_0 Set_SCORE3( long value )
		{
			request.AddNumber("SCORE3", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_POST_MATCHMAKING_2_0 : GSTypedRequest<LogChallengeEventRequest_POST_MATCHMAKING_2_0, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_POST_MATCHMAKING_2_0() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "POST_MATCHMAKING_2_0");
		}
		
		/// <summary>
		/// Throws InvalidCastException if the reply object is not a GSData.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Adds the challenge instance id, which is only needed for the challenge form.
		/// </summary>
		public LogChallengeEventRequest_POST_MATCHMAKING_2_0 SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_POST_MATCHMAKING_2_0 Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogChallengeEventRequest_POST_MATCHMAKING_2_0 Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
			
		public LogChallengeEventRequest_POST_MATCHMAKING_2_0 Set_SCORE3( long value )
		{
			request.AddNumber("SCORE3", value);
			return this;
		}
	}
}
