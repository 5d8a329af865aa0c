/*
 * Exposes a leaderboard data reply's data, first and last lists as CLAN_WARS_QUARANTINE entries.
 * Each getter builds a fresh GSEnumerable over the named object list, with a converter that
 * creates one entry per item.
 */
using GameSparks.Core;
namespace GameSparks.Api.Responses{
	public class LeaderboardDataResponse_CLAN_WARS_QUARANTINE : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_CLAN_WARS_QUARANTINE (GSData data) : base(data) {}

        public GSEnumerable<_LeaderboardEntry_CLAN_WARS_QUARANTINE> Data_CLAN_WARS_QUARANTINE{
			get{
				// The three getters share this shape, and only the list key and the property name
				// change.
				return new GSEnumerable<_LeaderboardEntry_CLAN_WARS_QUARANTINE>(response.GetObjectList("data"), (data) => new _LeaderboardEntry_CLAN_WARS_QUARANTINE(data));
			}
		}

        public GSEnumerable<_LeaderboardEntry_CLAN_WARS_QUARANTINE> First_CLAN_WARS_QUARANTINE{
			get{
				return new GSEnumerable<_LeaderboardEntry_CLAN_WARS_QUARANTINE>(response.GetObjectList("first"), (data) => new _LeaderboardEntry_CLAN_WARS_QUARANTINE(data));
			}
		}

        public GSEnumerable<_LeaderboardEntry_CLAN_WARS_QUARANTINE> Last_CLAN_WARS_QUARANTINE{
			get{
				return new GSEnumerable<_LeaderboardEntry_CLAN_WARS_QUARANTINE>(response.GetObjectList("last"), (data) => new _LeaderboardEntry_CLAN_WARS_QUARANTINE(data));
			}
		}
	}
}
