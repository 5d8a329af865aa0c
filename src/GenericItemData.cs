/*
 * Serializable item record; each constructor assigns a fresh GUID string as its id.
 */
using System;
[Serializable]
public class GenericItemData
{
    public string id;
    public string objPath;

    public GenericItemData()
    {
        id = Guid.NewGuid().ToString();
    }

    public GenericItemData(string _objPath)
    {
        id = Guid.NewGuid().ToString();
        objPath = _objPath;
    }
}
