/*
 * Builds an around-me leaderboard query fixed to the SHARD_MATCHMAKING short code, and wraps the
 * server's reply in the matching typed response. The constructor gives the base class the request
 * type and presets the short code. Each setter writes one field into the shared request object and
 * returns the same instance, so calls can be chained before sending. BuildResponse is the override
 * through which the base class converts the raw reply.
 */
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
namespace GameSparks.Api.Requests
{			
	public class AroundMeLeaderboardRequest_SHARD_MATCHMAKING : GSTypedRequest<AroundMeLeaderboardRequest_SHARD_MATCHMAKING, AroundMeLeaderboardResponse_SHARD_MATCHMAKING>
	{
		public AroundMeLeaderboardRequest_SHARD_MATCHMAKING() : base("AroundMeLeaderboardRequest")
		{
			// The leaderboard is preset here, so callers never pass a short code themselves.
			request.AddString("leaderboardShortCode", "SHARD_MATCHMAKING");
		}

		/// <summary>
		/// Creates the typed response from the raw reply object, so readers get the entry lists for
		/// this leaderboard.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new GameSparks.Api.Responses.AroundMeLeaderboardResponse_SHARD_MATCHMAKING(response);
		}

		/// <summary>
		/// The setters below share one pattern: they store their argument under a fixed key and
		/// return this so calls can be chained.
		/// </summary>
		public AroundMeLeaderboardRequest_SHARD_MATCHMAKING SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public AroundMeLeaderboardRequest_SHARD_MATCHMAKING SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_SHARD_MATCHMAKING SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public AroundMeLeaderboardRequest_SHARD_MATCHMAKING SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public AroundMeLeaderboardRequest_SHARD_MATCHMAKING SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public AroundMeLeaderboardRequest_SHARD_MATCHMAKING SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_SHARD_MATCHMAKING SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}

	}

}
