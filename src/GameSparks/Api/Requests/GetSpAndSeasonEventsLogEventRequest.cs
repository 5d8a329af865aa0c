/*
 * Builds GET_SP_AND_SEASON_EVENTS event requests in plain and challenge forms. Each form accepts a
 * GSData value, added as a nested object under arrayOfExceptions, and a collection name, added as
 * a string. The constructor writes the event key before any setter runs, and BuildResponse wraps
 * the reply in LogEventResponse or LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_SP_AND_SEASON_EVENTS : GSTypedRequest<LogEventRequest_GET_SP_AND_SEASON_EVENTS, LogEventResponse>
	{
		public LogEventRequest_GET_SP_AND_SEASON_EVENTS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_SP_AND_SEASON_EVENTS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Although the key is named arrayOfExceptions, the setter takes a GSData and passes it to
		/// AddObject, so the caller supplies a GSData object rather than a C# array or list.
		/// </summary>
		public LogEventRequest_GET_SP_AND_SEASON_EVENTS Set_arrayOfExceptions( GSData value )
		{
			request.AddObject("arrayOfExceptions", value);
			return this;
		}
		/// <summary>
		/// A string key that is independent of arrayOfExceptions; either key, both or neither can
		/// be set.
		/// </summary>
		public LogEventRequest_GET_SP_AND_SEASON_EVENTS Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_GET_SP_AND_SEASON_EVENTS : GSTypedRequest<LogChallengeEventRequest_GET_SP_AND_SEASON_EVENTS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_SP_AND_SEASON_EVENTS() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_SP_AND_SEASON_EVENTS");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GET_SP_AND_SEASON_EVENTS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Same AddObject call as the plain form, so the challenge form nests the GSData value in
		/// the same way.
		/// </summary>
		public LogChallengeEventRequest_GET_SP_AND_SEASON_EVENTS Set_arrayOfExceptions( GSData value )
		{
			request.AddObject("arrayOfExceptions", value);
			return this;
		}
		public LogChallengeEventRequest_GET_SP_AND_SEASON_EVENTS Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
	}	
}
