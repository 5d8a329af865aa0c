/*
 * Builds a GameSparks LogEventRequest whose eventKey is fixed to CHANGE_USER_NAME in the
 * constructor. Each setter adds one string field to the same request and returns it so calls can
 * be chained, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for CHANGE_USER_NAME; it sets the display name of the target player.
	/// </summary>
	public class LogEventRequest_CHANGE_USER_NAME : GSTypedRequest<LogEventRequest_CHANGE_USER_NAME, LogEventResponse>
	{
		public LogEventRequest_CHANGE_USER_NAME() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CHANGE_USER_NAME");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CHANGE_USER_NAME Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
			
		public LogEventRequest_CHANGE_USER_NAME Set_customUserName( string value )
		{
			request.AddString("customUserName", value);
			return this;
		}
			
	}
}
