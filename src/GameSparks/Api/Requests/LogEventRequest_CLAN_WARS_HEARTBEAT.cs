/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_HEARTBEAT. Chained setters add an owner team
 * id and a numeric force value, and the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_HEARTBEAT : GSTypedRequest<LogEventRequest_CLAN_WARS_HEARTBEAT, LogEventResponse>
	{
		/// <summary>
		/// eventKey is added right after the base constructor, so every instance sends the same
		/// key.
		/// </summary>
		public LogEventRequest_CLAN_WARS_HEARTBEAT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_HEARTBEAT");
		}
		
		/// <summary>
		/// Wraps the reply after an explicit cast to GSData.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_WARS_HEARTBEAT Set_ownerTeamId( string value )
		{
			request.AddString("ownerTeamId", value);
			return this;
		}
			
		/// <summary>
		/// Set_force(0) adds force = 0 as a number.
		/// </summary>
		public LogEventRequest_CLAN_WARS_HEARTBEAT Set_force( long value )
		{
			request.AddNumber("force", value);
			return this;
		}
			
	}
}
