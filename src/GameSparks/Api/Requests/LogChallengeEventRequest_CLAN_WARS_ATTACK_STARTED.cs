/*
 * Builds a "LogChallengeEventRequest" whose eventKey is fixed to CLAN_WARS_ATTACK_STARTED. Callers
 * add a challenge instance id, a team id and an arena index through chained setters, and the reply
 * comes back as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED, LogChallengeEventResponse>
	{
		/// <summary>
		/// The base constructor runs first with the request type name, and only then is eventKey
		/// written, so each new instance carries the key before any setter can run.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_ATTACK_STARTED");
		}
		
		/// <summary>
		/// Wraps the raw reply in the typed response; the explicit cast needs the object to be a
		/// GSData at run time.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
			
		/// <summary>
		/// Stores the long under "arenaIndex" as a number, so Set_arenaIndex(2) adds arenaIndex = 2
		/// to the request data.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}
			
	}
}
