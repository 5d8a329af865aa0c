/*
 * Wraps one CLAN_MATCHMAKING leaderboard row, exposing its hyphenated LAST-totalPower field as a
 * nullable long.
 */
namespace GameSparks.Api.Responses
{
	using GameSparks.Core;

	public class _LeaderboardEntry_CLAN_MATCHMAKING : LeaderboardDataResponse._LeaderboardData{
		public _LeaderboardEntry_CLAN_MATCHMAKING(GSData data) : base(data){}

		public long? LAST_totalPower{
			get { return response.GetNumber("LAST-totalPower"); }
		}

	}
}
