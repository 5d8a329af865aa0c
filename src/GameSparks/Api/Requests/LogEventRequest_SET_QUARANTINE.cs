/*
 * Builds a "LogEventRequest" with eventKey "SET_QUARANTINE", carrying targetPlayerId, numeric
 * quarantine and deleteDocument values, and reason and comments strings. Setters chain on one
 * instance, and the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_QUARANTINE : GSTypedRequest<LogEventRequest_SET_QUARANTINE, LogEventResponse>
	{
		public LogEventRequest_SET_QUARANTINE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_QUARANTINE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		/// <summary>
		/// The key is "targetPlayerId", not the "targetPlayerID" used by the ban requests.
		/// </summary>
		public LogEventRequest_SET_QUARANTINE Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		
		public LogEventRequest_SET_QUARANTINE Set_quarantine( long value )
		{
			request.AddNumber("quarantine", value);
			return this;
		}
		
		/// <summary>
		/// deleteDocument is a long and is passed through AddNumber unchanged.
		/// </summary>
		public LogEventRequest_SET_QUARANTINE Set_deleteDocument( long value )
		{
			request.AddNumber("deleteDocument", value);
			return this;
		}
		
		public LogEventRequest_SET_QUARANTINE Set_reason( string value )
		{
			request.AddString("reason", value);
			return this;
		}
		
		public LogEventRequest_SET_QUARANTINE Set_comments( string value )
		{
			request.AddString("comments", value);
			return this;
		}

	}
}
