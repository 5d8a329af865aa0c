/*
 * Builds GET_MY_COLLECTION_ENTRY event requests in two forms, a plain LogEventRequest and a
 * LogChallengeEventRequest, and each form accepts a collection name through a chained setter. The
 * constructor writes the event key first, the setters add more keys to the same request object,
 * and BuildResponse turns the reply into a LogEventResponse or a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_MY_COLLECTION_ENTRY : GSTypedRequest<LogEventRequest_GET_MY_COLLECTION_ENTRY, LogEventResponse>
	{
		public LogEventRequest_GET_MY_COLLECTION_ENTRY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_MY_COLLECTION_ENTRY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds collectionName as a string and returns this so calls chain after construction.
		/// Nothing here requires the call, so a request built without it has no collectionName key.
		/// </summary>
		public LogEventRequest_GET_MY_COLLECTION_ENTRY Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_GET_MY_COLLECTION_ENTRY : GSTypedRequest<LogChallengeEventRequest_GET_MY_COLLECTION_ENTRY, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_MY_COLLECTION_ENTRY() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_MY_COLLECTION_ENTRY");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// This setter exists only on the challenge form. It adds challengeInstanceId next to the
		/// event key, and it can be called before or after Set_collectionName.
		/// </summary>
		public LogChallengeEventRequest_GET_MY_COLLECTION_ENTRY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_MY_COLLECTION_ENTRY Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
	}	
}
