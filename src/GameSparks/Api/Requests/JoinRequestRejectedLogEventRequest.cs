/*
 * Builds JOIN_REQUEST_REJECTED event requests in plain and challenge forms, with the same four
 * string setters as the accepted variant: teamId, targetPlayerId, messageId and additional. Each
 * setter adds one key to the request and returns the instance for chaining. The challenge form
 * also accepts a challenge instance id, and each class maps the GSData reply to its own typed
 * response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_JOIN_REQUEST_REJECTED : GSTypedRequest<LogEventRequest_JOIN_REQUEST_REJECTED, LogEventResponse>
	{
		public LogEventRequest_JOIN_REQUEST_REJECTED() : base("LogEventRequest")
		{
			request.AddString("eventKey", "JOIN_REQUEST_REJECTED");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Only the event key set in the constructor separates this request from the accepted
		/// variant; the teamId key is written the same way.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_REJECTED Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		/// <summary>
		/// Lowercase-d targetPlayerId, the same spelling as in the accepted variant.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_REJECTED Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		/// <summary>
		/// Adds messageId as given, with no format check.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_REJECTED Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
		/// <summary>
		/// Optional string. If it is never called, no additional key is added.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_REJECTED Set_additional( string value )
		{
			request.AddString("additional", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_JOIN_REQUEST_REJECTED : GSTypedRequest<LogChallengeEventRequest_JOIN_REQUEST_REJECTED, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_JOIN_REQUEST_REJECTED() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "JOIN_REQUEST_REJECTED");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Challenge-only key. The calls can be chained in any order because each setter writes a
		/// distinct key.
		/// </summary>
		public LogChallengeEventRequest_JOIN_REQUEST_REJECTED SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_JOIN_REQUEST_REJECTED Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		public LogChallengeEventRequest_JOIN_REQUEST_REJECTED Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		public LogChallengeEventRequest_JOIN_REQUEST_REJECTED Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
		/// <summary>
		/// Mirrors the plain form's Set_additional and returns this so the chain can end here
		/// before the request is sent.
		/// </summary>
		public LogChallengeEventRequest_JOIN_REQUEST_REJECTED Set_additional( string value )
		{
			request.AddString("additional", value);
			return this;
		}
	}	
}
