/*
 * Builds an around-me leaderboard query fixed to the MATCHMAKING_POWER_LB short code, and turns
 * the server's reply into the matching typed response. The constructor gives the base class the
 * request type and presets the short code. Each setter writes one field into the shared request
 * object and returns the same instance, so calls can be chained before the request is sent.
 * BuildResponse is the override through which the base class wraps the raw reply.
 */
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
namespace GameSparks.Api.Requests
{			
	public class AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB : GSTypedRequest<AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB, AroundMeLeaderboardResponse_MATCHMAKING_POWER_LB>
	{
		public AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB() : base("AroundMeLeaderboardRequest")
		{
			// The leaderboard is preset here, so callers never pass a short code themselves.
			request.AddString("leaderboardShortCode", "MATCHMAKING_POWER_LB");
		}

		/// <summary>
		/// Creates the typed response from the raw reply object, so readers get the entry lists for
		/// this leaderboard.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new GameSparks.Api.Responses.AroundMeLeaderboardResponse_MATCHMAKING_POWER_LB(response);
		}

		/// <summary>
		/// The setters below share one pattern: they store their argument under a fixed key and
		/// return this so calls can be chained.
		/// </summary>
		public AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_MATCHMAKING_POWER_LB SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}

	}

}
