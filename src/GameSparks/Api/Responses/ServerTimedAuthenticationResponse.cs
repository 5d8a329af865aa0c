/*
 * Authentication response type that passes its GSData straight to the AuthenticationResponse base
 * constructor.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class ServerTimedAuthenticationResponse : AuthenticationResponse
    {
        public ServerTimedAuthenticationResponse (GSData  gsData): base(gsData){}
    }
}
