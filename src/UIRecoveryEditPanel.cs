/*
 * Edit panel for one recovery snapshot. RefreshContent takes an OnlineMessageRecoveryData and
 * deserializes its Base64 save into the GameData shared with UIRecoverySystemItem, reinitializing
 * the resource and orb managers from it when both exist. It then shows a summary with the gem
 * count and the stored change log. The training and reset buttons edit gameData or data and log
 * the change through ChangeMade, which enables Save and blocks Send. OnSaveButton serializes
 * gameData back into data along with a copy of the log. Sending goes through a confirmation popup
 * to GFFOnlineManager.SendRecoverySnapshot, and RefreshRows asks the parent UIRecoverySystemPopup
 * to redraw its list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIRecoveryEditPanel : MonoBehaviour, IRefreshContent
{
    /// <summary>
    /// label1 holds the snapshot summary and changeLogText holds the change log joined by newlines.
    /// </summary>
    [Serializable]
    class OverviewBlock
    {
        public Text label1;
        public Text changeLogText;
    }

    /// <summary>
    /// Reusable popup. Open replaces any earlier callback, so the button runs only the latest
    /// action.
    /// </summary>
    [Serializable]
    class ConfirmationPopup
    {
        public Text title;
        public Button button;
        public GameObject gameObject;

        public void Open(string msg, UnityEngine.Events.UnityAction callback)
        {
            gameObject.SetActive(true);
            title.text = msg;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(callback);
        }
    }

    /// <summary>
    /// Names are lowercased into rich-text colour tags, so Orange becomes &lt;color=orange&gt;;
    /// None adds no tag.
    /// </summary>
    enum LogColor
    {
        None,
        Yellow,
        Orange,
        Green,
        Purple,
        Red
    }

    [SerializeField] OverviewBlock overview = new OverviewBlock();
    [SerializeField] Button saveButton;
    [SerializeField] Button sendButton;
    [SerializeField] GameObject sentObj;

    [SerializeField] ConfirmationPopup confirmationPopup;

    OnlineMessageRecoveryData data;
    bool anyChanges;
    /// <summary>
    /// Working copy of the log. It is written into data only by Save or Reset.
    /// </summary>
    List<string> changeLog = new List<string>();

    /// <summary>
    /// Reads the static GameData of UIRecoverySystemItem, so this panel and the list rows share one
    /// instance, and each Deserialize overwrites it.
    /// </summary>
    GameData gameData => UIRecoverySystemItem.gameDataTest;

    public void RefreshContent(object payload)
    {
        changeLog.Clear();
        data = (OnlineMessageRecoveryData)payload;
        // No save string with a negative city level is the state OnResetGameButton produces.
        // Deserialization is skipped, and gameData keeps whatever it last held.
        if (string.IsNullOrEmpty(data.Base64) && data.CityLevel < 0)
        {
        }
        else
        {
        try
            {
                gameData.Deserialize(data.Base64);
                if (GFFResourcesManager.Instance != null && OrbManager.Instance != null)
                {
                    GFFResourcesManager.Instance.Initialize(gameData);
                    OrbManager.Instance.Initialize(gameData);
                }
            }
            catch (Exception)
            {
            }
        }

        if (data != null)
        {
            // The gem count is looked up in gameData.resources under the name of
            // ResourceTypes.HARD_COIN.
            overview.label1.text = $"{data.ToString()}\n<color=#eaacfbff>Gems: {gameData.resources[ResourceTypes.HARD_COIN.ToString()]}</color>";
            // Copies the list so that edits to the log leave data unchanged until a save.
            changeLog = new List<string>(data.ChangeLog);
            RebuildChangeLog();
            sendButton.gameObject.SetActive(!data.WasSent);
            sentObj.gameObject.SetActive(data.WasSent);
        }
        anyChanges = false;
        saveButton.interactable = false;
        sendButton.interactable = true;
    }

    /// <summary>
    /// Marks unsaved edits. Save becomes clickable and Send is disabled until the edits are saved.
    /// </summary>
    void ChangeMade(string logStr = null, LogColor color = LogColor.None)
    {
        if (!string.IsNullOrEmpty(logStr))
        {
            LogChange(logStr, color);
        }
        anyChanges = true;
        saveButton.interactable = true;
        sendButton.interactable = false;
    }

    void LogChange(string logStr, LogColor color = LogColor.None)
    {
        if (color != LogColor.None)
        {
            logStr = string.Format("<color={0}>{1}</color>", color.ToString().ToLower(), logStr);
        }
        // A duplicate entry is skipped after the colour wrapping, so repeating an action logs it
        // once, while the same text in another colour counts as a new entry.
        if (!changeLog.Contains(logStr))
        {
            changeLog.Add(logStr);
        }
        RebuildChangeLog();
    }

    /// <summary>
    /// Joins the entries with newlines and no trailing one: entries a and b give "a", newline, "b",
    /// and an empty log gives empty text.
    /// </summary>
    void RebuildChangeLog()
    {
        var builder = new StringBuilder();
        for (var i = 0; i < changeLog.Count; i++)
        {
            builder.Append(changeLog[i]);
            if (i < changeLog.Count - 1)
            {
                builder.Append("\n");
            }
        }
        overview.changeLogText.text = builder.ToString();
    }

    public void OnSaveButton()
    {
        if (anyChanges)
        {
            // Whether or not serialization succeeds, the flags below are cleared; data is updated
            // only when a non-empty string comes back.
            string base64Str = null;
            try
            {
                base64Str = gameData.Serialize();
            }
            catch (Exception)
            {
                base64Str = null;
            }

            if (!string.IsNullOrEmpty(base64Str))
            {
                data.d = base64Str;
                var changeLogCopy = new List<string>();
                for (var i = 0; i < changeLog.Count; i++)
                {
                    changeLogCopy.Add(string.Copy(changeLog[i]));
                }
                data.ChangeLog = changeLogCopy;
                // The HQ level is recomputed from the edited gameData, not carried over.
                data.HqLevel = gameData.GetHqLevel();
                data.WasSent = false;
                RefreshRows();
            }
            anyChanges = false;
            saveButton.interactable = false;
            sendButton.interactable = true;
            sentObj.SetActive(false);
            sendButton.gameObject.SetActive(true);
        }
    }

    public void OnSendButton()
    {
        if (data != null)
        {
            // A snapshot can be sent when it has a save string or a negative city level.
            if (!string.IsNullOrEmpty(data.Base64) || data.CityLevel < 0)
            {
                confirmationPopup.gameObject.SetActive(true);
                confirmationPopup.title.text = "SEND";
                confirmationPopup.button.onClick.RemoveAllListeners();
                confirmationPopup.button.onClick.AddListener(OnSendConfirmation);
            }
        }
    }

    public void OnCloseButton()
    {
        if (anyChanges)
        {
            // With unsaved edits, the panel closes only through the popup's button.
            confirmationPopup.Open("UNSAVED CHANGES!", CloseNow);
        }
        else
        {
            CloseNow();
        }
    }

    public void OnRefreshTrainingButton()
    {
        for (var i = 0; i < gameData.fighters.Count; i++)
        {
            var fighter = gameData.fighters[i];
            // Every fighter gets training 5 and a trainingLostDate one day after the current UTC
            // time.
            fighter.training = 5;
            fighter.trainingLostDate = System.DateTime.UtcNow.AddDays(1);
        }
        ChangeMade("Training refreshed", LogColor.Orange);
    }

    public void OnResetGameButton()
    {
        var base64 = string.Empty;
        // Reset zeroes the stats, sets CityLevel to -1 and empties Base64, which is the reset
        // state that RefreshContent skips and that send accepts.
        data.HqLevel = 0;
        data.CityLevel = -1;
        data.Fame = 0;
        data.Power = 0;
        data.Base64 = base64;
        ChangeMade("Game reset!", LogColor.Red);
        // ChangeMade is used above only for its log entry, which goes with the reset into data. Its
        // flags are overridden here so the reset can be sent without saving.
        data.ChangeLog = new List<string>(changeLog);
        data.WasSent = false;
        RefreshRows();
        anyChanges = false;
        saveButton.interactable = false;
        sendButton.interactable = true;
        sentObj.SetActive(false);
        sendButton.gameObject.SetActive(true);
    }

    void CloseNow()
    {
        confirmationPopup.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public void OnSendConfirmation()
    {
        confirmationPopup.gameObject.SetActive(false);
        // The popup's listener is cleared so its next use starts without this handler.
        confirmationPopup.button.onClick.RemoveAllListeners();

        if (data != null)
        {
            if (!string.IsNullOrEmpty(data.Base64) || data.CityLevel < 0)
            {
                // Send stays disabled while the request is pending and is enabled again only on
                // failure.
                sendButton.interactable = false;
                GFFOnlineManager.Instance.SendRecoverySnapshot(data.PlayerID, data.Base64,
                data.HqLevel,
                data.Fame,
                data.Prestige,
                data.Power,
                data.Progress,
                data.CityLevel,
                data.Timestamp,
                (success =>
                {
                    if (!success)
                    {
                        sendButton.interactable = true;
                    }
                    else
                    {
                        data.WasSent = true;
                        sendButton.gameObject.SetActive(false);
                        sentObj.gameObject.SetActive(true);
                    }
                    // The parent list is refreshed after either outcome.
                    RefreshRows();
                }));
            }
        }
    }

    void RefreshRows()
    {
        // Looks for the popup among the ancestors; if there is none, nothing is refreshed.
        var recoveryWindow = GetComponentInParent<UIRecoverySystemPopup>();
        if (recoveryWindow != null)
        {
            recoveryWindow.RefreshRows();
        }
    }
}
