/*
 * Builds a leaderboard data request for the DEATHMATCH board, and its reply is typed as the
 * DEATHMATCH data response. The constructor sets the request type and the board code. The chained
 * setters then add fields such as the entry count, offset and challenge instance id to the
 * inherited request object, and each returns the same instance.
 */
using GameSparks.Core;
using System.Collections.Generic;
namespace GameSparks.Api.Requests{
	public class LeaderboardDataRequest_DEATHMATCH : GSTypedRequest<LeaderboardDataRequest_DEATHMATCH, GameSparks.Api.Responses.LeaderboardDataResponse_DEATHMATCH>
	{
		public LeaderboardDataRequest_DEATHMATCH() : base("LeaderboardDataRequest"){
			// Set once at construction, so no setter is needed to pick the board.
			request.AddString("leaderboardShortCode", "DEATHMATCH");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Gives callers the DEATHMATCH entry view, with its two scores and the SETUP text.
			return new GameSparks.Api.Responses.LeaderboardDataResponse_DEATHMATCH(response);
		}

		public LeaderboardDataRequest_DEATHMATCH SetChallengeInstanceId( string challengeInstanceId )
		{
			// Passed on as a string, with no check in the setter.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LeaderboardDataRequest_DEATHMATCH SetEntryCount( long entryCount )
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public LeaderboardDataRequest_DEATHMATCH SetFriendIds( List<string> friendIds )
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public LeaderboardDataRequest_DEATHMATCH SetIncludeFirst( long includeFirst )
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public LeaderboardDataRequest_DEATHMATCH SetIncludeLast( long includeLast )
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public LeaderboardDataRequest_DEATHMATCH SetOffset( long offset )
		{
			// The offset is stored as a number, and the setter does not check its range.
			request.AddNumber("offset", offset);
			return this;
		}
		
		public LeaderboardDataRequest_DEATHMATCH SetSocial( bool social )
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public LeaderboardDataRequest_DEATHMATCH SetTeamIds( List<string> teamIds )
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public LeaderboardDataRequest_DEATHMATCH SetTeamTypes( List<string> teamTypes )
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
