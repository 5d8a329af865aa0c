/*
 * Views one leaderboard row with its SCORE1 and SCORE2 columns, read from the inherited row data
 * as nullable longs that callers must check before use.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class _LeaderboardEntry_MATCHMAKING_POWER_LB : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_MATCHMAKING_POWER_LB(GSData data) : base(data){}
		public long? SCORE2{
			get{return response.GetNumber("SCORE2");}
		}

		public long? SCORE1{
			get{return response.GetNumber("SCORE1");}
		}
	}
}
