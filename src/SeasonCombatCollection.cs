#if UNITY_EDITOR

using UnityEditor;

#endif

using DG.Tweening;
using DRAVOLIN;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scriptable object class that holds a combat v different combats (with weights) to generate the season events.
/// </summary>
public class SeasonCombatCollection : ScriptableObject
{
    /// <summary>
    /// Class that represents a combat mode with a weight.
    /// </summary>
    [System.Serializable]
    public class CombatAndWeight
    {
        /// <summary>
        /// Combat mode SO.
        /// </summary>
        public CombatModeSO combatMode = null;
        /// <summary>
        /// Combat weight.
        /// </summary>
        public float weight = 1.0f;
    }

    /// <summary>
    /// Array of available combats with weights.
    /// </summary>
    public CombatAndWeight[] availableCombats;
}
