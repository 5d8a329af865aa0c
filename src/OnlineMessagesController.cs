/*
 * Keeps the player's online inbox in step with the server and turns special messages into gift
 * rewards. ForceCheckForNewOnlineMessages fetches the server inbox into Messages, passing each
 * entry through ProcessMessage. The same call also pulls clan orb donations, admin corrections and
 * a daily cleanup. Messages pushed by GFFOnlineManager are serialized into a newline-separated
 * JSON cache in PlayerPrefs. LoadAndParseTmpMessageCache reads that cache back through
 * TryRegisterNewOnlineMessage into a pending list, which ProcessAndRetrieveNewOnlineMessages later
 * moves into the saved log held by GameFSM.gameData. Awake sets Instance, registers the push
 * callback and loads the next cleanup time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class OnlineMessagesController : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key of the pushed-message cache: one JSON message per line, each line preceded
    /// by a newline.
    /// </summary>
    public const string TMP_MESSAGE_PREF_KEY = "TMP_Messages";
    /// <summary>
    /// PlayerPrefs key holding the next UTC time at which old server messages are deleted.
    /// </summary>
    public const string NEXT_CLEANUP_KEY = "NEXT_CLEANUP";
    /// <summary>
    /// Day-first, 24-hour format used both to write and to parse the cleanup time, so the two uses
    /// must stay identical.
    /// </summary>
    public const string TIME_FORMAT = "dd/MM/yyyy HH:mm:ss";
    
    /// <summary>
    /// Raised at the start of ForceCheckForNewOnlineMessages, before the server request is made.
    /// </summary>
    public static event System.Action OnNewOnlineMessagesRequestEnds;
    public static event System.Action OnNewOnlineMessages;
    /// <summary>
    /// Receives at most one message per server fetch, plus every newly registered flagged message
    /// from the push cache.
    /// </summary>
    public static event System.Action<OnlineMessage> OnNewAutomaticallyShowedMessage;
    public static event System.Action OnActionPerformed;
    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; DestroyTmpJSONCache does nothing while it is null.
    /// </summary>
    public static OnlineMessagesController Instance;

    public OnlineSeasonEndSO                onlineSeasonEndSO;
    public OnlineClanSeasonEndSO            onlineClanSeasonSO;
    public OnlineClanWarResultSO            onlineClanWarResultSO;
    /// <summary>
    /// Upper bound on saved log entries plus pending ones; ProcessAndRetrieveNewOnlineMessages
    /// trims the oldest log entries toward it.
    /// </summary>
    public int                              maxOnlineMessagesLogLength = 10;

    /// <summary>
    /// Messages registered from the push cache but not yet moved into the saved log.
    /// </summary>
    private List<OnlineMessage>             listOfNewOnlineMessages = new List<OnlineMessage>();
    private bool                            hasUnreadMessages;
    /// <summary>
    /// Pending flag and unscaled-time deadline for the delayed orb check that Update runs.
    /// </summary>
    private bool                            m_checkingOrbs;
    private float                           m_checkOrbsAt;
    /// <summary>
    /// Last inbox fetched from the server, after ProcessMessage has converted or dropped entries.
    /// </summary>
    private List<OnlineMessage>             messages = new List<OnlineMessage>();
    /// <summary>
    /// In-memory copy of the push cache; the whole builder is rewritten to PlayerPrefs on each
    /// append.
    /// </summary>
    private StringBuilder                   builder = new StringBuilder();
    /// <summary>
    /// False from the moment a message is pushed until the cache is reloaded, so
    /// DestroyTmpJSONCache cannot wipe entries that have not been parsed yet.
    /// </summary>
    private bool                            canClearCache = true;
    /// <summary>
    /// UTC time after which the next fetch asks the server to delete old messages.
    /// </summary>
    private DateTime nextCleanup;
    
    public bool HasUnreadMessages
    {
        get => hasUnreadMessages;
        set => hasUnreadMessages = value;
    }
    
    public List<OnlineMessage> Messages => messages;

    private void Awake ()
    {
        Instance = this;
        GFFOnlineManager.Instance.AddOnlineMessageCallback(OnRecievedOnlineMessage);
        
        // A missing or unparseable stored time schedules the cleanup one day from now instead.
        var auxString = PlayerPrefs.GetString(NEXT_CLEANUP_KEY ,null);
        
        if (string.IsNullOrEmpty(auxString))
        {
            SetNextCleanup();
        }
        else
        {
            var culture = new CultureInfo("en-US");
            // Parsed with a fixed en-US culture so the stored string reads back the same way
            // whatever the device locale.
            if (!DateTime.TryParseExact(auxString, TIME_FORMAT, culture, DateTimeStyles.AssumeUniversal, out nextCleanup))
            {
                SetNextCleanup();
            }
        }
    }

    private void OnDestroy()
    {
        Instance = null;
        
        // Clears the request-end, new-messages and auto-show subscribers so their handlers do not
        // outlive this instance.
        OnNewOnlineMessagesRequestEnds = null;
        OnNewOnlineMessages = null;
        OnNewAutomaticallyShowedMessage = null;
        
        // The manager may already be destroyed during shutdown, hence the null check before
        // unregistering.
        if (GFFOnlineManager.Instance != null)
        {
            GFFOnlineManager.Instance.RemoveOnlineMessageCallback(OnRecievedOnlineMessage);
        }
    }

    void Update()
    {
        if (m_checkingOrbs)
        {
            // Unscaled time keeps the one-second delay independent of Time.timeScale; the flag is
            // cleared first so a later DelayedCheckOrbs can schedule another check.
            if (Time.unscaledTime > m_checkOrbsAt)
            {
                m_checkingOrbs = false;
                GetOrbDonations();
            }
        }
    }
    
    public void ForceCheckForNewOnlineMessages()
    {
        OnNewOnlineMessagesRequestEnds?.Invoke();
        // The fetched inbox replaces Messages wholesale; the unread flag only ever becomes true
        // here and is cleared by MarkAllMessagesAsRead.
        GFFOnlineManager.Instance.GetOnlineMessages((result, success) =>
        {
            if (success)
            {
                bool automaticMsgShowed = false;

                this.messages = result;
                for (int i = 0; i < this.messages.Count; i++)
                {
                    // Seen state is read before ProcessMessage runs, so an unseen autogift still
                    // sets the unread flag even though it is then dropped.
                    if (!this.messages[i].seen)
                    {
                        hasUnreadMessages = true;
                    }
                    // Autogift messages come back from ProcessMessage as null: they have no inbox
                    // entry, so they are taken out of the list.
                    this.messages[i] = ProcessMessage(this.messages[i]);
                    if (this.messages[i] == null)
                    {
                        // Decrementing i makes the loop revisit the same index, which now holds
                        // the message that followed the removed one.
                        this.messages.RemoveAt(i--);
                        continue;
                    }
                    // Only the first unseen message flagged for automatic display is raised per
                    // fetch, and only when a handler is subscribed; it is then marked seen locally
                    // and on the server.
                    if (!automaticMsgShowed)
                    {
                        if (this.messages[i].hasToShowAutomatically && !this.messages[i].seen && OnNewAutomaticallyShowedMessage != null)
                        {
                            OnNewAutomaticallyShowedMessage.Invoke(this.messages[i]);
                            this.messages[i].seen = true;
                            GFFOnlineManager.Instance.MarkMessageAsRead(this.messages[i].id);
                            automaticMsgShowed = true;
                        }
                    }
                }

                // Because the flag is never reset here, this also fires after later fetches with
                // no unseen messages until MarkAllMessagesAsRead runs.
                if (HasUnreadMessages)
                {
                    OnNewOnlineMessages?.Invoke();
                }
            }
        });
        
        // Orb donations are only requested for players who belong to a clan.
        if (Clan.HasClan)
        {
            GetOrbDonations();
        }

        // Admin correction messages are fetched only while the live data marks the player as
        // quarantined; each entry is cast to a string-keyed dictionary.
        if (GameFSM.liveData.quarantine)
        {
            GFFOnlineManager.Instance.GetMessagesOfType("AdminChanges", false, (List<object> messages, bool success) =>
            {
                if (messages.Count > 0)
                {
                    for (int i = 0; i < messages.Count; i++)
                    {
                        var messageObj = (Dictionary<string, object>)messages[i];
                        if (messageObj != null)
                        {
                            ProcessAdminMessage(messageObj);
                        }
                    }
                }
            });
        }
        
        // nextCleanup only moves forward when the delete succeeds, so a failed cleanup is
        // attempted again on the next check.
        if (DateTime.UtcNow > nextCleanup)
        {
            CleanUpNow();
        }
    }

    /// <summary>
    /// Applies a correction only after the server confirms the message was consumed; a failed
    /// consume leaves local data untouched.
    /// </summary>
    private void ProcessAdminMessage(Dictionary<string, object> messageObj)
    {
        if (messageObj != null && messageObj.ContainsKey("id"))
        {
            var messageId = (string) messageObj["id"];
            GFFOnlineManager.Instance.ConsumeMessage(messageId, success =>
            {
                if (success)
                {
                    // Keys other than gems and fame change nothing, but the game is still saved
                    // once per key, the id key included.
                    foreach (var key in messageObj.Keys)
                    {
                        int fameAmount;
                        switch (key)
                        {
                            case "gems":
                                SetResource(messageObj, key);
                                break;
                            
                            case "fame":
                                // The value is unboxed straight to int, so the dictionary entry
                                // has to hold a boxed int.
                                fameAmount = (int)messageObj[key];
                                // Both the old and the current fame values are overwritten with
                                // the same amount.
                                GameFSM.userSaveGame.GetUserInfo().OverrideFameOLD(fameAmount);
                                GameFSM.userSaveGame.GetUserInfo().OverrideFame(fameAmount);
                                if (CityHud.Instance != null)
                                {
                                    CityHud.Instance.RefreshFame();
                                }
                                break;
                        }
                        
                        SaveGameManager.Instance.SaveGame();
                    }
                }
            });
        }
    }

    /// <summary>
    /// Sets rather than adds: the hard-coin balance is reset and then the amount is added, so a
    /// balance of 300 with amount 50 ends at 50. The gems key maps to HARD_COIN, and the HUD
    /// receives the amount as both arguments.
    /// </summary>
    private void SetResource(Dictionary<string, object> messageObj, string key)
    {
        var amount = (int)messageObj[key];
        GFFResourcesManager.Instance.Reset(ResourceTypes.HARD_COIN);
        GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, amount);
        if (CityHud.Instance != null)
        {
            CityHud.Instance.HandleOnResourcesModified(ResourceTypes.HARD_COIN, amount, amount);
        }
    }
    
    /// <summary>
    /// Adapts one fetched inbox message for display. Autogifts come back as null so the caller
    /// drops them; reward types are rewritten in place and others are returned unchanged.
    /// </summary>
    private OnlineMessage ProcessMessage(OnlineMessage message)
    {
        switch (message.messageType)
        {
            case OnlineMessageType.TYPE_AUTOGIFT:
                try
                {
                    // Already-performed autogifts are not consumed again; in every case the
                    // message is dropped from the inbox.
                    if (!message.actionPerformed)
                    {
                        GFFOnlineManager.Instance.ConsumeMessage(message.id, success =>
                        {
                            if (success)
                            {
                                // The gift list becomes a pending reward only after the server
                                // confirms the consume.
                                var giftList = GFFSerializator<List<GiftManager.Gift>>.Deserialize(message.body, TypeNameHandling.None);

                                RewardsRegistry registry = GiftManager.Instance.CreateGiftRegistry(message.titleKey, giftList.ToArray());
                                GameFSM.gameData.StorePendingReward(registry);
                            }
                        });
                    }
                }
                catch (Exception)
                {
                }
                
                return null;
            case OnlineMessageType.TYPE_SEASON_END:
                // The body holds a 1-based rank: "3" selects rewards[2], and an unparseable body
                // falls back to rewards[0].
                int index = 1;
                if (!int.TryParse(message.body, out index))
                {
                    index = 1;
                }

                index--;
                ChestReward.ChestRewardInfo rewardsInfo = onlineSeasonEndSO.rewards[index];
                return CreateGiftMessageFromClanResults(message, rewardsInfo, message.body);
            case OnlineMessageType.TYPE_CLAN_SEASON_END:
                OnlineMessageEndClanSeason endSeasonData = new OnlineMessageEndClanSeason();
                ChestReward.ChestRewardInfo clanRewardsInfo = new ChestReward.ChestRewardInfo();
                try
                {
                    // If parsing or the reward lookup throws, the defaults created above are used:
                    // an empty reward and default positions in the description.
                    endSeasonData = GFFSerializator<OnlineMessageEndClanSeason>.Deserialize(message.body, TypeNameHandling.None);
                    clanRewardsInfo = onlineClanSeasonSO.GetReward(endSeasonData.position, endSeasonData.positionInClan);
                }
                catch
                {
                }

                return CreateGiftMessageFromClanResults(message, clanRewardsInfo, endSeasonData.position.ToString(), endSeasonData.positionInClan.ToString());
            case OnlineMessageType.TYPE_CLAN_WAR_RESULT:
                OnlineMessageClanWarResult onlineMsg = new OnlineMessageClanWarResult();
                ChestReward.ChestRewardInfo onlineMsgRewardsInfo = new ChestReward.ChestRewardInfo();
                try
                {
                    onlineMsg = GFFSerializator<OnlineMessageClanWarResult>.Deserialize(message.body, TypeNameHandling.None);
                    onlineMsgRewardsInfo = onlineClanWarResultSO.GetReward(onlineMsg.ranking, onlineMsg.reward1,
                        onlineMsg.reward2, onlineMsg.reward3);
                }
                catch
                {
                }

                // The war ranking and three reward values select the chest; no position text is
                // passed to the description.
                return CreateGiftMessageFromClanResults(message, onlineMsgRewardsInfo, null);
            case OnlineMessageType.TYPE_RECOVERY_DATA:                
                try
                {
                    OnlineMessageRecoveryData aux = GFFSerializator<OnlineMessageRecoveryData>.Deserialize(message.body, TypeNameHandling.None);

                    // Recovery messages get fixed localization keys and carry their parsed data in
                    // extra; if the body fails to parse, the message is returned unchanged.
                    message.titleKey = "RESTORE_TITLE";
                    message.source = "GH_SUPPORT_ONLINE_MESSAGE_SOURCE";
                    message.descriptionKey = "RESTORE_DESC";

                    message.extra = aux;
                }
                catch (Exception)
                {
                }

                break;
        }

        return message;
    }

    /// <summary>
    /// Counts only pending messages from the push cache, not the saved log or the fetched inbox.
    /// </summary>
    public bool ThereAreNewOnlineMessages()
    {
        return listOfNewOnlineMessages.Count > 0;
    }

    /// <summary>
    /// Every pending message counts, plus each log entry whose action is not performed: 2 pending,
    /// plus 3 unperformed out of 5 log entries, gives 5.
    /// </summary>
    public int GetNotPerformedCount()
    {
        int count = listOfNewOnlineMessages.Count;
        if (GameFSM.gameData.onlineMessagesLog.Count > 0)
        {
            foreach (var message in GameFSM.gameData.onlineMessagesLog)
            {
                if (!message.Value.actionPerformed)
                {
                    count++;
                }
            }
        }

        return count;
    }

    public int GetAllMessagesCount()
    {
        return listOfNewOnlineMessages.Count + GameFSM.gameData.onlineMessagesLog.Count;
    }

    /// <summary>
    /// Trims the saved log so log plus pending fit maxOnlineMessagesLogLength, moves the pending
    /// messages into the log, saves, then sorts the list newest first.
    /// </summary>
    public void ProcessAndRetrieveNewOnlineMessages()
    {
        List<OnlineMessage> onlineMessageLog = GameFSM.gameData.GetOnlineMessagesLog();

        int totalMessages = onlineMessageLog.Count + listOfNewOnlineMessages.Count;
        // Example: limit 10, 8 logged and 5 pending give -3, so 3 entries are removed from the end
        // of the log; the clamp stops at the log size when the pending messages alone exceed the
        // limit.
        int remainingMessages = maxOnlineMessagesLogLength - totalMessages;
        if (remainingMessages < 0)
        {
            int messagesToDelete =
                Mathf.Clamp(Mathf.Abs(remainingMessages), 0, onlineMessageLog.Count);

            for (int i = 0; i < messagesToDelete; i++)
            {
                // The last index is treated as the oldest, matching the newest-first order that
                // the sort below produces.
                int oldestIndex = onlineMessageLog.Count - 1;
                RemoveMessage(onlineMessageLog[oldestIndex]);
                onlineMessageLog.RemoveAt(oldestIndex);
            }
        }

        GameFSM.gameData.RegisterOnlineMessagesInLog(listOfNewOnlineMessages);
        listOfNewOnlineMessages.Clear();

        SaveGameManager.Instance.SaveGame();

        // Comparing y with x orders by delivery date descending; the difference is truncated to
        // whole seconds, so dates less than a second apart compare equal.
        onlineMessageLog.Sort(delegate(OnlineMessage x, OnlineMessage y)
        {
            return (int) (y.deliveryDate - x.deliveryDate).TotalSeconds;
        });
    }

    /// <summary>
    /// Looks in the pending list first and only then removes by id from the saved log; saves either
    /// way and returns whether anything was removed.
    /// </summary>
    public bool RemoveMessage(OnlineMessage _onlineMessage)
    {
        var result = listOfNewOnlineMessages.Remove(_onlineMessage);

        if (!result)
        {
            result = GameFSM.gameData.RemoveOnlineMessage(_onlineMessage.id);
        }

        SaveGameManager.Instance.SaveGame();
        return result;
    }

    /// <summary>
    /// Flags the message object itself, so a message already in the log is updated in place, while
    /// a pending one is moved into the log.
    /// </summary>
    public void MarkAsPerformed(OnlineMessage _onlineMessage)
    {
        _onlineMessage.actionPerformed = true;
        bool result = listOfNewOnlineMessages.Remove(_onlineMessage);
        if (result)
        {
            GameFSM.gameData.RegisterSingleOnlineMessageInLog(_onlineMessage);
        }

        OnActionPerformed?.Invoke();
        SaveGameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Same 1-based rank lookup as in ProcessMessage: a body of "1" or an unparseable body uses
    /// rewards[0].
    /// </summary>
    public void AddNewSeasonEndMessage(OnlineMessage _message)
    {
        int index = 1;
        if (!int.TryParse(_message.body, out index))
        {
            index = 1;
        }

        index--;
        ChestReward.ChestRewardInfo rewardsInfo = onlineSeasonEndSO.rewards[index];

        listOfNewOnlineMessages.Add(CreateGiftMessageFromClanResults(_message,rewardsInfo, _message.body));
    }

    public void AddNewClanSeasonEndMessage(OnlineMessage _message)
    {
        // There is no try/catch here, so a malformed body throws out to the caller.
        OnlineMessageEndClanSeason endSeasonData = GFFSerializator<OnlineMessageEndClanSeason>.Deserialize(_message.body, TypeNameHandling.None);

        ChestReward.ChestRewardInfo rewardsInfo = onlineClanSeasonSO.GetReward(endSeasonData.position, endSeasonData.positionInClan);

        listOfNewOnlineMessages.Add(
            CreateGiftMessageFromClanResults(_message, rewardsInfo,endSeasonData.position.ToString(), endSeasonData.positionInClan.ToString()));
    }

    public void AddNewClanWarResultMessage(OnlineMessage _message)
    {
        // A malformed body or a failed lookup is swallowed, and nothing is added to the pending
        // list.
        try
        {
            OnlineMessageClanWarResult onlineMsg =
                GFFSerializator<OnlineMessageClanWarResult>.Deserialize(_message.body, TypeNameHandling.None);

            ChestReward.ChestRewardInfo rewardsInfo = onlineClanWarResultSO.GetReward(onlineMsg.ranking, onlineMsg.reward1,
                onlineMsg.reward2, onlineMsg.reward3);

            listOfNewOnlineMessages.Add(
                CreateGiftMessageFromClanResults(_message, rewardsInfo, null));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Reuses the incoming message object rather than the new instance: its description, type,
    /// chest path and body are overwritten, so the caller's message becomes a TYPE_GIFT whose body
    /// is the serialized GiftContent.
    /// </summary>
    public OnlineMessage CreateGiftMessageFromClanResults(OnlineMessage _message, ChestReward.ChestRewardInfo _reward, string _position, string _positionInClan = null)
    {
        OnlineGiftMessageSO.GiftContent content = new OnlineGiftMessageSO.GiftContent();
        content.chestReward = _reward;
        content.chestModelPath = "MerchantChest/Merchant_SpecialOffer_Chest_Prefab";
        OnlineMessage newMessage = new OnlineMessage();
        newMessage = _message;
        // The description key is replaced by localized text, with positionInClan passed before
        // position.
        newMessage.descriptionKey = RebornLocalization.Get(_message.descriptionKey, _positionInClan, _position);
        newMessage.messageType = OnlineMessageType.TYPE_GIFT;
        newMessage.chestModelPath = content.chestModelPath;
        newMessage.body = GFFSerializator<OnlineGiftMessageSO.GiftContent>.Serialize(content, TypeNameHandling.None);
        
        return newMessage;
    }

    /// <summary>
    /// Skipped while a pushed message is still waiting to be parsed (canClearCache false) or when
    /// no instance exists.
    /// </summary>
    public static void DestroyTmpJSONCache()
    {
        if (Instance != null && Instance.canClearCache)
        {
            Instance.builder = new StringBuilder();
            PlayerPrefs.SetString(TMP_MESSAGE_PREF_KEY, string.Empty);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Clears the unread flag and marks every unseen fetched message as read, both locally and on
    /// the server.
    /// </summary>
    public void MarkAllMessagesAsRead()
    {
        hasUnreadMessages = false;
        
        for (int i = 0; i < messages.Count; i++)
        {
            if (!messages[i].seen)
            {
                messages[i].seen = true;
                GFFOnlineManager.Instance.MarkMessageAsRead(messages[i].id);
            }
        }
    }
    
    /// <summary>
    /// Repeated calls while a check is pending do not push the deadline back; the check runs about
    /// one second after the first call.
    /// </summary>
    public void DelayedCheckOrbs()
    {
        if (!m_checkingOrbs)
        {
            m_checkingOrbs = true;
            m_checkOrbsAt = Time.unscaledTime + 1f;
        }
    }
    
    /// <summary>
    /// Requests clan orb donations and hands each one to the resources manager; the donations are
    /// dropped if that manager no longer exists.
    /// </summary>
    public void GetOrbDonations()
    {
        GFFOnlineManager.Instance.GetOrbDonations((donations, success) =>
        {
            if (GFFResourcesManager.Instance != null)
            {
                for (int i = 0; i < donations.Count; i++)
                {
                    GFFResourcesManager.Instance.OnClanOrbsReceive(donations[i]);
                }
            }
        });
    }
    
    private void OnRecievedOnlineMessage(OnlineMessage messageObj)
    {
        // Blocks DestroyTmpJSONCache until LoadAndParseTmpMessageCache has read this message back.
        canClearCache = false;
        CacheMessageJSON(GFFSerializator<OnlineMessage>.Serialize(messageObj, (JsonSerializerSettings)null));
    }
    
    private void CacheMessageJSON(string json)
    {
        // Newlines in the JSON become spaces so each message occupies exactly one line. The
        // leading newline leaves an empty first line; any line that yields no message or throws is
        // skipped on load.
        json = json.Replace('\n', ' ');
        builder.Append("\n");
        builder.Append(json);
        // The full builder is written each time, so PlayerPrefs mirrors every message received
        // since the last clear.
        PlayerPrefs.SetString(TMP_MESSAGE_PREF_KEY, builder.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Re-enables cache clearing, then parses each cached line into a message and registers it;
    /// lines that throw are skipped.
    /// </summary>
    private void LoadAndParseTmpMessageCache()
    {
        canClearCache = true;
        
        string cachedString = PlayerPrefs.GetString(TMP_MESSAGE_PREF_KEY, string.Empty);
        
        if (!string.IsNullOrEmpty(cachedString))
        {
            // The stored cache is appended to whatever the builder already holds, so a line can
            // appear twice; TryRegisterNewOnlineMessage filters repeats by id.
            builder.Append(cachedString);

            string[] messages = builder.ToString().Split('\n');

            int m = messages.Length;
            if (m > 0)
            {
                for (int i = 0; i < m; i++)
                {
                    OnlineMessage message = null;

                    try
                    {
                        message = GFFSerializator<OnlineMessage>.Deserialize(messages[i]);
                    }
                    catch (Exception)
                    {
                    }
                    
                    if (message != null)
                    {
                        TryRegisterNewOnlineMessage(message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true for any id that is neither pending nor in the saved log, whatever the type
    /// handler then does; duplicates return false and raise nothing.
    /// </summary>
    private bool TryRegisterNewOnlineMessage(OnlineMessage _message)
    {
        bool result = false;
        string newMessageId = _message.id;
        if (
            !listOfNewOnlineMessages.Exists(x => x.id == newMessageId) &&
            !GameFSM.gameData.IsOnlineMessageAlreadyRegistered(newMessageId))
        {
            switch (_message.messageType)
            {
                // Autogifts go straight to the pending rewards and never enter the pending list.
                case OnlineMessageType.TYPE_AUTOGIFT:
                    try
                    {
                        var giftList = GFFSerializator<List<GiftManager.Gift>>.Deserialize(_message.body, TypeNameHandling.None);

                        RewardsRegistry registry = GiftManager.Instance.CreateGiftRegistry(_message.titleKey, giftList.ToArray());
                        GameFSM.gameData.StorePendingReward(registry);
                    }
                    catch (Exception)
                    {
                    }
                    
                    break;
                case OnlineMessageType.TYPE_SEASON_END:
                    AddNewSeasonEndMessage(_message);
                    break;
                case OnlineMessageType.TYPE_CLAN_SEASON_END:
                    AddNewClanSeasonEndMessage(_message);
                    break;
                case OnlineMessageType.TYPE_CLAN_WAR_RESULT:
                    AddNewClanWarResultMessage(_message);
                    break;
                default:
                    listOfNewOnlineMessages.Add(_message);
                    break;
            }

            result = true;

            // The auto-show event is raised for every newly registered flagged message, autogifts
            // included.
            if (_message.hasToShowAutomatically)
            {
                OnNewAutomaticallyShowedMessage?.Invoke(_message);
            }
        }

        return result;
    }
    
    /// <summary>
    /// Schedules the next cleanup 24 hours from now in UTC and persists it in TIME_FORMAT.
    /// </summary>
    private void SetNextCleanup()
    {
        nextCleanup = DateTime.UtcNow;
        nextCleanup = nextCleanup.AddDays(1);
            
        PlayerPrefs.SetString(NEXT_CLEANUP_KEY,nextCleanup.ToString(TIME_FORMAT));
        PlayerPrefs.Save();
    }
    
    private void CleanUpNow()
    {
        GFFOnlineManager.Instance.DeleteOldMessages(success =>
        {
            if (success)
            {
                SetNextCleanup();
            }
        });
    }
}
