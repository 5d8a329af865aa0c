/*
 * Builds a leaderboard data query fixed to the SHARD_MATCHMAKING short code, and wraps the
 * server's reply in the matching typed response. The constructor gives the base class the request
 * type and presets the short code. Each setter adds one field to the shared request object and
 * returns the same instance, so a query is assembled by chaining calls before it is sent. Besides
 * the around-me fields, this request also accepts an offset and a challenge instance id.
 * BuildResponse is the override through which the base class converts the raw reply.
 */
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
namespace GameSparks.Api.Requests
{			
	public class LeaderboardDataRequest_SHARD_MATCHMAKING : GSTypedRequest<LeaderboardDataRequest_SHARD_MATCHMAKING, LeaderboardDataResponse_SHARD_MATCHMAKING>
	{
		public LeaderboardDataRequest_SHARD_MATCHMAKING() : base("LeaderboardDataRequest")
		{
			// The leaderboard is preset here, so callers never pass a short code themselves.
			request.AddString("leaderboardShortCode", "SHARD_MATCHMAKING");
		}

		/// <summary>
		/// Creates the typed data response from the raw reply object, so readers get this
		/// leaderboard's entry type.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new GameSparks.Api.Responses.LeaderboardDataResponse_SHARD_MATCHMAKING(response);
		}
		
		/// <summary>
		/// The challenge id is stored as a string, unlike the numeric and list fields set below.
		/// </summary>
		public LeaderboardDataRequest_SHARD_MATCHMAKING SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LeaderboardDataRequest_SHARD_MATCHMAKING SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public LeaderboardDataRequest_SHARD_MATCHMAKING SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public LeaderboardDataRequest_SHARD_MATCHMAKING SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public LeaderboardDataRequest_SHARD_MATCHMAKING SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public LeaderboardDataRequest_SHARD_MATCHMAKING SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		
		public LeaderboardDataRequest_SHARD_MATCHMAKING SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public LeaderboardDataRequest_SHARD_MATCHMAKING SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public LeaderboardDataRequest_SHARD_MATCHMAKING SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}

	}

}
