using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

/// <summary>
/// Deterministic linear congruential generators, each keyed by an ID string, so the same seed and
/// call order repeat the same sequence.
/// </summary>
public class CombatRandom {

    /// <summary>
    /// Seeds list of static random generators.
    /// </summary>
    public static Dictionary<string, uint> seedsDictionary = new Dictionary<string, uint>();

    /// <summary>
    /// Random generator. Returns a random int between 0 and 32767;
    /// </summary>
    /// <param name="ID">Generator ID.</param>
    /// <returns>A random int between 0 and 32767;</returns>
    public static int RandInt( string ID, string context )
    {
        // A key never seen before starts from seed 1.
        uint seed = 1;
        if ( seedsDictionary.ContainsKey(ID) )
        {
            seedsDictionary.TryGetValue(ID, out seed);
        }

        // Wraps modulo 2^32 because uint arithmetic is unchecked by default.
        seed = seed * 1103515245 + 12345;

        seedsDictionary[ID] = seed;
        // Takes bits 16 to 30 of the state, giving 0 to 32767.
        int rand = (int)((seed / 65536) % 32768);

        if ( string.IsNullOrEmpty(context) )
        {
            context = "empty";
        }

        return rand;
    }

    /// <summary>
    /// Returns a random float between 0 and 1.0f;
    /// </summary>
    /// <param name="ID">Generator ID.</param>
    /// <returns>A random float between 0 and 1.0f;</returns>
    public static float RandFloat( string ID, string context )
    {
        int rand = RandInt( ID, context );
        // Dividing by 32767 lets the result reach 1.0 exactly, so the float range is inclusive at
        // both ends.
        return (float)(rand / 32767f);
    }

    /// <summary>
    /// Returns a random int between a given range.
    /// </summary>
    /// <param name="ID">Generator ID.</param>
    /// <param name="min">Starting point of the range.</param>
    /// <param name="max">End point of the range.</param>
    /// <returns>A random int between a given range.</returns>
    public static int Range( string ID, int min, int max, string context = null )
    {
        if ( min == max )
        {
            return min;
        }

        int rand = RandInt( ID, context );
        // Result lies in [min, max), with a slight bias from the modulo; max below min makes the
        // modulus negative.
        rand = ( rand % (max - min) ) + min;

        return rand;
    }

    /// <summary>
    /// Returns a random float between a given range.
    /// </summary>
    /// <param name="ID">Generator ID.</param>
    /// <param name="min">Starting point of the range.</param>
    /// <param name="max">End point of the range.</param>
    /// <returns>A random float between a given range.</returns>
    public static float Range( string ID, float min, float max, string context )
    {
        if ( min == max )
        {
            return min;
        }

        float floatRange = RandFloat( ID, context );
        // Can return max itself, because RandFloat can return 1.
        floatRange = floatRange * (max - min) + min;
        return floatRange;
    }


    /// <summary>
    /// Changes the seed of the generator to a specified value.
    /// </summary>
    /// <param name="seed">The seed to be used by the generator.</param>
    public static void SetSeed( string ID, uint seed, string context )
    {
        if ( seedsDictionary.ContainsKey(ID) )
        {
            seedsDictionary[ID] = seed;
        }
        else
        {
            seedsDictionary.Add(ID, seed);
        }
    }

    /// <summary>
    /// Gets the actual seed of a given generator.
    /// </summary>
    /// <returns>The actual seed of the specified generator..</returns>
    /// <param name="ID">Generator ID.</param>
    public static ulong GetSeed( string ID )
    {
        // An unknown ID is registered with seed 1 here, matching what RandInt would use first.
        uint actualSeed = 1;

        if ( seedsDictionary.ContainsKey(ID) )
        {
            actualSeed = seedsDictionary[ID];
        }
        else
        {
            seedsDictionary.Add(ID, actualSeed);
        }

        return actualSeed;
    }

}
