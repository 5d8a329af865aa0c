/*
 * Extends AroundMeLeaderboardResponse with typed views of its "data", "first" and "last" lists,
 * with each element wrapped as _LeaderboardEntry_SHARDS.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class AroundMeLeaderboardResponse_SHARDS : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_SHARDS (GSData data) : base(data)
		{
		}

		public GSEnumerable<_LeaderboardEntry_SHARDS> Data_SHARDS {
			get {
				// Each read builds a new GSEnumerable over response.GetObjectList("data"), and the
				// lambda turns every object into a _LeaderboardEntry_SHARDS, so repeated reads
				// repeat this work.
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
