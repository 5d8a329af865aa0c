/*
 * Builds a "LogEventRequest" with eventKey "SET_MAINTENANCE_MODE", a playerID string and numeric
 * maintenanceActivated and resetForce fields, and wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_MAINTENANCE_MODE : GSTypedRequest<LogEventRequest_SET_MAINTENANCE_MODE, LogEventResponse>
	{
		public LogEventRequest_SET_MAINTENANCE_MODE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_MAINTENANCE_MODE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		/// <summary>
		/// The key is sent as "playerID" with a capital D, spelled exactly as written.
		/// </summary>
		public LogEventRequest_SET_MAINTENANCE_MODE Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
		
		/// <summary>
		/// Both numeric fields pass any long straight to AddNumber, with no range check in this
		/// class.
		/// </summary>
		public LogEventRequest_SET_MAINTENANCE_MODE Set_maintenanceActivated( long value )
		{
			request.AddNumber("maintenanceActivated", value);
			return this;
		}
		
		public LogEventRequest_SET_MAINTENANCE_MODE Set_resetForce( long value )
		{
			request.AddNumber("resetForce", value);
			return this;
		}

	}
}
