/*
 * Adds the DEATHMATCH board's two numeric scores and a SETUP text to the inherited leaderboard
 * entry, each read from the entry's data on access.
 */
using GameSparks.Core;
namespace GameSparks.Api.Responses{
	public class _LeaderboardEntry_DEATHMATCH : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_DEATHMATCH(GSData data) : base(data){}
		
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
		
		public string SETUP{
			get{
				// Read as a string, unlike the two number fields.
				return response.GetString("SETUP");
			}
		}

	}
}
