/*
 * Extends the match snapshot with the path and city it was generated for and an optional end date.
 * It adds checks for whether it matches a given path, city and difficulty, whether it is older
 * than 30 days, and whether its end date has passed.
 */
using System;

public class RandomMatchSnapshot : MatchSnapshot
{
    private const int MAX_DAYS_AFTER_GENERATION = 30;

    public string pathTransformId;
    public string cityTransformId;
    public DateTime? endDate;

    public bool MatchWithPath(string _pathId, UnityEngine.Transform _city, MatchDifficulties _difficulty)
    {
        bool samePath = _pathId == pathTransformId;
        // The city is matched by its Transform's name.
        bool sameCity = _city.name == cityTransformId;
        bool sameDifficulty = difficulty == _difficulty;
        return samePath && sameCity && sameDifficulty;
    }

    public bool HasEndDate()
    {
        return endDate != null;
    }

    public bool IsTooOld(DateTime _dateTimeNow)
    {
        // Age runs from the inherited date: 30.5 days later is too old, while exactly 30 days is
        // not.
        return (_dateTimeNow - date).TotalDays > MAX_DAYS_AFTER_GENERATION;
    }

    public bool HasExpired(DateTime _dateTimeNow)
    {
        if (HasEndDate())
        {
            // Without an end date a snapshot never expires.
            return endDate != null && _dateTimeNow > endDate;
        }
        return false;
    }

    public DateTime? GetEndDate()
    {
        return endDate;
    }
}
