/*
 * Typed views over LeaderboardDataResponse: the "data", "first" and "last" object lists are each
 * returned as _LeaderboardEntry_SHARD_MATCHMAKING entries.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LeaderboardDataResponse_SHARD_MATCHMAKING : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_SHARD_MATCHMAKING (GSData data) : base(data)
		{
		}

		public GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING> Data_SHARD_MATCHMAKING {
			get {
				// Every access builds a fresh GSEnumerable from GetObjectList("data") and wraps
				// each object through the lambda, so nothing is cached between reads.
				return new GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING>(response.GetObjectList("data"), (data) => {
					return new _LeaderboardEntry_SHARD_MATCHMAKING(data);
				});
			}
		}
		
		public GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING> First_SHARD_MATCHMAKING {
			get {
				return new GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING>(response.GetObjectList("first"), (data) => {
					return new _LeaderboardEntry_SHARD_MATCHMAKING(data);
				});
			}
		}
		
		public GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING> Last_SHARD_MATCHMAKING {
			get {
				// Reads the "last" list in the same way.
				return new GSEnumerable<_LeaderboardEntry_SHARD_MATCHMAKING>(response.GetObjectList("last"), (data) => {
					return new _LeaderboardEntry_SHARD_MATCHMAKING(data);
				});
			}
		}
		
	}
}
