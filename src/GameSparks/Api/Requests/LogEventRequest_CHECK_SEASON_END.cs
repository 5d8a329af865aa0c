using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for CHECK_SEASON_END; it has no fields, the server checks the caller's season.
	/// </summary>
	public class LogEventRequest_CHECK_SEASON_END : GSTypedRequest<LogEventRequest_CHECK_SEASON_END, LogEventResponse>
	{
		public LogEventRequest_CHECK_SEASON_END() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CHECK_SEASON_END");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
}
