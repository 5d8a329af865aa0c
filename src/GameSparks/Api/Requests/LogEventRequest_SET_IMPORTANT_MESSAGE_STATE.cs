/*
 * Builds a "LogEventRequest" with eventKey "SET_IMPORTANT_MESSAGE_STATE", carrying messageId and
 * type as strings and seen, consumed, deleted and timestamp as numbers. It mirrors the challenge
 * variant but has no challenge instance id, and it wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_IMPORTANT_MESSAGE_STATE : GSTypedRequest<LogEventRequest_SET_IMPORTANT_MESSAGE_STATE, LogEventResponse>
	{
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_IMPORTANT_MESSAGE_STATE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
		
		/// <summary>
		/// seen, consumed and deleted take long values and go through AddNumber, so a caller passes
		/// integers rather than booleans.
		/// </summary>
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_seen( long value )
		{
			request.AddNumber("seen", value);
			return this;
		}
		
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_consumed( long value )
		{
			request.AddNumber("consumed", value);
			return this;
		}
		
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_deleted( long value )
		{
			request.AddNumber("deleted", value);
			return this;
		}
		
		/// <summary>
		/// No unit or range check is applied to timestamp.
		/// </summary>
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_timestamp( long value )
		{
			request.AddNumber("timestamp", value);
			return this;
		}
		
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}

	}
}
