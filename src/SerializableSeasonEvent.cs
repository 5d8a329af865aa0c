/*
 * Season event definition loaded as a collection entry: date strings, localization keys, reward
 * and chest settings, and Resources paths for themed assets. After deserialization, ConfigureDates
 * turns the date strings into the DateTime properties read by the time checks, the day index and
 * the reset timer. ConfigureAssets loads skins, combats, the start table and the spin configurator
 * into properties used by the random-skin and other accessors. ConfigureChest and
 * ConfigureThemePrefabs only check that the chest and theme prefab paths load, appending messages
 * to a caller-owned error string. Derived properties are JsonIgnore, so these calls rebuild them
 * rather than JSON carrying them.
 */
using UnityEngine;
using Reborn;
using System.IO;
using System;
using System.Globalization;
using Newtonsoft.Json;

[System.Serializable]
public class SerializableSeasonEvent : CollectionEntry {

    public enum CustomPrefabType
    {
        None,
        CityPrefab,
        CityButtonPrefab,
        WorldMapPrefab,
        CombatPrefab,
        SpinConfiguratorSO
    }

    public enum Theme
    {
        None,
        Halloween,
        Christmas,
        ValentinsDay,
        HolyWeek
    }


    /// <summary>
    /// Shown as a multi-line field in the inspector and excluded from JSON.
    /// </summary>
    [JsonIgnore]
    [TextArea]
	public string developerNotes;

    [Header("Basic configuration")]
    public string previewDateString;
    public string startDateString;
    public string endDateString;    
    /// <summary>
    /// Overwritten by ConfigureDates with the parsed preview date converted by ToUnixTime.
    /// </summary>
    public long previewDate;
    /// <summary>
    /// Overwritten by ConfigureDates with the end date plus 15 days, converted by ToUnixTime.
    /// </summary>
    public long expiredDate;
    public string titleKey;
    public string descriptionKey;
    public string singlePlayerEventWindowItemsNameKey;
    public int fixedSeed;
    public string imgUrl;
    public string itemsIconWindowPath;
    public string shielIconWindowPath;

    //Theme info
    [Header("Season Event Info")]
    public Theme theme;
    public string scenario;    
    public GFFResourcesCollection[] extraFixedRewardsAllMatches;
    public GFFResourcesCollection[] extraFixedRewardsSeasonEventMatches;
    public int dailyCombats;

    [Header("Chest")]
    public ChestReward.ChestRewardInfo smallChestContent;
    public GFFResourcesCollection[] smallChestOpenCost;
    public GFFResourcesCollection[] smallChestResourcesToBuy;

    public ChestReward.ChestRewardInfo specialChestContent;
    public GFFResourcesCollection[] specialChestOpenCost;
    public GFFResourcesCollection[] specialChestResourcesToBuy;

    //Special weapons
    [Header("Special Weapons")]
    public string[] themeWeaponsPaths;

    //Enemies info
    [Header("Enemies Info")]
    public string[] fighterNames;

    [Header("Season Event Paths")]
    public string seasonCombatCollectionPath;
    public string fighterSkinsPath;
    public string fighterPresetsPath;
    public string themeCityPrefabPath;
    public string themeCityButtonPrefabPath;
    public string themeCombatPrefabPath;
    public string themeWorldMapPrefabPath;
    public string startTablePath;
    public string smallChestPrefabPath;
    public string specialChestPrefabPath;
    public string spinConfiguratorPath;
    /// <summary>
    /// Length in hours of one daily-combat period, used by GetCurrentDayIndex and
    /// GetCurrentTimeLeftToResetDailyCombats.
    /// </summary>
    public int hoursToResetDaylyCombats = 24;


    /// <summary>
    /// These stay at default(DateTime), that is DateTime.MinValue, until ConfigureDates parses the
    /// strings; with that value every time check below returns true.
    /// </summary>
    [JsonIgnore]
    public DateTime PreviewDateTime { get; private set; }
    [JsonIgnore]
    public DateTime StartDateTime { get; private set; }
    [JsonIgnore]
    public DateTime EndDateTime { get; private set; }
    [JsonIgnore]
    public DateTime ExpireDateTime { get; private set; }



