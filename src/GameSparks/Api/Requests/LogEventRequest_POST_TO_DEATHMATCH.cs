/*
 * Builds the request that logs the event keyed POST_TO_DEATHMATCH, in a plain form and a
 * challenge-scoped form. The constructor sets the request type and event key. The setters add
 * SCORE1 and SCORE2 as numbers and SETUP as a string, each returning the instance so calls can be
 * chained. BuildResponse wraps the reply in the response type that matches the form.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_POST_TO_DEATHMATCH : GSTypedRequest<LogEventRequest_POST_TO_DEATHMATCH, LogEventResponse>
	{
		public LogEventRequest_POST_TO_DEATHMATCH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "POST_TO_DEATHMATCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_POST_TO_DEATHMATCH Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogEventRequest_POST_TO_DEATHMATCH Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
			
		/// <summary>
		/// SETUP is added as a string; this code passes it through unchanged and does not parse it.
		/// </summary>
		public LogEventRequest_POST_TO_DEATHMATCH Set_SETUP( string value )
		{
			request.AddString("SETUP", value);
			return this;
		}
	}
	
	/// <summary>
	/// The challenge form adds challengeInstanceId and uses the LogChallengeEventRequest type.
	/// </summary>
	public class LogChallengeEventRequest_POST_TO_DEATHMATCH : GSTypedRequest<LogChallengeEventRequest_POST_TO_DEATHMATCH, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_POST_TO_DEATHMATCH() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "POST_TO_DEATHMATCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Throws InvalidCastException if the reply object is not a GSData.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_POST_TO_DEATHMATCH SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_POST_TO_DEATHMATCH Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}
			
		public LogChallengeEventRequest_POST_TO_DEATHMATCH Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}
			
		public LogChallengeEventRequest_POST_TO_DEATHMATCH Set_SETUP( string value )
		{
			request.AddString("SETUP", value);
			return this;
		}
	}
}
