/*
 * Builds a "LogChallengeEventRequest" with eventKey "SET_FORCE_UPDATE", two string fields,
 * gameVersion and forcedUpdate, and a challenge instance id. Each setter returns the same
 * instance, so a request can be assembled in one chained expression, and the reply becomes a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_FORCE_UPDATE : GSTypedRequest<LogChallengeEventRequest_SET_FORCE_UPDATE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_FORCE_UPDATE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_FORCE_UPDATE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_FORCE_UPDATE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_SET_FORCE_UPDATE Set_gameVersion( string value )
		{
			request.AddString("gameVersion", value);
			return this;
		}
		
		/// <summary>
		/// forcedUpdate is sent as a string through AddString, not as a number.
		/// </summary>
		public LogChallengeEventRequest_SET_FORCE_UPDATE Set_forcedUpdate( string value )
		{
			request.AddString("forcedUpdate", value);
			return this;
		}

	}
}
