/*
 * Wraps the GET_PLAYERS_FILES_ID event in two request classes, one logged as a LogEventRequest and
 * one as a LogChallengeEventRequest, and the challenge class also takes a challenge instance id.
 * Both classes accept a target player id as a string key, and each class maps the reply to its own
 * response type.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_PLAYERS_FILES_ID : GSTypedRequest<LogEventRequest_GET_PLAYERS_FILES_ID, LogEventResponse>
	{
		public LogEventRequest_GET_PLAYERS_FILES_ID() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_PLAYERS_FILES_ID");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Returns this, so the whole request can be built in one expression before it is sent.
		/// </summary>
		public LogEventRequest_GET_PLAYERS_FILES_ID Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_GET_PLAYERS_FILES_ID : GSTypedRequest<LogChallengeEventRequest_GET_PLAYERS_FILES_ID, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_PLAYERS_FILES_ID() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_PLAYERS_FILES_ID");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The challenge instance id and the target player id are separate keys, so setting one
		/// never affects the other.
		/// </summary>
		public LogChallengeEventRequest_GET_PLAYERS_FILES_ID SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_PLAYERS_FILES_ID Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
	}	
}
