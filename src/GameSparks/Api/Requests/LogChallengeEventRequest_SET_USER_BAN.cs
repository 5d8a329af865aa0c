/*
 * Builds a "LogChallengeEventRequest" with eventKey "SET_USER_BAN". It carries a challenge
 * instance id, a targetPlayerID, numeric banned and minutes values, and the string keys
 * banReasonKey and banTypeKey. Setters chain on one instance, and the reply is wrapped as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_USER_BAN : GSTypedRequest<LogChallengeEventRequest_SET_USER_BAN, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_USER_BAN() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_USER_BAN");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_USER_BAN SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_SET_USER_BAN Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_USER_BAN Set_banned( long value )
		{
			request.AddNumber("banned", value);
			return this;
		}
		
		/// <summary>
		/// minutes is passed as a long without any check, so zero or negative values reach the
		/// request unchanged.
		/// </summary>
		public LogChallengeEventRequest_SET_USER_BAN Set_minutes( long value )
		{
			request.AddNumber("minutes", value);
			return this;
		}
		
		/// <summary>
		/// banReasonKey and banTypeKey are both sent as strings, not as numbers.
		/// </summary>
		public LogChallengeEventRequest_SET_USER_BAN Set_banReasonKey( string value )
		{
			request.AddString("banReasonKey", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_USER_BAN Set_banTypeKey( string value )
		{
			request.AddString("banTypeKey", value);
			return this;
		}

	}
}
