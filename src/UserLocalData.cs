/*
 * Stores device-side data for one install: audio and graphics options, login and prompt counters,
 * the attached UserInfo and a per-fighter thumbnail cache. The cache maps fighter ids to entries
 * holding a slot index and the fighter hash recorded when that slot was filled. Comparing that
 * hash with the fighter's current one tells whether the thumbnail must be redrawn. Every cache
 * query goes through GetThumbnailsCache, which creates missing entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserLocalData
{

    public string idSample;
    public bool isJailBroken;
    public bool isDBUserCreated;
    public bool music = true;
    public bool fx = true;
    public bool hdr;
    public bool antialiasingCity;
    public bool antialiasingCombat;
    public bool beautify;
    public bool hqShaders;
    public bool multipleGladiatorsCity;
    public int shadowQuality;
    public int resolutionMultiplier;
    public bool hasChangedGraphicOptions;
    public bool localNotifications;
    public bool ignoreCloudData;
    public string developerOnlineUserName;
    /// <summary>
    /// Set at construction to the lower-cased name of Unity's system language value; for example,
    /// SystemLanguage.English becomes "english".
    /// </summary>
    public string language = Application.systemLanguage.ToString().ToLower();
    public bool autoLoginFacebook;
    public bool forceMultiplayerTutorial;
    public bool hasBeenAskedAboutNotifications;

    public bool hdTextures = true;
    public List<int> androidNotificationsId = new List<int>();

    public UserInfo user = new UserInfo();

    public BanInfo banInfo;

    public UpdateInfo updateInfo = new UpdateInfo();

    public bool facebookLike;
    public int timesFacebookLikeHasBeenShowed = 0;
    /// <summary>
    /// Both prompt timestamps start at construction time rather than DateTime.MinValue.
    /// </summary>
    public DateTime lastTimeFacebookWindowWasShowed = DateTime.UtcNow;

    public bool rateThisApp;
    public int timesRateWindowHasBeenShowed = 0;
    public DateTime lastTimeRateWindowWasShowed = DateTime.UtcNow;

    public string currentUpdateNewsWindowId = string.Empty;
    public Dictionary<string, FighterThumbnailCacheData> fighterThumbnailsCache = new Dictionary<string, FighterThumbnailCacheData>();

    public void SetUserInfo(UserInfo _userInfo)
    {
        user = _userInfo;
    }

    public UserInfo GetUserInfo()
    {
        return user;
    }

    public bool UseCustomCredentialsforLogin()
    {
        // Custom login credentials are used whenever developerOnlineUserName is not empty.
        return !string.IsNullOrEmpty(developerOnlineUserName);
    }

    #region CACHED SLOTS

    public void OutdateFighterThumbnail(FighterData _who)
    {
        var thumb = GetThumbnailsCache(_who);
        if (thumb != null)
        {
            // The marker string no longer matches the fighter's current hash, so the next outdated
            // check reports true; the slot index is kept.
            thumb.fighterHash = "OUTDATED";
        }
    }

    public bool IsCachedThumbnailOutdated(FighterData _who)
    {
        var result = false;

        var thumb = GetThumbnailsCache(_who);
        if (thumb != null)
        {
            // The thumbnail counts as outdated when the stored hash differs from the hash the
            // fighter produces now.
            result = thumb.fighterHash != _who.GetCacheThumbnailHash();
        }

        return result;
    }

    public bool HasThumbnailCacheSlotAssigned(FighterData _who)
    {
        var result = false;

        var thumb = GetThumbnailsCache(_who);
        if (thumb != null)
        {
            result = thumb.slotIndex >= 0;
        }

        return result;
    }

    public int GetThumbnailCacheSlotIndex(FighterData _who)
    {
        var result = -1;

        var thumb = GetThumbnailsCache(_who);
        if (thumb != null)
        {
            result = thumb.slotIndex;
        }

        return result;
    }

    public void SetNewThumbnailCacheSlotIndex(int _index, FighterData _who)
    {
        // A negative index is ignored. Otherwise the current hash is stored along with the slot,
        // so the entry counts as up to date.
        if (_index < 0) return;

        var thumb = GetThumbnailsCache(_who);
        if (thumb != null)
        {
            thumb.slotIndex = _index;
            thumb.fighterHash = _who.GetCacheThumbnailHash();
        }
    }

    private FighterThumbnailCacheData GetThumbnailsCache(FighterData _fighter)
    {
        FighterThumbnailCacheData result = null;
        // A missing id gets a new default entry that is added to the dictionary. This method
        // therefore always returns an entry, and even read-only queries grow the cache.
        var gotState = fighterThumbnailsCache.TryGetValue(_fighter.id, out result);
        if (!gotState)
        {
            result = new FighterThumbnailCacheData();
            fighterThumbnailsCache.Add(_fighter.id, result);
        }

        return result;
    }

    #endregion
}
