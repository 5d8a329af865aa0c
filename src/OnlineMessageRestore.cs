/*
 * Message entry that offers to restore a saved game from the recovery data attached to the
 * message. It shows the snapshot's city level, HQ level, fame, prestige, power and date, and hides
 * the hideWhenConsumed objects once the action is performed. The action button first checks the
 * save string by decoding it into a throwaway GameData, then consumes the message on the server,
 * and only on success restores the data and marks the message performed. A negative city level
 * with an empty save string is the reset case: it skips decoding and wipes progress to a new game
 * instead of loading one.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class OnlineMessageRestore: OnlineMessageAbstract
{
    [SerializeField] private RebornButton actionButton;
    [SerializeField] private Text cityLevelText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text fameText;
    [SerializeField] private Text prestigeText;
    [SerializeField] private Image prestigeImage;
    [SerializeField] private GameObject prestigeSpacing;
    [SerializeField] private Text powerText;
    [SerializeField] private Text dateText;

    [SerializeField] private GameObject[] hideWhenConsumed = null;

    private OnlineMessageRecoveryData data;

    public override void Initialize(OnlineMessage messageObj)
    {
        base.Initialize(messageObj);

        if (messageObj != null && messageObj.extra != null)
        {
            data = (OnlineMessageRecoveryData)messageObj.extra;
            if (data != null)
            {
                // The city level is shown one higher than stored, so a stored 4 displays as 5.
                cityLevelText.text = (data.CityLevel + 1).ToString();
                levelText.text = data.HqLevel.ToString();
                fameText.text = data.Fame.ToString();
                prestigeText.text = data.Prestige.ToString();
                powerText.text = data.Power.ToString();

                // The epoch timestamp is converted to local time and printed with the current
                // culture's full date and time pattern.
                DateTime date = GameSparksManager.EpochToDateTime(data.Timestamp).ToLocalTime();
                dateText.text = date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);

                // Prestige text, icon and spacer are hidden when prestige is zero or below.
                prestigeText.gameObject.SetActive(data.Prestige > 0);
                prestigeImage.gameObject.SetActive(data.Prestige > 0);
                prestigeSpacing.SetActive(data.Prestige > 0);

                for (int i = 0; i < hideWhenConsumed.Length; i++)
                {
                    // These objects stay visible only while the message has not been performed.
                    hideWhenConsumed[i].SetActive(!messageObj.actionPerformed);
                }
            }
        }

        actionButton.OnClickEvent += OnActionButton;
        actionButton.interactable = !messageObj.actionPerformed;

        Invoke("HideMessage", 0.2f);
    }

    public override void OnDestroy()
    {
        actionButton.OnClickEvent -= OnActionButton;
    }

    private void OnActionButton(GameObject _source)
    {
        GameData loadedData = new GameData();
        bool correctDeserialization = false;

        // Decoding before consuming means a save string that fails to decode never consumes the
        // message. An exception counts as a failed decode and shows the loading error.
        if (String.IsNullOrEmpty(data.Base64) && data.CityLevel < 0)
        {
            correctDeserialization = true;
        }
        else
        {
            try
            {
                correctDeserialization = loadedData.Deserialize(data.Base64);
            }
            catch (Exception)
            {
                correctDeserialization = false;
            }
        }

        if (correctDeserialization)
        {
            GFFOnlineManager.Instance.ConsumeMessage(onlineMessage.id, (bool success) =>
            {
                if (success)
                {
                    RestoreGameData();
                    PerformAction();
                }
                else
                {
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("GENERAL_CONNECTION_ERROR"));
                }
            });
        }
        else
        {
            if (ErrorMessageManager.Instance != null)
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("ERROR_PROBLEM_LOADING_DATA"));
            }
        }
    }

    private void RestoreGameData()
    {
        if (data != null)
        {
            // All windows are closed before either path replaces the game data.
            GFFWindow.CloseAll(null);

            if (data.CityLevel < 0 && String.IsNullOrEmpty(data.Base64))
            {
                // Reset path: the saved data is replaced with a new GameData, and user info,
                // analytics, resources, orbs, HUD values and hard coin savings are all reset
                // before saving.
                GameFSM.gameData = LocalSaveGame<GameData>.OverwriteData(new GameData());

                GameFSM.userSaveGame.GetUserInfo().ResetForOnline();

                EventTracker.Instance.ResetAnalyticsData();

                GFFResourcesManager.Instance.ResetAll();
                OrbManager.Instance.ResetAll();

                if (CityHud.Instance != null)
                {
                    CityHud.Instance.Init(GameFSM.userSaveGame.GetUserInfo());
                    CityHud.Instance.xpBar.ManualUpdate(0, true);
                    CityHud.Instance.fame.text = "0";
                    CityHud.Instance.prestige.text = "0";
                }
                if (HardCoinsSavingsController.Instance != null)
                {
                    HardCoinsSavingsController.Instance.Reset();
                }

                // Save resetted game to make local date closer to server
                GameFSM.Instance.EnableSaveGame = true;
                SaveGameManager.Instance.SaveGameAndUpload("MAINTENANCE");

                // The restart to "Splash" comes only after the reset game has been saved and
                // uploaded.
                GameFSM.Instance.RestartGame("Splash");
            }
            else
            {
                // Otherwise the save string is decoded again, this time to load it in place of the
                // current game.
                GameData.DeserializeAndReload(data.Base64);
            }
        }
    }

    public override void PerformAction()
    {
        base.PerformAction();
        actionButton.interactable = !onlineMessage.actionPerformed;
    }
}
