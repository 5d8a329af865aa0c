/*
 * Draws a player debug panel. It edits the local save (name, fame, power), shifts a developer time
 * offset, and calls online services for leaderboards, order-push subscription, messages, snapshots
 * and orb requests. Numbers are typed as raw strings, and each action parses them with
 * Int32.TryParse and does nothing if any parse fails. Init seeds the fields from the current save
 * and TimeManager. OnUpdate sets isSetup once the online manager reports ready and then queries
 * the subscription. Online calls answer through callbacks that update orderPush, isWaiting and
 * messages.
 */
using GeneralFunctionsFirebase;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PlayerDebugTool : DraggableGUI
{
    /// <summary>
    /// Reason string passed to every SaveGameAndUpload call made from this panel.
    /// </summary>
    const string REASON = "MAINTENANCE";
    string nameToSet = "Name";
    string fameStr = "0";
    string powerStr = "0";
    /// <summary>
    /// Hour, minute and second parts of the developer time offset, kept as text and parsed together
    /// by SetOffsetTime.
    /// </summary>
    string hhStr = "0";
    string mmStr = "0";
    string ssStr = "0";
    string deviceLog = "Test Log";
    /// <summary>
    /// Last known order-push subscription state, drawn as a tick and changed only when the server
    /// reports success.
    /// </summary>
    bool orderPush = true;

    /// <summary>
    /// Serialized game data text from Serialize or Snapshot, or typed by hand. It is null until
    /// then, which keeps Deserialize disabled.
    /// </summary>
    string gameDataBase64 = null;

    /// <summary>
    /// Set once the online manager is ready. It gates the Orders Push button and the first
    /// subscription query.
    /// </summary>
    bool isSetup = false;
    /// <summary>
    /// True while a subscription query or change is in flight, so Orders Push cannot send a second
    /// request meanwhile.
    /// </summary>
    bool isWaiting = false;
    /// <summary>
    /// Messages from the last successful fetch. A delete confirmed by the server removes the
    /// matching entry.
    /// </summary>
    List<OnlineMessage> messages = new List<OnlineMessage>();
    Vector2 messageScroll = Vector2.zero;
    bool isGroupB = false;

    // - Init -
    protected override void Init()
    {
        // The save and its user info can both be missing, in which case the fields keep their
        // defaults.
        if (GameFSM.userSaveGame != null && GameFSM.userSaveGame.GetUserInfo() != null)
        {
            nameToSet = GameFSM.userSaveGame.GetUserInfo().customUsername;
            fameStr = GameFSM.userSaveGame.GetUserInfo().GetFame().ToString();
            powerStr = GameFSM.userSaveGame.GetUserInfo().GetPlayerPower().ToString();
        }

        if (TimeManager.Instance != null)
        {
            // TimeSpan splits the stored offset into parts, so 3725 s shows as 1, 2, 5. Hours wrap
            // at 24, so a 25 h offset shows as 1 h.
            TimeSpan offset = TimeSpan.FromSeconds(TimeManager.Instance.devOffsetInSeconds);
            hhStr = offset.Hours.ToString();
            mmStr = offset.Minutes.ToString();
            ssStr = offset.Seconds.ToString();
        }

        // If setup already happened, the subscription state is refreshed here rather than in
        // OnUpdate.
        if (isSetup)
        {
            GetOrderPushSubscription();
        }

        base.Init();
    }

    // - OnUpdate -
    protected override void OnUpdate()
    {
        // Starts the first subscription query once, on the first frame where the online manager
        // exists and reports ready.
        if (!isSetup && GFFOnlineManager.Instance != null && GFFOnlineManager.Instance.IsReady())
        {
            isSetup = true;
            GetOrderPushSubscription();
        }

        base.OnUpdate();
    }

    // - DrawContent -
    protected override void DrawContent()
    {
        // Disables the whole panel while the save manager is saving or uploading.
        if (SaveGameManager.Instance != null)
            if (SaveGameManager.Instance.IsSaving || SaveGameManager.Instance.IsUploading)
                GUI.enabled = false;

        // Captured after the saving check, so restoring to it keeps controls disabled during a
        // save.
        bool defaultState = GUI.enabled;

        GUILayoutOption[] buttonSize = new GUILayoutOption[]
        {
            GUILayout.Width(Screen.width * 0.15f),
        };
        GUILayoutOption[] smallButtonSize = new GUILayoutOption[]
        {
            GUILayout.Width(Screen.width * 0.13f),
        };
        GUILayoutOption[] largeButtonSize = new GUILayoutOption[]
        {
            GUILayout.Width(Screen.width * 0.3f),
        };

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Set Name", buttonSize))
        {
            SetName();
        }
        nameToSet = GUILayout.TextField(nameToSet);
        GUILayout.EndHorizontal();

        if (GameFSM.liveData != null && GameFSM.liveData.quarantine)
        {
            GUILayout.Label("<color=red>Player is Quarantined!</color>");
        }

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Set Fame", buttonSize))
        {
            SetFame();
        }
        fameStr = GUILayout.TextField(fameStr);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Set Power", buttonSize))
        {
            SetPower();
        }
        powerStr = GUILayout.TextField(powerStr);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Offset Time", buttonSize))
        {
            SetOffsetTime();
        }
        hhStr = GUILayout.TextField(hhStr);
        mmStr = GUILayout.TextField(mmStr);
        ssStr = GUILayout.TextField(ssStr);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Post to LB", buttonSize))
        {
            PostToLeaderboard();
        }

        if (GUILayout.Button("Get LB", buttonSize))
        {
            GetLeaderboard();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        DrawTick(orderPush);

        // Orders Push stays disabled before setup and while a request is pending. Afterwards
        // GUI.enabled returns to defaultState.
        if (!isSetup || isWaiting)
            GUI.enabled = false;
        if (GUILayout.Button("Orders Push", smallButtonSize))
        {
            SetOrderPushSubscription();
        }
        GUI.enabled = defaultState;

        if (GUILayout.Button("Test Event", buttonSize))
        {
            TestEvent();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Get Messages", buttonSize))
        {
            GetMessages();
        }

        if (GUILayout.Button("Delete Old", buttonSize))
        {
            DeleteOldMessages();
        }
        GUILayout.EndHorizontal();
        // The scroll view is drawn only when there is at least one message.
        if (messages.Count > 0)
        {
            messageScroll = GUILayout.BeginScrollView(messageScroll);
            for (int i = 0; i < messages.Count; i++)
            {
                DrawMessage(messages[i]);
            }
            GUILayout.EndScrollView();
        }

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Device Log", buttonSize))
        {
            DeviceLogFatal();
        }
        deviceLog = GUILayout.TextField(deviceLog);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Serialize", buttonSize))
        {
            SerializeGameData();
        }
        // Deserialize is clickable only when the text field holds something.
        if (string.IsNullOrEmpty(gameDataBase64))
        {
            GUI.enabled = false;
        }
        if (GUILayout.Button("Deserialize", buttonSize))
        {
            DeserializeGameData();
        }
        GUI.enabled = true;
        GUILayout.EndHorizontal();
        // A null value shows as an empty field. Whatever is typed here is what Deserialize reloads
        // from.
        gameDataBase64 = GUILayout.TextField(gameDataBase64 ?? string.Empty);

        base.DrawContent();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Snapshot", buttonSize))
        {
            SaveSnapshot();
        }
        if (GUILayout.Button("Debug", buttonSize))
        {
            DebugButton();
        }
        GUILayout.EndHorizontal();

        if (GUILayout.Button("Reset Orb Requests", largeButtonSize))
        {
            ResetOrbRequests();
        }
    }

    // - Set Name -
    void SetName()
    {
        // The field text is written as is, with no length or empty check, before saving and
        // uploading.
        GameFSM.userSaveGame.GetUserInfo().SetUserName(nameToSet);
        SaveGameManager.Instance.SaveGameAndUpload(REASON);
    }

    // - Set Fame -
    void SetFame()
    {
        int fameInt = 0;
        // Text such as "12a" fails TryParse, so nothing is written or saved.
        if (Int32.TryParse(fameStr, out fameInt))
        {
            // The OLD and current fame overrides both receive the same value before the save.
            GameFSM.userSaveGame.GetUserInfo().OverrideFameOLD(fameInt);
            GameFSM.userSaveGame.GetUserInfo().OverrideFame(fameInt);
            SaveGameManager.Instance.SaveGameAndUpload(REASON);
        }
    }

    // - Set Power -
    void SetPower()
    {
        int powerInt = 0;
        if (Int32.TryParse(powerStr, out powerInt))
        {
            // Same pattern as SetFame: the OLD and current power overrides both receive the parsed
            // value before saving.
            GameFSM.userSaveGame.GetUserInfo().OverridePlayerPowerOLD(powerInt);
            GameFSM.userSaveGame.GetUserInfo().OverridePlayerPower(powerInt);
            SaveGameManager.Instance.SaveGameAndUpload(REASON);
        }
    }

    // - Set Offset Time -
    void SetOffsetTime()
    {
        int hh = 0;
        int mm = 0;
        int ss = 0;
        // All three fields must parse. Parts may exceed their usual range, so 0 h 90 min 0 s gives
        // 5400 seconds. Very large hours make the TimeSpan constructor throw
        // ArgumentOutOfRangeException.
        if (Int32.TryParse(hhStr, out hh) && Int32.TryParse(mmStr, out mm) && Int32.TryParse(ssStr, out ss))
        {
            TimeSpan offset = new TimeSpan(hh, mm, ss);
            // Stored as float seconds. This is the value Init splits back into the three fields.
            TimeManager.Instance.devOffsetInSeconds = (float)offset.TotalSeconds;
        }
    }

    void PostToLeaderboard()
    {
        int fameInt = 0;
        int powerInt = 0;
        // Posts the values typed into the fame and power fields, not the saved ones. Both must
        // parse.
        if (Int32.TryParse(fameStr, out fameInt) && Int32.TryParse(powerStr, out powerInt))
        {
            GFFOnlineManager.Instance.PostFameAndPower(fameInt, powerInt, (bool success) =>
            {

            });
        }
    }

    void GetLeaderboard()
    {
        // Asks for this player's position on the GENERAL_RANKING_LB board. The position arrives in
        // the callback.
        GFFOnlineManager.Instance.GetPositionInLeaderBoard("GENERAL_RANKING_LB", (int position) =>
        {

        });
    }

    void GetOrderPushSubscription()
    {
        // isWaiting is raised before the call and cleared in the callback whether or not it
        // succeeds. orderPush changes only on success.
        isWaiting = true;
        GFFOnlineManager.Instance.ClanWarsIsSubscribedToOrderPush((bool isSubscribed, bool success) =>
        {
            isWaiting = false;
            if (success)
            {
                orderPush = isSubscribed;
            }
        });
    }

    void SetOrderPushSubscription()
    {
        isWaiting = true;
        // Requests the opposite of the current state. For example, with orderPush true it asks for
        // false, and on success orderPush becomes false.
        GFFOnlineManager.Instance.ClanWarsRecieveOrderPush(!orderPush, (bool _success) =>
        {
            isWaiting = false;
            if (_success)
            {
                orderPush = !orderPush;
            }
        });
    }

    void TestEvent()
    {
        GFFOnlineManager.Instance.SendTestEvent((bool _success) =>
        {
            if (_success)
            {

            }
        });
    }

    void GetMessages()
    {
        GFFOnlineManager.Instance.GetOnlineMessages((List<OnlineMessage> _messages, bool _success) =>
        {
            if (_success)
            {
                // Swaps in the returned list, so rows drawn from then on come from the new fetch.
                messages = _messages;
            }
        });
    }

    void DeleteOldMessages()
    {
        GFFOnlineManager.Instance.DeleteOldMessages((bool _success) =>
        {
            if (_success)
            {

            }
        });
    }


    void DeviceLogFatal()
    {
    }

    void SerializeGameData()
    {
        // User info extra data is filled into the game data first, so the serialized text includes
        // it.
        GameFSM.gameData.FillExtraData(GameFSM.userSaveGame.GetUserInfo());
        gameDataBase64 = GameFSM.gameData.Serialize();
    }

    void DeserializeGameData()
    {
        // Reloads the game from whatever text is in the field, including hand-edited text.
        GameData.DeserializeAndReload(gameDataBase64);
    }

    void SaveSnapshot()
    {
        //serialize game data
        GameFSM.gameData.FillExtraData(GameFSM.userSaveGame.GetUserInfo());
        // Serializes the same way as SerializeGameData and also updates the text field. The same
        // text is then sent to the backend.
        gameDataBase64 = GameFSM.gameData.Serialize();

        //save to backend
        GFFOnlineManager.Instance.SaveSnapshot(gameDataBase64, (bool success) =>
        {
            if (success)
            {

            }
        });
    }

    void ResetOrbRequests()
    {
        GFFOnlineManager.Instance.ResetMyOrbRequests((bool success) =>
        {
            if (success)
            {

            }
        });
    }

    void DebugButton()
    {
        // Removes every HERO fighter and every building whose original prefab is HeroResidence,
        // and saves locally only if anything was removed.
        int removeCount = 0;

        for (int i = 0; i < GameFSM.gameData.fighters.Count; i++)
        {
            if (i < 0)
                continue;

            FighterData data = GameFSM.gameData.fighters[i];
            if (data == null || data.type != FighterTypes.HERO)
                continue;

            GameFSM.gameData.fighters.RemoveAt(i);
            removeCount++;
            // Stepping i back after RemoveAt makes the element that shifted into slot i get
            // checked next.
            i--;
        }

        // Keys are collected first and removed after the loop, so the collection is not changed
        // while its Keys are being enumerated.
        List<string> tobeRemoved = new List<string>();

        foreach (string key in GameFSM.gameData.buildings.Keys)
        {
            BuildingData data = GameFSM.gameData.buildings[key];
            if (data == null || data.originalPrefab != "HeroResidence")
                continue;

            tobeRemoved.Add(key);
            removeCount++;
        }

        for (int i = 0; i < tobeRemoved.Count; i++)
        {
            GameFSM.gameData.buildings.Remove(tobeRemoved[i]);
        }

        if (removeCount > 0)
        {
            // Uses SaveGame, not SaveGameAndUpload, so this change is not uploaded here.
            SaveGameManager.Instance.SaveGame();
        }
    }

    /// <summary>
    /// Appends one C# case line per name that maps the name to a running number. For example, names
    /// A and B with count 3 give case "A": return 3; and case "B": return 4;, leaving count at 5.
    /// </summary>
    void GenerateSwitch(StringBuilder builder, string[] names, ref int count)
    {
        for (int i = 0; i < names.Length; i++)
        {
            builder.Append("case \"");
            builder.Append(names[i]);
            builder.Append("\": return ");
            builder.Append(count);
            builder.Append(";\n");
            count++;
        }
    }

    /// <summary>
    /// Reverse of GenerateSwitch: with the same names and starting count it emits number-to-name
    /// cases, so both mappings use the same numbers.
    /// </summary>
    void GenerateSwitch2(StringBuilder builder, string[] names, ref int count)
    {
        for (int i = 0; i < names.Length; i++)
        {
            builder.Append("case ");
            builder.Append(count);
            builder.Append(": return \"");
            builder.Append(names[i]);
            builder.Append("\";\n");
            count++;
        }
    }

    /// <summary>
    /// Draws one message row: a shortened title, Seen and Used toggles, and a red delete button.
    /// Each toggle sends the opposite of the current state and flips the local field only when the
    /// server confirms.
    /// </summary>
    void DrawMessage(OnlineMessage message)
    {
        float contentSize = Screen.width * 0.02f;
        GUILayoutOption[] textButtonSize = new GUILayoutOption[]
        {
            GUILayout.Width(Screen.width * 0.1515f),
            GUILayout.Height(contentSize),
        };
        GUILayoutOption[] statButtonSize = new GUILayoutOption[]
        {
            GUILayout.Width(Screen.width * 0.06f),
            GUILayout.Height(contentSize),
        };
        GUILayoutOption[] smallButtonSize = new GUILayoutOption[]
        {
            GUILayout.Width(Screen.width * 0.02f),
            GUILayout.Height(contentSize),
        };

        GUILayout.BeginHorizontal();
        Color defColor = GUI.color;
        int defSize = GUI.skin.label.fontSize;
        // The label font shrinks to 57.5% for the title only, and titles longer than 20 characters
        // are cut to their first 20.
        GUI.skin.label.fontSize = Mathf.RoundToInt(defSize * 0.575f);
        string title = message.titleKey;
        if (title.Length > 20)
        {
            title = title.Substring(0, 20);
        }
        GUILayout.Label(title, textButtonSize);
        GUI.skin.label.fontSize = defSize;

        if (GUILayout.Button(!message.seen ? "New" : "Seen", statButtonSize))
        {
            GFFOnlineManager.Instance.MarkMessageAsRead(message.id, !message.seen, (bool success) =>
            {
                if (success)
                {
                    message.seen = !message.seen;
                }
            });
        }
        if (GUILayout.Button(!message.actionPerformed ? "Ready" : "Used", statButtonSize))
        {
            GFFOnlineManager.Instance.ConsumeMessage(message.id, !message.actionPerformed, (bool success) =>
            {
                if (success)
                {
                    message.actionPerformed = !message.actionPerformed;
                }
            });
        }
        // The red tint applies only to the delete button. The previous colour is restored before
        // the row ends.
        GUI.color = Color.red;
        if (GUILayout.Button("X", smallButtonSize))
        {
            GFFOnlineManager.Instance.DeleteMessage(message.id, (bool success) =>
            {
                if (success)
                {
                    // The row is removed locally only after the server confirms the delete.
                    messages.Remove(message);
                }
            });
        }
        GUI.color = defColor;
        GUILayout.EndHorizontal();
    }
}
