/*
 * Builds an around-me leaderboard request that is bound to the DEATHMATCH board, and its reply is
 * typed as the DEATHMATCH response. The constructor fixes the request type and the board code.
 * After that, each chained setter adds one named field to the inherited request object and returns
 * the same instance.
 */
using GameSparks.Core;
using System.Collections.Generic;
namespace GameSparks.Api.Requests{
	public class AroundMeLeaderboardRequest_DEATHMATCH : GSTypedRequest<AroundMeLeaderboardRequest_DEATHMATCH, GameSparks.Api.Responses.AroundMeLeaderboardResponse_DEATHMATCH>
	{
		public AroundMeLeaderboardRequest_DEATHMATCH() : base("AroundMeLeaderboardRequest"){
			// The board code is written before any setter runs, so callers cannot leave it out.
			request.AddString("leaderboardShortCode", "DEATHMATCH");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Turns the server's reply into the DEATHMATCH response, which exposes SCORE1, SCORE2
			// and SETUP on each entry.
			return new GameSparks.Api.Responses.AroundMeLeaderboardResponse_DEATHMATCH(response);
		}

		public AroundMeLeaderboardRequest_DEATHMATCH SetEntryCount( long entryCount )
		{
			// The value passes through unchecked, so zero or negative counts reach the server as
			// given.
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public AroundMeLeaderboardRequest_DEATHMATCH SetFriendIds( List<string> friendIds )
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_DEATHMATCH SetIncludeFirst( long includeFirst )
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public AroundMeLeaderboardRequest_DEATHMATCH SetIncludeLast( long includeLast )
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public AroundMeLeaderboardRequest_DEATHMATCH SetSocial( bool social )
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public AroundMeLeaderboardRequest_DEATHMATCH SetTeamIds( List<string> teamIds )
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_DEATHMATCH SetTeamTypes( List<string> teamTypes )
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
