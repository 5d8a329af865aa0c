/*
 * Builds the request that logs the event keyed PURGE_SYSTEM_UPLOADED_FILES, in a plain form and a
 * challenge-scoped form. The one event field is the string playerID, added by its setter, which
 * returns the instance for chaining. The challenge form can also set challengeInstanceId.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_PURGE_SYSTEM_UPLOADED_FILES : GSTypedRequest<LogEventRequest_PURGE_SYSTEM_UPLOADED_FILES, LogEventResponse>
	{
		public LogEventRequest_PURGE_SYSTEM_UPLOADED_FILES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PURGE_SYSTEM_UPLOADED_FILES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The key is playerID, a different string from the targetPlayerID and targetPlayerId keys
		/// used by other events here.
		/// </summary>
		public LogEventRequest_PURGE_SYSTEM_UPLOADED_FILES Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_PURGE_SYSTEM_UPLOADED_FILES : GSTypedRequest<LogChallengeEventRequest_PURGE_SYSTEM_UPLOADED_FILES, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_PURGE_SYSTEM_UPLOADED_FILES() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PURGE_SYSTEM_UPLOADED_FILES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Throws InvalidCastException if the reply object is not a GSData.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_PURGE_SYSTEM_UPLOADED_FILES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_PURGE_SYSTEM_UPLOADED_FILES Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
	}
}
