/*
 * Adds the QuarantineRanking board's SCORE1 and SCORE2 numbers to the inherited leaderboard entry,
 * each read from the entry's data when the getter is called.
 */
using GameSparks.Core;
namespace GameSparks.Api.Responses{
	public class _LeaderboardEntry_QuarantineRanking : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_QuarantineRanking(GSData data) : base(data){}
		
		public long? SCORE1{
			get{
				return response.GetNumber("SCORE1");
			}
		}
		
		public long? SCORE2{
			get{
				return response.GetNumber("SCORE2");
			}
		}

	}
}
