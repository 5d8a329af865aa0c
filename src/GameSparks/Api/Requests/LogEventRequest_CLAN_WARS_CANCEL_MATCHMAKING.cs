/*
 * Builds a "LogEventRequest" with eventKey CLAN_WARS_CANCEL_MATCHMAKING whose only other field is
 * a team id. The reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING : GSTypedRequest<LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING, LogEventResponse>
	{
		/// <summary>
		/// eventKey is written right after the base constructor names the request type.
		/// </summary>
		public LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_CANCEL_MATCHMAKING");
		}
		
		/// <summary>
		/// Casts the reply to GSData; a reply of another type fails the cast.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Returns this so the call can chain, for example new ...().Set_teamId(t).
		/// </summary>
		public LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
	}
}
