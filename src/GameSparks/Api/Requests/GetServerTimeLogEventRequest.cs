/*
 * Sends the GET_SERVER_TIME event with no parameters of its own. The plain form carries only the
 * event key, and the challenge form can add a challenge instance id. Each form casts the reply to
 * GSData and wraps it in its typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Has no setters, so after construction the request is complete and ready to send.
	/// </summary>
	public class LogEventRequest_GET_SERVER_TIME : GSTypedRequest<LogEventRequest_GET_SERVER_TIME, LogEventResponse>
	{
		public LogEventRequest_GET_SERVER_TIME() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_SERVER_TIME");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

	}
	
	public class LogChallengeEventRequest_GET_SERVER_TIME : GSTypedRequest<LogChallengeEventRequest_GET_SERVER_TIME, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_SERVER_TIME() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_SERVER_TIME");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Optional; a challenge request built without this call carries only the event key.
		/// </summary>
		public LogChallengeEventRequest_GET_SERVER_TIME SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}	
}
