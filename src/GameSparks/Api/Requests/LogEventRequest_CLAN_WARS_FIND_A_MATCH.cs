/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_FIND_A_MATCH. Chained setters add a team id
 * plus numbers for matchmaking power, how many to find and the largest power difference, with no
 * challenge instance id. The reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_FIND_A_MATCH : GSTypedRequest<LogEventRequest_CLAN_WARS_FIND_A_MATCH, LogEventResponse>
	{
		/// <summary>
		/// eventKey is added after the base constructor, so it is present whatever setters follow.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_FIND_A_MATCH");
		}
		
		/// <summary>
		/// Casts the raw reply to GSData and wraps it in the typed response.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Set_matchmakingPower(1200) adds matchmakingPower = 1200 as a number.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH Set_matchmakingPower( long value )
		{
			request.AddNumber("matchmakingPower", value);
			return this;
		}
			
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Adds numberToFind as a number with no bound checked here.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH Set_numberToFind( long value )
		{
			request.AddNumber("numberToFind", value);
			return this;
		}
			
		/// <summary>
		/// The delta is passed on as given, including negative values.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH Set_maxPowerDelta( long value )
		{
			request.AddNumber("maxPowerDelta", value);
			return this;
		}
			
	}
}
