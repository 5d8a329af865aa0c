/*
 * Holds one player's saved state for one multiplayer event: wins and losses, the upload date, the
 * season index, the fighter layout and a free-form extraData table. Scores, a password and cached
 * GPS coordinates are all stored in extraData under fixed string keys. Instances are built from a
 * match snapshot or an event, round-tripped through JSON with Newtonsoft.Json, and checked for
 * staleness against the event's current season. RegisterScore1 and RegisterScore2 write
 * accumulated and last-score entries that GetScore1 and GetScore2 read back. CacheGpsCoordinates
 * writes entries that GetCachedGpsCoordinates parses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;

public class MultiplayerEventData {

    private static readonly string PASSWORD_KEY = "password";

    private static readonly string SCORE1_ACCUMULATED_KEY = "SCORE1";
    private static readonly string SCORE2_ACCUMULATED_KEY = "SCORE2";
    private static readonly string SCORE1_LAST_KEY = "SCORE1_LAST";
    private static readonly string SCORE2_LAST_KEY = "SCORE2_LAST";
    private static readonly string CACHED_GPS_KEY = "CACHED_GPS";
    private static readonly string CACHED_GPS_DATE_KEY = "CACHED_GPS_DATE";

    public string eventId;

    public int winCount;
    public int lostCounts;

    /// <summary>
    /// MinValue marks data that has never been uploaded. IsOutdated treats it as outdated.
    /// </summary>
    public DateTime uploadedDate = DateTime.MinValue;
    /// <summary>
    /// -1 matches no real season index, so IsOutdated reports data holding -1 as outdated.
    /// </summary>
    public int seasonIndex = -1;

    public List<MultiplayerEventData.FighterEventConfig> fightersConfig = new List<MultiplayerEventData.FighterEventConfig>();

    /// <summary>
    /// Values read back from JSON may not keep the type they were stored with. That is why readers
    /// convert them instead of casting directly.
    /// </summary>
    public Hashtable extraData = new Hashtable();

    #region  Serialization and Deserialization

    public static string Serialize(MultiplayerEventData _object) {

        JsonSerializerSettings setting = new JsonSerializerSettings();
        // Auto writes $type hints only where a declared type differs from the runtime type.
        // Deserialize uses None and ignores those hints.
        setting.TypeNameHandling = TypeNameHandling.Auto;

        setting.Converters.Add(new Vector4Converter());
        setting.Converters.Add(new QuaternionConverter());

        return JsonConvert.SerializeObject(_object, Formatting.Indented, setting);
    }

    public static MultiplayerEventData Deserialize(byte[] _object) {
        UTF8Encoding encoding = new UTF8Encoding();

        JsonSerializerSettings setting = new JsonSerializerSettings();
        setting.TypeNameHandling = TypeNameHandling.None;

        setting.Converters.Add(new Vector4Converter());
        setting.Converters.Add(new QuaternionConverter());

        // The bytes are decoded as UTF-8 before parsing. The same Vector4 and Quaternion
        // converters as Serialize are used, so Unity vector fields round-trip.
        return JsonConvert.DeserializeObject<MultiplayerEventData>(encoding.GetString(_object), setting);
    }

    #endregion ---

    /// <summary>
    /// The new Hashtable stops later adds on either side from reaching the other table, but the
    /// values themselves are shared, not cloned. eventId, dates, season and fightersConfig are not
    /// copied.
    /// </summary>
    public void CopyExtraDataAndStatsFrom(MultiplayerEventData _other) {
        this.extraData = new Hashtable(_other.extraData.Count);
        foreach (object key in _other.extraData.Keys) {
            this.extraData.Add(key,_other.extraData[key]);
        }

        this.winCount = _other.winCount;
        this.lostCounts = _other.lostCounts;
    }

    /// <summary>
    /// Returns default(T) when the key is missing. When the stored type differs, for example a
    /// JSON-read long 5 asked for as int, Convert.ChangeType with the invariant culture gives 5. A
    /// value that cannot convert throws.
    /// </summary>
    public T GetExtraData<T>(string _key) where T : struct {
        T extraData = default(T);
        if (this.extraData.ContainsKey(_key)) {
            object value = this.extraData[_key];
            if (value is T) {
                extraData = (T) value;
            } else {
                extraData = (T) Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
        }
        return extraData;
    }

    /// <summary>
    /// Returns null when the snapshot has no base match. Only round 0 of the player's info is read,
    /// and fightersIds, positions and rotations are indexed together, so they must have matching
    /// lengths.
    /// </summary>
    public static MultiplayerEventData NewFromMatchSnapshot(MatchSnapshot _matchSnapshot) {
        BaseMatch baseMatch = _matchSnapshot.LoadBaseMatch<BaseMatch>();
        if (baseMatch == null) {
            return null;
        }

        MultiplayerEventData newEventData = new MultiplayerEventData();
        newEventData.eventId = baseMatch.GetName();
        newEventData.uploadedDate = DateTime.MinValue;
        newEventData.seasonIndex = -1;
        for (int i = 0; i < _matchSnapshot.playerInfo.rounds[0].fightersIds.Count; i++) {
            string fighterId = _matchSnapshot.playerInfo.rounds[0].fightersIds[i];
            UnityEngine.Vector3 fighterPosition = _matchSnapshot.playerInfo.rounds[0].positions[i];
            UnityEngine.Quaternion fighterRotation = _matchSnapshot.playerInfo.rounds[0].rotations[i];

            FighterEventConfig fighterConfig = new FighterEventConfig();
            fighterConfig.fighterId = fighterId;
            fighterConfig.fighterPosition = fighterPosition;

            // The rotation is turned 90 degrees about down. Its euler y in [0,360) is then shifted
            // by -360 and negated, which maps into (0,360]. For example, y = 90 gives -270 and
            // then 270.
            fighterConfig.fighterYRotation = 
                (fighterRotation * UnityEngine.Quaternion.AngleAxis(90, UnityEngine.Vector3.down)).eulerAngles.y - 360;
            fighterConfig.fighterYRotation *= -1;

            newEventData.fightersConfig.Add(fighterConfig);
        }
        return newEventData;
    }

    public static MultiplayerEventData NewFromMultiplayerEvent(MultiplayerEvent _multiplayerEvent) {

        MultiplayerEventData newEventData = new MultiplayerEventData();
        newEventData.eventId = _multiplayerEvent.GetName();
        newEventData.uploadedDate = DateTime.MinValue;
        newEventData.seasonIndex = -1;
        return newEventData;
    }

    public bool IsOutdated(UserInfo _userInfo, MultiplayerEvent _event) {
        DateTime myUtcTime = DateTime.UtcNow;
        return IsOutdated(this.uploadedDate, myUtcTime, _userInfo, _event);
    }

    public bool IsOutdated(UserInfo _userInfo, MultiplayerEvent _event, DateTime _serverTime) {
        return IsOutdated(this.uploadedDate, _serverTime, _userInfo, _event);
    }

    /// <summary>
    /// Outdated when the data was never uploaded or when its stored season index differs from the
    /// event's current one for this user and time. The other two overloads feed uploadedDate
    /// together with either the device UTC time or a given server time.
    /// </summary>
    public bool IsOutdated(DateTime _uploadDate, DateTime _serverTime,UserInfo _userInfo, MultiplayerEvent _event) {
        bool outdated = _uploadDate == DateTime.MinValue;
        bool seasonOutdated = false;

        int currentSeasonIndex = _event.GetCurrentSeasonConfigIndex(_userInfo, _serverTime);
        if (currentSeasonIndex != this.seasonIndex) {
            seasonOutdated = true;
        }

        return outdated ? outdated:seasonOutdated;
    }

    public void RefreshDate(DateTime _newDate) {
        this.uploadedDate = _newDate;
    }

    /// <summary>
    /// Resets both staleness markers, so the next IsOutdated call always returns true.
    /// </summary>
    public void ForceOutdate() {
        RefreshDate(DateTime.MinValue);
        this.seasonIndex = -1;
    }

    public void RefreshSeasonIndex(int _newIndex) {
        this.seasonIndex = _newIndex;
    }

    public int GetWinCount() {
        return this.winCount;
    }

    public void IncreaseWins() {
        this.winCount++;
    }

    public int GetLostCount() {
        return this.lostCounts;
    }

    public void IncreaseLosses() {
        this.lostCounts++;
    }

    public int GetTotalCombats() {
        return this.GetWinCount() + this.GetLostCount();
    }

    /// <summary>
    /// Returns 0 whenever either count is zero, including a player with wins but no losses. For
    /// example, 6 wins and 3 losses give 2.
    /// </summary>
    public float GetWinLoseRatio() {
        float winLoseRatio = 0;
        int winCount = this.GetWinCount();
        int loserCount = this.GetLostCount();
        if (winCount != 0 && loserCount != 0) {
            winLoseRatio = (float) winCount / (float) loserCount;
        }
        return winLoseRatio;
    }

    /// <summary>
    /// Stored in plain form in extraData, which Serialize writes out with everything else.
    /// </summary>
    public void SavePassword(string _password) {
        if (this.extraData.ContainsKey(MultiplayerEventData.PASSWORD_KEY) == false) {
            this.extraData.Add(MultiplayerEventData.PASSWORD_KEY, string.Empty);
        }

        this.extraData[MultiplayerEventData.PASSWORD_KEY] = _password;
    }

    public string GetSavedPassword() {
        string outData = null;
        if (this.extraData.ContainsKey(MultiplayerEventData.PASSWORD_KEY)) {
            // The direct cast to string throws if a non-string value was stored under this key.
            outData = (string) this.extraData[MultiplayerEventData.PASSWORD_KEY];
        }
        return outData;
    }

    public void RegisterScore1(int _newScore) {
        RegisterScore(SCORE1_ACCUMULATED_KEY, SCORE1_LAST_KEY, _newScore);   
    }

    public void RegisterScore2(int _newScore) {
        RegisterScore(SCORE2_ACCUMULATED_KEY, SCORE2_LAST_KEY, _newScore);   
    }

    public int GetScore1(bool _accumulated = true) {
        string scoreKey = _accumulated ? SCORE1_ACCUMULATED_KEY : SCORE1_LAST_KEY;
        return GetScore(scoreKey, _accumulated);
    }

    public int GetScore2(bool _accumulated = true) {
        string scoreKey = _accumulated ? SCORE2_ACCUMULATED_KEY : SCORE2_LAST_KEY;
        return GetScore(scoreKey, _accumulated);
    }

    /// <summary>
    /// A missing key reads as 0. Stored values go through Convert.ToInt32, so a long read back from
    /// JSON still works.
    /// </summary>
    private int GetScore(string _scoreKey, bool _accumulated) {
        int score = 0;
        if (this.extraData.ContainsKey(_scoreKey)) {
            score = Convert.ToInt32(this.extraData[_scoreKey]);
        }
        return score;
    }

    /* * * * * * * * * * * * * * * * * * * 
     * QUICK MATCH localy cached coordinates 
     */

    public void CacheGpsCoordinates(UnityEngine.Vector2 _gpsCoordinates, DateTime _serverTime) {
        // Both keys are added when missing so the indexed writes below always target existing
        // entries.
        if (!this.extraData.ContainsKey(MultiplayerEventData.CACHED_GPS_KEY)) {
            this.extraData.Add(MultiplayerEventData.CACHED_GPS_KEY, string.Empty);
        }
        if (!this.extraData.ContainsKey(MultiplayerEventData.CACHED_GPS_DATE_KEY)) {
            this.extraData.Add(MultiplayerEventData.CACHED_GPS_DATE_KEY, string.Empty);
        }
        // Written as "x,y" with the invariant culture, matching the invariant parse in
        // GetGpsCoordinatesFromString.
        string gpsCoordinatesData = string.Format(CultureInfo.InvariantCulture, "{0},{1}"
            ,_gpsCoordinates.x
            ,_gpsCoordinates.y);
        this.extraData[MultiplayerEventData.CACHED_GPS_KEY] = gpsCoordinatesData;
        // Written with ToString in the current culture and read back with TryParse in the current
        // culture, so both must run under the same culture for the date to parse.
        this.extraData[MultiplayerEventData.CACHED_GPS_DATE_KEY] = _serverTime.ToString();
    }

    /// <summary>
    /// Returns true only when both the coordinates key and the date key exist and the date parses.
    /// The out values are still filled from whatever was readable.
    /// </summary>
    public bool GetCachedGpsCoordinates(out UnityEngine.Vector2 _coordinates, out DateTime _cachedDate) {
        _coordinates = UnityEngine.Vector2.zero;
        _cachedDate = DateTime.MinValue;
        bool serializableData = false;

        if (this.extraData.ContainsKey(MultiplayerEventData.CACHED_GPS_KEY)) {
            string coordinatestRaw = Convert.ToString(this.extraData[MultiplayerEventData.CACHED_GPS_KEY]);
            _coordinates = GetGpsCoordinatesFromString(coordinatestRaw);
            serializableData = true;
        }

        if (this.extraData.ContainsKey(MultiplayerEventData.CACHED_GPS_DATE_KEY)) {
            string dateString = Convert.ToString(this.extraData[MultiplayerEventData.CACHED_GPS_DATE_KEY]);
            bool success = DateTime.TryParse(dateString, out _cachedDate);
            if (success == false) {
                _cachedDate = DateTime.MinValue;
                serializableData = false;
            }
            else {
                serializableData = serializableData && success;
            }
        }else {
            serializableData = false;
        }
        return serializableData;
    }

    public UnityEngine.Vector2 GetGpsCoordinatesFromString(string _coordinates) {
        // One value fills only x, and any parts beyond the second are ignored. float.Parse throws
        // on text that is not a number.
        string[] dataSplitted = _coordinates.Split(new char[]{','});
        float x = 0;
        float y = 0;
        if (dataSplitted.Length > 0) {
            x = float.Parse(dataSplitted[0], CultureInfo.InvariantCulture);
        }
        if (dataSplitted.Length > 1) {
            y = float.Parse(dataSplitted[1], CultureInfo.InvariantCulture);
        }
        return new UnityEngine.Vector2(x,y);
    }

    /// <summary>
    /// Adds _quantityToAdd to the running total and stores it alone as the last score. For example,
    /// a total of 150 followed by 50 gives a total of 200 and a last score of 50.
    /// </summary>
    private void RegisterScore(string _scoreAccumulatedKey, string _scoreLastKey, int _quantityToAdd) {
        if (!this.extraData.ContainsKey(_scoreAccumulatedKey)) {
            this.extraData.Add(_scoreAccumulatedKey, 0);
        }

        if (!this.extraData.ContainsKey(_scoreLastKey)) {
            this.extraData.Add(_scoreLastKey, 0);
        }

        int scoreAccumulated = Convert.ToInt32(this.extraData[_scoreAccumulatedKey]);
        this.extraData[_scoreAccumulatedKey] = scoreAccumulated + _quantityToAdd;

        this.extraData[_scoreLastKey] = _quantityToAdd;
    }

    /// <summary>
    /// One fighter's spot in the event layout. fighterYRotation is the remapped angle computed in
    /// NewFromMatchSnapshot.
    /// </summary>
    public class FighterEventConfig {
        public string fighterId;
        public UnityEngine.Vector3 fighterPosition;
        public float fighterYRotation;
    }
}
