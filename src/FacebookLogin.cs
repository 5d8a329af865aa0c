/*
 * Starts a Facebook login that asks for profile, email and friends read permissions. The Facebook
 * SDK must already be initialized, and the component's Awake must have run so that Instance points
 * at it.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FacebookLogin : MonoBehaviour {

    public delegate void FacebookLoginDelegate();
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before the component wakes and after it
    /// is destroyed. If two components exist, the last one to wake wins.
    /// </summary>
    public static FacebookLogin Instance { get; private set; }

    public event FacebookLoginDelegate OnFacebookSignIn;

    void Awake(){
        Instance = this;
    }

    void OnDestroy(){
        Instance = null;
    }

    /// <summary>
    /// If FB.IsInitialized is false, nothing happens and _loginCallback is never called. Callers
    /// must not wait on it in that case.
    /// </summary>
    public void LogIn(System.Action<ILoginResult> _loginCallback) {
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        if (FB.IsInitialized) {
            // The SDK calls this callback when login ends. AuthCallback runs before the caller's
            // callback, and both get the same result object.
            FB.LogInWithReadPermissions(perms, (ILoginResult result) =>
                {
                    this.AuthCallback(result);
                    _loginCallback(result);
                }
            );
        }
    }

    private void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn) {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;
            foreach (string perm in aToken.Permissions) {
            }
        }
    }
}
