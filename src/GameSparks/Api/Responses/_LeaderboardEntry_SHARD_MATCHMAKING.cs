/*
 * Views one leaderboard row with its SCORE1, SCORE2 and SCORE3 columns, each read from the
 * inherited row data as a nullable long that callers must check before use.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class _LeaderboardEntry_SHARD_MATCHMAKING : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_SHARD_MATCHMAKING(GSData data) : base(data){}
		public long? SCORE1{
			get{return response.GetNumber("SCORE1");}
		}

		public long? SCORE2{
			get{return response.GetNumber("SCORE2");}
		}

		public long? SCORE3{
			get{return response.GetNumber("SCORE3");}
		}
	}
}
