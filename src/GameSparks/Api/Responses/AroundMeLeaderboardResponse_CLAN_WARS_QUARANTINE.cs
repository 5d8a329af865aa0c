/*
 * Reads an around-me leaderboard reply and exposes its data, first and last object lists as
 * CLAN_WARS_QUARANTINE entries. Each getter builds a fresh GSEnumerable over the named list, with
 * a converter that creates one entry per item.
 */
using GameSparks.Core;
namespace GameSparks.Api.Responses{
	public class AroundMeLeaderboardResponse_CLAN_WARS_QUARANTINE : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_CLAN_WARS_QUARANTINE (GSData data) : base(data) {}

        public GSEnumerable<_LeaderboardEntry_CLAN_WARS_QUARANTINE> Data_CLAN_WARS_QUARANTINE{
			get{
				// All three getters follow this pattern, and they differ only in the list key they
				// read.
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
