/*
 * Maps a player HQ level to a row of per-match difficulty values for consecutive matches. Both the
 * HQ level and the match index are clamped to the nearest existing entry, so lookups out of range
 * reuse the first or last one. The value -1 marks a match as not playable, and the playable count
 * is the length of the leading run of playable entries.
 */
using System;
using UnityEngine;

/// <summary>
/// Determine possible matches and difficulty per rounds depending on player Hq level
/// </summary>
public class ConsecutiveMatchesDifficultyTable : ScriptableObject
{
    /// <summary>
    /// Sentinel stored in difficultyForMatches; it is compared by exact equality, so it must be
    /// entered as exactly -1.
    /// </summary>
    public const float NON_PLAYABLE_DIFFICULTY = -1f;

    public DifficultyForHqLevel[] matchesDifficultyByHqLevel;

    private DifficultyForHqLevel GetMatchesDifficulty(int _hqLevel)
    {
        // An HQ level above the table reuses the last row and a negative level uses row 0. For
        // example, level 12 on a 10-row table reads row 9. The array must hold at least one row.
        int hqLevel = Mathf.Clamp(_hqLevel, 0, matchesDifficultyByHqLevel.Length - 1);

        DifficultyForHqLevel result = matchesDifficultyByHqLevel[hqLevel];

        return result;
    }

    #region Public functions
    public int GetPlayableMatchesCount(int _hqLevel)
    {
        DifficultyForHqLevel matchesDifficulty = this.GetMatchesDifficulty(_hqLevel);
        return matchesDifficulty.GetPlayableMatchesCount();
    }

    public bool IsMatchPlayable(int _hqLevel, int _matchIndex)
    {
        DifficultyForHqLevel matchesDifficulty = this.GetMatchesDifficulty(_hqLevel);
        return matchesDifficulty.IsMatchPlayable(_matchIndex);
    }

    public float GetMatchDifficulty(int _hqLevel, int _matchIndex)
    {
        DifficultyForHqLevel matchesDifficulty = this.GetMatchesDifficulty(_hqLevel);
        return matchesDifficulty.GetMatchDifficulty(_matchIndex);
    }
    #endregion Public functions

    #region Inner class
    [Serializable]
    public class DifficultyForHqLevel
    {
        public float[] difficultyForMatches;

        public int GetPlayableMatchesCount()
        {
            // Only the leading playable run is counted. With {0.5, 0.8, -1, 0.9} the loop stops at
            // i = 2 and returns 2, and the later 0.9 is ignored. With no -1 in the array, the full
            // length is returned.
            int result = difficultyForMatches.Length;
            for (int i = 0; i < difficultyForMatches.Length; i++)
            {
                if (!IsMatchPlayable(i))
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        public float GetMatchDifficulty(int _matchIndex)
        {
            // An index past the end returns the last match's difficulty, so IsMatchPlayable on
            // such an index reflects the last entry.
            int matchIndex = Mathf.Clamp(_matchIndex, 0, difficultyForMatches.Length - 1);
            return difficultyForMatches[matchIndex];
        }

        public bool IsMatchPlayable(int _roundIndex)
        {
            float _difficulty = GetMatchDifficulty(_roundIndex);
            return _difficulty != NON_PLAYABLE_DIFFICULTY;
        }
    }
    #endregion Inner class
}
