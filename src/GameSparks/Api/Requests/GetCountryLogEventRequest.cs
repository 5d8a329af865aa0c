/*
 * Builds requests that send the event key GET_COUNTRY, either as a LogEventRequest or as a
 * LogChallengeEventRequest that can also carry a challenge instance id. Each constructor fixes the
 * request type and the event key, and each BuildResponse wraps the server reply in the matching
 * typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_COUNTRY : GSTypedRequest<LogEventRequest_GET_COUNTRY, LogEventResponse>
	{
		public LogEventRequest_GET_COUNTRY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_COUNTRY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The cast to GSData throws InvalidCastException if the reply object is a GSObject
			// that is not a GSData.
			return new LogEventResponse((GSData)response);
		}

	}
	
	public class LogChallengeEventRequest_GET_COUNTRY : GSTypedRequest<LogChallengeEventRequest_GET_COUNTRY, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_COUNTRY() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_COUNTRY");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The challenge form has only this extra key, so the key set is the event key plus,
		/// optionally, challengeInstanceId.
		/// </summary>
		public LogChallengeEventRequest_GET_COUNTRY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}	
}
