/*
 * Builds a "LogEventRequest" with eventKey GET_GLOBAL_WAR_HISTORY. Chained setters add an entry
 * count, an offset and a maximum number of days, with no team id, and the reply is wrapped as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_GLOBAL_WAR_HISTORY : GSTypedRequest<LogEventRequest_GET_GLOBAL_WAR_HISTORY, LogEventResponse>
	{
		/// <summary>
		/// eventKey is added after the base constructor, so each instance carries it.
		/// </summary>
		public LogEventRequest_GET_GLOBAL_WAR_HISTORY() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_GLOBAL_WAR_HISTORY");
		}
		
		/// <summary>
		/// Wraps the reply; the explicit cast needs a GSData at run time.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Set_entryCount(10) adds entryCount = 10 as a number.
		/// </summary>
		public LogEventRequest_GET_GLOBAL_WAR_HISTORY Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
			
		public LogEventRequest_GET_GLOBAL_WAR_HISTORY Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}
			
		/// <summary>
		/// maxDays is added as a number with no range check here.
		/// </summary>
		public LogEventRequest_GET_GLOBAL_WAR_HISTORY Set_maxDays( long value )
		{
			request.AddNumber("maxDays", value);
			return this;
		}
			
	}
}
