/*
 * Builds a "LogChallengeEventRequest" whose eventKey is "SET_IMPORTANT_MESSAGE_STATE". It carries
 * a challenge instance id, messageId and type as strings, and seen, consumed, deleted and
 * timestamp as numbers. Callers chain setters on a new instance, and this class adds no field
 * whose setter is not called, apart from the eventKey set in the constructor. The reply is wrapped
 * as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE : GSTypedRequest<LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_IMPORTANT_MESSAGE_STATE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
		
		/// <summary>
		/// seen, consumed and deleted take long rather than bool and go through AddNumber, the same
		/// way timestamp does.
		/// </summary>
		public LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_seen( long value )
		{
			request.AddNumber("seen", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_consumed( long value )
		{
			request.AddNumber("consumed", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_deleted( long value )
		{
			request.AddNumber("deleted", value);
			return this;
		}
		
		/// <summary>
		/// The timestamp is a plain long, and this class applies no unit or range check to it.
		/// </summary>
		public LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_timestamp( long value )
		{
			request.AddNumber("timestamp", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}

	}
}
