using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for SENT_BATCH_MESSAGES; it lists the queued batch messages of one type.
	/// </summary>
	public class LogEventRequest_SENT_BATCH_MESSAGES : GSTypedRequest<LogEventRequest_SENT_BATCH_MESSAGES, LogEventResponse>
	{
		public LogEventRequest_SENT_BATCH_MESSAGES() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SENT_BATCH_MESSAGES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_SENT_BATCH_MESSAGES Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}
			
	}
}
