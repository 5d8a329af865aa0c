/*
 * Builds GET_USER_BAN event requests as a plain or challenge log event, each with an optional
 * target player id. The constructor adds the event key, the setter adds targetPlayerID, and
 * BuildResponse wraps the GSData reply in the typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_USER_BAN : GSTypedRequest<LogEventRequest_GET_USER_BAN, LogEventResponse>
	{
		public LogEventRequest_GET_USER_BAN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_USER_BAN");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// The key is written exactly as targetPlayerID, with a capital D, which is a different
		/// string from the targetPlayerId key used by other request classes in this namespace.
		/// </summary>
		public LogEventRequest_GET_USER_BAN Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_GET_USER_BAN : GSTypedRequest<LogChallengeEventRequest_GET_USER_BAN, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_USER_BAN() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_USER_BAN");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GET_USER_BAN SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Uses the same targetPlayerID spelling as the plain form, so both forms send an identical
		/// key.
		/// </summary>
		public LogChallengeEventRequest_GET_USER_BAN Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
	}	
}
