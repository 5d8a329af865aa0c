using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	/// <summary>
	/// Leaderboard row carrying the two numeric score columns of the SHARDS board.
	/// </summary>
	public class _LeaderboardEntry_SHARDS : LeaderboardDataResponse._LeaderboardData
	{	
		public _LeaderboardEntry_SHARDS (GSData data) : base(data)
		{
		}
		
		/// <summary>
		///The player score if the score type is a number
		/// </summary>
		public long? SCORE1 {
			get {
				// Null when the entry has no numeric SCORE1 field.
				return response.GetNumber ("SCORE1"); 
			}
		}
		
		/// <summary>
		///The player score if the score type is a number
		/// </summary>
		public long? SCORE2 {
			get {
				// Null when the entry has no numeric SCORE2 field.
				return response.GetNumber ("SCORE2"); 
			}
		}
		
	}
}
