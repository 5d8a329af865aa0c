/*
 * Adds typed views to AroundMeLeaderboardResponse: its "data", "first" and "last" object lists are
 * each exposed as _LeaderboardEntry_SHARD_MATCHMAKING entries.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class AroundMeLeaderboardResponse_SHARD_MATCHMAKING : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_SHARD_MATCHMAKING (GSData data) : base(data)
		{
		}

		public GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING> Data_SHARD_MATCHMAKING {
			get {
				// Not stored: every access creates a fresh GSEnumerable over
				// GetObjectList("data"), with a lambda that wraps each object in the entry type.
				return new GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING>(response.GetObjectList("data"), (data) => {
					return new _LeaderboardEntry_SHARD_MATCHMAKING(data);
				});
			}
		}
		
		public GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING> First_SHARD_MATCHMAKING {
			get {
				// Works the same way as Data_SHARD_MATCHMAKING but reads the "first" list.
				return new GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING>(response.GetObjectList("first"), (data) => {
					return new _LeaderboardEntry_SHARD_MATCHMAKING(data);
				});
			}
		}
		
		public GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING> Last_SHARD_MATCHMAKING {
			get {
				return new GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING>(response.GetObjectList("last"), (data) => {
					return new _LeaderboardEntry_SHARD_MATCHMAKING(data);
				});
			}
		}
		
	}
}