    /// <summary>
    /// Filled only by ConfigureAssets; null before it runs.
    /// </summary>
    [JsonIgnore]
    public SkinConfigScriptableObject[] FighterSkinColorsOverride { get; private set; }
    [JsonIgnore]
    public SeasonCombatCollection SeasonCombats { get; private set; }
    [JsonIgnore]
    public GameObject StartTable { get; private set; }
    [JsonIgnore]
    public SpinConfigurator SpinConfiguratorSO { get; private set; }







    public string GetId() {
		return this.id;
	}

    public System.DateTime GetStartDateTime() {
        return this.StartDateTime;
    }

    /// <summary>
    /// Each check includes its boundary: at exactly the stored time it already returns true.
    /// </summary>
    public bool CanBePreviewed() {
        return (TimeManager.Instance.GetServerTime() >= PreviewDateTime);
    }

    public bool HasStarted() {
		return (TimeManager.Instance.GetServerTime() >= StartDateTime);
	}

	public bool HasFinished() {
        return TimeManager.Instance.GetServerTime() >= EndDateTime;
	}

	public bool HasExpired() {
        return TimeManager.Instance.GetServerTime() >= ExpireDateTime;
	}

    /// <summary>
    /// Only the four theme prefab kinds load. None and SpinConfiguratorSO fall to default and
    /// return null, as does a path Resources cannot find or an asset that is not a GameObject.
    /// </summary>
    public GameObject LoadSeasonCustomPrefab(CustomPrefabType _prefabType) {
        GameObject prefab = null;
        switch (_prefabType) {
            case CustomPrefabType.CityPrefab:
                prefab = Resources.Load(themeCityPrefabPath) as GameObject;
                break;
            case CustomPrefabType.CityButtonPrefab:
                prefab = Resources.Load(themeCityButtonPrefabPath) as GameObject;
                break;
            case CustomPrefabType.CombatPrefab:
                prefab = Resources.Load(themeCombatPrefabPath) as GameObject;
                break;
            case CustomPrefabType.WorldMapPrefab:
                prefab = Resources.Load(themeWorldMapPrefabPath) as GameObject;
                break;
            default:
                break;
        }
        return prefab;
    }

    public Theme GetTheme()
    {
        return theme;
    }


    /// <summary>
    /// Returns -1 before the start and from the end onward; otherwise the number of whole periods
    /// since the start. Example with 24 hours: 49.5 hours after start gives 2.06, floored to day 2;
    /// with 12 hours it is day 4.
    /// </summary>
    public int GetCurrentDayIndex() {

        int dayIndex = -1;

        if (HasStarted() && !HasFinished()) {

            var diference = TimeManager.Instance.GetServerTime() - StartDateTime;
            float AuxDays = ((float)diference.TotalHours) / hoursToResetDaylyCombats;
            dayIndex = Mathf.FloorToInt(AuxDays);

        }
        return dayIndex;
    }

    /// <summary>
    /// Whole periods of hoursToResetDaylyCombats hours are counted and subtracted.
    /// Example with 24: 2 days 5 hours to the end leaves 5 hours =
    /// 18000 seconds. After the end the difference is negative and so is the result.
    /// </summary>
    public double GetCurrentTimeLeftToResetDailyCombats() {

        var diference = EndDateTime - TimeManager.Instance.GetServerTime();
        // The int cast truncates toward zero, so after the end the leftover stays negative: 30
        // hours past the end with 24 gives days = -1, and -30 h + 24 h = -6 h, returned as -21600
        // seconds.
        int days = ((int)(diference.TotalHours / hoursToResetDaylyCombats));

        double totalSecondsLeft = diference.TotalSeconds;
        totalSecondsLeft -= (double)(days * (3600 * hoursToResetDaylyCombats));

        return totalSecondsLeft;    
    }

    /// <summary>
    /// Returns null when ConfigureAssets has not run or found no skins; otherwise each loaded skin
    /// is equally likely, since the int Range excludes its upper bound.
    /// </summary>
    public SkinConfigScriptableObject GetRandomSkinConfig() {
        SkinConfigScriptableObject skin = null;

        if (FighterSkinColorsOverride != null && FighterSkinColorsOverride.Length > 0) {
            skin = FighterSkinColorsOverride[UnityEngine.Random.Range(0, FighterSkinColorsOverride.Length)];
        }

        return skin;
    }

