/*
 * Builds a "LogEventRequest" with eventKey "SET_FORCE_UPDATE" and two string fields, gameVersion
 * and forcedUpdate, set through chained setters, and wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_FORCE_UPDATE : GSTypedRequest<LogEventRequest_SET_FORCE_UPDATE, LogEventResponse>
	{
		public LogEventRequest_SET_FORCE_UPDATE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_FORCE_UPDATE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		public LogEventRequest_SET_FORCE_UPDATE Set_gameVersion( string value )
		{
			request.AddString("gameVersion", value);
			return this;
		}
		
		/// <summary>
		/// forcedUpdate is sent as a string through AddString, not as a number.
		/// </summary>
		public LogEventRequest_SET_FORCE_UPDATE Set_forcedUpdate( string value )
		{
			request.AddString("forcedUpdate", value);
			return this;
		}

	}
}
