/*
 * Builds a typed "LogChallengeEventRequest" whose eventKey is fixed to "SET_COLLECTION_ENTRY".
 * Chained setters attach a challenge instance id, a collection name, an entry id and a GSData
 * body, and the reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_COLLECTION_ENTRY : GSTypedRequest<LogChallengeEventRequest_SET_COLLECTION_ENTRY, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_COLLECTION_ENTRY() : 
				base("LogChallengeEventRequest")
		{
			// This runs in the constructor, so every instance carries this eventKey before any
			// setter is called.
			request.AddString("eventKey", "SET_COLLECTION_ENTRY");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_COLLECTION_ENTRY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_SET_COLLECTION_ENTRY Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_COLLECTION_ENTRY Set_entryId( string value )
		{
			request.AddString("entryId", value);
			return this;
		}
		
		public LogChallengeEventRequest_SET_COLLECTION_ENTRY Set_body( GSData value )
		{
			// The body is added as a nested object through AddObject, not as a string like the
			// other fields.
			request.AddObject("body", value);
			return this;
		}

	}
}
