/*
 * One row in the list of recovery snapshots. RefreshContent stores an OnlineMessageRecoveryData,
 * shows its HQ level, fame, prestige, power and local timestamp, and then test-deserializes its
 * Base64 into the static gameDataTest. A failed test shows the error image, disables Send and
 * Edit, and replaces gameDataTest with a fresh GameData. Edit opens the edit popup and hands it
 * the same data through IRefreshContent. Send confirms through a popup and uploads through
 * GFFOnlineManager. Toggling the row scales its height by expansionFactor.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class UIRecoverySystemItem : MonoBehaviour, IRefreshContent
{
    [SerializeField] Button sendButton;
    [SerializeField] Button editButton;
    [SerializeField] GameObject sentObj;

    [SerializeField] Text levelText;
    [SerializeField] Text fameText;
    [SerializeField] Text prestigeText;
    [SerializeField] Image prestigeImage;
    [SerializeField] GameObject prestigeSpacing;
    [SerializeField] Text powerText;
    [SerializeField] Text dateText;

    [SerializeField] GameObject dataPopup;
    [SerializeField] Text dataPopupText;

    [SerializeField] GameObject editPopup;

    [SerializeField] GameObject confirmationPopup;
    [SerializeField] Button confirmationButton;
    [SerializeField] Text confirmationText;

    [SerializeField] Image errorImage;
    [SerializeField] Image changesImage;
    /// <summary>
    /// Multiplier applied to the base height when the row is toggled open.
    /// </summary>
    [SerializeField] float expansionFactor = 2;

    OnlineMessageRecoveryData data;

    LayoutElement layoutElement;
    /// <summary>
    /// Awake overwrites this with the LayoutElement's own preferred height.
    /// </summary>
    float preferredHeight = 90;

    /// <summary>
    /// Static, so every row and the edit panel share one GameData. It is created lazily in
    /// RefreshContent and replaced after a failed validation.
    /// </summary>
    public static GameData gameDataTest;

    void Awake()
    {
        layoutElement = GetComponent<LayoutElement>();
        preferredHeight = layoutElement.preferredHeight;
    }

    public void RefreshContent(object payload = null)
    {
        if (gameDataTest == null)
        {
            ReloadGameData();
        }
        // A null payload redraws the data already stored, for example after the edit panel has
        // changed it.
        if (payload != null)
        {
            data = (OnlineMessageRecoveryData)payload;
        }

        if (data != null)
        {
            levelText.text = data.HqLevel.ToString();
            fameText.text = data.Fame.ToString();
            prestigeText.text = data.Prestige.ToString();
            powerText.text = data.Power.ToString();
            // The epoch timestamp is converted to local time and formatted with the current
            // culture's full date-time pattern.
            var date = GameSparksManager.EpochToDateTime(data.Timestamp).ToLocalTime();
            dateText.text = date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);

            changesImage.enabled = data.HasChanges;
            // Prestige text and icon are hidden unless prestige is above 0.
            prestigeText.gameObject.SetActive(data.Prestige > 0);
            prestigeImage.gameObject.SetActive(data.Prestige > 0);

            sendButton.gameObject.SetActive(!data.WasSent);
            sentObj.gameObject.SetActive(data.WasSent);

            ValidateGameData(data.Base64);
        }
    }


    public void OnToggle(bool state)
    {
        if (state)
        {
            // With the default factor of 2, a 90-high row grows to 180.
            layoutElement.preferredHeight = preferredHeight * expansionFactor;
        }
        else
        {
            layoutElement.preferredHeight = preferredHeight;
        }
    }

    public void OnSendButton()
    {
        if (data != null)
        {
            // Same rule as the edit panel: a save string, or a negative city level.
            if (!string.IsNullOrEmpty(data.Base64) || data.CityLevel < 0)
            {
                confirmationPopup.SetActive(true);
                confirmationText.text = "SEND";
                confirmationButton.onClick.RemoveAllListeners();
                confirmationButton.onClick.AddListener(OnSendConfirmation);
            }
        }
    }

    public void OnSendConfirmation()
    {
        confirmationPopup.SetActive(false);
        confirmationButton.onClick.RemoveAllListeners();

        if (data != null)
        {
            if (!string.IsNullOrEmpty(data.Base64) || data.CityLevel < 0)
            {
                // Disabled while the request is pending and enabled again on failure. On success
                // the row switches to the sent marker.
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
                }));
            }
        }
    }

    public void OnEditButton()
    {
        editPopup.SetActive(true);

        // The popup gets the same data reference, so its edits show here on the next refresh.
        var refreshContent = editPopup.GetComponent<IRefreshContent>();
        if (refreshContent != null)
        {
            refreshContent.RefreshContent(data);
        }
    }

    public void OnDataButton()
    {
        dataPopup.SetActive(true);
        if (data != null && !string.IsNullOrEmpty(data.Base64))
        {
            dataPopupText.text = data.Base64;
        }
        else
        {
            dataPopupText.text = "<EMPTY>";
        }
    }

    void ValidateGameData(string base64)
    {
        errorImage.enabled = false;
        // The error image is cleared first, and snapshots in the reset state skip validation.
        if (string.IsNullOrEmpty(base64) && data.CityLevel < 0)
        {
        }
        else
        {
            try
            {
                // A false return and a thrown exception both mark the row invalid.
                if (!gameDataTest.Deserialize(base64))
                {
                    SetInvalid(true, true);
                }
            }
            catch (Exception)
            {
                SetInvalid(true, true);
            }
        }
    }

    void ReloadGameData()
    {
        gameDataTest = new GameData();
    }

    void SetInvalid(bool isInvalid = true, bool gameDataCorrupted = true)
    {
        errorImage.enabled = isInvalid;
        sendButton.interactable = !isInvalid;
        editButton.interactable = !isInvalid;

        if (isInvalid)
        {
            if (gameDataCorrupted)
            {
                // The shared GameData is replaced so that state from the failed deserialize is not
                // reused.
                ReloadGameData();
            }
        }
    }
}
