/*
 * Data record for an ornament's level, source prefab name and id.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrnamentData
{
    public int level;
    public string originalPrefab;
    public string id;

    public OrnamentData() { }

    public OrnamentData(int _level, string _originalPrefab)
    {
        level = _level;
        originalPrefab = _originalPrefab;
        // A new GUID appended to the prefab name gives each ornament a distinct id, even when
        // several share a prefab.
        id = string.Format("{0}_{1}", _originalPrefab, System.Guid.NewGuid().ToString());
    }
}
