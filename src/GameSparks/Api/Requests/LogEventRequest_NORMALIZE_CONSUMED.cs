/*
 * Builds the NORMALIZE_CONSUMED event request in a plain form and a challenge form. Apart from the
 * event key, the only field either form can set is the challenge form's challengeInstanceId.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_NORMALIZE_CONSUMED : GSTypedRequest<LogEventRequest_NORMALIZE_CONSUMED, LogEventResponse>
	{
		/// <summary>
		/// With no setters, an instance holds its full payload as soon as the constructor has added
		/// the event key.
		/// </summary>
		public LogEventRequest_NORMALIZE_CONSUMED() : base("LogEventRequest")
		{
			request.AddString("eventKey", "NORMALIZE_CONSUMED");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	public class LogChallengeEventRequest_NORMALIZE_CONSUMED : GSTypedRequest<LogChallengeEventRequest_NORMALIZE_CONSUMED, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_NORMALIZE_CONSUMED() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "NORMALIZE_CONSUMED");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_NORMALIZE_CONSUMED SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
