using System;
using UnityEngine;

public class SkinConfigsPackSO : ScriptableObject
{
    public FighterTypeAndAvailableSkins[] skinsForVisualFighters;

    /// <summary>
    /// Pick a random skin for a fighter unit type (card id).
    /// If there are no skins available for a fighter, will return NULL.
    /// </summary>
    public SkinConfigScriptableObject PickRandomSkinConfigForFighter(string _visualPrefabId)
    {
        SkinConfigScriptableObject[] availableSkins = null;
        
        // Uses the first entry whose id matches; later duplicates are ignored.
        for (int i = 0; i < skinsForVisualFighters.Length; i++)
        {
            FighterTypeAndAvailableSkins fighterSkinsData = skinsForVisualFighters[i];
            if (fighterSkinsData.visualPrefabId == _visualPrefabId)
            {
                availableSkins = fighterSkinsData.availableSkins;
                break;
            }
        }

        // Returns null for an unknown id or an empty skin list, so callers must handle it.
        if (availableSkins == null || availableSkins.Length == 0)
            return null;

        SkinConfigScriptableObject skinConfigToApply = null;

        // The int overload of Range excludes the max, so the index stays within 0..Length-1.
        skinConfigToApply = 
            availableSkins[UnityEngine.Random.Range(0, availableSkins.Length)];

        return skinConfigToApply;
    }

    [Serializable]
    public class FighterTypeAndAvailableSkins
    {
        public string visualPrefabId;
        public SkinConfigScriptableObject[] availableSkins;
    }
}
