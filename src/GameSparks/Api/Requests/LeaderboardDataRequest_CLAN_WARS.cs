/*
 * Builds a leaderboard data request for the CLAN_WARS board and types its reply as the CLAN_WARS
 * data response. It takes the same chained setters as the around-me request, plus
 * SetChallengeInstanceId and SetOffset. Each setter adds one named field to the inherited request
 * object and returns this.
 */
using GameSparks.Core;
using System.Collections.Generic;
namespace GameSparks.Api.Requests{
	public class LeaderboardDataRequest_CLAN_WARS : GSTypedRequest<LeaderboardDataRequest_CLAN_WARS, GameSparks.Api.Responses.LeaderboardDataResponse_CLAN_WARS>
	{
		public LeaderboardDataRequest_CLAN_WARS() : base("LeaderboardDataRequest"){
			// Fixing the short code here ties each instance to the CLAN_WARS board.
			request.AddString("leaderboardShortCode", "CLAN_WARS");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Wraps the reply so that its entries can be read as CLAN_WARS entries with their
			// score fields.
			return new GameSparks.Api.Responses.LeaderboardDataResponse_CLAN_WARS(response);
		}

		public LeaderboardDataRequest_CLAN_WARS SetChallengeInstanceId( string challengeInstanceId )
		{
			// A string field that the around-me requests in this code do not offer.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS SetEntryCount( long entryCount )
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS SetFriendIds( List<string> friendIds )
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS SetIncludeFirst( long includeFirst )
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS SetIncludeLast( long includeLast )
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS SetOffset( long offset )
		{
			// The offset is sent as a number with no bounds check, and the around-me requests here
			// have no such setter.
			request.AddNumber("offset", offset);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS SetSocial( bool social )
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS SetTeamIds( List<string> teamIds )
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS SetTeamTypes( List<string> teamTypes )
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
