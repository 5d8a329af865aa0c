/*
 * Sends the LOAD_USER_INFO event as a plain or challenge log event request, with an optional
 * target player id stored under the key playerIdTarget. The constructor writes the request type
 * and event key, the setter adds the id, and BuildResponse wraps the GSData reply in
 * LogEventResponse or LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_LOAD_USER_INFO : GSTypedRequest<LogEventRequest_LOAD_USER_INFO, LogEventResponse>
	{
		public LogEventRequest_LOAD_USER_INFO() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LOAD_USER_INFO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// The key name is playerIdTarget, a different word order from the targetPlayerId keys used
		/// by other requests in this namespace.
		/// </summary>
		public LogEventRequest_LOAD_USER_INFO Set_playerIdTarget( string value )
		{
			request.AddString("playerIdTarget", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_LOAD_USER_INFO : GSTypedRequest<LogChallengeEventRequest_LOAD_USER_INFO, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_LOAD_USER_INFO() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "LOAD_USER_INFO");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Adds challengeInstanceId. It is independent of playerIdTarget, so either can be set
		/// first.
		/// </summary>
		public LogChallengeEventRequest_LOAD_USER_INFO SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Same key as the plain form, so both forms send the id under playerIdTarget.
		/// </summary>
		public LogChallengeEventRequest_LOAD_USER_INFO Set_playerIdTarget( string value )
		{
			request.AddString("playerIdTarget", value);
			return this;
		}
	}	
}
