/*
 * Holds the player's profile, progression stats and multiplayer-event sync records, with each stat
 * kept in two parallel stores: the legacy CryptedData fields and the V2 ScrambledInt fields.
 * GameFSM.useScrambledData decides which store the Get methods read. AddXp, AddFame,
 * ResetForOnline and the season check write both stores, while each Override method touches only
 * one. OnLoad must run after loading so that any missing V2 field is seeded from its legacy value.
 * Initialize copies public fields from another instance by reflection.
 */
using GameSparks.Core;
using GameSparks.RT;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class UserInfo
{
    private static readonly string UNKNOWN_DEVICE_KEYWROD = "<unknown>";
    private static readonly string DEFAULT_USER_NAME = "Unnamed";
    private static readonly string DEVICE_NAME_WHEN_MAINTENANCE = "GH Team.";

    /// <summary>
    /// The private setter throws its value away, so the name can only change through
    /// customUsername, for example via SetUserName.
    /// </summary>
    public string Username
    {
        get { return customUsername; }
        private set { }
    }

    public bool useFB;

    public string cityURL;

    public string country;

    public string deviceName;

    public bool hasEverBeenUploaded;
    public bool hasEverBeenSaved;

    public bool forceMaintenanceUpdate;

    public bool maintenance;
    public bool banned;

    public int compatibilityVersion;
    public string gameVersion;

    public int multiplayerAttackSeasonIndex;

    public string gladiatorNames;


    public ElmeNex.Core.Utils.CryptedData<string> userID = new ElmeNex.Core.Utils.CryptedData<string>(string.Empty);

    public string customUsername = DEFAULT_USER_NAME;

    public ElmeNex.Core.Utils.CryptedData<int> playerPower = new ElmeNex.Core.Utils.CryptedData<int>(0);
    public ElmeNex.Core.Utils.CryptedData<int> xp = new ElmeNex.Core.Utils.CryptedData<int>(0);
    public ElmeNex.Core.Utils.CryptedData<int> lvl = new ElmeNex.Core.Utils.CryptedData<int>(0);
    public ElmeNex.Core.Utils.CryptedData<int> fame = new ElmeNex.Core.Utils.CryptedData<int>(0);
    public ElmeNex.Core.Utils.CryptedData<int> prestige = new ElmeNex.Core.Utils.CryptedData<int>(0);
    public ElmeNex.Core.Utils.CryptedData<int> division = new ElmeNex.Core.Utils.CryptedData<int>(0);

    /// <summary>
    /// These have no initialiser, so they stay null on a fresh object until OnLoad, ResetForOnline
    /// or the matching Override method creates them.
    /// </summary>
    public ScrambledInt fameV2;
    public ScrambledInt prestigeV2;
    public ScrambledInt xpV2;
    public ScrambledInt levelV2;
    public ScrambledInt playerPowerV2;
    public ScrambledInt divisionV2;


    public string nationality = "Unknown";

    /// <summary>
    /// A default DateTime means never written; the GetHasEver methods treat any time within 10 days
    /// of DateTime.MinValue as unset.
    /// </summary>
    public DateTime lastTimeWriteOnlineUtc = default(DateTime);
    public DateTime lastTimeWriteLocalUtc = default(DateTime);

    public string gameDataUploadId = string.Empty;


    /// <summary>
    /// -1 means no season has been recorded yet. In that state CheckSeasonChangeOperations stores
    /// the first server index without moving any fame.
    /// </summary>
    public int seasonIndex = -1;


    public IDictionary<string, MultiplayerEvent> multiplayerEvents = new Dictionary<string, MultiplayerEvent>();


    /// <summary>
    /// Initializes this and copies the properties of the Received object
    /// </summary>
    /// <param name="_userInfo">Received user object</param>
    public void Initialize(UserInfo _userInfo)
    {
        CopyPropertyValues(_userInfo, this);

        // The reflective copy can replace this dictionary with the source's null, so it is
        // recreated here. A non-null value is the source's own dictionary instance, now shared by
        // both objects.
        if (multiplayerEvents == null)
        {
            multiplayerEvents = new Dictionary<string, MultiplayerEvent>();
        }
    }

    /// <summary>
    /// Replaces every stat in both stores with new zero-valued holders and restores the default
    /// name. The id, events, dates and flags are left as they are.
    /// </summary>
    public void ResetForOnline()
    {
        playerPower = new ElmeNex.Core.Utils.CryptedData<int>(0);
        xp = new ElmeNex.Core.Utils.CryptedData<int>(0);
        lvl = new ElmeNex.Core.Utils.CryptedData<int>(0);
        fame = new ElmeNex.Core.Utils.CryptedData<int>(0);
        prestige = new ElmeNex.Core.Utils.CryptedData<int>(0);
        division = new ElmeNex.Core.Utils.CryptedData<int>(0);

        playerPowerV2 = new ScrambledInt(0);
        xpV2 = new ScrambledInt(0);
        levelV2 = new ScrambledInt(0);
        fameV2 = new ScrambledInt(0);
        prestigeV2 = new ScrambledInt(0);
        divisionV2 = new ScrambledInt(0);

        customUsername = DEFAULT_USER_NAME;
    }

    public void AddXp(int value, bool _levelUp = false)
    {
        // Both stores get the same increment, which keeps them in step whichever one
        // GameFSM.useScrambledData selects.
        xp.StoredValue += value;
        
        xpV2.Add(value);
    }

    public int AddFame(int value)
    {
        // HACK!!! Legacy Fame system
        OverrideFameOLD(fame.StoredValue + value);

        // Fame system v2
        fameV2.Add(value);
        // A worked case: with fame at 30, AddFame(-50) clamps the legacy value from -20 to 0,
        // takes V2 to -20 and then assigns 0. The return value is 0, read from whichever store is
        // active.
        if (fameV2 < 0)
        {
            fameV2.Assign(0);
        }

        return GetFame();
    }

    public int GetXp(bool _unSafeValue = false)
    {
        // In scrambled mode the V2 value is returned whatever _unSafeValue says; otherwise the
        // flag chooses the legacy CachedValue over StoredValue. GetLevel, GetPlayerPower, GetFame
        // and GetPrestige follow the same pattern.
        if (GameFSM.useScrambledData)
        {
            return xpV2.GetUnsafeValue();
        }
        else
        {
            if (_unSafeValue)
            {
                return xp.CachedValue;
            }
            else
            {
                return xp.StoredValue;
            }
        }
    }

    public int GetLevel(bool _unSafeValue = false)
    {
        if (GameFSM.useScrambledData)
        {
            return levelV2.GetUnsafeValue();
        }
        else
        {
            if (_unSafeValue)
            {
                return lvl.CachedValue;
            }
            else
            {
                return lvl.StoredValue;
            }
        }
    
    }

    public int GetPlayerPower(bool _unSafeValue = false)
    {
        if (GameFSM.useScrambledData)
        {
            return playerPowerV2.GetUnsafeValue();
        }
        else
        {
            if (_unSafeValue)
            {
                return playerPower.CachedValue;
            }
            else
            {
                return playerPower.StoredValue;
            }
        }
        
    }

    public int GetFame(bool _unSafeValue = false)
    {
        if (GameFSM.useScrambledData)
        {
            return fameV2.GetUnsafeValue();
        }
        else
        {
            if (_unSafeValue)
            {
                return fame.CachedValue;
            }
            else
            {
                return fame.StoredValue;
            }
        }
    }

    public int GetPrestige(bool _unSafeValue = false)
    {
        if (GameFSM.useScrambledData)
        {
            return prestigeV2.GetUnsafeValue();
        }
        else
        {
            if (_unSafeValue)
            {
                return prestige.CachedValue;
            }
            else
            {
                return prestige.StoredValue;
            }
        }
    }

    public void OverrideFameOLD(int value)
    {
        // Legacy fame and prestige are floored at 0, but the legacy xp, level and power overrides
        // below store their value unclamped.
        fame.StoredValue = Mathf.Clamp(value, 0, int.MaxValue);
    }

    public void OverridePrestigeOLD(int value)
    {
        prestige.StoredValue = Mathf.Clamp(value, 0, int.MaxValue);
    }

    public void OverrideXpOLD(int value)
    {
        xp.StoredValue = value;
    }

    public void OverrideLevelOLD(int value)
    {
        lvl.StoredValue = value;
    }

    public void OverridePlayerPowerOLD(int value)
    {
        playerPower.StoredValue = value;
    }

    // FAME SYSTEM V2
    public void OverrideFame(int value)
    {
        // The holder is created when a call comes before OnLoad has built it. The value is then
        // clamped into 0..int.MaxValue, so a negative input becomes 0; the other V2 overrides do
        // the same.
        if (fameV2 == null)
        {
            fameV2 = new ScrambledInt(0);
        }
        fameV2.Assign(Mathf.Clamp(value, 0, int.MaxValue));
    }

    public void OverridePrestige(int value)
    {
        if (prestigeV2 == null)
        {
            prestigeV2 = new ScrambledInt(0);
        }
        prestigeV2.Assign(Mathf.Clamp(value, 0, int.MaxValue));
    }

    public void OverrideXp(int value)
    {
        if (xpV2 == null)
        {
            xpV2 = new ScrambledInt(0);
        }
        xpV2.Assign(Mathf.Clamp(value, 0, int.MaxValue));
    }

    public void OverrideLevel(int value)
    {
        if (levelV2 == null)
        {
            levelV2 = new ScrambledInt(0);
        }
        levelV2.Assign(Mathf.Clamp(value, 0, int.MaxValue));
    }

    public void OverridePlayerPower(int value)
    {
        if (playerPowerV2 == null)
        {
            playerPowerV2 = new ScrambledInt(0);
        }
        playerPowerV2.Assign(Mathf.Clamp(value, 0, int.MaxValue));
    }

    public void SetCountry(string _country)
    {
        country = _country;
    }

    public void RefreshDeviceName()
    {
        // During maintenance the fixed maintenance constant replaces the real device name.
        if (GFFOnlineManager.PerformingMaintenance)
            deviceName = DEVICE_NAME_WHEN_MAINTENANCE;
        else
        {
            deviceName = SystemInfo.deviceName;

            // When Unity reports the unknown-device keyword, the device model is stored instead.
            if (deviceName == UNKNOWN_DEVICE_KEYWROD)
            {
                deviceName = SystemInfo.deviceModel;
            }
        }
    }

    public void SetDeviceName(string _deviceName)
    {
        deviceName = _deviceName;
    }

    public string GetDeviceName()
    {
        return deviceName;
    }

    public void SetUserName(string _newName)
    {
        customUsername = _newName;
    }

    public void SetUserId(string _userId)
    {
        // A null or empty id is ignored, so an existing id is never cleared.
        if (string.IsNullOrEmpty(_userId)) return;

        userID.StoredValue = _userId;
    }

    public int GetCompatibilityVersion()
    {
        return compatibilityVersion;
    }

    public void UpdateGameVersion()
    {
        // The compatibility version is written only when it differs, but gameVersion is
        // overwritten on every call.
        if (compatibilityVersion != GameFSM.Instance.compatibilityVersion)
            SetCompatibilityVersion(GameFSM.Instance.compatibilityVersion);

        gameVersion = GameFSM.Instance.gameVersion;
    }

    public void SetCompatibilityVersion(int _compatibilityVersion)
    {
        compatibilityVersion = _compatibilityVersion;
    }

    public bool IsUnderMaintenance()
    {
        return maintenance;
    }

    public bool IsBanned()
    {
        return banned;
    }

    public DateTime GetLastTimeWriteOnlineUtc()
    {
        return lastTimeWriteOnlineUtc;
    }
    public DateTime GetLastTimeWriteLocalUtc()
    {
        return lastTimeWriteLocalUtc;
    }

    public bool GetHasEverBeenUploaded()
    {
        if (hasEverBeenUploaded) return true;

        // This covers saves whose flag is false but whose timestamp was set. For example,
        // default(DateTime) is DateTime.MinValue, which is not later than MinValue plus 10 days,
        // so it returns false.
        return lastTimeWriteOnlineUtc > DateTime.MinValue.AddDays(10);
    }

    public bool GetHasEverBeenSaved()
    {
        if (hasEverBeenSaved) return true;

        return lastTimeWriteLocalUtc > DateTime.MinValue.AddDays(10);
    }

    public void SetLastTimeWriteOnlineUtc(DateTime _lastTimeWriteOnlineUtc)
    {
        lastTimeWriteOnlineUtc = _lastTimeWriteOnlineUtc;
        // Raising the flag here means later checks no longer depend on the timestamp's value.
        hasEverBeenUploaded = true;
    }

    public void SetLastTimeWriteLocalUtc(DateTime _lastTimeWriteLocalUtc)
    {
        lastTimeWriteLocalUtc = _lastTimeWriteLocalUtc;
        hasEverBeenSaved = true;
    }

    public void OnSave()
    {
    }

    public void OnLoad()
    {
        // Only null V2 holders are built, each seeded from its legacy StoredValue. For example, a
        // save with legacy fame 120 and no fameV2 starts fameV2 at 120, while existing V2 values
        // stay untouched.
        if (fameV2 == null)
        {
            fameV2 = new ScrambledInt(fame.StoredValue);
        }

        if (prestigeV2 == null)
        {
            prestigeV2 = new ScrambledInt(prestige.StoredValue);
        }

        if (xpV2 == null)
        {
            xpV2 = new ScrambledInt(xp.StoredValue);
        }

        if (levelV2 == null)
        {
            levelV2 = new ScrambledInt(lvl.StoredValue);
        }

        if (playerPowerV2 == null)
        {
            playerPowerV2 = new ScrambledInt(playerPower.StoredValue);
        }

        if (divisionV2 == null)
        {
            divisionV2 = new ScrambledInt(division.StoredValue);
        }
    }

    /// <summary>
    /// Per-event sync record: the event id and the time it was last synced, with DateTime.MinValue
    /// meaning never.
    /// </summary>
    public class MultiplayerEvent
    {
        public string eventId;
        public DateTime lastSyncDate;

        public static string ToJSON(MultiplayerEvent _inputObject)
        {
            var jsonSerializerSettings = new JsonSerializerSettings();
            // Writing uses TypeNameHandling.All, so type names are embedded in the JSON.
            jsonSerializerSettings.TypeNameHandling = TypeNameHandling.All;
            jsonSerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.GameSparksDateTimeConverter());
            return JsonConvert.SerializeObject(_inputObject, Formatting.Indented, jsonSerializerSettings);
        }

        public static MultiplayerEvent FromJSON(string jsonString)
        {
            var jsonSerializerSettings = new JsonSerializerSettings();
            // Reading uses TypeNameHandling.None, so the result type comes from the generic
            // argument rather than from embedded type names.
            jsonSerializerSettings.TypeNameHandling = TypeNameHandling.None;
            jsonSerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.GameSparksDateTimeConverter());
            MultiplayerEvent mp = JsonConvert.DeserializeObject<MultiplayerEvent>(jsonString, jsonSerializerSettings);
            // When deserialisation yields null, an empty event is returned so callers never
            // receive null.
            if (mp == null)
            {
                mp = new MultiplayerEvent();
            }
            return mp;
        }
    }

    public IDictionary<string, MultiplayerEvent> GetMultiplayerEvents()
    {
        if (multiplayerEvents == null)
        {
            multiplayerEvents = new Dictionary<string, MultiplayerEvent>();
        }

        return multiplayerEvents;
    }

    public void CreateMultiplayerEventIfNeeded(MultiplayerEventData _event)
    {
        if (_event == null) return;

        if (multiplayerEvents == null)
        {
            multiplayerEvents = new Dictionary<string, MultiplayerEvent>();
        }

        // An existing entry is kept, so its sync date is not reset. A new entry starts at
        // DateTime.MinValue.
        if (!multiplayerEvents.ContainsKey(_event.eventId))
        {
            multiplayerEvents.Add(_event.eventId, new MultiplayerEvent { eventId = _event.eventId, lastSyncDate = DateTime.MinValue });
        }
    }

    public void UpdateMultiplayerEventSyncData(string _eventId, DateTime _syncDate)
    {
        if (multiplayerEvents != null)
        {
            // Unknown ids are ignored, so an event must first be added through
            // CreateMultiplayerEventIfNeeded.
            if (multiplayerEvents.ContainsKey(_eventId))
            {
                multiplayerEvents[_eventId].lastSyncDate = _syncDate;
            }
        }
    }

    public bool IsTakingPartInEvent(string _eventId)
    {
        // A null dictionary counts as taking part in no events.
        return multiplayerEvents != null ? multiplayerEvents.ContainsKey(_eventId) : false;
    }

    public void SetDivision(int _newDivision)
    {
        // Division lives only in the legacy store: GetDivision ignores GameFSM.useScrambledData
        // and never reads divisionV2.
        division.StoredValue = _newDivision;
    }

    public int GetDivision(bool _unSafeValue = false)
    {
        if (_unSafeValue)
        {
            return division.CachedValue;
        }

        return division.StoredValue;
    }

    public string GetCountry()
    {
        return country;
    }

    public string GetUserId(bool _unSafeValue = false)
    {
        if (_unSafeValue)
        {
            return userID.CachedValue;
        }

        return userID.StoredValue;
    }

    public string GetUserName()
    {
        return customUsername;
    }




    private static void CopyPropertyValues(object source, object destination)
    {
        // Copies public fields rather than properties. A field is copied when a target field has
        // the same name and a type assignable from the source field's type, and the inner loop
        // stops at the first such match.
        var destProperties = destination.GetType().GetFields();

        foreach (var sourceProperty in source.GetType().GetFields())
        {
            foreach (var destProperty in destProperties)
            {
                if (destProperty.Name == sourceProperty.Name &&
                    destProperty.FieldType.IsAssignableFrom(sourceProperty.FieldType))
                {
                    destProperty.SetValue(destination, sourceProperty.GetValue(source));
                    break;
                }
            }
        }
    }

    public bool CheckSeasonChangeOperations(LeagueEvent _leagueEvent, int _serverSeasonIndex)
    {
        bool seasonHasChanged = false;

        // -1 from the server means no season index is available, so nothing changes and false is
        // returned.
        if(_serverSeasonIndex == -1)
        {
            return seasonHasChanged;
        }

        bool differentIndex = seasonIndex != _serverSeasonIndex;

        if (differentIndex)
        {
            seasonHasChanged = true;
            int division = GetDivision();
            // Fame is carried over only for a player in the top division who already had a
            // recorded season, so a first sync with seasonIndex at -1 never moves fame.
            if (division == _leagueEvent.GetMaxDivisions() && seasonIndex != -1)
            {
                int fameClamp = GameFSM.Instance.GameVars.fameClampLeagueEvent;
                int exceed = GetFame() - fameClamp;
                int prestigeOld = GetPrestige();
                int prestigeNew = prestigeOld + exceed;

                // A worked case: with a clamp of 1000, fame 1300 and prestige 50, exceed is 300.
                // Both fame stores are set to 1000 and both prestige stores to 350. At or below
                // the clamp nothing moves.
                if (exceed > 0)
                {
                    OverrideFameOLD(fameClamp);
                    OverrideFame(fameClamp);

                    OverridePrestigeOLD(prestigeNew);
                    OverridePrestige(prestigeNew);
                }

            }

            // The index is updated on every change, including the first, and the method then
            // returns true.
            seasonIndex = _serverSeasonIndex;
        }

        return seasonHasChanged;
    }
}
