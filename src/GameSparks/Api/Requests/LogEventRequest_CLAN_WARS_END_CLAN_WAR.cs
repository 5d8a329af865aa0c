/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_END_CLAN_WAR. Chained setters add an owner
 * team id and a numeric force value, and the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_END_CLAN_WAR : GSTypedRequest<LogEventRequest_CLAN_WARS_END_CLAN_WAR, LogEventResponse>
	{
		/// <summary>
		/// The base constructor sets the request type, then eventKey is added so no caller has to
		/// supply it.
		/// </summary>
		public LogEventRequest_CLAN_WARS_END_CLAN_WAR() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_END_CLAN_WAR");
		}
		
		/// <summary>
		/// Wraps the reply after casting it to GSData.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_WARS_END_CLAN_WAR Set_ownerTeamId( string value )
		{
			request.AddString("ownerTeamId", value);
			return this;
		}
			
		/// <summary>
		/// force goes out as a number, so Set_force(1) adds force = 1.
		/// </summary>
		public LogEventRequest_CLAN_WARS_END_CLAN_WAR Set_force( long value )
		{
			request.AddNumber("force", value);
			return this;
		}
			
	}
}
