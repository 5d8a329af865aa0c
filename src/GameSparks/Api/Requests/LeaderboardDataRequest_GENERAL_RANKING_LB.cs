/*
 * Builds typed GameSparks requests for the leaderboard with short code GENERAL_RANKING_LB, in two
 * forms: a plain leaderboard data query and an around-me query. Each constructor passes the
 * request type to its base class and fixes the short code in the payload, so the builder always
 * targets this board. The setters add optional fields and return the same instance so calls chain.
 * BuildResponse wraps the server's reply in the response type made for this board.
 */
namespace GameSparks.Api.Requests
{
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LeaderboardDataRequest_GENERAL_RANKING_LB : GSTypedRequest<LeaderboardDataRequest_GENERAL_RANKING_LB, LeaderboardDataResponse_GENERAL_RANKING_LB>
	{
		public LeaderboardDataRequest_GENERAL_RANKING_LB() : base("LeaderboardDataRequest")
		{
			// The short code is written at construction, before any setter runs, so every request
			// built here carries it.
			request.AddString("leaderboardShortCode", "GENERAL_RANKING_LB");
		}

		/// <summary>
		/// Receives the raw reply object; returning the board-specific type gives callers the
		/// Data_, First_ and Last_ accessors defined for this board's entries.
		/// </summary>
		protected override GSTypedResponse BuildResponse (GSObject response)
		{
			return new LeaderboardDataResponse_GENERAL_RANKING_LB(response);
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB SetChallengeInstanceId(string challengeInstanceId)
		{
			// No setter here checks range or null; each value goes into the payload under its key
			// exactly as passed, and returning this lets calls chain.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
	
	/// <summary>
	/// Mirrors the class above but is sent as an AroundMeLeaderboardRequest; it has no SetOffset or
	/// SetChallengeInstanceId, so those fields cannot be set through this builder.
	/// </summary>
	public class AroundMeLeaderboardRequest_GENERAL_RANKING_LB : GSTypedRequest<AroundMeLeaderboardRequest_GENERAL_RANKING_LB, AroundMeLeaderboardResponse_GENERAL_RANKING_LB>
	{
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB() : base("AroundMeLeaderboardRequest")
		{
			request.AddString("leaderboardShortCode", "GENERAL_RANKING_LB");
		}

		protected override GSTypedResponse BuildResponse (GSObject response)
		{
			return new AroundMeLeaderboardResponse_GENERAL_RANKING_LB(response);
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
	
}
