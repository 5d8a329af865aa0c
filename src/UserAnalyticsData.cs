/*
 * Tracks per-player analytics markers: when each fighter last levelled up, tutorial step dates, a
 * combat counter and two one-shot flags. Other code sets the flags, and the Consume methods read
 * and clear them.
 */
using System;
using System.Collections.Generic;

public class UserAnalyticsData
{
    public bool FirstPurchaseDate
    {
        get;
        set;
    }

    public string LatestBoughtProductId
    {
        get;
        set;
    }
    
    public Dictionary<string, DateTime> fightersLevelUpDate = new Dictionary<string, DateTime>();
    public DateTime levelUpTime = DateTime.UtcNow;
    public Dictionary<string, DateTime> tutorialStepDate = new Dictionary<string, DateTime>();
    public bool firstActionAfterTutorial;
    public bool recentPurchase;
    public int numCombats;


    public void RegisterFighterLevelUpDate(FighterData _fighter)
    {
        // Keeps one timestamp per fighter id: a first level-up adds an entry and later ones
        // overwrite it with the current UTC time.
        if (!fightersLevelUpDate.ContainsKey(_fighter.id))
        {
            fightersLevelUpDate.Add(_fighter.id, DateTime.UtcNow);
        }
        else
        {
            fightersLevelUpDate[_fighter.id] = DateTime.UtcNow;
        }
    }

    public bool ConsumeFirstActionAfterTutorial()
    {
        // The flag is read once: after a true result it is cleared, so the next call returns false
        // until the flag is set again.
        if (firstActionAfterTutorial)
        {
            firstActionAfterTutorial = false;
            return true;
        }
        return false;
    }

    public bool ConsumeRecentPurchase()
    {
        // Same read-once rule as ConsumeFirstActionAfterTutorial, applied to the recent-purchase
        // flag.
        if (recentPurchase)
        {
            recentPurchase = false;
            return true;
        }
        return false;
    }
}
