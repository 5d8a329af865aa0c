/*
 * Defines the entry type for the GENERAL_RANKING_LB board and the two response types that return
 * lists of it. The entry class extends the base leaderboard row with SCORE1 and SCORE2, read from
 * its own data. The data and around-me responses expose the data, first and last lists as
 * enumerables that build one entry per element. The request builders for this board create these
 * responses in BuildResponse.
 */
namespace GameSparks.Api.Responses
{
	
	
	public class _LeaderboardEntry_GENERAL_RANKING_LB : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_GENERAL_RANKING_LB (GameSparks.Core.GSData data) : base(data){}
		/// <summary>
		/// Read from the entry's data on each access; the type is long?, so callers should allow
		/// for null.
		/// </summary>
		public long? SCORE1 {
			get { return response.GetNumber("SCORE1"); }
		}
		public long? SCORE2 {
			get { return response.GetNumber("SCORE2"); }
		}
	}
	
	/// <summary>
	/// Wraps a LeaderboardDataRequest reply; the three list accessors differ only in the key they
	/// read.
	/// </summary>
	public class LeaderboardDataResponse_GENERAL_RANKING_LB : LeaderboardDataResponse
	{		
		public LeaderboardDataResponse_GENERAL_RANKING_LB (GameSparks.Core.GSData data) : base(data){}
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB> Data_GENERAL_RANKING_LB { 
			get {
				// Each read builds a fresh GSEnumerable over the list cast to List<object>, and
				// the lambda turns each element into a _LeaderboardEntry_GENERAL_RANKING_LB.
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB>((System.Collections.Generic.List<object>)response.GetObjectList("data"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB> First_GENERAL_RANKING_LB { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB>((System.Collections.Generic.List<object>)response.GetObjectList("first"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB> Last_GENERAL_RANKING_LB { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB>((System.Collections.Generic.List<object>)response.GetObjectList("last"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB(data); });
			}
		}
	}
	
	/// <summary>
	/// Offers the same accessors for the around-me reply; it is the type built by the around-me
	/// request's BuildResponse.
	/// </summary>
	public class AroundMeLeaderboardResponse_GENERAL_RANKING_LB : AroundMeLeaderboardResponse
	{		
		public AroundMeLeaderboardResponse_GENERAL_RANKING_LB (GameSparks.Core.GSData data) : base(data){}
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB> Data_GENERAL_RANKING_LB { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB>((System.Collections.Generic.List<object>)response.GetObjectList("data"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB> First_GENERAL_RANKING_LB { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB>((System.Collections.Generic.List<object>)response.GetObjectList("first"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB> Last_GENERAL_RANKING_LB { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB>((System.Collections.Generic.List<object>)response.GetObjectList("last"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB(data); });
			}
		}
	}
}
