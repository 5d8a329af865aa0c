/*
 * Builds KICK_FROM_CLAN event requests as a LogEventRequest or a LogChallengeEventRequest, each
 * taking a target player id and a team id as string keys. The constructor sets the event key, the
 * setters add the two ids, and BuildResponse casts the reply to GSData and wraps it in the
 * matching typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_KICK_FROM_CLAN : GSTypedRequest<LogEventRequest_KICK_FROM_CLAN, LogEventResponse>
	{
		public LogEventRequest_KICK_FROM_CLAN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "KICK_FROM_CLAN");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Written as targetPlayerID with a capital D, the same spelling as in the user-ban
		/// request.
		/// </summary>
		public LogEventRequest_KICK_FROM_CLAN Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
		/// <summary>
		/// The key is teamID with a capital D, unlike the teamId key in the orb-donation and
		/// join-request classes.
		/// </summary>
		public LogEventRequest_KICK_FROM_CLAN Set_teamID( string value )
		{
			request.AddString("teamID", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_KICK_FROM_CLAN : GSTypedRequest<LogChallengeEventRequest_KICK_FROM_CLAN, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_KICK_FROM_CLAN() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "KICK_FROM_CLAN");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_KICK_FROM_CLAN SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Keeps the same capitalised keys as the plain form, so both forms send identical
		/// parameter names.
		/// </summary>
		public LogChallengeEventRequest_KICK_FROM_CLAN Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
		public LogChallengeEventRequest_KICK_FROM_CLAN Set_teamID( string value )
		{
			request.AddString("teamID", value);
			return this;
		}
	}	
}
