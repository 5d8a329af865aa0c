/*
 * Manages consumable items: it publishes itself as a static instance on Awake and indexes the
 * inspector-assigned prefabs by their info path. Prefab lookups try that index first and fall back
 * to the base manager's Resources load. Typed lookups, price queries and async creation all go
 * through that same lookup. Rarity colours and sounds come from inspector arrays indexed by the
 * rarity's integer value.
 */
using System.Collections.Generic;
using UnityEngine;

public class GFFConsumableItemManager : ItemManager<ConsumableItem, ConsumableItemData, ConsumableItemPrefab, ConsumableItemDefinition>
{
    #region Singleton
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
    /// it is destroyed.
    /// </summary>
    public static GFFConsumableItemManager Instance { get; private set; }
    #endregion

    #region Public
    public ConsumableItemPrefab [] consumableList;
    public string[] defaultConsumablePaths;
    public Color [] colorsByRarity;
    public AudioClip [] soundsByRarity;
    public static List<GenericItemData> volatileItems = new List<GenericItemData>();
    #endregion

    #region Private
    private Dictionary<string, ConsumableItemPrefab> directAccesItemList = new Dictionary<string, ConsumableItemPrefab>();
    #endregion

    #region Main
    private void Awake()
    {
        Instance = this;
        for(int i=0;i< consumableList.Length;i++)
        {
            // Dictionary.Add throws on a repeated key, so each prefab in consumableList needs a
            // distinct infoPrefabPath.
            directAccesItemList.Add(consumableList[i].infoPrefabPath, consumableList[i]);
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }
    #endregion

    #region External Functions
    public override ConsumableItemPrefab GetItemPrefabObjectData(string _itemPath)
    {
        ConsumableItemPrefab toReturn = null;
        bool success = directAccesItemList.TryGetValue(_itemPath, out toReturn);
        if (!success)
        {
            // Prefabs found in the index are returned as they are, without the base class copying
            // definition data onto them.
            toReturn = base.GetItemPrefabObjectData(_itemPath);
        }
        return toReturn;
    }

    public T GetConsumablePrefab<T>(string _itemPath) where T: ConsumableItemPrefab
    {
        return (T)GetItemPrefabObjectData(_itemPath);
    }

    public override void LoadCSVs()
    {
    }

    public SmartCoroutine CreateItemAsync(ConsumableItemData _item, System.Action<ConsumableItem> _callback, bool _start = true,string _model= "")
    {
        System.Collections.IEnumerator routine = base.CreateItemAsync(_item, _callback,_model);
        return new SmartCoroutine(routine, _start);
    }
    
    public Color GetColorForRarity(Rarity _rarity)
    {
        Color toReturn = Color.white;
        // NONE maps to index 0, and any value past the end clamps to the last entry; for example,
        // rarity value 7 with four colours gives index 3.
        int indexColor = (_rarity == Rarity.NONE) ? 0 : ((int)_rarity);
        if (indexColor >= colorsByRarity.Length)
        {
            indexColor = colorsByRarity.Length - 1;
        }
        toReturn = colorsByRarity[indexColor];

        return toReturn;
    }

    public AudioClip GetSoundForRarity(Rarity _rarity)
    {
        AudioClip toReturn = null;
        int indexSound = (_rarity == Rarity.NONE) ? 0 : ((int)_rarity);
        if (indexSound >= soundsByRarity.Length)
        {
            indexSound = soundsByRarity.Length - 1;
        }
        toReturn = soundsByRarity[indexSound];

        return toReturn;
    }

    public int GetCosumablePrice(ConsumableItemData itemData)
    {
        ConsumableItemPrefab prefab = GetConsumablePrefab<ConsumableItemPrefab>(itemData.objPath);
        return (prefab == null) ? 0 : prefab.GetConsumableItemDefinition().sellPrice;
    }
    #endregion
}
