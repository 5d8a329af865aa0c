/*
 * Builds a "LogChallengeEventRequest" whose eventKey is "SET_QUARANTINE". It names a
 * targetPlayerId and carries numeric quarantine and deleteDocument values, free-text reason and
 * comments, and a challenge instance id. Each setter adds one field and returns the instance for
 * chaining. The reply is cast to GSData and wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_QUARANTINE : GSTypedRequest<LogChallengeEventRequest_SET_QUARANTINE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_QUARANTINE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_QUARANTINE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_QUARANTINE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// The key here is "targetPlayerId" with a lower-case "d", while the ban requests use
		/// "targetPlayerID", so the two requests send different key strings.
		/// </summary>
		public LogChallengeEventRequest_SET_QUARANTINE Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_QUARANTINE Set_quarantine( long value )
		{
			request.AddNumber("quarantine", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_QUARANTINE Set_deleteDocument( long value )
		{
			request.AddNumber("deleteDocument", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_QUARANTINE Set_reason( string value )
		{
			request.AddString("reason", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_QUARANTINE Set_comments( string value )
		{
			request.AddString("comments", value);
			return this;
		}

	}
}
