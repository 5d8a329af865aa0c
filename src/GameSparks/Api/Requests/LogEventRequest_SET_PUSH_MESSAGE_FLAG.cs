/*
 * Builds a "LogEventRequest" with eventKey "SET_PUSH_MESSAGE_FLAG", a string field named key and a
 * numeric state, and wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_PUSH_MESSAGE_FLAG : GSTypedRequest<LogEventRequest_SET_PUSH_MESSAGE_FLAG, LogEventResponse>
	{
		public LogEventRequest_SET_PUSH_MESSAGE_FLAG() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_PUSH_MESSAGE_FLAG");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		/// <summary>
		/// "key" is a separate field from the "eventKey" written in the constructor.
		/// </summary>
		public LogEventRequest_SET_PUSH_MESSAGE_FLAG Set_key( string value )
		{
			request.AddString("key", value);
			return this;
		}
		
		public LogEventRequest_SET_PUSH_MESSAGE_FLAG Set_state( long value )
		{
			request.AddNumber("state", value);
			return this;
		}

	}
}
