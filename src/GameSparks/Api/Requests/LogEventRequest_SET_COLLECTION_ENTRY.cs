/*
 * Builds a "LogEventRequest" with eventKey "SET_COLLECTION_ENTRY" and chained setters for
 * collectionName, entryId and a GSData body, and wraps the reply as a LogEventResponse. Unlike the
 * challenge variant, it has no challenge instance id setter.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_COLLECTION_ENTRY : GSTypedRequest<LogEventRequest_SET_COLLECTION_ENTRY, LogEventResponse>
	{
		public LogEventRequest_SET_COLLECTION_ENTRY() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_COLLECTION_ENTRY");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		
		public LogEventRequest_SET_COLLECTION_ENTRY Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
		
		public LogEventRequest_SET_COLLECTION_ENTRY Set_entryId( string value )
		{
			request.AddString("entryId", value);
			return this;
		}
		
		public LogEventRequest_SET_COLLECTION_ENTRY Set_body( GSData value )
		{
			// The body goes in as a nested object through AddObject, not as a string.
			request.AddObject("body", value);
			return this;
		}

	}
}
