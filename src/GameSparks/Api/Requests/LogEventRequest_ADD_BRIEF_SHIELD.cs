using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	/// <summary>
	/// Typed LogEventRequest for ADD_BRIEF_SHIELD; it gives the defender a short shield against new attacks.
	/// </summary>
	public class LogEventRequest_ADD_BRIEF_SHIELD : GSTypedRequest<LogEventRequest_ADD_BRIEF_SHIELD, LogEventResponse>
	{
		public LogEventRequest_ADD_BRIEF_SHIELD() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "ADD_BRIEF_SHIELD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_ADD_BRIEF_SHIELD Set_defenderId( string value )
		{
			request.AddString("defenderId", value);
			return this;
		}
			
	}
}
