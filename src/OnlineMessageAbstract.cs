/*
 * Base behavior for an expandable online message entry. Initialize fills localized, Arabic-fixed
 * labels and hooks the toggle button, which then alternates ShowMessage and HideMessage based on
 * isShow. Showing expands the full description and, once per message, marks it as seen on the
 * server; for auto-consumed messages it also consumes it. PerformAction reports the message as
 * performed to the messages controller.
 */
using Reborn.TaskManaging;
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnlineMessageAbstract : MonoBehaviour
{
    public Text deliveryDateLabel;
    public Text titleLabel;
    public Text descriptionLabel;
    public Text sourceLabel;
    public Text previewLabel;
    public Image arrow;
    public RebornButton showAndHideButton;
    protected bool isShow;
    protected OnlineMessage onlineMessage;

    protected static readonly string DATE_AGO_KEY = "DATE_AGO";

    public virtual void Initialize(OnlineMessage _onlineMessage)
    {
        showAndHideButton.OnClickEvent += OnClickShowAndHideButton;

        onlineMessage = _onlineMessage;

        // Each label is set first and then passed through ArabicFix, so the fix works on the final
        // localized text.
        titleLabel.text = RebornLocalization.Get(_onlineMessage.titleKey);
        titleLabel.ArabicFix();

        descriptionLabel.text = RebornLocalization.Get(onlineMessage.descriptionKey);
        descriptionLabel.ArabicFix();

        // Descriptions over 40 characters get a preview of the first 40 plus "..."; shorter ones
        // are shown in full as the preview.
        if (RebornLocalization.Get(onlineMessage.descriptionKey).Length > 40)
        {
            previewLabel.text = string.Format("{0}{1}", RebornLocalization.Get(onlineMessage.descriptionKey).Substring(0, 40), "...");
            previewLabel.ArabicFix();
        }
        else
        {
            previewLabel.text = RebornLocalization.Get(onlineMessage.descriptionKey);
            previewLabel.ArabicFix();
        }

        sourceLabel.text = RebornLocalization.Get(_onlineMessage.source);
        sourceLabel.ArabicFix();

        // The age is computed in UTC on both sides. A message delivered 90 minutes ago gives 5400
        // seconds to the time formatter, and its result fills the DATE_AGO text.
        TimeSpan timeSpan = DateTime.UtcNow - _onlineMessage.deliveryDate.ToUniversalTime();

        string specialFormat = Task<TaskTypes>.GetSpecialFormatedTime((float)timeSpan.TotalSeconds);
        deliveryDateLabel.text = RebornLocalization.Get(DATE_AGO_KEY, specialFormat);
        deliveryDateLabel.ArabicFix();
    }

    public virtual void OnDestroy()
    {
        showAndHideButton.OnClickEvent -= OnClickShowAndHideButton;
    }

    public void OnClickShowAndHideButton(GameObject _source)
    {
        if (isShow)
        {
            HideMessage();
        }
        else
        {
            ShowMessage();
        }
    }

    public virtual void OnClose() { }

    public virtual void PerformAction()
    {
        OnlineMessagesController.Instance.MarkAsPerformed(onlineMessage);
    }

    public virtual void ShowMessage()
    {
        isShow = true;
        previewLabel.gameObject.SetActive(false);
        descriptionLabel.gameObject.SetActive(true);
        arrow.gameObject.SetActive(false);
        // The tracking event carries the message object's runtime type name as its detail.
        EventTracker.Instance.UIInteraction(
            "Button",
            "Open_Online_Message",
            onlineMessage.GetType().ToString());

        // The seen and actionPerformed flags guard the server calls, so reopening a message does
        // not mark it or consume it again.
        if (onlineMessage.seen == false)
        {
            onlineMessage.seen = true;
            GFFOnlineManager.Instance.MarkMessageAsRead(onlineMessage.id);
        }

        if (onlineMessage.actionPerformed == false)
        {
            if (onlineMessage.AutoConsume == true)
            {
                onlineMessage.actionPerformed = true;
                GFFOnlineManager.Instance.ConsumeMessage(onlineMessage.id);
            }
        }
    }

    public virtual void HideMessage()
    {
        isShow = false;
        previewLabel.gameObject.SetActive(true);
        descriptionLabel.gameObject.SetActive(false);
        arrow.gameObject.SetActive(true);
    }
}
