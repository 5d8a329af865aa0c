/*
 * Builds the request that logs the event keyed QUARANTINE_MODIFY_USER_DATA, in a plain form and a
 * challenge-scoped form. One setter adds the string targetPlayerId and two add the numbers gems
 * and fame. Each setter returns the same instance for chaining. BuildResponse wraps the reply in
 * the typed response that matches the form.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_QUARANTINE_MODIFY_USER_DATA : GSTypedRequest<LogEventRequest_QUARANTINE_MODIFY_USER_DATA, LogEventResponse>
	{
		public LogEventRequest_QUARANTINE_MODIFY_USER_DATA() : base("LogEventRequest")
		{
			request.AddString("eventKey", "QUARANTINE_MODIFY_USER_DATA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The key is spelled targetPlayerId with a lowercase d, which is a different key string
		/// from the targetPlayerID of the clan-master requests.
		/// </summary>
		public LogEventRequest_QUARANTINE_MODIFY_USER_DATA Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
			
		/// <summary>
		/// gems and fame are sent as numbers from long values; Set_gems(50) adds gems with the
		/// value 50.
		/// </summary>
		public LogEventRequest_QUARANTINE_MODIFY_USER_DATA Set_gems( long value )
		{
			request.AddNumber("gems", value);
			return this;
		}
			
		public LogEventRequest_QUARANTINE_MODIFY_USER_DATA Set_fame( long value )
		{
			request.AddNumber("fame", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_QUARANTINE_MODIFY_USER_DATA : GSTypedRequest<LogChallengeEventRequest_QUARANTINE_MODIFY_USER_DATA, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_QUARANTINE_MODIFY_USER_DATA() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "QUARANTINE_MODIFY_USER_DATA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The cast to GSData throws InvalidCastException if the reply is another GSObject
			// type.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_QUARANTINE_MODIFY_USER_DATA SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_QUARANTINE_MODIFY_USER_DATA Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
			
		public LogChallengeEventRequest_QUARANTINE_MODIFY_USER_DATA Set_gems( long value )
		{
			request.AddNumber("gems", value);
			return this;
		}
			
		public LogChallengeEventRequest_QUARANTINE_MODIFY_USER_DATA Set_fame( long value )
		{
			request.AddNumber("fame", value);
			return this;
		}
	}
}
