using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for AROUND_DIFFICULTY_LEADERBOARD_REQUEST; it asks a leaderboard for opponents around a
	/// matchmaking power and fame.
	/// </summary>
	public class LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST : GSTypedRequest<LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST, LogEventResponse>
	{
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "AROUND_DIFFICULTY_LEADERBOARD_REQUEST");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_lbShortCode( string value )
		{
			request.AddString("lbShortCode", value);
			return this;
		}
			
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_numResults( long value )
		{
			request.AddNumber("numResults", value);
			return this;
		}
			
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_matchmakingPower( long value )
		{
			request.AddNumber("matchmakingPower", value);
			return this;
		}
			
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_playerFame( long value )
		{
			request.AddNumber("playerFame", value);
			return this;
		}
			
		/// <summary>
		/// useShield is sent as a number: 1 to skip shielded players, 0 not to.
		/// </summary>
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_useShield( long value )
		{
			request.AddNumber("useShield", value);
			return this;
		}
			
	}
}
