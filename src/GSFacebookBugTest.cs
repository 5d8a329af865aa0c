/*
 * Draws an on-screen text field and Login button that, in play mode, start a coroutine chaining
 * the online manager's connection and login steps. The coroutine waits for any running internet
 * check and initializes the online manager if needed. It polls availability for up to ten seconds
 * and, when enabled, initializes the Facebook SDK and logs in. It then authenticates with Facebook
 * or falls back to device authentication with the typed ID. Each wait checks, once per end of
 * frame, a flag that a callback sets, and any failure ends the coroutine with no message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Facebook.Unity;

[ExecuteInEditMode]
public class GSFacebookBugTest : MonoBehaviour
{
    /// <summary>
    /// Handle to the running login coroutine, kept so a repeated Login press can stop it before
    /// starting another.
    /// </summary>
    IEnumerator m_coroutine;

    [SerializeField]
    string m_fakeUniqueDeviceID = string.Empty;

    [SerializeField]
    bool m_autoLoginFacebook = true;

    private void OnGUI()
    {
        GUISkin backup = GUI.skin;

        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        float textFieldWidth = screenWidth * 0.5f;
        float textFieldHeight = screenWidth * 0.05f;

        // Font size scales with screen width against an 800-pixel reference, e.g. a 1600-wide
        // screen gives 44.
        GUI.skin.button.fontSize = Mathf.RoundToInt(22.0f * screenWidth / 800.0f);
        GUI.skin.textField.fontSize = GUI.skin.button.fontSize;
        GUI.skin.textField.alignment = TextAnchor.MiddleCenter;

        // Centers the field on screen; at 1600x900 it is 800 wide and 80 high at (400, 410).
        Rect rect = new Rect((screenWidth / 2) - (textFieldWidth / 2), (screenHeight / 2) - (textFieldHeight / 2), textFieldWidth, textFieldHeight);

        m_fakeUniqueDeviceID = GUI.TextField(rect, m_fakeUniqueDeviceID);

        // Moves the button just below the field, half the field's width and centered under it.
        rect.y += rect.height + (screenWidth * 0.005f);
        rect.x += rect.width * 0.25f;
        rect.width *= 0.5f;

        if (GUI.Button(rect, "Login") == true)
        {
            // ExecuteInEditMode also draws this GUI in the editor, so the login only starts while
            // playing.
            if (Application.isPlaying == true)
            {
                LoginButton();
            }
        }

        GUI.skin = backup;
    }

    private void LoginButton()
    {
        // Stopping the old enumerator first keeps two login sequences from running against the
        // same callbacks.
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }

        m_coroutine = OnlineInitialization();
        StartCoroutine(m_coroutine);
    }

    public void LoginWithFacebook(Action<bool> _loginFinishedCallback)
    {
        // The callback reports FB.IsLoggedIn instead of reading the result, so any login that
        // leaves no session reports false.
        FacebookLogin.Instance.LogIn((Facebook.Unity.ILoginResult _result) =>
        {
            bool logged = FB.IsLoggedIn;

            if (_loginFinishedCallback != null)
            {
                _loginFinishedCallback(logged);
            }
        }
        );
    }

    IEnumerator OnlineInitialization()
    {
        float timer = 0.0f;
        float maxInitTime = 10.0f;
        if (GFFOnlineManager.Instance.OnlineActivated == false)
            yield break;

        bool internetAvailable = GFFOnlineManager.Instance.internetConnectionChecker.InternetAvailable;
        // Waits only when the cached result is negative and a check is still running; otherwise
        // that cached result is used.
        if (internetAvailable == false && GFFOnlineManager.Instance.internetConnectionChecker.DoingCheck == true)
        {
            while (GFFOnlineManager.Instance.internetConnectionChecker.DoingCheck == true)
                yield return new WaitForEndOfFrame();
            internetAvailable = GFFOnlineManager.Instance.internetConnectionChecker.InternetAvailable;
        }

        if (internetAvailable == false)
            yield break;

        bool onlineInitialized = GFFOnlineManager.Instance.Initialized;
        // Starts as finished when the manager is already initialized, so the wait below is
        // skipped.
        bool onlineInitFinished = onlineInitialized;
        if (onlineInitialized == false)
        {
            GFFOnlineManager.Instance.Init((bool _initSucceeded) =>
            {
                onlineInitialized = _initSucceeded;
                onlineInitFinished = true;
            }
            );
        }

        while (onlineInitFinished == false)
            yield return new WaitForEndOfFrame();

        if (onlineInitialized == false)
            yield break;

        bool connected = GFFOnlineManager.Instance.IsAvailable();

        timer = 0.0f;
        // Polls availability each frame until the summed frame time reaches maxInitTime seconds.
        while (connected == false && timer < maxInitTime)
        {
            yield return new WaitForEndOfFrame();
            connected = GFFOnlineManager.Instance.IsAvailable();

            timer += Time.deltaTime;
        }

        if (connected == false)
            yield break;

        bool facebookLoginNeeded = false;
        bool alreadyLoggedInFacebook = false;

        if (GameFSM.Instance.enableFacebookLogin == true)
        {
            bool facebookInitializationFinished = false;
            bool facebookInitialized = FB.IsInitialized;
            if (facebookInitialized == false)
            {
                FB.Init(() =>
                {
                    facebookInitializationFinished = true;
                }
                );
            }
            else
            {
                facebookInitializationFinished = true;
            }

            while (facebookInitializationFinished == false)
                yield return new WaitForEndOfFrame();
        }

        bool loginFinished = false;
        bool loginSucceded = false;

        bool isLoggedIn = false;
        isLoggedIn = FB.IsLoggedIn;

        alreadyLoggedInFacebook = isLoggedIn;

        // The login runs only with no existing session and auto-login on; its callback clears the
        // flag to end the wait below.
        facebookLoginNeeded = alreadyLoggedInFacebook == false && m_autoLoginFacebook == true;
        if (facebookLoginNeeded == true)
        {
            LoginWithFacebook((bool _logged) =>
            {
                facebookLoginNeeded = false;
                alreadyLoggedInFacebook = _logged;
            }
            );
        }

        while (facebookLoginNeeded == true)
            yield return new WaitForEndOfFrame();

        // Facebook Login
        if (alreadyLoggedInFacebook == true)
        {
            bool authenticatedWIthFacebookFinished = false;

            GFFOnlineManager.Instance.AuthenticateWithFacebook((bool _loginResult, bool _userSwitched, bool _newUser, string _userId, bool _forceDataCheck, bool _maintenance, bool _banned) =>
            {
                authenticatedWIthFacebookFinished = true;

                // On Facebook failure both flags stay false, so device authentication runs next.
                loginFinished = _loginResult == true;
                loginSucceded = _loginResult;
            });

            while (authenticatedWIthFacebookFinished == false)
                yield return new WaitForEndOfFrame();
        }

        if (loginSucceded == false)
        {
            // Reached when there is no Facebook session or Facebook authentication failed; the
            // typed ID goes in as the device identifier.
            GFFOnlineManager.Instance.AuthenticateWithDevice((bool _loginResult, bool _userSwitched, bool _newUser, string _userId, bool _forceDataCheck, bool _maintenance, bool _banned) =>
            {
                loginFinished = true;
                loginSucceded = _loginResult;
            }
            , 
            m_fakeUniqueDeviceID
            );
        }

        timer = 0.0f;
        // Waits at most maxInitTime seconds; after a Facebook success loginFinished is already
        // true, so this loop is skipped.
        while (loginFinished == false && timer < maxInitTime)
        {
            yield return new WaitForEndOfFrame();

            timer += Time.deltaTime;
        }

        if (loginSucceded == false)
            yield break;        
    }
}
