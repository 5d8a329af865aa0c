/*
 * Builds GET_SHARD_LEADERBOARD event requests that take no event-specific parameters. The plain
 * form sends only the event key, while the challenge form can also send a challenge instance id.
 * BuildResponse in each class casts the raw reply to GSData and wraps it in the matching response
 * type.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// The constructor adds the event key and nothing else, so a default instance is already a full
	/// request.
	/// </summary>
	public class LogEventRequest_GET_SHARD_LEADERBOARD : GSTypedRequest<LogEventRequest_GET_SHARD_LEADERBOARD, LogEventResponse>
	{
		public LogEventRequest_GET_SHARD_LEADERBOARD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_SHARD_LEADERBOARD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

	}
	
	public class LogChallengeEventRequest_GET_SHARD_LEADERBOARD : GSTypedRequest<LogChallengeEventRequest_GET_SHARD_LEADERBOARD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_SHARD_LEADERBOARD() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_SHARD_LEADERBOARD");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// This is the only setter on either class in this file.
		/// </summary>
		public LogChallengeEventRequest_GET_SHARD_LEADERBOARD SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}	
}
