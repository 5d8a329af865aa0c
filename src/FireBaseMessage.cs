/*
 * Registers for Firebase Messaging events, asks for notification permission and caches the latest
 * registration token in a static field shared by all instances.
 */
using Firebase.Messaging;
using System;
using UnityEngine;
[Serializable]
public class FireBaseMessage
{
    private static string m_token = null;
    private string m_topic = "TestTopic";
    public static string GetToken
    {
        get
        {
            return m_token;
        }
    }
    public void Init()
    {
        // Automatic token registration on init is switched off before the handlers are attached.
        FirebaseMessaging.TokenRegistrationOnInitEnabled = false;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.RequestPermissionAsync();


    }
    private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        m_token = token.Token;
    }

    private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
    }

    public void Token(Action<string> onTokenReceived)
    {
        // With no cached token, the callback is attached to TokenReceived and runs on each later
        // token event; otherwise it runs at once with the cached value.
        if (string.IsNullOrEmpty(m_token))
        {
            FirebaseMessaging.TokenReceived += (sender, token) =>
            {
                onTokenReceived(token.Token);
            };
        }
        else
        {
            onTokenReceived(m_token);
        }
    }

}
