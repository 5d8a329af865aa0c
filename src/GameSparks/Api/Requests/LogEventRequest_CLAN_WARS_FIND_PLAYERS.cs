/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_FIND_PLAYERS. Chained setters add a team id,
 * a player power and the largest power difference, and the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_FIND_PLAYERS : GSTypedRequest<LogEventRequest_CLAN_WARS_FIND_PLAYERS, LogEventResponse>
	{
		/// <summary>
		/// The base constructor names the request type, then eventKey is written before any setter
		/// can run.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_PLAYERS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_FIND_PLAYERS");
		}
		
		/// <summary>
		/// Wraps the reply; the explicit cast needs a GSData at run time.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_WARS_FIND_PLAYERS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Set_playerPower(500) adds playerPower = 500 as a number.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_PLAYERS Set_playerPower( long value )
		{
			request.AddNumber("playerPower", value);
			return this;
		}
			
		/// <summary>
		/// Adds maxPowerDelta unchecked as a number.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_PLAYERS Set_maxPowerDelta( long value )
		{
			request.AddNumber("maxPowerDelta", value);
			return this;
		}
			
	}
}