    /// <summary>
    /// Same rule for names: null when the array is null or empty.
    /// </summary>
    public string GetRandomFighterName() {
        string fighterName = null;

        if (fighterNames != null && fighterNames.Length > 0) {
            fighterName = fighterNames[UnityEngine.Random.Range(0, fighterNames.Length)];
        }

        return fighterName;
    }

    public string GetSmallChestPath()
    {
        return smallChestPrefabPath;
    }

    public ChestReward.ChestRewardInfo GetSmallChestContent()
    {
        return smallChestContent;
    }

    public GFFResourcesCollection[] GetSmallChestOpenCost()
    {
        return smallChestOpenCost;
    }

    public GFFResourcesCollection[] GetSmallChestResourcesToBuy()
    {
        return smallChestResourcesToBuy;
    }

    public string GetSpecialChestPath()
    {
        return specialChestPrefabPath;
    }

    public ChestReward.ChestRewardInfo GetSpecialChestContent()
    {
        return specialChestContent;
    }

    public GFFResourcesCollection[] GetSpecialChestOpenCost()
    {
        return specialChestOpenCost;
    }

    public GFFResourcesCollection[] GetSpecialChestResourcesToBuy()
    {
        return specialChestResourcesToBuy;
    }

    public string[] GetThemeWeaponsPaths()
    {
        return themeWeaponsPaths;
    }

    public GFFResourcesCollection[] GetFixedRewardForAllTheCombats()
    {
        return extraFixedRewardsAllMatches;
    }

    public GFFResourcesCollection[] GetFixedRewardForSeasonEventCombats()
    {
        return extraFixedRewardsSeasonEventMatches;
    }


    /// <summary>
    /// Each date is parsed independently, so one bad string still lets the others be set; the
    /// result is true only when all three parse. Parsing uses the invariant culture's format rules.
    /// </summary>
    public bool ConfigureDates() {
        DateTime previewDateAux        = DateTime.MinValue;
        DateTime startDateAux           = DateTime.MinValue;
        DateTime endDateAux         = DateTime.MinValue;

        bool parsedPreviewDate = DateTime.TryParse(previewDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out previewDateAux);
        bool parsedStartDate        = DateTime.TryParse(startDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out startDateAux);
        bool parsedEndDate          = DateTime.TryParse(endDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out endDateAux);
        // A failed parse keeps the property's previous value, which is MinValue unless an earlier
        // call succeeded.
        if (!parsedPreviewDate) {
            Debug.LogError(GetType().Name + ".ConfigureDates: Preview date can't be parsed: " + previewDateString);
        } else {
            PreviewDateTime = previewDateAux;
            previewDate = previewDateAux.ToUnixTime();
        }

        if (!parsedStartDate) {
            Debug.LogError(GetType().Name + ".ConfigureDates: Start date can't be parsed: " + startDateString);
        } else {
            StartDateTime        = startDateAux;
        }
        if (!parsedEndDate) {
            Debug.LogError(GetType().Name + ".ConfigureDates: End date can't be parsed: " + endDateString);
        } else {
            EndDateTime            = endDateAux;
            // Expiry is fixed at 15 days after the end date; the same offset feeds expiredDate.
            ExpireDateTime      = endDateAux.AddDays(15);
            expiredDate = endDateAux.AddDays(15).ToUnixTime();
        }

        return parsedPreviewDate && parsedStartDate && parsedEndDate;
    }

    /// <summary>
    /// Every load is attempted even after one fails, because success is combined with &amp;= rather
    /// than returning early. Failed loads leave their property null or, for skins, possibly an
    /// empty array.
    /// </summary>
    public bool ConfigureAssets() {
        bool success = true;
        bool loadSuccess = false;

        FighterSkinColorsOverride = LoadAll<SkinConfigScriptableObject>(fighterSkinsPath, out loadSuccess);
        success &= loadSuccess;

        SeasonCombats = LoadOne<SeasonCombatCollection>(seasonCombatCollectionPath, out loadSuccess);
        success &= loadSuccess;

        StartTable = LoadOne<GameObject>(startTablePath, out loadSuccess);
        success &= loadSuccess;

        SpinConfiguratorSO = LoadOne<SpinConfigurator>(spinConfiguratorPath, out loadSuccess);
        success &= loadSuccess;

        

        if (!success) {
            Debug.LogError(string.Format(
                "{0}.ConfigureAssets: FAILED loading assets for: {1}\n" +
                "fighterSkinsPath: {2}\n" +
                "seasonCombatCollectionPath: {3}\n" +
                "startTablePath: {4}\n",
                GetType().Name,
                ToString(),
                fighterSkinsPath,
                seasonCombatCollectionPath,
                startTablePath
            ));
        }

        return success;
    }

