/*
 * Adds the CLAN_WARS board's own score fields on top of the inherited leaderboard entry, and each
 * one is read from the entry's data when accessed.
 */
using GameSparks.Core;
namespace GameSparks.Api.Responses{
	public class _LeaderboardEntry_CLAN_WARS : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_CLAN_WARS(GSData data) : base(data){}
		
		public long? LAST_SCORE1{
			get{
				// The keys use hyphens, which C# names cannot hold, so each getter maps an
				// underscore name to its hyphenated key.
				return response.GetNumber("LAST-SCORE1");
			}
		}
		
		public long? MAX_SCORE2{
			get{
				// This key uses MAX- where the other keys here use LAST-.
				return response.GetNumber("MAX-SCORE2");
			}
		}
		
		public long? LAST_SCORE3{
			get{
				return response.GetNumber("LAST-SCORE3");
			}
		}
		
		public long? LAST_SCORE4{
			get{
				return response.GetNumber("LAST-SCORE4");
			}
		}
		
		public long? LAST_SCORE5{
			get{
				return response.GetNumber("LAST-SCORE5");
			}
		}

	}
}
