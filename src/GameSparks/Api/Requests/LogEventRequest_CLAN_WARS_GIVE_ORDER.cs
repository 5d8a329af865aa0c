/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_GIVE_ORDER. Chained setters add a team id, a
 * numeric order type, a numeric target index and a free-form extra data string. The reply is
 * wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_GIVE_ORDER : GSTypedRequest<LogEventRequest_CLAN_WARS_GIVE_ORDER, LogEventResponse>
	{
		/// <summary>
		/// The base constructor records the request type, then eventKey is added so each instance
		/// carries it.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GIVE_ORDER() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GIVE_ORDER");
		}
		
		/// <summary>
		/// Casts the reply to GSData and wraps it in the typed response.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_WARS_GIVE_ORDER Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// orderType is sent as a number, so Set_orderType(1) adds orderType = 1; allowed values
		/// are not checked here.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GIVE_ORDER Set_orderType( long value )
		{
			request.AddNumber("orderType", value);
			return this;
		}
			
		/// <summary>
		/// targetIndex is added as a number with no range check.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GIVE_ORDER Set_targetIndex( long value )
		{
			request.AddNumber("targetIndex", value);
			return this;
		}
			
		/// <summary>
		/// extraData is passed as a plain string without parsing.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GIVE_ORDER Set_extraData( string value )
		{
			request.AddString("extraData", value);
			return this;
		}
			
	}
}
