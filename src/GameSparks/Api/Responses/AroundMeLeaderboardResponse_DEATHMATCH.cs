/*
 * Exposes an around-me leaderboard reply's data, first and last lists as DEATHMATCH entries. Each
 * getter wraps the named object list from the inherited response, converting each item into a
 * DEATHMATCH entry. A new wrapper is created on every access.
 */
using GameSparks.Core;
namespace GameSparks.Api.Responses{
	public class AroundMeLeaderboardResponse_DEATHMATCH : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_DEATHMATCH (GSData data) : base(data) {}

        public GSEnumerable<_LeaderboardEntry_DEATHMATCH> Data_DEATHMATCH{
			get{
				// The converter gives each item its SCORE1, SCORE2 and SETUP getters.
				return new GSEnumerable<_LeaderboardEntry_DEATHMATCH>(response.GetObjectList("data"), (data) => new _LeaderboardEntry_DEATHMATCH(data));
			}
		}

        public GSEnumerable<_LeaderboardEntry_DEATHMATCH> First_DEATHMATCH{
			get{
				return new GSEnumerable<_LeaderboardEntry_DEATHMATCH>(response.GetObjectList("first"), (data) => new _LeaderboardEntry_DEATHMATCH(data));
			}
		}

        public GSEnumerable<_LeaderboardEntry_DEATHMATCH> Last_DEATHMATCH{
			get{
				return new GSEnumerable<_LeaderboardEntry_DEATHMATCH>(response.GetObjectList("last"), (data) => new _LeaderboardEntry_DEATHMATCH(data));
			}
		}
	}
}
