/*
 * Defines the entry type for the QuarantineRankingLocal board, reading SCORE1 and SCORE2 as long?
 * and COUNTRY as a string from the row's data.
 */
namespace GameSparks.Api.Responses
{
	
	
	public class _LeaderboardEntry_QuarantineRankingLocal : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_QuarantineRankingLocal (GameSparks.Core.GSData data) : base(data){}
		public long? SCORE1 {
			get { return response.GetNumber("SCORE1"); }
		}
		public long? SCORE2 {
			get { return response.GetNumber("SCORE2"); }
		}
		public string COUNTRY {
			get { return response.GetString("COUNTRY"); }
		}
	}
}
