/*
 * Builds a leaderboard data query fixed to the MATCHMAKING_POWER_LB short code, and wraps the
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
	public class LeaderboardDataRequest_MATCHMAKING_POWER_LB : GSTypedRequest<LeaderboardDataRequest_MATCHMAKING_POWER_LB, LeaderboardDataResponse_MATCHMAKING_POWER_LB>
	{
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB() : base("LeaderboardDataRequest")
		{
			// The leaderboard is preset here, so callers never pass a short code themselves.
			request.AddString("leaderboardShortCode", "MATCHMAKING_POWER_LB");
		}

		/// <summary>
		/// Creates the typed data response from the raw reply object, so readers get this
		/// leaderboard's entry type.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new GameSparks.Api.Responses.LeaderboardDataResponse_MATCHMAKING_POWER_LB(response);
		}
		
		/// <summary>
		/// The challenge id is stored as a string, unlike the numeric and list fields set below.
		/// </summary>
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public LeaderboardDataRequest_MATCHMAKING_POWER_LB SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}

	}

}
