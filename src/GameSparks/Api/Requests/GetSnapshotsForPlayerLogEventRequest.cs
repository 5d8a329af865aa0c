/*
 * Creates GET_SNAPSHOTS_FOR_PLAYER event requests as a LogEventRequest or a
 * LogChallengeEventRequest. Both accept a target player id as a string, plus entryCount and offset
 * as longs passed to AddNumber. Each setter writes its own key and returns this, so the setters
 * can be chained in any order after construction. BuildResponse wraps the GSData reply in the
 * typed response for the request kind.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER : GSTypedRequest<LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER, LogEventResponse>
	{
		public LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_SNAPSHOTS_FOR_PLAYER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		/// <summary>
		/// Passes the long to AddNumber, so Set_entryCount(20) adds entryCount with the number 20.
		/// Nothing here checks the range, so zero or negative values are added as given.
		/// </summary>
		public LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
		/// <summary>
		/// Works like Set_entryCount, e.g. Set_entryCount(20).Set_offset(40) leaves both numeric
		/// keys on the request, and the order of the two calls does not matter because each writes
		/// a different key.
		/// </summary>
		public LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_GET_SNAPSHOTS_FOR_PLAYER : GSTypedRequest<LogChallengeEventRequest_GET_SNAPSHOTS_FOR_PLAYER, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_SNAPSHOTS_FOR_PLAYER() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_SNAPSHOTS_FOR_PLAYER");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GET_SNAPSHOTS_FOR_PLAYER SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_SNAPSHOTS_FOR_PLAYER Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
		/// <summary>
		/// Same numeric handling as the plain form, with no range check before AddNumber.
		/// </summary>
		public LogChallengeEventRequest_GET_SNAPSHOTS_FOR_PLAYER Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}
		/// <summary>
		/// Chains after SetChallengeInstanceId as well, since every setter in this class returns
		/// the same instance.
		/// </summary>
		public LogChallengeEventRequest_GET_SNAPSHOTS_FOR_PLAYER Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}
	}	
}
