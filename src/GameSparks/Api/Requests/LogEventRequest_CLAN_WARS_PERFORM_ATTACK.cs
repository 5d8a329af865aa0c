/*
 * Builds a LogEventRequest whose eventKey is fixed to CLAN_WARS_PERFORM_ATTACK in the constructor.
 * Each setter adds one field to the same request and returns it, so the team, points, arena index
 * and three rewards are set by a chain of calls. BuildResponse wraps the reply as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for CLAN_WARS_PERFORM_ATTACK; it posts the points of an attack on an arena and the
	/// three token rewards won.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_PERFORM_ATTACK : GSTypedRequest<LogEventRequest_CLAN_WARS_PERFORM_ATTACK, LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_PERFORM_ATTACK() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_PERFORM_ATTACK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CLAN_WARS_PERFORM_ATTACK Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		public LogEventRequest_CLAN_WARS_PERFORM_ATTACK Set_points( long value )
		{
			// points, arenaIndex and the three rewards go in as numbers through AddNumber, taking
			// long values, while teamId alone is a string. No setter checks the range of its
			// value.
			request.AddNumber("points", value);
			return this;
		}
			
		public LogEventRequest_CLAN_WARS_PERFORM_ATTACK Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}
			
		public LogEventRequest_CLAN_WARS_PERFORM_ATTACK Set_reward1( long value )
		{
			request.AddNumber("reward1", value);
			return this;
		}
			
		public LogEventRequest_CLAN_WARS_PERFORM_ATTACK Set_reward2( long value )
		{
			request.AddNumber("reward2", value);
			return this;
		}
			
		public LogEventRequest_CLAN_WARS_PERFORM_ATTACK Set_reward3( long value )
		{
			request.AddNumber("reward3", value);
			return this;
		}
			
	}
}
