/*
 * Builds a "LogChallengeEventRequest" with eventKey "SET_MAINTENANCE_MODE". It carries a challenge
 * instance id, a playerID string and the numeric fields maintenanceActivated and resetForce, and
 * wraps the reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_MAINTENANCE_MODE : GSTypedRequest<LogChallengeEventRequest_SET_MAINTENANCE_MODE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_MAINTENANCE_MODE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_MAINTENANCE_MODE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_MAINTENANCE_MODE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// The key "playerID" ends in a capital D, unlike "challengeInstanceId"; keys are sent
		/// exactly as written here.
		/// </summary>
		public LogChallengeEventRequest_SET_MAINTENANCE_MODE Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
		
		/// <summary>
		/// No range check is applied to maintenanceActivated or resetForce, so any long is passed
		/// straight to AddNumber.
		/// </summary>
		public LogChallengeEventRequest_SET_MAINTENANCE_MODE Set_maintenanceActivated( long value )
		{
			request.AddNumber("maintenanceActivated", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_MAINTENANCE_MODE Set_resetForce( long value )
		{
			request.AddNumber("resetForce", value);
			return this;
		}

	}
}
