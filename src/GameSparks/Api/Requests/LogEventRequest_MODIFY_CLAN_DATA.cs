using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MODIFY_CLAN_DATA : GSTypedRequest<LogEventRequest_MODIFY_CLAN_DATA, LogEventResponse>
	{
		public LogEventRequest_MODIFY_CLAN_DATA() : base("LogEventRequest")
		{
			// The event key is added here rather than by a setter, so every instance made with new
			// carries it before any field is set.
			request.AddString("eventKey", "MODIFY_CLAN_DATA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_MODIFY_CLAN_DATA Set_teamName( string value )
		{
			request.AddString("teamName", value);
			return this;
		}
			
		public LogEventRequest_MODIFY_CLAN_DATA Set_teamDescription( string value )
		{
			request.AddString("teamDescription", value);
			return this;
		}
			
		public LogEventRequest_MODIFY_CLAN_DATA Set_banner( string value )
		{
			request.AddString("banner", value);
			return this;
		}
			
		/// <summary>
		/// isOpen goes through AddNumber, so it is sent as a number; the parameter is a long, not a
		/// bool.
		/// </summary>
		public LogEventRequest_MODIFY_CLAN_DATA Set_isOpen( long value )
		{
			request.AddNumber("isOpen", value);
			return this;
		}
			
		/// <summary>
		/// minFame is also numeric; a call such as Set_minFame(500) adds the field minFame with the
		/// value 500.
		/// </summary>
		public LogEventRequest_MODIFY_CLAN_DATA Set_minFame( long value )
		{
			request.AddNumber("minFame", value);
			return this;
		}
			
		public LogEventRequest_MODIFY_CLAN_DATA Set_languageCode( string value )
		{
			request.AddString("languageCode", value);
			return this;
		}
			
		public LogEventRequest_MODIFY_CLAN_DATA Set_teamID( string value )
		{
			request.AddString("teamID", value);
			return this;
		}
	}
	
	/// <summary>
	/// Same clan fields as the plain class, but sent as a LogChallengeEventRequest and answered
	/// with LogChallengeEventResponse.
	/// </summary>
	public class LogChallengeEventRequest_MODIFY_CLAN_DATA : GSTypedRequest<LogChallengeEventRequest_MODIFY_CLAN_DATA, LogChallengeEventResponse> 
	{
		public LogChallengeEventRequest_MODIFY_CLAN_DATA() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MODIFY_CLAN_DATA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The cast to GSData throws InvalidCastException if the reply is some other GSObject.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The one field the plain form cannot set; it ties the event to a challenge instance.
		/// </summary>
		public LogChallengeEventRequest_MODIFY_CLAN_DATA SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_MODIFY_CLAN_DATA Set_teamName( string value )
		{
			request.AddString("teamName", value);
			return this;
		}
			
		public LogChallengeEventRequest_MODIFY_CLAN_DATA Set_teamDescription( string value )
		{
			request.AddString("teamDescription", value);
			return this;
		}
			
		public LogChallengeEventRequest_MODIFY_CLAN_DATA Set_banner( string value )
		{
			request.AddString("banner", value);
			return this;
		}
			
		public LogChallengeEventRequest_MODIFY_CLAN_DATA Set_isOpen( long value )
		{
			request.AddNumber("isOpen", value);
			return this;
		}
			
		public LogChallengeEventRequest_MODIFY_CLAN_DATA Set_minFame( long value )
		{
			request.AddNumber("minFame", value);
			return this;
		}
			
		public LogChallengeEventRequest_MODIFY_CLAN_DATA Set_languageCode( string value )
		{
			request.AddString("languageCode", value);
			return this;
		}
			
		public LogChallengeEventRequest_MODIFY_CLAN_DATA Set_teamID( string value )
		{
			request.AddString("teamID", value);
			return this;
		}
	}
}
