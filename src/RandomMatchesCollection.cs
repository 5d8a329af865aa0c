/*
 * Picks the match collection for a level and the arena scene to load with it.
 */
using UnityEngine;

public class RandomMatchesCollection : ScriptableObject
{
    public string                   levelId;
    public ChallengeMatch[]         randomMatches;
    private const string            COMPATIBLE_WITH_ALL_LEVELS_KEYWORD = "ALL";

    /// <summary>
    /// Returns the first collection whose levelId is "ALL" or equals _level, otherwise a random
    /// one; a null or empty array gives null and a null scene name. An "ALL" match loads the
    /// requested level's scene, e.g. level "L2" with [L1, ALL] picks ALL and names scene "L2".
    /// </summary>
    public static RandomMatchesCollection SearchRandomMatchesForLevel(string _level, RandomMatchesCollection[] _randomMatchesCollection, out string _OutBattleArenaSceneName)
    {
        _OutBattleArenaSceneName = null;

        if (_randomMatchesCollection == null || _randomMatchesCollection.Length == 0)
            return null;

        RandomMatchesCollection collection = null;

        foreach (var randomCollection in _randomMatchesCollection)
        {
            if (randomCollection.levelId == COMPATIBLE_WITH_ALL_LEVELS_KEYWORD || randomCollection.levelId == _level)
            {
                collection = randomCollection;
                break;
            }
        }

        if (collection == null)
        {
            collection = _randomMatchesCollection[Random.Range(0, _randomMatchesCollection.Length)];
        }
        
        _OutBattleArenaSceneName = collection.levelId == COMPATIBLE_WITH_ALL_LEVELS_KEYWORD ? _level : collection.levelId;

        return collection;
    }
}
