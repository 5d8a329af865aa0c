using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Around-me query fixed to the "SHARDS" short code; unlike the data request it has no offset
	/// or challenge setters, since the window centres on the player.
	/// </summary>
	public class AroundMeLeaderboardRequest_SHARDS : GSTypedRequest<AroundMeLeaderboardRequest_SHARDS, AroundMeLeaderboardResponse_SHARDS>
	{
		public AroundMeLeaderboardRequest_SHARDS() : base("AroundMeLeaderboardRequest")
		{
			// Set once here so every request goes to the SHARDS leaderboard.
			request.AddString("leaderboardShortCode", "SHARDS");
		}
		
		/// <summary>
		/// Makes responses arrive as AroundMeLeaderboardResponse_SHARDS so callers can read
		/// Data_SHARDS.
		/// </summary>
		protected override GSTypedResponse BuildResponse (GSObject response)
		{
			return new AroundMeLeaderboardResponse_SHARDS(response);
		}
		
		
		/// <summary>
		///If specified represents the number of score entries to return
		/// </summary>
		public AroundMeLeaderboardRequest_SHARDS SetEntryCount(long entryCount)
		{
			// Each setter writes one field and returns this to allow chaining.
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		/// <summary>
		///If specified, results will be returned for only these players - note that this will override the 'social' setting
		/// </summary>
		public AroundMeLeaderboardRequest_SHARDS SetFriendIds(List<string> friendIds)
		{
			// A non-empty friendIds list takes precedence over the social setting.
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		/// <summary>
		///If specified represents the number of entries that appear at the start of the result set regardless of the rank, first = 3 will include 3 entries that appear at the top.
		/// </summary>
		public AroundMeLeaderboardRequest_SHARDS SetIncludeFirst(long includeFirst)
		{
			// Example: includeFirst 3 also returns the top three entries in the "first" list.
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		/// <summary>
		///If specified represents the number of entries that appear at the end of the result set regardless of the rank, last = 3 will include 3 entries that appear at the bottom.
		/// </summary>
		public AroundMeLeaderboardRequest_SHARDS SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		
		/// <summary>
		///If set to true the query will filter by the list of friends obtained from all of the social networks currently activated in the game.
		///Please use other filters, like team, if available.
		/// </summary>
		public AroundMeLeaderboardRequest_SHARDS SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		/// <summary>
		///If specified, only returns results for the given team IDs
		/// </summary>
		public AroundMeLeaderboardRequest_SHARDS SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		/// <summary>
		///If specified, only returns results for the given team types
		/// </summary>
		public AroundMeLeaderboardRequest_SHARDS SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
