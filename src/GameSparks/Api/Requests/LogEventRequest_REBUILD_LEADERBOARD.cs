/*
 * Builds only the plain LogEventRequest form for the event keyed REBUILD_LEADERBOARD, with one
 * string field, shortCode; unlike the other event requests here, it has no challenge form.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_REBUILD_LEADERBOARD : GSTypedRequest<LogEventRequest_REBUILD_LEADERBOARD, LogEventResponse>
	{
		public LogEventRequest_REBUILD_LEADERBOARD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "REBUILD_LEADERBOARD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_REBUILD_LEADERBOARD Set_shortCode( string value )
		{
			request.AddString("shortCode", value);
			return this;
		}
	}
}
