/*
 * Builds an around-me leaderboard request for the QuarantineRanking board, and its reply is typed
 * as the matching QuarantineRanking response. The request type and board code are fixed at
 * construction. Each optional setter then stores one field under its own key in the inherited
 * request object and returns this, which lets calls chain.
 */
using GameSparks.Core;
using System.Collections.Generic;
namespace GameSparks.Api.Requests{
	public class AroundMeLeaderboardRequest_QuarantineRanking : GSTypedRequest<AroundMeLeaderboardRequest_QuarantineRanking, GameSparks.Api.Responses.AroundMeLeaderboardResponse_QuarantineRanking>
	{
		public AroundMeLeaderboardRequest_QuarantineRanking() : base("AroundMeLeaderboardRequest"){
			// Because the short code is added here, every instance of this class only ever asks
			// for the QuarantineRanking board.
			request.AddString("leaderboardShortCode", "QuarantineRanking");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Chooses the response wrapper that matches the second generic argument of the base
			// type.
			return new GameSparks.Api.Responses.AroundMeLeaderboardResponse_QuarantineRanking(response);
		}

		public AroundMeLeaderboardRequest_QuarantineRanking SetEntryCount( long entryCount )
		{
			// Stored as a plain number, and the setter does no validation.
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public AroundMeLeaderboardRequest_QuarantineRanking SetFriendIds( List<string> friendIds )
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_QuarantineRanking SetIncludeFirst( long includeFirst )
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public AroundMeLeaderboardRequest_QuarantineRanking SetIncludeLast( long includeLast )
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public AroundMeLeaderboardRequest_QuarantineRanking SetSocial( bool social )
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public AroundMeLeaderboardRequest_QuarantineRanking SetTeamIds( List<string> teamIds )
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_QuarantineRanking SetTeamTypes( List<string> teamTypes )
		{
			// Team types go as a string list, like the friend and team id options.
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
