/*
 * Generic base for item managers that load prefab assets from Resources, optionally overlay
 * definitions keyed by item path, and spawn items as scene objects. Creation resolves the prefab
 * for an item's path and picks a model path, where a non-empty override wins over the
 * definition's. It then loads that model and, through AttachItem, adds a T component initialised
 * with the item data. The async variant loads through ResourceRequest and reports the item, or
 * null, to a callback. It builds a sprite object for 2D definitions instead of instantiating a
 * model. Subclasses supply LoadCSVs, and itemDefinitions stays null until something fills it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ItemManager<T,E,F,G> : MonoBehaviour where T : CodeItem<E,F> where E: GenericItemData,new() where F: GenericItemPrefab where G: GenericItemDefinition
{
    #region Public
    public List<CSVDictionary> csvs;
    //itemPath, itemDefinition
    public Dictionary<string, G> itemDefinitions = null;
    #endregion

    #region Main
    public abstract void LoadCSVs();
    private void Start()
    {

    }
    #endregion

    #region External Functions
    public virtual F GetItemPrefabObjectData(string _itemPath)
    {
        F prefabItem = Resources.Load<F>(_itemPath);
        if (prefabItem == null)
        {   
            return null;
        }
        else
        {
            // Prefabs flagged overrideCSV keep their own data; otherwise a matching definition is
            // copied onto the loaded asset itself.
            if (!prefabItem.overrideCSV)
            {
                if (itemDefinitions != null)
                {
                    if (itemDefinitions.ContainsKey(_itemPath))
                    {
                        prefabItem.CopyInfo(itemDefinitions[_itemPath]);
                    }
                }
            }
        }
        return prefabItem;
    }

    public F GetItemPrefabObjectData(F _itemPrefab)
    {
        if (!_itemPrefab.overrideCSV)
        {
            if (itemDefinitions != null)
            {
                if (itemDefinitions.ContainsKey(_itemPrefab.infoPrefabPath))
                {
                    _itemPrefab.CopyInfo(itemDefinitions[_itemPrefab.infoPrefabPath]);
                }
            }
        }
        return _itemPrefab;
    }

    public virtual T AttachItem(GameObject _obj, E _itemData)
    {
        if (_obj == null)
        {
            return null;
        }
        T result = _obj.AddComponent<T>();
        result.Initialize(_itemData);
        return result;
    }

    public virtual T CreateItem(E _itemData, string _model = "")
    {
        F itemData = GetItemPrefabObjectData(_itemData.objPath);
        // A non-empty _model replaces the definition's model path for this one item.
        string modelPath = !string.IsNullOrEmpty(_model) ? _model : itemData.GetItemDefinition().model.path;
        GameObject clone = Instantiate(Resources.Load<GameObject>(modelPath));
        return AttachItem(clone, _itemData);
    }

    public virtual System.Collections.IEnumerator CreateItemAsync(E _itemData, Action<T> _callback,string _model)
    {
        F scriptable = GetItemPrefabObjectData(_itemData.objPath);
        if (scriptable == null)
        {   //send null because loading scriptable failed :c
            // The callback runs once on each path through this routine, with null when the prefab
            // or asset fails to load.
            _callback(null);
            yield break;
        }

        T item = null;
        GenericItemDefinition definition = scriptable.GetItemDefinition();
        string modelPath = definition.model.path;
        if (!String.IsNullOrEmpty(_model))
        {
            modelPath = _model;
        }
        if (definition.is2D)
        {
            ResourceRequest request = Resources.LoadAsync(modelPath);
            yield return request;
            Texture2D tex = request.asset as Texture2D;
            if (tex == null)
            {
                _callback(null);
                yield break;
            }
            GameObject itemInstance = new GameObject();
            itemInstance.name = request.asset.name;
            SpriteRenderer spriteRenderer = itemInstance.AddComponent<SpriteRenderer>();
            // The sprite covers the whole texture, with its pivot at the centre (0.5, 0.5).
            spriteRenderer.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), Vector2.one * 0.5f);
            item = AttachItem(itemInstance, _itemData);
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(modelPath);
            yield return request;
            // On a missing asset item stays null for the callback.
            if (request != null)
            {
                if (request.asset != null)
                {
                    GameObject itemInstance = Instantiate(request.asset) as GameObject;
                    item = AttachItem(itemInstance, _itemData);
                }
            }
        }

        _callback(item);
    }
    #endregion
}
