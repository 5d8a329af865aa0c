/*
 * Holds one arena's war tuning for two teams: dead zone, clamp, fame and multiplier, with suffix 1
 * or 2 for the team, each starting from the shared defaults. ConvertToDictionary packs these under
 * short keys, and ToString prints them grouped by team.
 */
using System.Collections.Generic;

public class ClanWarArenaConfig
{
    public const int DEFAULT_DEAD_ZONE = 10;
    public const int DEFAULT_CLAMP = 50;
    public const int DEFAULT_FAME = 65;

    /// <summary>
    /// Stays -1 unless the index constructor sets it; it is not written to the dictionary or to
    /// ToString.
    /// </summary>
    public int arenaIndex = -1;

    public int deadZone1 = DEFAULT_DEAD_ZONE;
    public int deadZone2 = DEFAULT_DEAD_ZONE;

    public int clamp1 = DEFAULT_CLAMP;
    public int clamp2 = DEFAULT_CLAMP;

    public int fame1 = DEFAULT_FAME;
    public int fame2 = DEFAULT_FAME;

    public float multiplier1 = 1f;
    public float multiplier2 = 1f;

    public ClanWarArenaConfig()
    {

    }

    public ClanWarArenaConfig(int _arenaIndex)
    {
        arenaIndex = _arenaIndex;
    }

    /// <summary>
    /// The keys are a letter plus the team number: d for dead zone, c for clamp, m for multiplier
    /// (boxed as a float), f for fame. The key set is fixed, so Add never meets a duplicate.
    /// </summary>
    public Dictionary<string, object> ConvertToDictionary()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("d1", deadZone1);
        dict.Add("d2", deadZone2);
        dict.Add("c1", clamp1);
        dict.Add("c2", clamp2);
        dict.Add("m1", multiplier1);
        dict.Add("m2", multiplier2);
        dict.Add("f1", fame1);
        dict.Add("f2", fame2);
        return dict;
    }

    public override string ToString()
    {
        return string.Format("[ClanWarArenaSetup]: [Team 1: {0}, {1}, {2}, {3}], [Team 2: {4}, {5}, {6}, {7}]",
            deadZone1, clamp1, multiplier1, fame1,
            deadZone2, clamp2, multiplier2, fame2);
    }
}
