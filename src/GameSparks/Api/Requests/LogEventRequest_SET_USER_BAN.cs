/*
 * Builds a "LogEventRequest" with eventKey "SET_USER_BAN", carrying targetPlayerID, numeric banned
 * and minutes values, and banReasonKey and banTypeKey strings, and wraps the reply as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_USER_BAN : GSTypedRequest<LogEventRequest_SET_USER_BAN, LogEventResponse>
	{
		public LogEventRequest_SET_USER_BAN() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_USER_BAN");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		public LogEventRequest_SET_USER_BAN Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
		
		public LogEventRequest_SET_USER_BAN Set_banned( long value )
		{
			request.AddNumber("banned", value);
			return this;
		}
		
		/// <summary>
		/// minutes is not checked, so zero or negative values are sent as given.
		/// </summary>
		public LogEventRequest_SET_USER_BAN Set_minutes( long value )
		{
			request.AddNumber("minutes", value);
			return this;
		}
		
		/// <summary>
		/// The reason key and the type key are both plain strings.
		/// </summary>
		public LogEventRequest_SET_USER_BAN Set_banReasonKey( string value )
		{
			request.AddString("banReasonKey", value);
			return this;
		}
		
		public LogEventRequest_SET_USER_BAN Set_banTypeKey( string value )
		{
			request.AddString("banTypeKey", value);
			return this;
		}

	}
}
