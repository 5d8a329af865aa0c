/*
 * Adds typed views to LeaderboardDataResponse, exposing the "data", "first" and "last" lists with
 * each element wrapped as _LeaderboardEntry_SHARDS.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LeaderboardDataResponse_SHARDS : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_SHARDS (GSData data) : base(data)
		{
		}

		public GSEnumerable<_LeaderboardEntry_SHARDS> Data_SHARDS {
			get {
				// A new GSEnumerable is built on every read from GetObjectList("data"), and the
				// lambda wraps each object; the other two properties differ only in the key.
				return new GSEnumerable<_LeaderboardEntry_SHARDS>(response.GetObjectList("data"), (data) => {
					return new _LeaderboardEntry_SHARDS(data);
				});
			}
		}
		
		public GSEnumerable<_LeaderboardEntry_SHARDS> First_SHARDS {
			get {
				return new GSEnumerable<_LeaderboardEntry_SHARDS>(response.GetObjectList("first"), (data) => {
					return new _LeaderboardEntry_SHARDS(data);
				});
			}
		}
		
		public GSEnumerable<_LeaderboardEntry_SHARDS> Last_SHARDS {
			get {
				return new GSEnumerable<_LeaderboardEntry_SHARDS>(response.GetObjectList("last"), (data) => {
					return new _LeaderboardEntry_SHARDS(data);
				});
			}
		}
		
	}
}
