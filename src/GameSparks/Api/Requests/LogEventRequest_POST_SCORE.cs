/*
 * Builds the request that logs the event keyed POST_SCORE, in a plain form and a challenge-scoped
 * form. Each form can set one numeric field, SCORE, and one string field, CITY_NAME. Each setter
 * adds its field to the inherited request object and returns the same instance for chaining.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_POST_SCORE : GSTypedRequest<LogEventRequest_POST_SCORE, LogEventResponse>
	{
		public LogEventRequest_POST_SCORE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "POST_SCORE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Unlike the numbered SCORE1 and SCORE2 fields of other events, this event uses the single
		/// key SCORE.
		/// </summary>
		public LogEventRequest_POST_SCORE Set_SCORE( long value )
		{
			request.AddNumber("SCORE", value);
			return this;
		}
			
		public LogEventRequest_POST_SCORE Set_CITY_NAME( string value )
		{
			request.AddString("CITY_NAME", value);
			return this;
		}
	}
	
	/// <summary>
	/// Same fields as the plain class, sent as a LogChallengeEventRequest, plus a setter for
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_POST_SCORE : GSTypedRequest<LogChallengeEventRequest_POST_SCORE, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_POST_SCORE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "POST_SCORE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The cast to GSData throws InvalidCastException if the reply is another GSObject
			// type.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_POST_SCORE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_POST_SCORE Set_SCORE( long value )
		{
			request.AddNumber("SCORE", value);
			return this;
		}
			
		public LogChallengeEventRequest_POST_SCORE Set_CITY_NAME( string value )
		{
			request.AddString("CITY_NAME", value);
			return this;
		}
	}
}
