/*
 * Builds a "LogChallengeEventRequest" with eventKey "SET_PUSH_MESSAGE_FLAG", a challenge instance
 * id, a string key and a numeric state. The fields are assembled by chained setters, and the reply
 * is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_PUSH_MESSAGE_FLAG : GSTypedRequest<LogChallengeEventRequest_SET_PUSH_MESSAGE_FLAG, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_PUSH_MESSAGE_FLAG() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_PUSH_MESSAGE_FLAG");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_PUSH_MESSAGE_FLAG SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// This sets a field literally named "key", which is separate from the "eventKey" field
		/// written by the constructor.
		/// </summary>
		public LogChallengeEventRequest_SET_PUSH_MESSAGE_FLAG Set_key( string value )
		{
			request.AddString("key", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_PUSH_MESSAGE_FLAG Set_state( long value )
		{
			request.AddNumber("state", value);
			return this;
		}

	}
}
