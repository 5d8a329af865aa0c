/*
 * Defines the entry type for the GENERAL_RANKING_LB_LOCAL board, plus its data and around-me
 * response types. Entries add SCORE1, SCORE2 and a COUNTRY string to the base leaderboard row. The
 * responses turn the data, first and last lists of a reply into enumerables of these entries,
 * creating each entry from one element. The request builders for this board construct these
 * responses in BuildResponse.
 */
namespace GameSparks.Api.Responses
{
	
	
	public class _LeaderboardEntry_GENERAL_RANKING_LB_LOCAL : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_GENERAL_RANKING_LB_LOCAL (GameSparks.Core.GSData data) : base(data){}
		/// <summary>
		/// Both scores come back as long? from GetNumber, so callers should allow for null when a
		/// row lacks the field.
		/// </summary>
		public long? SCORE1 {
			get { return response.GetNumber("SCORE1"); }
		}
		public long? SCORE2 {
			get { return response.GetNumber("SCORE2"); }
		}
		/// <summary>
		/// COUNTRY is read as a string under the same key name; it is the one field this entry has
		/// beyond the GENERAL_RANKING_LB entry.
		/// </summary>
		public string COUNTRY {
			get { return response.GetString("COUNTRY"); }
		}
	}
	
	public class LeaderboardDataResponse_GENERAL_RANKING_LB_LOCAL : LeaderboardDataResponse
	{		
		public LeaderboardDataResponse_GENERAL_RANKING_LB_LOCAL (GameSparks.Core.GSData data) : base(data){}
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL> Data_GENERAL_RANKING_LB_LOCAL { 
			get {
				// A new wrapper is made on every get, over the data list cast to List<object>;
				// keep the result if you enumerate it more than once.
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL>((System.Collections.Generic.List<object>)response.GetObjectList("data"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL> First_GENERAL_RANKING_LB_LOCAL { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL>((System.Collections.Generic.List<object>)response.GetObjectList("first"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL> Last_GENERAL_RANKING_LB_LOCAL { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL>((System.Collections.Generic.List<object>)response.GetObjectList("last"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL(data); });
			}
		}
	}
	
	/// <summary>
	/// The around-me version reads the same three keys from its reply and yields the same entry
	/// type.
	/// </summary>
	public class AroundMeLeaderboardResponse_GENERAL_RANKING_LB_LOCAL : AroundMeLeaderboardResponse
	{		
		public AroundMeLeaderboardResponse_GENERAL_RANKING_LB_LOCAL (GameSparks.Core.GSData data) : base(data){}
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL> Data_GENERAL_RANKING_LB_LOCAL { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL>((System.Collections.Generic.List<object>)response.GetObjectList("data"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL> First_GENERAL_RANKING_LB_LOCAL { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL>((System.Collections.Generic.List<object>)response.GetObjectList("first"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL(data); });
			}
		}
		
		public GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL> Last_GENERAL_RANKING_LB_LOCAL { 
			get {
				return new GameSparks.Core.GSEnumerable<GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL>((System.Collections.Generic.List<object>)response.GetObjectList("last"), (data) => { return new GameSparks.Api.Responses._LeaderboardEntry_GENERAL_RANKING_LB_LOCAL(data); });
			}
		}
	}
}
