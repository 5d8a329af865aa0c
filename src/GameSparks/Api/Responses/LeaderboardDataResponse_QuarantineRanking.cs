/*
 * Provides typed wrappers for leaderboard replies from the QuarantineRanking board, one for data
 * responses and one for around-me responses. Each adds three properties that read the data, first
 * and last lists from the reply. They expose these lists as enumerables of
 * _LeaderboardEntry_QuarantineRanking, building one entry from each element through a converter
 * lambda.
 */
namespace GameSparks.Api.Responses
{
	
	public class LeaderboardDataResponse_QuarantineRanking : LeaderboardDataResponse
	{		
		public LeaderboardDataResponse_QuarantineRanking (GameSparks.Core.GSData data) : base(data){}
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking> Data_QuarantineRanking { 
			get {
				// A new GSEnumerable is built on every read of this property, so keep the result
				// rather than reading it repeatedly; the list from GetObjectList is cast to
				// List<object> before wrapping.
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking>((System.Collections.Generic.List<object>)response.GetObjectList("data"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking> First_QuarantineRanking { 
			get {
				// Reads the list stored under the key first and converts its elements the same way
				// as the data list.
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking>((System.Collections.Generic.List<object>)response.GetObjectList("first"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking> Last_QuarantineRanking { 
			get {
				// Reads the list under the key last; only the key differs from the two properties
				// above.
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking>((System.Collections.Generic.List<object>)response.GetObjectList("last"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking(data); });
			}
		}
	}
	
	/// <summary>
	/// Offers the same three accessors as the data response, over the around-me reply; both classes
	/// read the keys data, first and last.
	/// </summary>
	public class AroundMeLeaderboardResponse_QuarantineRanking : AroundMeLeaderboardResponse
	{		
		public AroundMeLeaderboardResponse_QuarantineRanking (GameSparks.Core.GSData data) : base(data){}
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking> Data_QuarantineRanking { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking>((System.Collections.Generic.List<object>)response.GetObjectList("data"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking> First_QuarantineRanking { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking>((System.Collections.Generic.List<object>)response.GetObjectList("first"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking> Last_QuarantineRanking { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking>((System.Collections.Generic.List<object>)response.GetObjectList("last"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_QuarantineRanking(data); });
			}
		}
	}
}
