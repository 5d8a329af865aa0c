/*
 * Builds a leaderboard data request for the QuarantineRanking board, and its reply is typed as the
 * QuarantineRanking data response. The request type and board code are fixed when the object is
 * made. Each optional setter adds one named field to the inherited request object and returns
 * this, so several options can be set in one chained expression.
 */
using GameSparks.Core;
using System.Collections.Generic;
namespace GameSparks.Api.Requests{
	public class LeaderboardDataRequest_QuarantineRanking : GSTypedRequest<LeaderboardDataRequest_QuarantineRanking, GameSparks.Api.Responses.LeaderboardDataResponse_QuarantineRanking>
	{
		public LeaderboardDataRequest_QuarantineRanking() : base("LeaderboardDataRequest"){
			// Every instance is bound to QuarantineRanking by this line.
			request.AddString("leaderboardShortCode", "QuarantineRanking");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Picks the response type that matches the second generic argument of the base type.
			return new GameSparks.Api.Responses.LeaderboardDataResponse_QuarantineRanking(response);
		}

		public LeaderboardDataRequest_QuarantineRanking SetChallengeInstanceId( string challengeInstanceId )
		{
			// A string option that only the data requests in this code carry.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LeaderboardDataRequest_QuarantineRanking SetEntryCount( long entryCount )
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public LeaderboardDataRequest_QuarantineRanking SetFriendIds( List<string> friendIds )
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public LeaderboardDataRequest_QuarantineRanking SetIncludeFirst( long includeFirst )
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public LeaderboardDataRequest_QuarantineRanking SetIncludeLast( long includeLast )
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public LeaderboardDataRequest_QuarantineRanking SetOffset( long offset )
		{
			// Sent as a number under offset, and the setter does not validate it.
			request.AddNumber("offset", offset);
			return this;
		}
		
		public LeaderboardDataRequest_QuarantineRanking SetSocial( bool social )
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public LeaderboardDataRequest_QuarantineRanking SetTeamIds( List<string> teamIds )
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public LeaderboardDataRequest_QuarantineRanking SetTeamTypes( List<string> teamTypes )
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
