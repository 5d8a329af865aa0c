/*
 * Downloads the current live event, configures its carnival roulette and fixed or random match
 * chain, and answers queries and reward calculations about it. Initialize starts a download whose
 * callback runs ConfigureEvent, which installs the event, runs the configurators, registers a
 * configured event with gameData, refreshes the inspector status fields and raises
 * OnLiveEventConfigured. Update polls about once per second while the City state is active and
 * rebuilds the chain of a joined random-match event when that event reports it needs it. The
 * reward methods walk the stages up to the player's stage index, turn hero tokens the player
 * cannot use into hard coins, and merge the generated rewards into one registry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using GameSparks.CloudScript;
using GameSparks.Api.Responses;

using CompanyCenterModel;

public class LiveEventManager : MonoBehaviour
{
    /// <summary>
    /// Starts as a fresh instance so its id and version can be passed to the first download, and is
    /// replaced only by a non-null downloaded event.
    /// </summary>
    public SerializableLiveEvent currentEvent = new SerializableLiveEvent();

    [SerializeField]
    private LiveEventConfigurator debugLiveEvent;
    private bool rouletteConfigured = false;

    private const string LAST_PLAYED_DAY = "PLAYED_DAY";

    private static LiveEventManager instance;
    /// <summary>
    /// Lazily looked up with FindObjectOfType on first access; OnDestroy clears the cache so a
    /// later access searches the scene again.
    /// </summary>
    public static LiveEventManager Instance {
        get {
            if (instance == null)
            {
                instance = FindObjectOfType<LiveEventManager>();
            }
            return instance;
        }
    }

    [SerializeField]
    private CarnivalConfigurator carnivalConfigurator;

    [SerializeField]
    private LiveMatchesFixedConfigurator fixedMatchesConfigurator;
    [SerializeField]
    private LiveMatchesRandomConfigurator randomMatchesConfigurator;

    /// <summary>
    /// Seconds of accumulated frame time between checks in Update.
    /// </summary>
    private const float TIME_TO_CHECK_DAY_CHANGE = 1f;

    /// <summary>
    /// Hard coins granted per unusable hero token in FixRewardForHeroTokens, so 3 tokens with the
    /// default of 10 give 30 coins.
    /// </summary>
    [SerializeField]
    private int heroTokensToHardCoinsConversion = 10;

    private float timeCounter = 0;

    void OnDestroy()
    {
        instance = null;
    }

    void Update()
    {
        // The counter is reset only inside the City check, so outside the City it keeps growing
        // and the check runs on the first City frame.
        if (timeCounter >= TIME_TO_CHECK_DAY_CHANGE)
        {
            if (GameFSM.Instance.ActualGameStateBasedOnCurrentScene() == GameFSM.GameStates.City)
            {
                timeCounter = 0;
                // Only random match chains are rebuilt here; a fixed chain is built once in
                // ConfigureEvent.
                if (ThereIsAnActiveLiveEvent() && currentEvent.ThereIsLiveMathes() && currentEvent.GetLiveMatchesType() == LiveMatchesType.RANDOM)
                {
                    bool isJoined = GameFSM.gameData.IsJoinedToSinglePlayerEvent(currentEvent.GetEventDataID());
                    SerializableLiveMatchesRandom myMatches = (SerializableLiveMatchesRandom)(currentEvent.GetLiveMatches());
                    bool hasToConfigure = myMatches.HasToConfigure(currentEvent);
                    if (isJoined)
                    {
                        if (hasToConfigure)
                        {
                            SerializableChainedMatch chainedMatch = null;
                            // The new chain is stored only when the configurator reports success,
                            // but the reset event is raised after every attempt.
                            if (randomMatchesConfigurator.ConfigureEvent(myMatches, currentEvent, out chainedMatch))
                            {
                                currentEvent.SetChainedMatch(chainedMatch);
                            }
                            if (OnSeasonEventDailyCombatReset != null)
                            {
                                OnSeasonEventDailyCombatReset();
                            }
                        }
                    }
                }
            }
        }
        timeCounter += Time.deltaTime;
    }

    /// <summary>
    /// The callback is invoked with true from the download delegate after ConfigureEvent has run;
    /// nothing here passes false.
    /// </summary>
    public void Initialize(System.Action<bool> callback)
    {
        // In the editor with a developer event id set, the dev date strings are parsed with
        // DateTime.Parse and converted to UTC, so a missing or malformed date throws before any
        // download starts.
        if(UnityEngine.Application.isEditor && !string.IsNullOrEmpty(liveEventIdDev))
        {
            LiveEventContentDownloader.LiveEventInfo eventInfo = new LiveEventContentDownloader.LiveEventInfo();
            eventInfo.eventId = liveEventIdDev;
            eventInfo.previewDate = DateTime.Parse(previewDateDev).ToUniversalTime();
            eventInfo.startDate = DateTime.Parse(startDateDev).ToUniversalTime();
            eventInfo.endDate = DateTime.Parse(endDateDev).ToUniversalTime();

            LiveEventContentDownloader.Instance.DownloadLiveEvent(currentEvent.id, eventInfo, currentEvent.GetVersion(), delegate (SerializableLiveEvent _event)
            {
                this.ConfigureEvent(_event);
                callback(true);
            });
        }
        else
        {
            LiveEventContentDownloader.Instance.DownloadLiveEvent(currentEvent.id, currentEvent.GetVersion(), delegate (SerializableLiveEvent _event)
            {
                this.ConfigureEvent(_event);
                callback(true);
            });
        }
    }

    private void ConfigureEvent(SerializableLiveEvent _event)
    {
        // A null download keeps the previously held event, which is then reconfigured as before.
        if(_event!=null)
            currentEvent = _event;
        if (currentEvent!=null)
        {
            if (currentEvent.ThereIsACanival())
            {
                carnivalConfigurator.ConfigureRoulette(currentEvent.GetTag(),currentEvent.GetCarnival());
            }

            if (currentEvent.ThereIsLiveMathes())
            {
                
                // The fixed path needs the event's declared type, the matches object's own type
                // and the cast all to agree before anything is configured.
                if (currentEvent.GetLiveMatchesType() == LiveMatchesType.FIXED)
                {
                    SerializableChainedMatch chainedMatch = null;
                    bool isConfigured = false;

                    if (currentEvent.GetLiveMatches().GetMatchesType() == LiveMatchesType.FIXED)
                    {
                        SerializableLiveMatchesFixed serializableFixedMatches = (currentEvent.GetLiveMatches() as SerializableLiveMatchesFixed);
                        if (serializableFixedMatches != null)
                        {
                            // The fixed chain is sized by the HQ level at the moment of
                            // configuration.
                            isConfigured = fixedMatchesConfigurator.ConfigureEvent(serializableFixedMatches, GameFSM.gameData.GetHqLevel(), out chainedMatch);
                            if (isConfigured)
                            {
                                serializableFixedMatches.IsConfigured(isConfigured);
                                currentEvent.SetChainedMatch(chainedMatch);
                                GameFSM.gameData.AddNewEvent(currentEvent);
                            }
                        }
                    }
                }
                else
                {
                    SerializableChainedMatch chainedMatch = null;
                    bool isConfigured = false;
                    if (currentEvent.GetLiveMatches().GetMatchesType() == LiveMatchesType.RANDOM)
                    {
                        SerializableLiveMatchesRandom serializableRandomMatches = (currentEvent.GetLiveMatches() as SerializableLiveMatchesRandom);
                        if (serializableRandomMatches != null)
                        {
                            // The same HasToConfigure condition that Update polls decides whether
                            // the random chain is rebuilt at load time.
                            if (serializableRandomMatches.HasToConfigure(currentEvent))
                            {
                                isConfigured = randomMatchesConfigurator.ConfigureEvent(serializableRandomMatches, currentEvent, out chainedMatch);
                                if (isConfigured)
                                {
                                    currentEvent.SetChainedMatch(chainedMatch);
                                    GameFSM.gameData.AddNewEvent(currentEvent);
                                }
                            }
                        }
                    }
                }
            }

            // These mirror the event state for inspection only; preview is true only between the
            // preview date and the start.
            isFinished = currentEvent.HasFinished();
            isInLive = currentEvent.HasStarted() && !currentEvent.HasFinished();
            isInPreview = currentEvent.CanBePreviewed() && !currentEvent.HasStarted();

            // Dates are formatted with the current culture's long date and long time patterns.
            previewDate = string.Format("{0} {1}", currentEvent.PreviewDateTime.ToLongDateString(), currentEvent.PreviewDateTime.ToLongTimeString());
            startDate = string.Format("{0} {1}", currentEvent.StartDateTime.ToLongDateString(), currentEvent.StartDateTime.ToLongTimeString());
            endDate = string.Format("{0} {1}", currentEvent.EndDateTime.ToLongDateString(), currentEvent.EndDateTime.ToLongTimeString());

            // Raised whenever an event is held, even if no configurator succeeded.
            if (OnLiveEventConfigured != null)
            {
                OnLiveEventConfigured(currentEvent);
            }
        }
    }

    public bool ThereIsALiveEvent()
    {
        // True for any event with a real preview date, whether it is upcoming, running or
        // finished.
        return !(currentEvent == null) && currentEvent.PreviewDateTime > DateTime.MinValue;
    }

    public bool ThereIsAnActiveLiveEvent()
    {
        return !(currentEvent == null) && (currentEvent.HasStarted() && !currentEvent.HasFinished());
    }

    /// <summary>
    /// Compares the stored stage index with the next stage the chain gives for the HQ level
    /// recorded at join time; for stageIndex 4, a next index of 4 means complete and 5 means not.
    /// Returns false when no stored data exists for the event.
    /// </summary>
    public bool IsLiveEventComplete()
    {
        bool complete = false;
        LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(currentEvent.id);
        if (liveEventData != null)
        {
            int next = currentEvent.GetChainedMatch().GetNextStageIndex(liveEventData.stageIndex, liveEventData.playerHqLevelWhenJoined);
            if (liveEventData.stageIndex >= next)
            {
                complete = true;
            }
        }
        return complete;
    }

    public ResourceTypes GetResourceTypeForCarnivalResource(CarnivalResources _seasonResource)
    {
        return currentEvent.GetResourceTypeForCarnivalResource(_seasonResource);
    }

    public SerializableCarnival.Theme GetCanivalTheme()
    {
        return currentEvent.GetCarnival().GetTheme();
    }

    public int GetCarnivalSpinCost()
    {
        return currentEvent.GetCarnival().GetCarnivalSpinCost().quantity;
    }

    /// <summary>
    /// Returns null unless the event uses random matches, whose data holds the decoration path.
    /// </summary>
    public string GetCombatDecorationPrefabPath()
    {
        string decorationPath = null;

        if (currentEvent.ThereIsLiveMathes() && currentEvent.GetLiveMatchesType() == LiveMatchesType.RANDOM)
        {
            SerializableLiveMatchesRandom myMatches = (SerializableLiveMatchesRandom)(currentEvent.GetLiveMatches());
            decorationPath = myMatches.GetCombatDecoration();
        }

        return decorationPath;
    }

    /// <summary>
    /// Raised from ConfigureEvent after the event and its configurators have been set up.
    /// </summary>
    public delegate void LiveEventConfigured(SerializableLiveEvent liveEvent);
    public event LiveEventConfigured OnLiveEventConfigured;

    /// <summary>
    /// Raised from Update after a joined random event's daily chain has been rebuilt.
    /// </summary>
    public delegate void SeasonEventDailyCombatsReset();
    public event SeasonEventDailyCombatsReset OnSeasonEventDailyCombatReset;

    /// LIVE EVENT REWARDS ///
    public void UpdateLiveEventReward()
    {
       RewardsRegistry rewardsRegistry= GetCurrentRewardFromEvent();
    }

    /// <summary>
    /// Walks stages 0 through the stored stage index inclusive, so that index must be below the
    /// stage count; only stages flagged with a special reward contribute, each adjusted for hero
    /// tokens.
    /// </summary>
    public List<ChestReward.ChestRewardInfo> GetInfoRewardsFromEventInCurrentStage()
    {
        List<ChestReward.ChestRewardInfo> list = new List<ChestReward.ChestRewardInfo>();
        int prevLeonidas = 0;
        int prevMinotauro = 0;
        int actualStageIndex = GameFSM.gameData.GetLiveEventData(null).stageIndex;
        for (int i = 0; i <= actualStageIndex; i++)
        {
            SerializableChainedMatch.Stage room = this.currentEvent.GetChainedMatch().stages[i];
            if (room.hasSpecialReward)
            {
                ChestReward.ChestRewardInfo specialRewardFix= this.FixRewardForHeroTokens(room.specialReward, ref prevLeonidas, ref prevMinotauro);
                list.Add(specialRewardFix);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns null when the stored data has no reward waiting to be claimed; otherwise it builds
    /// the registry from every special reward up to the current stage.
    /// </summary>
    public RewardsRegistry GetCurrentRewardFromEvent()
    {
        RewardsRegistry rewardsRegistry = null;
        LiveEventData data = GameFSM.gameData.GetLiveEventData(currentEvent.GetEventDataID());

        if (data.hasRewardToBeClaimed)
        {
            rewardsRegistry = this.GetRewardsEventFromRewardsInfo(GetInfoRewardsFromEventInCurrentStage());
        }

        return rewardsRegistry;
    }

    /// <summary>
    /// The first non-empty generated reward becomes the result and every later one is merged into
    /// it; an empty list or all-empty rewards give null.
    /// </summary>
    public RewardsRegistry GetRewardsEventFromRewardsInfo(List<ChestReward.ChestRewardInfo> _list)
    {
        RewardsRegistry rewardsRegistry = null;
        int metaLevel = GameFSM.gameData.GetFightersTweakedMetalevel();
        for (int i = 0; i < _list.Count; i++)
        {
            RewardsRegistry reward = GameFSM.Instance.prefabs.chestRewardGenerator.GenerateReward(_list[i], metaLevel, String.Empty, false, true);
            if (reward != null && reward.GetTotalNumberOfRewards(true) != 0)
            {
                if (rewardsRegistry == null)
                    rewardsRegistry = reward;
                else
                    rewardsRegistry.Merge(reward);

            }
        }
        return rewardsRegistry;
    }

    /// <summary>
    /// Only resources whose name contains "Token" are checked; each one the player cannot use has
    /// its quantity set to zero in the resource list, and its value is added as hard coins. For
    /// example, 2 Xena tokens after Xena is unlocked add 20 coins and leave quantity 0.
    /// </summary>
    public ChestReward.ChestRewardInfo FixRewardForHeroTokens(ChestReward.ChestRewardInfo _reward, ref int _prevLeonidas, ref int _prevMinotaur)
    {
        ChestReward.ChestRewardInfo newReward = _reward;
        List<ChestReward.ResourceAndQuantity> resourcesInfo = newReward.guaranteeResources;

        for (int i = 0; i < resourcesInfo.Count; i++)
        {
            if (resourcesInfo[i].reward.Contains("Token"))
            {
                bool receivedInPrev = true;
                if (resourcesInfo[i].reward.Contains("Leonidas"))
                {
                    receivedInPrev = CheckHeroTokenCanBeReceived(resourcesInfo[i].reward);
                }
                else
                {
                    receivedInPrev = CheckHeroTokenCanBeReceived(resourcesInfo[i].reward);
                }
                if (receivedInPrev == false)
                {
                    newReward.hardCoinsContent += resourcesInfo[i].quantity * heroTokensToHardCoinsConversion;
                    resourcesInfo[i].quantity = 0;
                }
            }
        }
        return newReward;
    }

    /// <summary>
    /// Names are matched by case-sensitive substring in the order Leonidas, Minotauro, Xena, so the
    /// first match decides; names matching none default to receivable.
    /// </summary>
    public bool CheckHeroTokenCanBeReceived(string _resourceName)
    {
        bool canBeReceived = true;
        if (_resourceName.Contains("Leonidas"))
        {
            canBeReceived = (FighterManager.Instance.heroesUnlocks.HasAllHeroesUnlocks()==false);
        }
        else if (_resourceName.Contains("Minotauro"))
        {
            canBeReceived = (FighterManager.Instance.heroesUnlocks.HasAllCriaturesUnlocks()==false);
        }
        else if (_resourceName.Contains("Xena"))
        {
            canBeReceived = (FighterManager.Instance.heroesUnlocks.HasXenaUnlock()==false);
        }
        return canBeReceived;
    }


    /// <summary>
    /// Written by ConfigureEvent so the event state is visible in the inspector; no logic in this
    /// class reads them.
    /// </summary>
    [Header("This is for Editor, only to see the current state of the event")]
    [SerializeField] private bool isInPreview = false;
    [SerializeField] private bool isInLive = false;
    [SerializeField] private bool isFinished = false;
    [SerializeField] public string previewDate;
    [SerializeField] public string startDate;
    [SerializeField] public string endDate;

    /// <summary>
    /// Used by Initialize only in the editor and only when the id is non-empty; the three date
    /// strings must then be parseable by DateTime.Parse.
    /// </summary>
    [Header("Developer Test LiveEvent")]
    [SerializeField] private string liveEventIdDev;
    [SerializeField] private string previewDateDev;
    [SerializeField] private string startDateDev;
    [SerializeField] private string endDateDev;
}
