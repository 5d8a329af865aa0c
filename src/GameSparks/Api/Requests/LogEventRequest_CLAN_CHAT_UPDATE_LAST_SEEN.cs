using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for CLAN_CHAT_UPDATE_LAST_SEEN; it has no fields, the server stamps the caller's
	/// last look at the clan chat.
	/// </summary>
	public class LogEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN : GSTypedRequest<LogEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN, LogEventResponse>
	{
		public LogEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_CHAT_UPDATE_LAST_SEEN");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
}
