/*
 * Does the same job as the GENERAL_RANKING_LB builders, but for the board with short code
 * GENERAL_RANKING_LB_LOCAL, whose entries also carry a COUNTRY field. A data request and an
 * around-me request each fix the short code in their constructors and expose chaining setters for
 * optional query fields. Each hands the reply to BuildResponse, which wraps it in this board's
 * response type so its entries read as _LeaderboardEntry_GENERAL_RANKING_LB_LOCAL.
 */
namespace GameSparks.Api.Requests
{
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL : GSTypedRequest<LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL, LeaderboardDataResponse_GENERAL_RANKING_LB_LOCAL>
	{
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL() : base("LeaderboardDataRequest")
		{
			// This string and the response type built in BuildResponse name the same board; keep
			// them in step if either one changes.
			request.AddString("leaderboardShortCode", "GENERAL_RANKING_LB_LOCAL");
		}

		protected override GSTypedResponse BuildResponse (GSObject response)
		{
			// Wraps the raw GSObject reply; callers reach the typed entry lists through the Data_,
			// First_ and Last_ properties of the returned object.
			return new LeaderboardDataResponse_GENERAL_RANKING_LB_LOCAL(response);
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// The offset is passed through as a long with no check, so negative or very large values
		/// go into the payload unchanged.
		/// </summary>
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_GENERAL_RANKING_LB_LOCAL SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
	
	/// <summary>
	/// The around-me builder shares this board's short code and setters with the class above,
	/// except offset and challenge instance id, which it does not expose.
	/// </summary>
	public class AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL : GSTypedRequest<AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL, AroundMeLeaderboardResponse_GENERAL_RANKING_LB_LOCAL>
	{
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL() : base("AroundMeLeaderboardRequest")
		{
			request.AddString("leaderboardShortCode", "GENERAL_RANKING_LB_LOCAL");
		}

		protected override GSTypedResponse BuildResponse (GSObject response)
		{
			return new AroundMeLeaderboardResponse_GENERAL_RANKING_LB_LOCAL(response);
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// The social flag is written as a boolean field; like the other setters it returns this,
		/// so it can sit anywhere in a call chain.
		/// </summary>
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_GENERAL_RANKING_LB_LOCAL SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
	
}
