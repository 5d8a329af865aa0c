/*
 * Reads an around-me leaderboard reply and exposes its data, first and last lists as CLAN_WARS
 * entries. Each getter asks the inherited response for the named object list and wraps it with a
 * converter that builds one entry per item. Every access makes a new wrapper.
 */
using GameSparks.Core;
namespace GameSparks.Api.Responses{
	public class AroundMeLeaderboardResponse_CLAN_WARS : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_CLAN_WARS (GSData data) : base(data) {}

        public GSEnumerable<_LeaderboardEntry_CLAN_WARS> Data_CLAN_WARS{
			get{
				// The lambda turns each raw item into the board's entry type so that its score
				// getters can be used.
				return new GSEnumerable<_LeaderboardEntry_CLAN_WARS>(response.GetObjectList("data"), (data) => new _LeaderboardEntry_CLAN_WARS(data));
			}
		}

        public GSEnumerable<_LeaderboardEntry_CLAN_WARS> First_CLAN_WARS{
			get{
				return new GSEnumerable<_LeaderboardEntry_CLAN_WARS>(response.GetObjectList("first"), (data) => new _LeaderboardEntry_CLAN_WARS(data));
			}
		}

        public GSEnumerable<_LeaderboardEntry_CLAN_WARS> Last_CLAN_WARS{
			get{
				return new GSEnumerable<_LeaderboardEntry_CLAN_WARS>(response.GetObjectList("last"), (data) => new _LeaderboardEntry_CLAN_WARS(data));
			}
		}
	}
}
