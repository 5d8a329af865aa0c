/*
 * Builds GET_PUSH_MESSAGE_FLAG event requests as either a LogEventRequest or a
 * LogChallengeEventRequest, each with a setter for a string named key. The constructor adds
 * eventKey, and the setter then adds a second entry whose name is literally "key". BuildResponse
 * wraps the GSData reply in the response type that matches the request kind.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_PUSH_MESSAGE_FLAG : GSTypedRequest<LogEventRequest_GET_PUSH_MESSAGE_FLAG, LogEventResponse>
	{
		public LogEventRequest_GET_PUSH_MESSAGE_FLAG() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_PUSH_MESSAGE_FLAG");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// The entry name here is "key", which is distinct from the "eventKey" entry the
		/// constructor writes, so the two never collide.
		/// </summary>
		public LogEventRequest_GET_PUSH_MESSAGE_FLAG Set_key( string value )
		{
			request.AddString("key", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_GET_PUSH_MESSAGE_FLAG : GSTypedRequest<LogChallengeEventRequest_GET_PUSH_MESSAGE_FLAG, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_PUSH_MESSAGE_FLAG() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_PUSH_MESSAGE_FLAG");
		}

		/// <summary>
		/// Returns a LogChallengeEventResponse instead of a LogEventResponse; this is the only
		/// response difference from the plain form.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GET_PUSH_MESSAGE_FLAG SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_PUSH_MESSAGE_FLAG Set_key( string value )
		{
			request.AddString("key", value);
			return this;
		}
	}	
}
