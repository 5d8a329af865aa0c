/*
 * Builds a plain "LogEventRequest" with eventKey CLAN_WARS_ATTACK_STARTED and adds a team id and
 * an arena index through chained setters. It has no challenge instance id setter, and the reply is
 * wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_ATTACK_STARTED : GSTypedRequest<LogEventRequest_CLAN_WARS_ATTACK_STARTED, LogEventResponse>
	{
		/// <summary>
		/// The base constructor takes "LogEventRequest", and eventKey is added afterwards so each
		/// instance carries it.
		/// </summary>
		public LogEventRequest_CLAN_WARS_ATTACK_STARTED() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_ATTACK_STARTED");
		}
		
		/// <summary>
		/// Wraps the reply as a LogEventResponse after an explicit cast to GSData.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_WARS_ATTACK_STARTED Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Set_arenaIndex(3) adds arenaIndex = 3 as a number.
		/// </summary>
		public LogEventRequest_CLAN_WARS_ATTACK_STARTED Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}
			
	}
}
