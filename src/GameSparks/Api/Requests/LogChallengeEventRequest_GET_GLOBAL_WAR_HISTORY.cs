/*
 * Builds a "LogChallengeEventRequest" with eventKey GET_GLOBAL_WAR_HISTORY. Chained setters add a
 * challenge instance id and three numbers: an entry count, an offset and a maximum number of days.
 * There is no team id setter, and the reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_GET_GLOBAL_WAR_HISTORY : GSTypedRequest<LogChallengeEventRequest_GET_GLOBAL_WAR_HISTORY, LogChallengeEventResponse>
	{
		/// <summary>
		/// The base constructor names the request type, then the fixed eventKey is written ahead of
		/// any setter.
		/// </summary>
		public LogChallengeEventRequest_GET_GLOBAL_WAR_HISTORY() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_GLOBAL_WAR_HISTORY");
		}
		
		/// <summary>
		/// Casts the reply to GSData and wraps it in the typed response.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GET_GLOBAL_WAR_HISTORY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId",challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// Adds entryCount as a number, so Set_entryCount(10) adds entryCount = 10.
		/// </summary>
		public LogChallengeEventRequest_GET_GLOBAL_WAR_HISTORY Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
			
		public LogChallengeEventRequest_GET_GLOBAL_WAR_HISTORY Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}
			
		/// <summary>
		/// maxDays is added as a number; the code sets no range for it.
		/// </summary>
		public LogChallengeEventRequest_GET_GLOBAL_WAR_HISTORY Set_maxDays( long value )
		{
			request.AddNumber("maxDays", value);
			return this;
		}
			
	}
}
