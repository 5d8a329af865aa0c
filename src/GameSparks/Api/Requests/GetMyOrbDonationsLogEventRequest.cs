/*
 * Creates GET_MY_ORB_DONATIONS event requests, either as a LogEventRequest or as a
 * LogChallengeEventRequest that also takes a challenge instance id. Both forms accept a team id
 * and a target player id, and each of these is written as its own string key on the request. Both
 * forms convert the server reply into their typed response through a cast to GSData.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_MY_ORB_DONATIONS : GSTypedRequest<LogEventRequest_GET_MY_ORB_DONATIONS, LogEventResponse>
	{
		public LogEventRequest_GET_MY_ORB_DONATIONS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_MY_ORB_DONATIONS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Writes teamId and returns the same instance, so Set_targetPlayerId can follow in one
		/// expression, e.g. new
		/// LogEventRequest_GET_MY_ORB_DONATIONS().Set_teamId(t).Set_targetPlayerId(p).
		/// </summary>
		public LogEventRequest_GET_MY_ORB_DONATIONS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		public LogEventRequest_GET_MY_ORB_DONATIONS Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_GET_MY_ORB_DONATIONS : GSTypedRequest<LogChallengeEventRequest_GET_MY_ORB_DONATIONS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_MY_ORB_DONATIONS() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_MY_ORB_DONATIONS");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// This is the only key the challenge form adds. The teamId and targetPlayerId setters
		/// below write the same keys as the plain form.
		/// </summary>
		public LogChallengeEventRequest_GET_MY_ORB_DONATIONS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_MY_ORB_DONATIONS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
		public LogChallengeEventRequest_GET_MY_ORB_DONATIONS Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
	}	
}
