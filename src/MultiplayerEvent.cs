/*
 * Defines a multiplayer event as a Unity asset loaded from Resources, either as authored or as a
 * renamed copy overlaid with the values of a server board entry. The copy gets its board entry id
 * before the overlay runs, because the overlay ignores any entry whose id differs from the stored
 * one. The date strings drive the preview, release and end checks that CanBePlayed combines with
 * the combat limit. When a match ends, the result gets its score and the code adjusts Elo, uploads
 * the result, updates leaderboards, marks revenges and logs the fight.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public abstract class MultiplayerEvent : BaseMatch
{
  public enum LeaderboardUptdateTrigger { ANY_MATCH=0, CURRENT_MATCH=1, HQ_LEVEL_UP=2}
  /// <summary>
  /// Chooses which of the two score getters a matchmaking leaderboard ranks by.
  /// </summary>
  public enum MainScore { NONE=0, SCORE1=1, SCORE2=2}

  public string posterName;
  public int orderIndex;
  public string eventNameKey;
  public string eventDescriptionKey;
  public int seasonLength;
  /// <summary>
  /// The three date strings are parsed by GetPreviewDate, GetStartDate and GetEndDate; an empty or
  /// unparseable string counts as no date.
  /// </summary>
  public string previewDate; // UTC only
  public string startDate; // UTC only
  public string endDate; // UTC only
  public string password;       // Needed password to take part of the event.
  public string gpsCoordinates; // Players must be located in this coordinates in order to participate in the event.
  public int gpsRadius;         // Distance in meters from gpsCoordinates.
  /// <summary>
  /// Zero means no limit; CanBePlayed only enforces a non-zero value.
  /// </summary>
  public int combatsLimit;
  /// <summary>
  /// When non-empty, LoadPoster downloads the poster from this address instead of loading
  /// posterName from Resources.
  /// </summary>
  public string posterOnlineUrl = null;
  public Sprite scoreImage;
  public ScoreInfo score1;
  public ScoreInfo score2;

  public UpdateScoreInfo[] updateScoreInfo;
  public MatchnakingLeaderboardEventsConfig matchmakingLeaderboard;
  public LeaderboardEventsConfig rankingLeaderboard;
  public LeaderboardEventsConfig rankingLocalLeaderboard;

  public SeasonConfig[] seasonsConfigs;

  public float healthLostMultiplier = 1.0f;
  public float fameMultiplier = 1.0f;
  public float expMultiplier = 1.0f;
  public bool isAvailable = true;
  public float shieldMultiplier = 1.0f;
  public bool ignoreOnlinePlayersForMatchmaking = true;
  public bool briefShieldWhenEnemyPreviewed = true;
  public bool useShield = true;

  public RewardsAndCostsForRandomMissions fixedRewardsTable;
  public float  secondsToAttackSamePlayer;
  public bool useRandomPositionsForEnemyGladiators;
  public bool canChangeEnemy = false;
  public bool pairUsersOfSameClan = true;

#region ONLINE_EVENT_DATA
  /// <summary>
  /// Set only by the board-entry overload of LoadEvent; a non-empty value marks a server-created
  /// copy and gates UpdateWithMultiplayerEventBoardEntry.
  /// </summary>
  private string multiplayerEventBoardEntryId = null;
#endregion

  public static readonly string NAME_SUFFIX_FOR_SERVER_EVENTS = "SERVER";
  private static readonly string MULTIPLAYER_EVENTS_FOLDER = "Matches/OnlineMatches/";
  private static readonly string MULTIPLAYER_EVENTS_POSTERS_FOLDER = "Matches/OnlineMatches/Posters/";
  private static readonly string START_TABLES_FOLDER = "LootTables/InitialTable/";
  private static readonly string LOCAL_TABLES_STRING = "_LOCAL";
  private static readonly string COMBAT_LIMIT_ERROR = "MULTIPLAYER_EVENT_COMBAT_LIMIT_ERROR";
  private static readonly string NOT_RELEASE_ERROR = "MULTIPLAYER_EVENT_NOT RELEASE_ERROR";
  private static readonly string HAS_ENDED_ERROR = "MULTIPLAYER_EVENT_HAS_ENDED_ERROR";
  /// <summary>
  /// Epoch for season counting; its Kind is Unspecified, so ToUniversalTime treats it as local
  /// time.
  /// </summary>
  private static readonly DateTime firstOfJanuary = new DateTime (2012, 1, 1);

  [Serializable]
  public class SeasonConfig
  {
    public string levelName;
    public ScenarioTrapPreset trapPreset;

    public override string ToString ()
    {
      return string.Format ("[SeasonConfig] Level:{0} TrapPreset:{1}", levelName, trapPreset);
    }
  }

  [Serializable]
  public class LeaderboardEventsConfig
  {
    public string leaderboardName;
  }
  [Serializable]
  public class MatchnakingLeaderboardEventsConfig : LeaderboardEventsConfig
  {
    public MainScore mainScore;
  }

  /// <summary>
  /// Defines a matchmaking window around a player's power: the curve gives a fraction of the power,
  /// and minScore sets the smallest half-width.
  /// </summary>
  [Serializable]
  public class ScoreInfo
  {
    public string scoreDescription;
    public AnimationCurve scoreDiscardCurve;
    public int minScore;
    public bool isPower;

    /// <summary>
    /// True when the enemy power falls inside the inclusive range from GetScoreLowerLimit to
    /// GetScoreUpperLimit.
    /// </summary>
    public bool PlayerHasValidScore (int _matchmakingPower, int _enemyPower)
    {
      float upperLimit = GetScoreUpperLimit (_matchmakingPower);
      float lowerLimit = GetScoreLowerLimit (_matchmakingPower);
      bool returnValue = false;
      if (_enemyPower >= lowerLimit && _enemyPower <= upperLimit)
      {
        returnValue = true;
      }
      return returnValue;
    }
    public int GetScoreUpperLimit (int _matchmakingPower)
    {
      float discardPercentage = scoreDiscardCurve.Evaluate (_matchmakingPower);
      // Example: power 1000 with the curve at 0.1 gives 100; with minScore 50 the half-width stays
      // 100 and the upper limit is 1100.
      float discardNumber = Mathf.Max (minScore, Mathf.RoundToInt (_matchmakingPower * discardPercentage));
      float upperLimit = _matchmakingPower + discardNumber;
      return (int)upperLimit;
    }

    public int GetScoreLowerLimit (int _matchmakingPower)
    {
      float discardPercentage = scoreDiscardCurve.Evaluate (_matchmakingPower);
      float discardNumber = Mathf.Max (minScore, Mathf.RoundToInt (_matchmakingPower * discardPercentage));
      float upperLimit = _matchmakingPower + discardNumber;
      float lowerLimit = _matchmakingPower - discardNumber;
      // Example: power 20 with the curve at 0.1 gives 2, raised to a minScore of 50, so 20 - 50 =
      // -30 clamps to 0.
      lowerLimit = Mathf.Clamp (lowerLimit, 0, upperLimit);
      return (int)lowerLimit;
    }
  }

  [Serializable]
  public class UpdateScoreInfo
  {
    public string eventName;
    public LeaderboardUptdateTrigger[] triggers;
    public bool isLocal;

    //Search a specific trigger in our _updateScoreInfo
    public bool HasToSendScores (LeaderboardUptdateTrigger _trigger)
    {
      bool result = false;
      if (!string.IsNullOrEmpty (eventName))
      {
        foreach (LeaderboardUptdateTrigger tempTrigger in triggers)
        {
          if (tempTrigger == _trigger)
          {
            result = true;
            break;
          }
        }
      }
      return result;
    }
  }

  public static T LoadEvent<T> (string _eventId) where T : MultiplayerEvent
  {
    // Resources.Load returns null when no asset of type T exists at this path, and callers must
    // handle that.
    string pathToEvent = MULTIPLAYER_EVENTS_FOLDER + _eventId;
    return Resources.Load<T> (pathToEvent);
  }

  //
  // ONLINE EVENT
  public static MultiplayerEvent LoadEvent<T> (MultiplayerEventBoardEntry _multiplayerEventBoardEntry) where T : MultiplayerEvent
  {
    // The entry's eventType names the asset to use as the template.
    T eventDefaultData = LoadEvent<T> (_multiplayerEventBoardEntry.eventType);
    if (eventDefaultData == null)
    {
      return null;
    }

    // Instantiating a copy keeps the overlay below from changing the loaded asset itself.
    T multiplayerEvent = UnityEngine.Object.Instantiate (eventDefaultData);

    // Example: template "Arena" and entry id "42" give "Arena_SERVER_42", which GetName and
    // GetResourcesFolder then use.
    multiplayerEvent.name = string.Format ("{0}_{1}_{2}", eventDefaultData.name, NAME_SUFFIX_FOR_SERVER_EVENTS, _multiplayerEventBoardEntry.id);
    // Must come before the update call, which returns without changes when the ids differ.
    multiplayerEvent.multiplayerEventBoardEntryId = _multiplayerEventBoardEntry.id;

    multiplayerEvent.UpdateWithMultiplayerEventBoardEntry (_multiplayerEventBoardEntry);
    return multiplayerEvent;
  }

  private static string GetLocalTableIdFromMatchmakingTableId (string _matchmakingTableID)
  {
    // Example: "Ranking" becomes "Ranking_LOCAL".
    return _matchmakingTableID + LOCAL_TABLES_STRING;
  }

  public static MultiplayerEvent[] LoadAllEvents ()
  {
    return Resources.LoadAll<MultiplayerEvent> (MULTIPLAYER_EVENTS_FOLDER);
  }

  public virtual  SeasonConfig GetCurrentSeasonConfig (UserInfo _user, DateTime _dateFromServer)
  {
    int configIndex = GetCurrentSeasonConfigIndex (_user,_dateFromServer.ToUniversalTime ());
    // The index goes straight into seasonsConfigs, so that array must hold at least GetMaxSeasons
    // entries.
    return seasonsConfigs[configIndex];
  }

  public virtual int GetCurrentSeasonConfigIndex (UserInfo _user, DateTime _dateFromServer)
  {
    TimeSpan timeSpan = _dateFromServer.ToUniversalTime () - firstOfJanuary.ToUniversalTime ();

    // timeSpan.Days / seasonLength is integer division, so the ceiling gets an already floored
    // value. Example: 100 days with seasonLength 7 gives 14, and with 3 seasons 14 % 3 gives index
    // 2. seasonLength and the season count must be non-zero.
    int index = Mathf.CeilToInt(timeSpan.Days / seasonLength);
    index = index % GetMaxSeasons(_user);

    return index;
  }

  public virtual DateTime GetNextEndOfSeason ()
  {
    TimeSpan timeSpan = DateTime.Now - firstOfJanuary;
    // Uses local time. Example: 100 days since the epoch with seasonLength 7 gives (14 + 1) * 7 =
    // 105, so the season ends 105 days after the epoch.
    int daysToNextEnd = (Mathf.FloorToInt (timeSpan.Days / seasonLength) + 1) * seasonLength;
    return firstOfJanuary.AddDays (daysToNextEnd);
  }

  public virtual int GetMaxSeasons (UserInfo _user)
  {
    return seasonsConfigs.Length;
  }

  public override string GetName ()
  {
    return name;
  }

  public string GetMultiplayerBoardEntryId ()
  {
    return multiplayerEventBoardEntryId;
  }

  public override string GetResourcesFolder ()
  {
    // For server copies the name includes the suffix and entry id, so this folder differs from the
    // template's folder.
    return string.Format ("{0}{1}", MULTIPLAYER_EVENTS_FOLDER, this.name);
  }

  public override void  DoSavegameOperationsWhenMatchEnds (MatchResult _result)
  {
    // Base processing runs first; the matchmaking candidates are then reset, so the next search
    // starts fresh.
    base.DoSavegameOperationsWhenMatchEnds (_result);

    GameFSM.Instance.multiplayerCombatHandshakeState.ResetCandidates (true);

    if (MultiplayerManager.Instance != null)
    {
      // The score is stored on the result before PostMatchResult and before the upload below, so
      // both see it; without a MultiplayerManager, m_score keeps its earlier value.
      int score = CalculateMatchScore (_result);
      _result.m_score = score;
      // Save Elo.
      if (_result.IAmTheWinner ())
      {
        MultiplayerManager.Instance.ModifyElo (MultiplayerManager.EloModifierType.Win);
      }
      else
      {
        MultiplayerManager.Instance.ModifyElo (MultiplayerManager.EloModifierType.Loss);
      }

      MultiplayerManager.Instance.PostMatchResult (score);
    }

    // Online matches
    if (_result.matchSnapshot.enemyInfo.isHuman && !_result.simulated)
    {
      // Send the match event to the online services.
      GFFOnlineManager.Instance.UploadMatchResult ("doesntCare", _result,
                                                   ConversionMode.Compressed,
                                                   (GameSparks.Api.Responses.LogEventResponse _response) =>
      {
        if (!_response.HasErrors)
        {
          // After a successful upload, the attack season index is set to the current season before
          // the leaderboard update.
          GameFSM.userSaveGame.GetUserInfo ().multiplayerAttackSeasonIndex = GameFSM.userSaveGame.GetUserInfo ().seasonIndex;
          // Online saved correctly. Now, send the event to the scores leaderboards.
          GFFOnlineManager.Instance.UpdateLeaderboardScore (this, LeaderboardUptdateTrigger.CURRENT_MATCH);
        }
      });
    }

    // Offline matches.
    else
    {
      // Check if a new season has started to notify the online manager
      GFFOnlineManager.Instance.CheckSeasonEnd ((success) =>
      {
        // The leaderboard is updated only when the season check reports success.
        if (success)
        {
          GameFSM.userSaveGame.GetUserInfo ().multiplayerAttackSeasonIndex = GameFSM.userSaveGame.GetUserInfo ().seasonIndex;
          GFFOnlineManager.Instance.UpdateLeaderboardScore (this, LeaderboardUptdateTrigger.CURRENT_MATCH);
        }
      });
    }

    // Update revenge status
    if (_result.matchSnapshot.IsRevenge ())
    {
      MatchResultSummary matchResultSummary = GameFSM.gameData.GetMatchSummary (_result.matchSnapshot.matchResultSummaryIdWhenRevenge);
      if (matchResultSummary != null)
      {
        // The stored summary records whether this attacker avenged it by winning.
        matchResultSummary.SetAsAvenged (_result.GetAttackerInfo ().id, _result.IAmTheWinner ());
      }
    }
    //Log in LastFights

    GameFSM.gameData.LogMultiplayerMatch (_result.IAmTheWinner ());
    // Revenge matches are logged as fights but are not added to the last-fight list.
    if (!_result.matchSnapshot.IsRevenge ())
    {
      GameFSM.gameData.AddPlayerToLastFightList (GetName (), _result.GetDefenderInfo ().id, TimeManager.Instance.GetServerTime ());
    }
  }

  #region BaseMatch inherited methods
  public override void DoSaveGameOperationsBeforeExit (MatchResult _result)
  {
    // No operation to do...
  }

  public override bool IsAlreadyPlayed (MatchDifficulties _difficulty)
  {
    return false;
  }

  public override int GetTotalPower (MatchDifficulties _difficulty)
  {
    return 0;
  }

  public override int GetLootMetalevel (MatchSnapshot _snapshot)
  {
    return 0;
  }

  public override GFFResourcesCollection[] GetCosts (MatchDifficulties _difficulty)
  {
    // Returns null when no costs are configured.
    GFFResourcesCollection [] retCosts = null;
    if (costsArray != null && costsArray.Length > 0)
    {
      int[] hqLevels = GameFSM.gameData.GetBuildingLevels ("Headquarters");
      int hqLevelIndex = 0;
      if (hqLevels !=null && hqLevels.Length > 0)
      {
        // HQ level 1 maps to index 0. Example: level 5 with only 3 cost entries clamps to index 2,
        // the highest entry.
        hqLevelIndex = hqLevels[0]-1; 
      }
      else
      {
        hqLevelIndex = 0;
      }
      // If there's no cost for this HQ level, get the maximum level cost.
      if (hqLevelIndex >= costsArray.Length)
      {
        hqLevelIndex = costsArray.Length-1;
      }
      // A new array is returned so callers can replace its entries without changing costsArray.
      retCosts = new GFFResourcesCollection[costsArray[hqLevelIndex].costs.Length];
      //return a copy of the cost because when we calculate final cost we should not see the original cost
      Array.Copy (costsArray[hqLevelIndex].costs,retCosts,costsArray[hqLevelIndex].costs.Length);
    }
    return retCosts;
  }
  #endregion

  public void LoadPoster (Action<Texture2D> _posterLoaded)
  {
    bool isPosterOnline = !string.IsNullOrEmpty (posterOnlineUrl);
    // ONLINE
    Texture2D poster = null;
    if (isPosterOnline)
    {
      // The online path completes asynchronously through the downloader; the local path calls back
      // at once, possibly with null when no texture exists.
      ImageDownloader.Instance.GetImage (posterOnlineUrl, _posterLoaded, true);
    }
    else
    {
      poster = LoadPosterLocally ();
      _posterLoaded (poster);
    }
  }

  public Texture2D LoadPosterLocally ()
  {
    string posterPath = string.Format ("{0}{1}", MULTIPLAYER_EVENTS_POSTERS_FOLDER, this.posterName);
    return Resources.Load<Texture2D> (posterPath);
  }

  public string GetLootMetaLevelQuality (MatchSnapshot _matchSnapshot)
  {
    string lootDifference = string.Empty;
    int lootMetalevel = GetLootMetalevel (_matchSnapshot);
    int playerFightersMetalevel = GameFSM.gameData.GetFightersAverageMetalevel ();
    // Positive differences mean the player's fighters are above the loot level. Example: fighters
    // at 12 and loot at 20 give -8, which falls in the HIGH band.
    int difference = playerFightersMetalevel - lootMetalevel;

    if (difference <= -10)
    {
      lootDifference = RebornLocalization.Get("METALEVEL_DIFFERENCE_HIGHEST");
    }
    else if (difference > -10 && difference <= -5)
    {
      lootDifference = RebornLocalization.Get("METALEVEL_DIFFERENCE_HIGH");
    }
    else if (difference > -5 && difference < 5)
    {
      lootDifference = RebornLocalization.Get("METALEVEL_DIFFERENCE_NORMAL");
    }
    else if (difference >= 5 && difference < 10)
    {
      lootDifference = RebornLocalization.Get("METALEVEL_DIFFERENCE_LOWER");
    }
    else if (difference >= 10)
    {
      lootDifference = RebornLocalization.Get("METALEVEL_DIFFERENCE_LOWEST");
    }
    return lootDifference;
  }

  public override float GetPowerDifferenceFactor(BaseMatch.PlayerCombatDataForFameAndXp _current, BaseMatch.PlayerCombatDataForFameAndXp _opponent)
  {
    // Compares this player's combat power against the opponent's player power.
    return GetPowerDifferenceFactor (_current.combatPower, _opponent.playerPower);
  }

  public string CanBePlayed (DateTime? _serverTime)
  {
    // Null means the event can be played; otherwise the caller gets one error key, checked in the
    // order ended, combat limit, not released.
    string returnResult = null;
    MultiplayerEventData multiplayerEventData =  GameFSM.gameData.SearchMultiplayerEvent (GetName ());

    // HasEnded is positive only after the end date; without an end date or a time it returns
    // Double.MinValue.
    if (HasEnded (_serverTime) > 0)
    {
      return HAS_ENDED_ERROR;
    }
    if (multiplayerEventData != null && multiplayerEventData.GetTotalCombats () >= combatsLimit && combatsLimit != 0)
    {
      return COMBAT_LIMIT_ERROR;
    }

    if (!IsReleased (_serverTime))
    {
      return NOT_RELEASE_ERROR;
    }

    return returnResult;
  }

  public bool IsCreatedWithOnlineData ()
  {
    return !string.IsNullOrEmpty (multiplayerEventBoardEntryId);
  }

  public void UpdateWithMultiplayerEventBoardEntry (MultiplayerEventBoardEntry _multiplayerEventBoardEntry)
  {
    
    // Check if it's the same match
    if (_multiplayerEventBoardEntry.id != multiplayerEventBoardEntryId)
    {
      return;
    }

    previewDate = _multiplayerEventBoardEntry.previewDate;
    startDate = _multiplayerEventBoardEntry.startDate;
    endDate = _multiplayerEventBoardEntry.endDate;
    password = _multiplayerEventBoardEntry.password;
    gpsCoordinates = _multiplayerEventBoardEntry.gpsCoordinates;
    gpsRadius = _multiplayerEventBoardEntry.gpsRadius;

    eventNameKey = _multiplayerEventBoardEntry.titleKey;
    eventDescriptionKey = _multiplayerEventBoardEntry.descriptionKey;
    combatsLimit = _multiplayerEventBoardEntry.combatsLimit;

    // Custom start table (if it was declared)
    if (!string.IsNullOrEmpty (_multiplayerEventBoardEntry.startTableId))
    {
      // The custom start table is replaced only when the prefab exists; otherwise any existing
      // customStartTable stays.
      GameObject customRandomTableGameObject = Resources.Load<GameObject> (string.Format ("{0}{1}", START_TABLES_FOLDER, _multiplayerEventBoardEntry.startTableId));
      if (customRandomTableGameObject != null)
      {
        customStartTable = new RandomReward[1];
        customStartTable[0] = new RandomReward ();
        customStartTable[0].table = customRandomTableGameObject;
      }
    }

    // The leaderboard config objects are updated in place rather than replaced.
    matchmakingLeaderboard.leaderboardName = _multiplayerEventBoardEntry.eventNameForMatchmaking;

    rankingLeaderboard.leaderboardName = _multiplayerEventBoardEntry.eventNameForScores;
    rankingLocalLeaderboard.leaderboardName = _multiplayerEventBoardEntry.eventNameForLocalScores;

    healthLostMultiplier = _multiplayerEventBoardEntry.healthLostMultiplier;
    fameMultiplier = _multiplayerEventBoardEntry.fameMultiplier;
    expMultiplier = _multiplayerEventBoardEntry.expMultiplier;

    posterOnlineUrl = _multiplayerEventBoardEntry.posterUrl;

    //matchmaking
    isAvailable = true;
    shieldMultiplier = _multiplayerEventBoardEntry.shieldMultiplier;
    ignoreOnlinePlayersForMatchmaking = _multiplayerEventBoardEntry.ignoreOnlinePlayersForMatchmaking;

    secondsToAttackSamePlayer = _multiplayerEventBoardEntry.secondsToAttackSamePlayer;
   
 }

  #region MATCH_SEARCH_TOURNAMENT
  public virtual bool HasOpponentSearchLimit (MatchDifficulties _matchDifficulty)
  {
    // The default has no search limit; GetOpponentSearchLimit returns Int32.MaxValue to match.
    return false;
  }

  public virtual int GetOpponentSearchLimit (MatchDifficulties _matchDifficulty)
  {
    return Int32.MaxValue;
  }
  #endregion //MATCH_SEARCH_TOURNAMENT

  #region TIME_CHECKS
  public DateTime? GetPreviewDate ()
  {
    DateTime parsedDate = new DateTime ();
    bool correctDate = false;
    if (!string.IsNullOrEmpty (previewDate))
    {
      // TryParse uses the current culture, and on failure the method returns null rather than the
      // default date.
      correctDate = DateTime.TryParse (previewDate, out parsedDate);
    }
    return correctDate ? new DateTime? (parsedDate) : null;
  }

  public DateTime? GetStartDate ()
  {
    DateTime parsedDate = new DateTime ();
    bool correctDate = false;
    if (!string.IsNullOrEmpty (startDate))
    {
      correctDate = DateTime.TryParse (startDate, out parsedDate);
    }
    return correctDate ? new DateTime? (parsedDate) : null;
  }

  public DateTime? GetEndDate ()
  {
    DateTime parsedDate = new DateTime ();
    bool correctDate = false;
    if (!string.IsNullOrEmpty (endDate))
    {
      correctDate = DateTime.TryParse (endDate, out parsedDate);
    }
    return correctDate ? new DateTime? (parsedDate) : null;
  }

  // The event is in the preview period.
  public bool IsInPreview (DateTime? _date)
  {
    DateTime? previewDate = GetPreviewDate ();
    // False when no preview date is set. A null date also gives false, because lifted comparisons
    // with null are false.
    return previewDate != null && (!IsReleased (_date) && _date >= previewDate);
  }

  // The event has been released.
  public bool IsReleased (DateTime? _date)
  {
    DateTime? startDate = GetStartDate ();
    // With no start date the event counts as released at any time; with a start date, a null time
    // counts as not released.
    return startDate == null || (_date != null && _date >= startDate);
  }

  // The event has expired
  public double HasEnded (DateTime? _date)
  {
    // If it hasn't a defined end date, the event never ends.
    DateTime? endDate = GetEndDate ();
    // Double.MinValue stands for no end, so callers can use "greater than zero" as the ended test.
    double result = Double.MinValue;
    if (endDate != null)
    {
      TimeSpan? timeSpan = _date - endDate;
      // Example: end date 10 Jan at midnight and a time of 12 Jan at noon give 2.5 days; times
      // before the end give negative values.
      result = timeSpan == null ? Double.MinValue : timeSpan.Value.TotalDays;
    }
    return result;
  }
  #endregion

  #region PASSWORD_CHECKS
  public bool HasPassword ()
  {
    return (!string.IsNullOrEmpty (password));
  }

  public bool IsPasswordValid (string _password)
  {
    if (string.IsNullOrEmpty (_password))
    {
      // An empty input never matches, even when the event has no password.
      return false;
    }

    // Uses exact, case-sensitive string equality.
    return HasPassword () && password == _password;
  }
  #endregion

  #region GPS_CHECKS
  /// <summary>
  /// Check if the participants of the event need to be in a specific place (Maybe in the future it will
  /// check for other place conditions).
  /// </summary>
  /// <returns><c>true</c>, if geo restricted was ised, <c>false</c> otherwise.</returns>
  public bool IsGeoRestricted ()
  {
    // Only the coordinates string decides this; gpsRadius is not checked.
    if (string.IsNullOrEmpty (gpsCoordinates))
    {
      return false;
    }

    return true;
  }
  #endregion

  public bool HasExpired (DateTime? _serverTime)
  {
    // Always false; expiry is handled through HasEnded in CanBePlayed.
    return false;
  }

  #region SCORE_MANAGEMENT
  /// <summary>
  /// The winner's score lies between 100 and 200 and the loser's between 0 and 100, before the
  /// MIN_SCORE floor.
  /// </summary>
  private static float SCORE_QUANTITY = 100f;
  private static int MIN_SCORE = 5;
  /// <summary>
  /// Calculates the match score from a certain player.
  /// </summary>
  /// <returns>The match score from a certain player.</returns>
  public int CalculateMatchScore (MatchResult _result)
  {
    int score = 0;

    // Only the first round's winning fighters are used, whoever the local player is.
    MatchResult.RoundResult roundResult = _result.GetRoundResult (0);
    float averageWinnerHealthNormalized = 0;
    Dictionary<string, MatchResult.FighterResult> fightersResults = roundResult.winnerFightersResults;
    foreach (KeyValuePair<string, MatchResult.FighterResult> keyValuePair in fightersResults)
    {
      float startingHealthNormalized = keyValuePair.Value.startingNormalizedHealth;
      // A starting health of zero or less is replaced by 0.01, so the division stays defined and
      // the ratio is clamped to 1.
      startingHealthNormalized = startingHealthNormalized > 0 ? startingHealthNormalized : 0.01f;
      averageWinnerHealthNormalized += Mathf.Clamp01 (keyValuePair.Value.unboostedHealthNormalized / startingHealthNormalized);
    }
    averageWinnerHealthNormalized = averageWinnerHealthNormalized / fightersResults.Count;

    if (_result.IAmTheWinner ())
    {
      // Example: winner fighters keeping 0.5 and 1.0 of their starting health average 0.75, giving
      // 175 to the winner and 25 to the loser.
      score = Mathf.RoundToInt (averageWinnerHealthNormalized * SCORE_QUANTITY + SCORE_QUANTITY);
    }
    else
    {
      score = Mathf.RoundToInt ((1.0f - averageWinnerHealthNormalized) * SCORE_QUANTITY);
    }

    if (score < MIN_SCORE)
    {
      // A heavy loss still earns at least 5 points.
      score = MIN_SCORE;
    }

    return score;
  }

  /// <summary>
  /// Subclasses supply the two score values per leaderboard, either accumulated or not, as chosen
  /// by the second argument.
  /// </summary>
  public abstract int GetScore1 (string _leaderaboardId, bool _accumulated);

  public abstract int GetScore2 (string _leaderaboardId, bool _accumulated);
  #endregion First / Second Score
}
