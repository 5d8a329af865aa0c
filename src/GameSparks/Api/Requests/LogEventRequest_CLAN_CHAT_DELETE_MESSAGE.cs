/*
 * Builds a LogEventRequest whose eventKey is fixed to CLAN_CHAT_DELETE_MESSAGE in the constructor.
 * Set_teamId and Set_messageId each add one string field and return the same request for chaining,
 * and BuildResponse wraps the reply as a LogEventResponse. Neither setter checks its value.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for CLAN_CHAT_DELETE_MESSAGE; it removes one message from a clan's chat.
	/// </summary>
	public class LogEventRequest_CLAN_CHAT_DELETE_MESSAGE : GSTypedRequest<LogEventRequest_CLAN_CHAT_DELETE_MESSAGE, LogEventResponse>
	{
		public LogEventRequest_CLAN_CHAT_DELETE_MESSAGE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_CHAT_DELETE_MESSAGE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_CHAT_DELETE_MESSAGE Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		public LogEventRequest_CLAN_CHAT_DELETE_MESSAGE Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
			
	}
}
