/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_GET_ARENA_DETAILS. Chained setters add a team
 * id, an arena index and a last-event-seen number, and the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS : GSTypedRequest<LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS, LogEventResponse>
	{
		/// <summary>
		/// eventKey is added after the base constructor, so each instance carries it from creation.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_ARENA_DETAILS");
		}
		
		/// <summary>
		/// Casts the reply to GSData before wrapping it.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Set_arenaIndex(1) adds arenaIndex = 1 as a number.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}
			
		/// <summary>
		/// lastEventSeen is sent as a number; the code does not check it.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
			
	}
}
