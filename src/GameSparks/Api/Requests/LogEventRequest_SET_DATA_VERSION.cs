/*
 * Builds a "LogEventRequest" with eventKey "SET_DATA_VERSION", a type string and numeric version
 * and autoIncrement fields, and wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_DATA_VERSION : GSTypedRequest<LogEventRequest_SET_DATA_VERSION, LogEventResponse>
	{
		public LogEventRequest_SET_DATA_VERSION() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_DATA_VERSION");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The reply is cast to GSData before it is wrapped; a reply of another runtime type
			// throws InvalidCastException.
			return new LogEventResponse((GSData) response);
		}

		
		public LogEventRequest_SET_DATA_VERSION Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}
		
		public LogEventRequest_SET_DATA_VERSION Set_version( long value )
		{
			request.AddNumber("version", value);
			return this;
		}
		
		public LogEventRequest_SET_DATA_VERSION Set_autoIncrement( long value )
		{
			request.AddNumber("autoIncrement", value);
			return this;
		}

	}
}
