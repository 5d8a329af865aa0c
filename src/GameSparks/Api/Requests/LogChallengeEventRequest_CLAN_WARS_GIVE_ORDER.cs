/*
 * Builds a "LogChallengeEventRequest" with eventKey CLAN_WARS_GIVE_ORDER. Chained setters add a
 * challenge instance id, a team id, a numeric order type, a numeric target index and a free-form
 * extra data string. The reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_GIVE_ORDER : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_GIVE_ORDER, LogChallengeEventResponse>
	{
		/// <summary>
		/// The base constructor records the request type, then eventKey is written so it is present
		/// before any setter runs.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GIVE_ORDER() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GIVE_ORDER");
		}
		
		/// <summary>
		/// Casts the reply to GSData and wraps it in the typed response.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_GIVE_ORDER SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CLAN_WARS_GIVE_ORDER Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// orderType is a long sent as a number, so Set_orderType(2) adds orderType = 2; no set of
		/// allowed values is checked here.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GIVE_ORDER Set_orderType( long value )
		{
			request.AddNumber("orderType", value);
			return this;
		}
			
		public LogChallengeEventRequest_CLAN_WARS_GIVE_ORDER Set_targetIndex( long value )
		{
			request.AddNumber("targetIndex", value);
			return this;
		}
			
		/// <summary>
		/// extraData is added as a plain string; the code does not parse or check its contents.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_GIVE_ORDER Set_extraData( string value )
		{
			request.AddString("extraData", value);
			return this;
		}
			
	}
}
