/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_GET_DETAILS. Chained setters add a team id
 * and a last-event-seen number, and the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_GET_DETAILS : GSTypedRequest<LogEventRequest_CLAN_WARS_GET_DETAILS, LogEventResponse>
	{
		/// <summary>
		/// The fixed eventKey is written right after the base constructor records the request type.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_DETAILS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_DETAILS");
		}
		
		/// <summary>
		/// Wraps the reply after an explicit cast to GSData.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_WARS_GET_DETAILS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Set_lastEventSeen(15) adds lastEventSeen = 15 as a number.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_DETAILS Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
			
	}
}
