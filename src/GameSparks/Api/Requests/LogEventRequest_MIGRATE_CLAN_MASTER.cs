/*
 * Builds the request that logs the event keyed MIGRATE_CLAN_MASTER, in two forms: a plain
 * LogEventRequest and a challenge-scoped LogChallengeEventRequest that can also carry a challenge
 * instance id. Each constructor writes the request type and the event key first. Each setter then
 * adds one named field to the inherited request object and returns the same instance, so calls can
 * be chained. BuildResponse wraps the raw reply in the matching typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MIGRATE_CLAN_MASTER : GSTypedRequest<LogEventRequest_MIGRATE_CLAN_MASTER, LogEventResponse>
	{
		public LogEventRequest_MIGRATE_CLAN_MASTER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MIGRATE_CLAN_MASTER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The cast to GSData throws InvalidCastException at run time if the reply object is
			// not a GSData.
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_MIGRATE_CLAN_MASTER Set_teamID( string value )
		{
			request.AddString("teamID", value);
			return this;
		}
			
		public LogEventRequest_MIGRATE_CLAN_MASTER Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
			
		/// <summary>
		/// Written with AddNumber, so the flag travels as a numeric field; the parameter is a long,
		/// not a bool.
		/// </summary>
		public LogEventRequest_MIGRATE_CLAN_MASTER Set_leaveClanOnSuccess( long value )
		{
			request.AddNumber("leaveClanOnSuccess", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_MIGRATE_CLAN_MASTER : GSTypedRequest<LogChallengeEventRequest_MIGRATE_CLAN_MASTER, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_MIGRATE_CLAN_MASTER() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MIGRATE_CLAN_MASTER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Only the challenge form has this setter; it adds challengeInstanceId next to the event
		/// key.
		/// </summary>
		public LogChallengeEventRequest_MIGRATE_CLAN_MASTER SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_MIGRATE_CLAN_MASTER Set_teamID( string value )
		{
			request.AddString("teamID", value);
			return this;
		}
			
		public LogChallengeEventRequest_MIGRATE_CLAN_MASTER Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
			
		public LogChallengeEventRequest_MIGRATE_CLAN_MASTER Set_leaveClanOnSuccess( long value )
		{
			request.AddNumber("leaveClanOnSuccess", value);
			return this;
		}
	}
}
