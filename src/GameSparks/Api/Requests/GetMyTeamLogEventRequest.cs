/*
 * Sends the GET_MY_TEAM event as a plain log event request or a challenge log event request, each
 * with an optional lastEventSeen value. Construction sets the request type and the event key, the
 * setter appends one more key, and BuildResponse casts the reply to GSData before wrapping it.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_MY_TEAM : GSTypedRequest<LogEventRequest_GET_MY_TEAM, LogEventResponse>
	{
		public LogEventRequest_GET_MY_TEAM() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_MY_TEAM");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Unlike the string setters in the other request classes, this one takes a long and passes
		/// it to AddNumber, e.g. Set_lastEventSeen(42) adds lastEventSeen with the number 42 and
		/// not the text "42".
		/// </summary>
		public LogEventRequest_GET_MY_TEAM Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_GET_MY_TEAM : GSTypedRequest<LogChallengeEventRequest_GET_MY_TEAM, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_MY_TEAM() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_MY_TEAM");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GET_MY_TEAM SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Same key and same AddNumber call as the plain form, so both forms send lastEventSeen
		/// with the same type.
		/// </summary>
		public LogChallengeEventRequest_GET_MY_TEAM Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
	}	
}
