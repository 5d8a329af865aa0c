/*
 * Reads a leaderboard data reply as MATCHMAKING_POWER_LB entries, which carry SCORE1 and SCORE2.
 * Each getter takes the object list stored under "data", "first" or "last" in the inherited
 * response and maps each element through the entry constructor.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LeaderboardDataResponse_MATCHMAKING_POWER_LB : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_MATCHMAKING_POWER_LB (GSData data) : base(data){}
		public GSEnumerable<_LeaderboardEntry_MATCHMAKING_POWER_LB> Data_MATCHMAKING_POWER_LB
		{
			// Each read builds a new enumerable over the list, so a caller that loops more than
			// once can keep the result instead of reading the property again.
			get{return new GSEnumerable<_LeaderboardEntry_MATCHMAKING_POWER_LB>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_MATCHMAKING_POWER_LB(data); });}
		}

				public GSEnumerable<_LeaderboardEntry_MATCHMAKING_POWER_LB> First_MATCHMAKING_POWER_LB 
		{
			get{return new GSEnumerable<_LeaderboardEntry_MATCHMAKING_POWER_LB>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_MATCHMAKING_POWER_LB(data); }); }
		}

		public GSEnumerable<_LeaderboardEntry_MATCHMAKING_POWER_LB> Last_MATCHMAKING_POWER_LB 
		{
			get{return new GSEnumerable<_LeaderboardEntry_MATCHMAKING_POWER_LB>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_MATCHMAKING_POWER_LB(data); }); }
		}
	}
}
