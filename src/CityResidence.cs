/*
 * Residence building that looks up a build-time modifier per level.
 */
using RENVINIX.Utils;
using Doozy.Engine.UI;
using UnityEngine;

public class CityResidence : Building
{
    public float[] buildTimeModLevels;

    public float GetBuildTimeMod(int _level)
    {
        // An out-of-range level returns 0 instead of throwing.
        if (_level >= buildTimeModLevels.Length || _level < 0)
        {
            return 0;
        }
        return buildTimeModLevels[_level];
    }

    public float GetBuildTimeMod()
    {
        // Uses level minus one as the index: level 1 reads entry 0, and level 0 gives -1 and so
        // returns 0.
        return GetBuildTimeMod(GetLevel() - 1);
    }
}
