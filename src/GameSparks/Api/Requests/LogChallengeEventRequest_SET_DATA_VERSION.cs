/*
 * Builds a "LogChallengeEventRequest" with eventKey "SET_DATA_VERSION". It carries a challenge
 * instance id, a type string and two numeric fields, version and autoIncrement, each set by a
 * chained setter, and the reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_DATA_VERSION : GSTypedRequest<LogChallengeEventRequest_SET_DATA_VERSION, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_DATA_VERSION() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_DATA_VERSION");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The GSObject reply is cast to GSData before it is wrapped; a reply of any other
			// runtime type would throw InvalidCastException.
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_DATA_VERSION SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_SET_DATA_VERSION Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_DATA_VERSION Set_version( long value )
		{
			request.AddNumber("version", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_DATA_VERSION Set_autoIncrement( long value )
		{
			request.AddNumber("autoIncrement", value);
			return this;
		}

	}
}
