/*
 * Holds a carnival event's configuration: theme, chest contents and costs, spin cost, weapon paths
 * and Resources prefab paths. Unity serializes the fields, and Newtonsoft.Json also reads the
 * private ones through JsonProperty. Configure runs two passes. ConfigureChest validates chest
 * prefabs, contents, open costs, purchase resources and spin cost. ConfigureAssets loads the spin
 * configurator into SpinConfiguratorSO and checks that the city prefab loads. Each check appends
 * its own message to one shared error string, and every check runs even after a failure, so the
 * caller gets all problems at once together with a combined result.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SerializableCarnival : CollectionEntry
{
    public enum Theme 
    {
        None,
        Halloween,
        Christmas,
        ValentinsDay,
        HolyWeek,
        Weekend,
        Summer
    }

    private const string GENERIC_CARNIVAL_LOOT_TABLES_PATH = "Season Events/GenericLootTables";

    private const string EQUIPABLE_ITEM_TABLE_GENERAL_NAME = "EquipableItemTableGeneral";
    private const string EQUIPABLE_ONLY_ITEMS_TABLE = "EquipableOnlyItemsTable";
    private const string EQUIPABLE_TABLE = "EquipableTable";
    private const string MERCHANT_TABLE = "MerchantTable";

    /// <summary>
    /// Inspector-only notes that JsonIgnore keeps out of the JSON form.
    /// </summary>
    [JsonIgnore] [TextArea] [SerializeField] string m_developerNotes;

    /// <summary>
    /// Key for the window items name, returned as is by GetWindowItemsName.
    /// </summary>
    [JsonProperty] [SerializeField] string m_windowItemsNameKey;
    [JsonProperty] [SerializeField] Theme m_theme;

#region Chests

    [Header("Chests")]
    [JsonProperty] [SerializeField] ChestReward.ChestRewardInfo m_smallChestContent;
    [JsonProperty] [SerializeField] GFFResourcesCollection[] m_smallChestOpenCost;
    [JsonProperty] [SerializeField] GFFResourcesCollection[] m_smallChestResourcesToBuy;
    [JsonProperty] [SerializeField] ChestReward.ChestRewardInfo m_specialChestContent;
    [JsonProperty] [SerializeField] GFFResourcesCollection[] m_specialChestOpenCost;
    [JsonProperty] [SerializeField] GFFResourcesCollection[] m_specialChestResourcesToBuy;

    [JsonProperty] [SerializeField] GFFResourcesCollection m_carnivalSpinCost;

#endregion

#region Special Weapons

    [Header("Special Weapons")]
    [JsonProperty] [SerializeField] string[] m_themeWeaponsPaths;

#endregion

#region Paths

    [Header("Roulette Paths")]
    [JsonProperty] [SerializeField] string m_themeCityPrefabPath;
    [JsonProperty] [SerializeField] string m_smallChestPrefabPath;
    [JsonProperty] [SerializeField] string m_specialChestPrefabPath;
    [JsonProperty] [SerializeField] string m_spinConfiguratorPath;
#endregion

    /// <summary>
    /// Set by ConfigureAssets. It stays null when the spin configurator path fails to load.
    /// </summary>
    [JsonIgnore] public SpinConfigurator SpinConfiguratorSO { get; private set; }
    [JsonIgnore] public bool IsConfigure { get; private set; }

    #region Config

    /// <summary>
    /// Both results are computed before they are combined, so asset loading runs even when the
    /// chest checks fail. Error starts empty and collects messages from both passes.
    /// </summary>
    public bool Configure(string tag, out string error)
    {
        error = string.Empty;

        var chestSuccess = ConfigureChest(ref error);
        var assetsSuccess = ConfigureAssets(ref error);
        bool success = chestSuccess && assetsSuccess;

        return success;
    }

    public string GetSmallChestPath()
    {
        return m_smallChestPrefabPath;
    }

    public ChestReward.ChestRewardInfo GetSmallChestContent()
    {
        return m_smallChestContent;
    }

    public GFFResourcesCollection[] GetSmallChestOpenCost()
    {
        return m_smallChestOpenCost;
    }

    public GFFResourcesCollection[] GetSmallChestResourcesToBuy()
    {
        return m_smallChestResourcesToBuy;
    }

    public string GetSpecialChestPath()
    {
        return m_specialChestPrefabPath;
    }

    public ChestReward.ChestRewardInfo GetSpecialChestContent()
    {
        return m_specialChestContent;
    }

    public GFFResourcesCollection[] GetSpecialChestOpenCost()
    {
        return m_specialChestOpenCost;
    }

    public GFFResourcesCollection[] GetSpecialChestResourcesToBuy()
    {
        return m_specialChestResourcesToBuy;
    }

    public GFFResourcesCollection GetCarnivalSpinCost()
    {
        return m_carnivalSpinCost;
    }

    public string[] GetThemeWeaponsPaths()
    {
        return m_themeWeaponsPaths;
    }

    public string GetWindowItemsName()
    {
        return m_windowItemsNameKey;
    }

    public Theme GetTheme()
    {
        return m_theme;
    }

    /// <summary>
    /// Loads again on every call. Returns null when nothing loadable as a GameObject sits at the
    /// path.
    /// </summary>
    public GameObject GetCityPrefab()
    {
        GameObject _prefab = null;

        _prefab = Resources.Load(m_themeCityPrefabPath) as GameObject;

        return _prefab;
    }
    
    /// <summary>
    /// As a side effect, assigns SpinConfiguratorSO. The city prefab is loaded only to confirm its
    /// path resolves and is not kept.
    /// </summary>
    public bool ConfigureAssets(ref string _error)
    {
        var success = true;
        bool loadSuccess = false;
        SpinConfiguratorSO = LoadOne<SpinConfigurator>(m_spinConfiguratorPath, out loadSuccess);
        if(!loadSuccess) _error += "The Spin Configurator can't load";
        success &= loadSuccess;

        GameObject ciyPrefab = LoadOne<GameObject>(m_themeCityPrefabPath, out loadSuccess);
        if (!loadSuccess) _error += "The City Prefab can't load";
        success &= loadSuccess;

        return success;
    }

    #endregion  Config

    #region Config Chest

    /// <summary>
    /// The &amp;= operator evaluates its right side each time, so every check runs and appends its
    /// message even after an earlier one fails.
    /// </summary>
    public bool ConfigureChest(ref string error)
    {
        var success = true;

        success &= ConfigureChestPrefabs(ref error);
        success &= CheckChestContent(ref error);
        success &= CheckChestCost(ref error);
        success &= CheckChestResourcesToBuy(ref error);
        success &= CheckSpinCost(ref error);

        return success;
    }

    /// <summary>
    /// Both prefab paths are tried even if the first fails, and each failure adds its own message.
    /// The variable is reused for the special chest.
    /// </summary>
    public bool ConfigureChestPrefabs(ref string _error)
    {
        bool success = true;
        GameObject smallPrefab = Resources.Load(GetSmallChestPath()) as GameObject;
        if (smallPrefab == null)
        {
            success = false;
            _error += " The small chest prefab can't load ";
        }

        smallPrefab = null;
        smallPrefab = Resources.Load(GetSpecialChestPath()) as GameObject;
        if (smallPrefab == null)
        {
            success = false;
            _error += " The special chest prefab can't load ";
        }

        return success;
    }

    /// <summary>
    /// Both contents are validated, so a bad small chest does not hide a bad special chest.
    /// </summary>
    public bool CheckChestContent(ref string error)
    {
        bool success = true;
        bool specialSuccess = true;

        success = this.m_smallChestContent.AreValid();

        if (!success) error += " The small chest content is wrong ";
        specialSuccess = this.m_specialChestContent.AreValid();
        if (!specialSuccess) error += " The special chest content is wrong ";
        return success && specialSuccess;
    }

    /// <summary>
    /// An empty cost array fails, and so does any entry with quantity zero or below. Example:
    /// quantities [5, 0] fail, [5, 3] pass and [] fails. The small and special arrays are judged
    /// separately, and each one reports its own message.
    /// </summary>
    public bool CheckChestCost(ref string error)
    {
        bool success = true;
        bool specialSuccess = true;

        success = this.m_smallChestOpenCost.Length > 0;
        for (int i = 0; i < this.m_smallChestOpenCost.Length; i++)
        {
            if (m_smallChestOpenCost[i].quantity <= 0)
            {
                success = false;
                break;
            }
        }

        specialSuccess = this.m_specialChestOpenCost.Length > 0;
        for (int i = 0; i < this.m_specialChestOpenCost.Length; i++)
        {
            if (m_specialChestOpenCost[i].quantity <= 0)
            {
                specialSuccess = false;
                break;
            }
        }


        if (!success) error += " The small chest Cost to Open are wrong ";
        if (!specialSuccess) error += " The special chest Cost to Open are wrong ";
        return success && specialSuccess;
    }

    /// <summary>
    /// Same rule as the open costs, applied to the resources needed to buy each chest.
    /// </summary>
    public bool CheckChestResourcesToBuy(ref string error)
    {
        bool success = true;
        bool specialSuccess = true;

        success = this.m_smallChestResourcesToBuy.Length > 0;
        for (int i = 0; i < this.m_smallChestResourcesToBuy.Length; i++)
        {
            if (m_smallChestResourcesToBuy[i].quantity <= 0)
            {
                success = false;
                break;
            }
        }

        specialSuccess = this.m_specialChestResourcesToBuy.Length > 0;
        for (int i = 0; i < this.m_specialChestResourcesToBuy.Length; i++)
        {
            if (m_specialChestResourcesToBuy[i].quantity <= 0)
            {
                specialSuccess = false;
                break;
            }
        }

        if (!success) error += " The small chest Resources to buy are wrong ";
        if (!specialSuccess) error += " The special chest Resources to buy are wrong ";
        return success && specialSuccess;
    }

    /// <summary>
    /// A single spin cost passes only when its quantity is above zero.
    /// </summary>
    public bool CheckSpinCost(ref string error)
    {
        var success = true;
        success = m_carnivalSpinCost.quantity > 0;
        if (!success) error += " The Spin Costs are wrong ";
        return success;
    }

    #endregion

    #region Utils

    /// <summary>
    /// Returns the loaded asset, or null when Resources finds nothing of type T at the path. The
    /// out flag mirrors that result.
    /// </summary>
    T LoadOne<T>(string _path, out bool success) where T : UnityEngine.Object
    {
        success = true;
        var loadedAsset = Resources.Load<T>(_path);
        if (loadedAsset == null)
        {
            success = false;
        }
        return loadedAsset;
    }

    #endregion
}
