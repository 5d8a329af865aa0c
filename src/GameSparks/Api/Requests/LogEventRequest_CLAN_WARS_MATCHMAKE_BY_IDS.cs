/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_MATCHMAKE_BY_IDS. Chained setters add two
 * team ids and a numeric tier, and the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS : GSTypedRequest<LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS, LogEventResponse>
	{
		/// <summary>
		/// The base constructor sets the request type, then eventKey is written before any setter.
		/// </summary>
		public LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_MATCHMAKE_BY_IDS");
		}
		
		/// <summary>
		/// Casts the raw reply to GSData and wraps it.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// teamId1 and teamId2 are separate keys; nothing here stops both from holding the same id.
		/// </summary>
		public LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS Set_teamId1( string value )
		{
			request.AddString("teamId1", value);
			return this;
		}
			
		public LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS Set_teamId2( string value )
		{
			request.AddString("teamId2", value);
			return this;
		}
			
		/// <summary>
		/// Set_tier(2) adds tier = 2 as a number.
		/// </summary>
		public LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS Set_tier( long value )
		{
			request.AddNumber("tier", value);
			return this;
		}
			
	}
}
