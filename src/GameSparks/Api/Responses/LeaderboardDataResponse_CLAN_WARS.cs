/*
 * Exposes a leaderboard data reply's data, first and last lists as CLAN_WARS entries. Each getter
 * reads the named object list from the inherited response and wraps it with a converter that
 * builds one entry per item. A new wrapper is made on every access.
 */
using GameSparks.Core;
namespace GameSparks.Api.Responses{
	public class LeaderboardDataResponse_CLAN_WARS : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_CLAN_WARS (GSData data) : base(data) {}

        public GSEnumerable<_LeaderboardEntry_CLAN_WARS> Data_CLAN_WARS{
			get{
				// Each item is converted into the CLAN_WARS entry so that its score fields can be
				// read.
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
