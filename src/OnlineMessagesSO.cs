/*
 * Abstract ScriptableObject base holding the fields shared by every online message kind. Each
 * subclass supplies GenerateJson to produce its payload string.
 */
using GameSparks.Core;
using UnityEngine;

public abstract class OnlineMessagesSO : ScriptableObject
{
    public string titleKey;
    public string messageKey;
    public string sourceKey;

    public bool hasToPushNotifications;
    public bool hasToShowAuto;

    public OnlineMessageType messageType;
    public OnlineMessageTarget messageTarget;

    #region Abstract methods

    abstract public string GenerateJson();

    #endregion
}
