/*
 * Sends the GET_UPLOADED_FILE event through either a LogEventRequest or a
 * LogChallengeEventRequest, and both accept an upload id as a string key. The challenge form can
 * also carry a challenge instance id. BuildResponse in each class casts the reply to GSData and
 * returns the matching typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_UPLOADED_FILE : GSTypedRequest<LogEventRequest_GET_UPLOADED_FILE, LogEventResponse>
	{
		public LogEventRequest_GET_UPLOADED_FILE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_UPLOADED_FILE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Returns this so the request can be built and sent in one chain. This class does not
		/// require the call, so a request without it has no uploadId key.
		/// </summary>
		public LogEventRequest_GET_UPLOADED_FILE Set_uploadId( string value )
		{
			request.AddString("uploadId", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_GET_UPLOADED_FILE : GSTypedRequest<LogChallengeEventRequest_GET_UPLOADED_FILE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_UPLOADED_FILE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_UPLOADED_FILE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Adds challengeInstanceId. It can be chained before or after Set_uploadId, because each
		/// call writes its own key.
		/// </summary>
		public LogChallengeEventRequest_GET_UPLOADED_FILE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_UPLOADED_FILE Set_uploadId( string value )
		{
			request.AddString("uploadId", value);
			return this;
		}
	}	
}
