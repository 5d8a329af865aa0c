/*
 * Base for item prefab assets that carry a lookup path and accept copied definition data.
 */
using UnityEngine;

public abstract class GenericItemPrefab : AbstractLootItem
{
    public string infoPrefabPath;
    public bool overrideCSV;
    public abstract GenericItemDefinition GetItemDefinition();
    public abstract void CopyInfo(GenericItemDefinition _info);
}
