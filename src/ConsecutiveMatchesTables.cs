using UnityEngine;

/// <summary>
/// This class represents the matches difficulty. Every match has to have a difficulty assigned in the designer.
/// I the difficulty of the match is the same, return 1, which is the default value.
/// When a match is played multiple times, the modifier will be used to customize the difficulty.
/// This system only works when multiple single matches are played
/// </summary>
public class ConsecutiveMatchesTables : MonoBehaviour
{
    /// <summary>
    /// Counts below this are treated as single matches and use defaults: every match is playable
    /// with modifier 1.
    /// </summary>
    private const int MIN_CONSECUTIVE_MATCHES = 2;

    public ConsecutiveMatchesDifficultyTable[] consecutiveMatchesDifficultyTable;

    /// <summary>
    /// The Singleton instance
    /// </summary>
    /// <value>The instance.</value>
    public static ConsecutiveMatchesTables Instance { get; private set; }

    /// <summary>
    /// Initialize the instance
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Destroy implementation
    /// </summary>
    private void Destroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Below the minimum, the consecutive count itself is returned as the playable count.
    /// </summary>
    public int GetPlayableMatchesCount(int _consecutiveMatches, int _hqLevel)
    {
        int playableCount = _consecutiveMatches;

        if (_consecutiveMatches >= MIN_CONSECUTIVE_MATCHES)
        {
            ConsecutiveMatchesDifficultyTable table = GetTableForConsecutiveMatches(_consecutiveMatches);
            playableCount = table.GetPlayableMatchesCount(_hqLevel);
        }

        return playableCount;
    }

    public float GetMatchDifficultyModifier(int _consecutiveMatches, int _hqLevel, int _matchIndex)
    {
        var modifier = 1f;

        if (_consecutiveMatches >= MIN_CONSECUTIVE_MATCHES)
        {
            var table = GetTableForConsecutiveMatches(_consecutiveMatches);
            modifier = table.GetMatchDifficulty(_hqLevel, _matchIndex);

            // A table value of -1 means no modifier set, and it falls back to 1.
            if (modifier == -1)
            {
                modifier = 1;
            }
        }

        return modifier;
    }

    public bool IsMatchPlayable(int _consecutiveMatches, int _hqLevel, int _matchIndex)
    {
        var isPlayable = true;

        if (_consecutiveMatches >= MIN_CONSECUTIVE_MATCHES)
        {
            ConsecutiveMatchesDifficultyTable table = GetTableForConsecutiveMatches(_consecutiveMatches);
            isPlayable = table.IsMatchPlayable(_hqLevel, _matchIndex);
        }

        return isPlayable;
    }

    private ConsecutiveMatchesDifficultyTable GetTableForConsecutiveMatches(int _consecutiveMatches)
    {
        if (_consecutiveMatches >= MIN_CONSECUTIVE_MATCHES)
        {
            _consecutiveMatches -= MIN_CONSECUTIVE_MATCHES;
        }

        // Count 2 maps to table 0. Counts beyond the table length reuse the last table.
        int clampedCount = Mathf.Clamp(_consecutiveMatches, 0, consecutiveMatchesDifficultyTable.Length - 1);
        return consecutiveMatchesDifficultyTable[clampedCount];
    }
}
