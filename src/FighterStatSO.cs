/*
 * Defines a stat asset as an array of per-level min/max ranges. A value is read by picking a
 * level, interpolating inside its range by progress, then blending toward the next level's value
 * by a meta-level tweak. SerializableFighterStat wraps an asset with an inspector default that is
 * used when the asset reports -1 or debug is forced.
 */
using System;

using UnityEngine;

public class FighterStatSO : ScriptableObject {

    /// <summary>
    /// One level's range; GetValue clamps progress to 0..1 and interpolates, so progress 0.5 on a
    /// 10 to 20 range gives 15.
    /// </summary>
    [Serializable]
    public class Level
    {
        public float minValue;
        public float maxValue;

        #region Public functions

        public float GetValue(float _progress)
        {
            if (_progress < 0 || _progress > 1)
                _progress = Mathf.Clamp01(_progress);

            return Mathf.Lerp(minValue, maxValue, _progress);
        }

        #endregion
    }

    [Serializable]
    public class SerializableFighterStat
    {
        public FighterStatSO stat;

        public bool forceDebug;

        [Tooltip("Will be ovewritted in some stats")]
        public float defaultValue = 1f;

        /// <summary>
        /// Divides the stat total in the FighterStats power formula unless real power is requested.
        /// </summary>
        public float modiferByClass = 1f;

        #region Public functions

        public float GetValue(int _level, float _progress, float _metalevelTweak = 0)
        {
            float value = stat.GetValue(_level, _progress, _metalevelTweak);
            // -1 is the value FighterStatSO.GetValue returns when it has no levels; forceDebug
            // takes the default in every case.
            if (value == -1 || forceDebug)
                value = defaultValue;
            return value;
        }

        public float GetDebugValue()
        {
            return defaultValue;
        }

        public override string ToString()
        {
            if (stat != null)
                return stat.ToString();
            else
                return "Null";
        }

        #endregion
    }


    #region Variables

    public StatType statType;

    public Level[] levels;

    public Sprite sprite;

    // Power Logic
    public float powerWeight = 1f;

    #endregion


    #region Public functions

    public float GetValue(int _level, float _progress, float _metalevelTweak = 0)
    {
        float finalValue = 0;
        if (levels == null || levels.Length == 0)
        {
            finalValue = -1f; // error, non visible for tweak if value is negative
        }
        else
        {
            // Out-of-range levels are clamped to the first or last level instead of failing.
            if ( _level< 0 || _level >= levels.Length)
            {
                if (_level < 0)
                {
                    _level = 0;
                }
                else if ( _level >= levels.Length)
                {
                    _level = levels.Length - 1;
                }
            }

            int nextLevel = _level + 1;
            // At the last level the next level is the same one, so the tweak changes nothing
            // there.
            if (nextLevel >= levels.Length)
                nextLevel = _level;


            Level level = levels[_level];
            Level nextlevel = levels[nextLevel];

            float levelValue = level.GetValue(_progress);
            float nextLevelvalue = nextlevel.GetValue(_progress);
            // Example: a level spanning 10..20 and a next level spanning 20..40 at progress 0.5
            // give 15 and 30; a tweak of 0.5 yields 22.5, and Mathf.Lerp clamps tweaks outside
            // 0..1.
            finalValue = Mathf.Lerp(levelValue, nextLevelvalue, _metalevelTweak); // as it cannot reencapsulate this solution
        }

        return finalValue;
    }

    public int GetIntValue( int _level,float _progress ){
        // Rounds up, so 22.5 becomes 23; the meta-level tweak stays at its default of 0.
        return Mathf.CeilToInt( GetValue( _level, _progress ) );
    }

    public static FighterStatSO LoadStat(string _fighterStatSO)
    {

        // Loads from a Resources folder named Fighter Stats and returns null when no asset has
        // that name.
        return Resources.Load<FighterStatSO>("Fighter Stats/" + _fighterStatSO);
    }

    #endregion
}
