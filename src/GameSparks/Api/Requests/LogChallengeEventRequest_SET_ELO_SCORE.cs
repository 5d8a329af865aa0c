/*
 * Builds a "LogChallengeEventRequest" whose eventKey is "SET_ELO_SCORE", with a challenge instance
 * id and a numeric elo value, and wraps the reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_ELO_SCORE : GSTypedRequest<LogChallengeEventRequest_SET_ELO_SCORE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_ELO_SCORE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_ELO_SCORE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_ELO_SCORE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// For example, Set_elo(1500) adds the number 1500 under the key "elo", next to the fixed
		/// eventKey and any challenge instance id.
		/// </summary>
		public LogChallengeEventRequest_SET_ELO_SCORE Set_elo( long value )
		{
			request.AddNumber("elo", value);
			return this;
		}

	}
}