    /// <summary>
    /// The loaded prefabs are not kept; only their presence is checked. Messages are appended, so
    /// the caller owns the initial value of _error and can collect results from several configure
    /// calls.
    /// </summary>
    public bool ConfigureChest(ref string _error) {
        bool success = true;
        GameObject smallChestPrefab = Resources.Load(GetSmallChestPath()) as GameObject;
        if(smallChestPrefab == null)
        {
            success = false;
            _error += " The small chest prefab can't load ";
        }
        smallChestPrefab = null;
        smallChestPrefab = Resources.Load(GetSpecialChestPath()) as GameObject;
        if(smallChestPrefab == null)
        {
            success = false;
            _error += " The special chest prefab can't load ";
        }
        return success;
    }

    /// <summary>
    /// Cargamos los prefabs de decoración de ciudad, mapa y combate
    /// </summary>
    public bool ConfigureThemePrefabs(ref string _error) {
        bool success = true;
        GameObject prefab;

        prefab = LoadSeasonCustomPrefab(CustomPrefabType.CityButtonPrefab);
        if (prefab == null) {
            success = false;
            _error += " The City Button Prefab can't load ";
            Debug.LogError(GetType().Name + ".ConfigureThemePrefabs: City Button Prefab Not Found.");
        }

        prefab = null;
        prefab = LoadSeasonCustomPrefab(CustomPrefabType.CityPrefab);
        if(prefab == null)
        {
            success = false;
            _error += " The City Prefab can't load ";
            Debug.LogError(GetType().Name + ".ConfigureThemePrefabs: City Prefab Not Found.");
        }

        prefab = null;
        prefab = LoadSeasonCustomPrefab(CustomPrefabType.CombatPrefab);
        if (prefab == null)
        {
            success = false;
            _error += " The Combat Decoration Prefab can't load ";
            Debug.LogError(GetType().Name + ".ConfigureThemePrefabs: Combat Decoration Prefab Not Found.");
        }

        prefab = null;
        prefab = LoadSeasonCustomPrefab(CustomPrefabType.WorldMapPrefab);
        if (prefab == null)
        {
            success = false;
            _error += " The World Map Building Prefab can't load ";
            Debug.LogError(GetType().Name + ".ConfigureThemePrefabs: World Map Building Prefab Not Found.");
        }

        return success;
    }

    //Utils
    public long ToEpoch ( DateTime dateTime) {
        return (long)(dateTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
    }

    /// <summary>
    /// Used in the ConfigureAssets failure log to identify which event failed.
    /// </summary>
    public override string ToString() {
        return string.Format("[SerializableSeasonEvent: PreviewDateTime={0}, StartDateTime={1}, EndDateTime={2}, ExpireDateTime={3}] Title: {4} Id: {5}", PreviewDateTime, StartDateTime, EndDateTime, ExpireDateTime, titleKey, id);
    }

    /// <summary>
    /// Success is false when Resources finds nothing at the path; the possibly empty result is
    /// still returned, and only a warning is logged.
    /// </summary>
    private T[] LoadAll<T>(string _path, out bool success) where T : UnityEngine.Object {
        success = true;
        T[] list = Resources.LoadAll<T>(_path);

        if((list == null) || (list.Length == 0)) {
            Debug.LogWarning(GetType().Name + ".LoadAll: important warning, FIND ERROR!!!: Missing Files from " + _path);
            success = false;
        }

        return list;
    }

    /// <summary>
    /// Success is false when nothing of type T loads from the path; a warning is logged and null is
    /// returned.
    /// </summary>
    private T LoadOne<T>(string _path, out bool success) where T : UnityEngine.Object {
        success = true;
        T list = Resources.Load<T>(_path);

        if (list == null) {
            Debug.LogWarning(GetType().Name + ".LoadOne: important warning, FIND ERROR!!!: Missing File from " + _path);
            success = false;
        }

        return list;
    }

    //==============================================================================
}
