/*
 * Holds one online message: its id, delivery and expiry dates, localization keys and body,
 * targeting fields, type and target, plus flags for scheduling, push notifications, automatic
 * display, performed action and seen state.
 */
using System;
using UnityEngine;
using SimpleJSON;
using GameSparks.Api.Responses;

public class OnlineMessage
{
    public string id;
    public bool isScheduled;
    public bool hasToPushNotifications;
    public bool hasToShowAutomatically;
    public bool actionPerformed;

    public DateTime deliveryDate;
    public DateTime dateOfExpiry;

    public string titleKey;
    public string descriptionKey;
    public string body;
    public string source;
    public string targetPlayerIds;
    public string targetGroupId;
    public string customTargetQuery;

    public OnlineMessageType messageType;
    public OnlineMessageTarget messageTarget;

    public string chestModelPath;

    public object extra;
    public bool seen;

    /// <summary>
    /// True only for info, clan action and URL message types; every other type returns false.
    /// </summary>
    public bool AutoConsume
    {
        get
        {
            switch (this.messageType)
            {
                case OnlineMessageType.TYPE_INFO: return true;
                case OnlineMessageType.TYPE_CLAN_ACTION: return true;
                case OnlineMessageType.TYPE_URL: return true;
            }
            return false;
        }
    }
}
