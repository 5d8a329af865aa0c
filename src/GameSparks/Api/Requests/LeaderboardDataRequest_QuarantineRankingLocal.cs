/*
 * Builds GameSparks leaderboard requests for the board with short code QuarantineRankingLocal, one
 * as a leaderboard data request and one as an around-me request. Each constructor passes the
 * request type to the base class and stores the short code. The setters write optional fields into
 * the same payload and return the builder for chaining. BuildResponse turns the server reply into
 * the QuarantineRankingLocal response type.
 */
namespace GameSparks.Api.Requests
{
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LeaderboardDataRequest_QuarantineRankingLocal : GSTypedRequest<LeaderboardDataRequest_QuarantineRankingLocal, LeaderboardDataResponse_QuarantineRankingLocal>
	{
		public LeaderboardDataRequest_QuarantineRankingLocal() : base("LeaderboardDataRequest")
		{
			// Set once here; no setter in this class changes the short code afterwards.
			request.AddString("leaderboardShortCode", "QuarantineRankingLocal");
		}

		protected override GSTypedResponse BuildResponse (GSObject response)
		{
			// The reply object is passed straight to the response constructor, with no check of
			// its contents here.
			return new LeaderboardDataResponse_QuarantineRankingLocal(response);
		}
		public LeaderboardDataRequest_QuarantineRankingLocal SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		/// <summary>
		/// entryCount, includeFirst and includeLast are stored as numbers with no bounds check, so
		/// zero or negative values go into the payload as given.
		/// </summary>
		public LeaderboardDataRequest_QuarantineRankingLocal SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_QuarantineRankingLocal SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_QuarantineRankingLocal SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_QuarantineRankingLocal SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public LeaderboardDataRequest_QuarantineRankingLocal SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_QuarantineRankingLocal SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_QuarantineRankingLocal SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			// friendIds, teamIds and teamTypes are handed to AddStringList as they are, with no
			// null or empty check made in this class.
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_QuarantineRankingLocal SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
	
	/// <summary>
	/// Targets the same board with the same setters as the data request, minus offset and challenge
	/// instance id, and is sent under the AroundMeLeaderboardRequest type instead.
	/// </summary>
	public class AroundMeLeaderboardRequest_QuarantineRankingLocal : GSTypedRequest<AroundMeLeaderboardRequest_QuarantineRankingLocal, AroundMeLeaderboardResponse_QuarantineRankingLocal>
	{
		public AroundMeLeaderboardRequest_QuarantineRankingLocal() : base("AroundMeLeaderboardRequest")
		{
			request.AddString("leaderboardShortCode", "QuarantineRankingLocal");
		}

		protected override GSTypedResponse BuildResponse (GSObject response)
		{
			return new AroundMeLeaderboardResponse_QuarantineRankingLocal(response);
		}
		public AroundMeLeaderboardRequest_QuarantineRankingLocal SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_QuarantineRankingLocal SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public AroundMeLeaderboardRequest_QuarantineRankingLocal SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_QuarantineRankingLocal SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public AroundMeLeaderboardRequest_QuarantineRankingLocal SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_QuarantineRankingLocal SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_QuarantineRankingLocal SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
	
}
