/*
 * Reads a leaderboard data reply as _LeaderboardEntry_QuarantineRankingLocal entries. Each getter
 * takes the object list stored under "data", "first" or "last" in the inherited response and maps
 * each element through that entry type's constructor.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LeaderboardDataResponse_QuarantineRankingLocal : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_QuarantineRankingLocal (GSData data) : base(data){}
		public GSEnumerable<_LeaderboardEntry_QuarantineRankingLocal> Data_QuarantineRankingLocal
		{
			// Each read builds a new enumerable over the list, so a caller that loops more than
			// once can keep the result instead of reading the property again.
			get{return new GSEnumerable<_LeaderboardEntry_QuarantineRankingLocal>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_QuarantineRankingLocal(data); });}
		}

				public GSEnumerable<_LeaderboardEntry_QuarantineRankingLocal> First_QuarantineRankingLocal 
		{
			get{return new GSEnumerable<_LeaderboardEntry_QuarantineRankingLocal>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_QuarantineRankingLocal(data); }); }
		}

		public GSEnumerable<_LeaderboardEntry_QuarantineRankingLocal> Last_QuarantineRankingLocal 
		{
			get{return new GSEnumerable<_LeaderboardEntry_QuarantineRankingLocal>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_QuarantineRankingLocal(data); }); }
		}
	}
}
