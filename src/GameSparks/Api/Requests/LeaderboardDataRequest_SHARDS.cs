using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Leaderboard query fixed to the "SHARDS" short code; the response is typed as
	/// LeaderboardDataResponse_SHARDS.
	/// </summary>
	public class LeaderboardDataRequest_SHARDS : GSTypedRequest<LeaderboardDataRequest_SHARDS, LeaderboardDataResponse_SHARDS>
	{
		public LeaderboardDataRequest_SHARDS() : base("LeaderboardDataRequest")
		{
			// The short code is set in the constructor, so every instance targets the same
			// leaderboard and no setter changes it.
			request.AddString("leaderboardShortCode", "SHARDS");
		}
		
		/// <summary>
		/// Overriding this is what makes Send hand callers the SHARDS-typed response instead of the
		/// generic one.
		/// </summary>
		protected override GSTypedResponse BuildResponse (GSObject response)
		{
			return new LeaderboardDataResponse_SHARDS(response);
		}
		
		
		/// <summary>
		///Optional challenge instance ID - used to retrieve data scoped to a given challenge instance.
		///The challenge must be in the 'complete' state.
		/// </summary>
		public LeaderboardDataRequest_SHARDS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Each setter returns this so calls can be chained before sending.
			return this;
		}
		
		/// <summary>
		///If specified represents the number of score entries to return
		/// </summary>
		public LeaderboardDataRequest_SHARDS SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		/// <summary>
		///If specified, results will be returned for only these players - note that this will override the 'social' setting
		/// </summary>
		public LeaderboardDataRequest_SHARDS SetFriendIds(List<string> friendIds)
		{
			// Passing friendIds overrides the social flag, per the server's rules.
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		/// <summary>
		///If specified represents the number of entries that appear at the start of the result set regardless of the rank, first = 3 will include 3 entries that appear at the top.
		/// </summary>
		public LeaderboardDataRequest_SHARDS SetIncludeFirst(long includeFirst)
		{
			// Example: includeFirst 3 adds the top three entries in a separate "first" list,
			// whatever the offset.
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		/// <summary>
		///If specified represents the number of entries that appear at the end of the result set regardless of the rank, last = 3 will include 3 entries that appear at the bottom.
		/// </summary>
		public LeaderboardDataRequest_SHARDS SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		/// <summary>
		///If this is set we will skip this number of entries in the list, this is typically used when implementing paging.
		/// </summary>
		public LeaderboardDataRequest_SHARDS SetOffset(long offset)
		{
			// Combine offset with entryCount to page, e.g. offset 20 and entryCount 10 give the
			// third page of ten.
			request.AddNumber("offset", offset);
			return this;
		}
		
		/// <summary>
		///If set to true the query will filter by the list of friends obtained from all of the social networks currently activated in the game.
		///Please use other filters, like team, if available.
		/// </summary>
		public LeaderboardDataRequest_SHARDS SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		/// <summary>
		///If specified, only returns results for the given team IDs
		/// </summary>
		public LeaderboardDataRequest_SHARDS SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		/// <summary>
		///If specified, only returns results for the given team types
		/// </summary>
		public LeaderboardDataRequest_SHARDS SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
