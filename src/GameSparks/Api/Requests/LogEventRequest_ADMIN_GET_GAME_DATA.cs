using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for ADMIN_GET_GAME_DATA; it asks, as an admin, for a player's stored data.
	/// </summary>
	public class LogEventRequest_ADMIN_GET_GAME_DATA : GSTypedRequest<LogEventRequest_ADMIN_GET_GAME_DATA, LogEventResponse>
	{
		public LogEventRequest_ADMIN_GET_GAME_DATA() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "ADMIN_GET_GAME_DATA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_ADMIN_GET_GAME_DATA Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
			
	}
}
