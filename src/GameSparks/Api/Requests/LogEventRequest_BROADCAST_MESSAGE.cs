using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for BROADCAST_MESSAGE; it sends a serialized online message to every player,
	/// after an optional delay in seconds.
	/// </summary>
	public class LogEventRequest_BROADCAST_MESSAGE : GSTypedRequest<LogEventRequest_BROADCAST_MESSAGE, LogEventResponse>
	{
		public LogEventRequest_BROADCAST_MESSAGE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "BROADCAST_MESSAGE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_BROADCAST_MESSAGE Set_messageText( string value )
		{
			request.AddString("messageText", value);
			return this;
		}
			
		public LogEventRequest_BROADCAST_MESSAGE Set_delaySeconds( long value )
		{
			request.AddNumber("delaySeconds", value);
			return this;
		}
			
	}
}
