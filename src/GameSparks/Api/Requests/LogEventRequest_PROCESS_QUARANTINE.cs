/*
 * Builds the request that logs the event keyed PROCESS_QUARANTINE, in a plain form and a
 * challenge-scoped form. Three string setters add shortCode, shortCode2 and shortCode3. Each adds
 * its own key to the inherited request object and returns the instance for chaining. BuildResponse
 * wraps the reply in LogEventResponse or LogChallengeEventResponse to match the form.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_PROCESS_QUARANTINE : GSTypedRequest<LogEventRequest_PROCESS_QUARANTINE, LogEventResponse>
	{
		public LogEventRequest_PROCESS_QUARANTINE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PROCESS_QUARANTINE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The three short-code setters write separate keys, so a caller may set any subset of
		/// them.
		/// </summary>
		public LogEventRequest_PROCESS_QUARANTINE Set_shortCode( string value )
		{
			request.AddString("shortCode", value);
			return this;
		}
			
		public LogEventRequest_PROCESS_QUARANTINE Set_shortCode2( string value )
		{
			request.AddString("shortCode2", value);
			return this;
		}
			
		public LogEventRequest_PROCESS_QUARANTINE Set_shortCode3( string value )
		{
			request.AddString("shortCode3", value);
			return this;
		}
	}
	
	/// <summary>
	/// Same three fields as the plain class, sent as a LogChallengeEventRequest, plus
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_PROCESS_QUARANTINE : GSTypedRequest<LogChallengeEventRequest_PROCESS_QUARANTINE, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_PROCESS_QUARANTINE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PROCESS_QUARANTINE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The cast to GSData throws InvalidCastException if the reply is another GSObject
			// type.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_PROCESS_QUARANTINE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_PROCESS_QUARANTINE Set_shortCode( string value )
		{
			request.AddString("shortCode", value);
			return this;
		}
			
		public LogChallengeEventRequest_PROCESS_QUARANTINE Set_shortCode2( string value )
		{
			request.AddString("shortCode2", value);
			return this;
		}
			
		public LogChallengeEventRequest_PROCESS_QUARANTINE Set_shortCode3( string value )
		{
			request.AddString("shortCode3", value);
			return this;
		}
	}
}
