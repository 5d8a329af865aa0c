/*
 * Builds an around-me leaderboard request that is fixed to the CLAN_WARS board, and its reply
 * comes back as the CLAN_WARS response type. Each setter writes one named field into the inherited
 * request object and returns this, so options can be chained before the request is sent.
 */
using GameSparks.Core;
using System.Collections.Generic;
namespace GameSparks.Api.Requests{
	public class AroundMeLeaderboardRequest_CLAN_WARS : GSTypedRequest<AroundMeLeaderboardRequest_CLAN_WARS, GameSparks.Api.Responses.AroundMeLeaderboardResponse_CLAN_WARS>
	{
		public AroundMeLeaderboardRequest_CLAN_WARS() : base("AroundMeLeaderboardRequest"){
			// Set in the constructor so every instance targets this board without the caller
			// naming it.
			request.AddString("leaderboardShortCode", "CLAN_WARS");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Wraps the raw reply so that callers get the CLAN_WARS entry accessors instead of the
			// generic ones.
			return new GameSparks.Api.Responses.AroundMeLeaderboardResponse_CLAN_WARS(response);
		}

		public AroundMeLeaderboardRequest_CLAN_WARS SetEntryCount( long entryCount )
		{
			// Stored as a number under entryCount, and the setter applies no range check of its
			// own.
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS SetFriendIds( List<string> friendIds )
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS SetIncludeFirst( long includeFirst )
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS SetIncludeLast( long includeLast )
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS SetSocial( bool social )
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS SetTeamIds( List<string> teamIds )
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS SetTeamTypes( List<string> teamTypes )
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
