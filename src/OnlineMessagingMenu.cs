/*
 * Admin panel that composes an online message and sends it through GFFOnlineManager. Start fills
 * the type and target dropdowns from the enums' values and keeps the same string lists, so a
 * dropdown index maps back to its enum by name when sending. The target dropdown shows the
 * player-ID, group or custom-query input to match the choice. Sending parses the two date fields,
 * clamps or rejects them against the current UTC time and then fills and submits an OnlineMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class OnlineMessagingMenu : MonoBehaviour
{
    public Toggle isScheduledToggle;
    public Toggle hasToPushNotificationsToggle;
    public Toggle hasToShowAutomaticallyToggle;
    public InputField deliveryDate;
    public InputField dateOfExpiry;
    public InputField titleKey;
    public InputField descriptionKey;
    public InputField jsonBody;
    public InputField magicWordText;
    public InputField playerIds;
    public InputField customTargetQuery;
    public InputField groupId;
    public Dropdown messageTypeDropdown;
    public Dropdown messageTargetDropdown;
    public Button sendMessageButton;

    public List<string> msgTypesStringList = new List<string>();
    public List<string> targetTypesStringList = new List<string>();

    private void Start()
    {
        sendMessageButton.onClick.AddListener(SendMessageButtonListener);
        messageTypeDropdown.ClearOptions();
        // Options follow Enum.GetValues order, and msgTypesStringList keeps that same order for
        // the lookup in SendMessageButtonListener.
        List<OnlineMessageType> messageTypes = Enum.GetValues(typeof(OnlineMessageType)).Cast<OnlineMessageType>().ToList();
        foreach (OnlineMessageType messageType in messageTypes)
        {
            msgTypesStringList.Add(messageType.ToString());
        }
        messageTypeDropdown.AddOptions(msgTypesStringList);
        messageTargetDropdown.ClearOptions();
        List<OnlineMessageTarget> messageTargets = Enum.GetValues(typeof(OnlineMessageTarget)).Cast<OnlineMessageTarget>().ToList();
        foreach (OnlineMessageTarget messageTarget in messageTargets)
        {
            targetTypesStringList.Add(messageTarget.ToString());
        }
        messageTargetDropdown.AddOptions(targetTypesStringList);
        messageTargetDropdown.onValueChanged.AddListener(ChangeTargetListener);
        isScheduledToggle.onValueChanged.AddListener(ChangeScheduledListener);
        playerIds.gameObject.SetActive(false);
        groupId.gameObject.SetActive(false);
        customTargetQuery.gameObject.SetActive(false);
        isScheduledToggle.isOn = false;
        hasToPushNotificationsToggle.isOn = true;
        hasToShowAutomaticallyToggle.isOn = false;
        RefreshDates();
    }

    /// <summary>
    /// Writes day/month/year hour:minute:second with no zero padding (minute 7 becomes "7"), which
    /// is the layout SendMessageButtonListener splits apart. Expiry is seven days ahead; its clock
    /// part is taken from now, which matches because AddDays keeps the time of day.
    /// </summary>
    private void RefreshDates()
    {
        DateTime now = DateTime.Now;
        DateTime expiry = now.AddDays(7.0);
        deliveryDate.text = now.Day + "/" + now.Month + "/" + now.Year + " " + now.Hour + ":" + now.Minute + ":" + now.Second;
        dateOfExpiry.text = expiry.Day + "/" + expiry.Month + "/" + expiry.Year + " " + now.Hour + ":" + now.Minute + ":" + now.Second;
    }

    private void ChangeScheduledListener(bool scheduled)
    {
        if (!scheduled)
        {
            deliveryDate.DeactivateInputField();
        }
        else
        {
            deliveryDate.ActivateInputField();
        }
        // When not scheduled, the delivery field stops taking input but keeps its text, and that
        // text is still parsed on send.
        deliveryDate.enabled = scheduled;
    }

    /// <summary>
    /// Index 0 shows no extra input and keeps the magic word editable. Index 1 shows the group ID
    /// and index 3 the custom query. Every other index, 2 included, shows the player-ID list. These
    /// indices rely on the enum's declaration order.
    /// </summary>
    private void ChangeTargetListener(int value)
    {
        if (value == 0)
        {
            playerIds.gameObject.SetActive(false);
            groupId.gameObject.SetActive(false);
            customTargetQuery.gameObject.SetActive(false);
            magicWordText.interactable = true;
        }
        else if (value == 1)
        {
            playerIds.gameObject.SetActive(false);
            groupId.gameObject.SetActive(true);
            customTargetQuery.gameObject.SetActive(false);
            magicWordText.interactable = false;
        }
        else if (value == 3)
        {
            playerIds.gameObject.SetActive(false);
            groupId.gameObject.SetActive(false);
            customTargetQuery.gameObject.SetActive(true);
            magicWordText.interactable = true;
        }
        else
        {
            playerIds.gameObject.SetActive(true);
            groupId.gameObject.SetActive(false);
            customTargetQuery.gameObject.SetActive(false);
            magicWordText.interactable = false;
        }
    }

    private void SendMessageButtonListener()
    {
        OnlineMessage onlineMessage = new OnlineMessage();

        onlineMessage.isScheduled = isScheduledToggle.isOn;
        onlineMessage.hasToPushNotifications = hasToPushNotificationsToggle.isOn;
        onlineMessage.hasToShowAutomatically = hasToShowAutomaticallyToggle.isOn;
        // Text without a space makes index 1 out of range, and non-numeric parts make int.Parse
        // throw, so malformed dates stop the send with an exception.
        string[] deliveryParts = deliveryDate.text.Split(' ');
        string[] expiryParts = dateOfExpiry.text.Split(' ');
        string[] deliveryTimeParts = deliveryParts[1].Split(':');
        string[] expiryTimeParts = expiryParts[1].Split(':');
        string[] deliveryDateParts = deliveryParts[0].Split('/');
        // The fields are read as day/month/year in local time and converted to UTC before
        // comparing.
        onlineMessage.deliveryDate = new DateTime(int.Parse(deliveryDateParts[2]), int.Parse(deliveryDateParts[1]), int.Parse(deliveryDateParts[0]), int.Parse(deliveryTimeParts[0]), int.Parse(deliveryTimeParts[1]), int.Parse(deliveryTimeParts[2]), DateTimeKind.Local).ToUniversalTime();
        string[] expiryDateParts = expiryParts[0].Split('/');
        onlineMessage.dateOfExpiry = new DateTime(int.Parse(expiryDateParts[2]), int.Parse(expiryDateParts[1]), int.Parse(expiryDateParts[0]), int.Parse(expiryTimeParts[0]), int.Parse(expiryTimeParts[1]), int.Parse(expiryTimeParts[2]), DateTimeKind.Local).ToUniversalTime();
        // An unscheduled message keeps the time of the last refresh, which is usually already
        // past, so it is moved to now and delivered at once.
        if (onlineMessage.deliveryDate < DateTime.UtcNow)
        {
            onlineMessage.deliveryDate = DateTime.UtcNow;
        }
        // An expiry already past, or earlier than delivery, returns without sending and without
        // any feedback.
        if (onlineMessage.dateOfExpiry < DateTime.UtcNow)
        {
            return;
        }
        if (onlineMessage.dateOfExpiry < onlineMessage.deliveryDate)
        {
            return;
        }
        onlineMessage.titleKey = titleKey.text;
        onlineMessage.descriptionKey = descriptionKey.text;
        onlineMessage.body = jsonBody.text;
        // Newline sequences are stripped so a multi-line list of IDs becomes a single line.
        onlineMessage.targetPlayerIds = playerIds.text.Replace(Environment.NewLine, string.Empty);
        onlineMessage.targetGroupId = groupId.text;
        onlineMessage.customTargetQuery = customTargetQuery.text;
        onlineMessage.source = "Example Helpdesk";
        onlineMessage.messageType = (OnlineMessageType)Enum.Parse(typeof(OnlineMessageType), msgTypesStringList[messageTypeDropdown.value]);
        onlineMessage.messageTarget = (OnlineMessageTarget)Enum.Parse(typeof(OnlineMessageTarget), targetTypesStringList[messageTargetDropdown.value]);
        GFFOnlineManager.Instance.SendOnlineMessage(onlineMessage, delegate (GameSparks.Api.Responses.LogEventResponse _response)
        {
            // Only unscheduled sends refresh the dates, so the next immediate send starts from a
            // current time while a scheduled date stays as typed.
            if (!isScheduledToggle.isOn)
            {
                RefreshDates();
            }
        });
    }
}
