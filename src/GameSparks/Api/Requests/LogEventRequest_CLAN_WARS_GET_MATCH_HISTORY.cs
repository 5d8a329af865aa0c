/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_GET_MATCH_HISTORY. Chained setters add a team
 * id, an entry count, an offset and a compact value, and the reply is wrapped as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY : GSTypedRequest<LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY, LogEventResponse>
	{
		/// <summary>
		/// The base constructor sets the request type, then eventKey is added ahead of any setter.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_MATCH_HISTORY");
		}
		
		/// <summary>
		/// Casts the raw reply to GSData and wraps it.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Set_entryCount(20) adds entryCount = 20 as a number, with no range check here.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
			
		/// <summary>
		/// offset is added as a number and is not checked against entryCount.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}
			
		/// <summary>
		/// compact is a long number rather than a bool, so Set_compact(0) adds compact = 0.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_compact( long value )
		{
			request.AddNumber("compact", value);
			return this;
		}
			
	}
}
