/*
 * Tracks single-player live events in three lists by date state (preview, active, finished) and
 * keeps those lists current. Events enter through RegisterEvent. It skips ids the saved game marks
 * inactive, configures the event for the player's HQ level, stamps that level into the event's
 * saved data, and then files the event by HasFinished, HasStarted and CanBePreviewed. Update
 * re-files events about once a second as their dates pass. The reward methods collect the special
 * rewards of every stage reached, turn hero tokens the player can no longer use into hard coins,
 * and merge the generated rewards into one registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SinglePlayerEventsManager : MonoBehaviour
{
      /// <summary>
      /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
      /// it is destroyed.
      /// </summary>
      public static SinglePlayerEventsManager Instance { get; private set; }

      public static event Action OnAllSinglePlayerEventRegister;

      public SinglePlayerEventConfigurator            singlePlayerEventConfigurator;
      public SinglePlayerEventConfigurator            developmentSinglePlayerEvent;
      /// <summary>
      /// Hard coins paid for each hero token cut from a reward; at the default of 10, three surplus
      /// tokens become 30 hard coins.
      /// </summary>
      public int                                      heroTokensToHardCoinsConversion = 10;

      public List<SerializableSinglePlayerEvent>      activeEvents = new List<SerializableSinglePlayerEvent>();
      public List<SerializableSinglePlayerEvent>      previewEvents = new List<SerializableSinglePlayerEvent>();
      public List<SerializableSinglePlayerEvent>      finishedEvents = new List<SerializableSinglePlayerEvent>();
      /// <summary>
      /// Events passed to ManuallyRegisterConfiguredEvent, kept unique by id; ClearEventsCollection
      /// spares list entries whose id appears here.
      /// </summary>
      private List<SerializableSinglePlayerEvent>     manuallyRegisteredEvents = new List<SerializableSinglePlayerEvent>();
      /// <summary>
      /// Filled only by RegisterAllEvent, with every event it configures whatever its dates;
      /// GetAllServerEvents hands out a copy.
      /// </summary>
      public  List<SerializableSinglePlayerEvent>     allEvents = new List<SerializableSinglePlayerEvent>();

      /// <summary>
      /// Seconds of accumulated frame time between date checks in Update.
      /// </summary>
      private const float  TIME_TO_CHECK_DATES = 1;

      /// <summary>
      /// Number of image callbacks received in the current GetImagesFromAllEvents run; reset to
      /// zero when that run starts.
      /// </summary>
      private int  donwloadedImagesCount;
      private float timeCounter = 0;

      private void Awake()
      {
            Instance = this;
      }

      private void Start()
      {
            // Also called from GameFSM_OnOnlineInitialized; UpdateOrAdd replaces an entry with the
            // same id, so the second call updates the development event instead of listing it
            // twice.
            AddDevelopmentEvent();
      }

      private void OnEnable()
      {
            GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
      }

      private void GameFSM_OnOnlineInitialized()
      {
            // Unsubscribes first, so one subscription leads to exactly one run of this handler.
            GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
            AddDevelopmentEvent();
      }

      private void OnDestroy()
      {
            Instance = null;
      }

      private void Update()
      {
            // The counter is tested before this frame's deltaTime is added, so a check runs on the
            // first frame that begins with at least one second accumulated.
            if (timeCounter >= TIME_TO_CHECK_DATES)
            {
                  timeCounter = 0;
                  // A preview event whose start has passed is removed and re-registered without
                  // configuration, which files it as active, or as finished if its end has also
                  // passed; if RegisterEvent returns early, the event is left out of every list.
                  for (int i = 0; i < previewEvents.Count; i++)
                  {
                        SerializableSinglePlayerEvent eventInfo = previewEvents[i];

                        if (eventInfo.HasStarted())
                        {
                              previewEvents.RemoveAt(i);
                              // Steps back so the element shifted into slot i by RemoveAt is not
                              // skipped.
                              i--;

                              RegisterEvent(eventInfo, false);
                        }
                  }

                  // Runs after the preview pass, so an event just moved into activeEvents is
                  // checked in the same tick; a finished one is re-registered, which files it in
                  // finishedEvents.
                  for (int i = 0; i < activeEvents.Count; i++)
                  {
                        SerializableSinglePlayerEvent eventInfo = activeEvents[i];

                        if (eventInfo.HasFinished())
                        {
                              activeEvents.RemoveAt(i);
                              i--;

                              RegisterEvent(eventInfo, false);
                        }
                  }
            }

            timeCounter += Time.deltaTime;
      }

      public SerializableSinglePlayerEvent SearchEventInAllLists(string _eventId)
      {
            // Searches preview, then active, then finished, and returns the first match, or null
            // when no list holds the id.
            SerializableSinglePlayerEvent eventFound = SearchEvent(_eventId, previewEvents, false);

            if (eventFound == null)
            {
                  eventFound = SearchEvent(_eventId, activeEvents, false);
            }

            if (eventFound == null)
            {
                  eventFound = SearchEvent(_eventId, finishedEvents, false);
            }

            return eventFound;
      }

      public SerializableSinglePlayerEvent SearchActiveEvent(string _eventId)
      {
            return SearchEvent(_eventId, activeEvents, true);
      }

      /// <summary>
      /// Linear scan by GetId that stops at the first match; returns null when nothing matches or
      /// the list is empty.
      /// </summary>
      private SerializableSinglePlayerEvent SearchEvent(string _eventId, List<SerializableSinglePlayerEvent> _collection, bool _showError)
      {
            SerializableSinglePlayerEvent foundEvent = null;

            for (int i = 0; i < _collection.Count; i++)
            {
                  if (_collection[i].GetId() == _eventId)
                  {
                        foundEvent = _collection[i];
                        break;
                  }
            }

            return foundEvent;
      }

      public bool ThereIsAnActiveSinglePlayerEvent()
      {
            return activeEvents.Count > 0;
      }

      public bool ThereIsAPreviewSinglePlayerEvent()
      {
            return previewEvents.Count > 0;
      }

      //Donwloading images
      public IEnumerator GetImagesFromAllEvents()
      {
            // Snapshot of the three lists, so events registered while the coroutine waits are
            // neither requested nor counted.
            List<SerializableSinglePlayerEvent> eventInfos = GetAllEvents();
            int allEventsCount = eventInfos.Count;
            donwloadedImagesCount = 0;

            // Every request is started without waiting; completion is tracked only through the
            // callback count.
            for (int i = 0; i < allEventsCount; ++i)
            {
                  GetEventImage(eventInfos[i]);
            }

            // Waits frame by frame until every image has been counted. A failed download is never
            // counted, so the wait ends after the downloader's timeout.
            float waitLimit = Time.unscaledTime + ImageDownloader.Instance.downloadTimeout;
            while (allEventsCount > donwloadedImagesCount && Time.unscaledTime < waitLimit)
            {
                  yield return null;
            }

            // Set once the wait ends, whether or not every image arrived before the limit.
            GameFSM.Instance.downloadContentState.allSinglePlayerEventsImagesDownloaded = true;
      }

      //Surely we wont have an active event with no image, so at this point we dont check the NULL of the img.
      public void GetEventImage(SerializableSinglePlayerEvent _singlePlayerEvent)
      {
            // The request path is the fixed DOWNLOAD_SERVER_URL prefix followed by the event's
            // imgUrl; ImagedDonwloaded is the completion callback that GetImagesFromAllEvents
            // counts.
            ImageDownloader.Instance.GetImage(DOWNLOAD_SERVER_URL + _singlePlayerEvent.imgUrl, ImagedDonwloaded, true);
      }

      static readonly string DOWNLOAD_SERVER_URL = "gladiators-heroes/";

      public void ImagedDonwloaded(Texture2D _image)
      {
            // Counts every callback, whatever texture it carries; GetImagesFromAllEvents stops
            // waiting once this reaches its event count.
            ++donwloadedImagesCount;
      }

      /// <summary>
      /// Builds a new list on each call, ordered active, finished, then preview, so callers can
      /// change it without touching the manager's lists.
      /// </summary>
      public List<SerializableSinglePlayerEvent> GetAllEvents()
      {
            List<SerializableSinglePlayerEvent> allEvents = new List<SerializableSinglePlayerEvent>();
            allEvents.AddRange(activeEvents);
            allEvents.AddRange(finishedEvents);
            allEvents.AddRange(previewEvents);

            return allEvents;
      }

      public List<SerializableSinglePlayerEvent> GetAllServerEvents()
      {
            List<SerializableSinglePlayerEvent> allEvents = new List<SerializableSinglePlayerEvent>();
            allEvents.AddRange(this.allEvents);

            return allEvents;
      }

      /// <summary>
      /// Returns null unless the saved data flags a pending reward and the id is in one of the
      /// three lists. Otherwise it returns one merged reward built from every special reward from
      /// stage 0 up to the saved current stage. With _claimReward set, the result, null or not, is
      /// stored as pending, and the event's flags are switched to claimed.
      /// </summary>
      public RewardsRegistry GetCurrentRewardFromEvent(string _eventId, bool _claimReward = false)
      {
            RewardsRegistry rr = null;
            LiveEventData eventData = GameFSM.gameData.GetLiveEventData(_eventId);

            // The id must have saved live data, because eventData is dereferenced here and in the
            // claim step without a check.
            if (eventData.hasRewardToBeClaimed)
            {
                  SerializableSinglePlayerEvent serializableSinglePlayerEvent = SearchEventInAllLists(_eventId);

                  if (serializableSinglePlayerEvent != null)
                  {
                        List<ChestReward.ChestRewardInfo> infoReward = GetInfoRewardsFromEventInCurrentStage(GetEventFromId(_eventId), GameFSM.gameData.GetCurrentStageByEventId(_eventId));
                        rr = GetRewardsEventFromRewardsInfo(infoReward);
                  }
            }

            if (_claimReward)
            {
                  GameFSM.gameData.StorePendingReward(rr);
                  eventData.hasRewardToBeClaimed = false;
                  eventData.isClaimed = true;
            }

            return rr;
      }

      //////////////REWARDS//////////////

      public SerializableSinglePlayerEvent GetEventFromId(string _eventId)
      {
            // Unlike SearchEvent, this loop does not stop at a match, so an id found in several
            // lists returns its last occurrence in active, finished, preview order.
            SerializableSinglePlayerEvent foundEvent = null;
            List<SerializableSinglePlayerEvent> searchEvent = GetAllEvents();

            for (int i = 0; i < searchEvent.Count; i++)
            {
                  if (searchEvent[i].GetId() == _eventId)
                  {
                        foundEvent = searchEvent[i];
                  }
            }

            return foundEvent;
      }

      public RewardsRegistry GetRewardsEventFromRewardsInfo(List<ChestReward.ChestRewardInfo> _list)
      {
            RewardsRegistry rewards = null;
            // The level is read once and used for every reward generated from the list.
            int tweakedMetalevel = GameFSM.gameData.GetFightersTweakedMetalevel();

            for (int i = 0; i < _list.Count; ++i)
            {
                  RewardsRegistry resources = GameFSM.Instance.prefabs.chestRewardGenerator.GenerateReward(_list[i], tweakedMetalevel, string.Empty, false, true);

                  // Entries that generate nothing are skipped, so the result is null when the list
                  // is empty or no entry yields any reward.
                  if (resources == null || resources.GetTotalNumberOfRewards(true) == 0)
                  {
                        continue;
                  }

                  if (rewards == null)
                  {
                        rewards = resources;
                  }
                  else
                  {
                        // Later rewards are merged into the first non-empty registry, and that
                        // registry is the object returned.
                        rewards.Merge(resources);
                  }
            }

            return rewards;
      }

      /// <summary>
      /// The event's chainedMatches.stages must hold at least _currentStage + 1 entries, because
      /// the loop reads index _currentStage inclusive.
      /// </summary>
      public List<ChestReward.ChestRewardInfo> GetInfoRewardsFromEventInCurrentStage(SerializableSinglePlayerEvent _singlePlayerEvent, int _currentStage)
      {
            List<ChestReward.ChestRewardInfo> rewardList = new List<ChestReward.ChestRewardInfo>();

            // Tokens already granted by earlier stages of this walk, passed by ref so each stage's
            // cap counts them. For example, a hero needs 10, the player owns 6 and stage 1 grants
            // 3: a stage 2 offering 3 more keeps 1 token and converts 2 to hard coins.
            int prevLeonidas = 0;
            int prevMinotaur = 0;

            for (int i = 0; i <= _currentStage; ++i)
            {
                  SerializableChainedMatch.Stage st = _singlePlayerEvent.chainedMatches.stages[i];

                  if (st.hasSpecialReward)
                  {
                        ChestReward.ChestRewardInfo _reward = FixRewardForHeroTokens(st.specialReward, ref prevLeonidas, ref prevMinotaur);

                        rewardList.Add(_reward);
                  }
            }

            return rewardList;
      }

      /// <summary>
      /// Finds an event whose saved data has isNew set. The active pass runs after the preview pass
      /// and overwrites its result, so a new active event wins over a new preview one; within each
      /// list, the first match wins.
      /// </summary>
      public SerializableSinglePlayerEvent GetNewEvent()
      {
            SerializableSinglePlayerEvent _event = null;

            for (int i = 0; i < previewEvents.Count; i++)
            {
                  LiveEventData eventData = GameFSM.gameData.GetLiveEventData(previewEvents[i].id);

                  if (eventData != null && eventData.isNew == true)
                  {
                        _event = previewEvents[i];
                        break;
                  }
            }

            for (int i = 0; i < activeEvents.Count; i++)
            {
                  LiveEventData eventData = GameFSM.gameData.GetLiveEventData(activeEvents[i].id);

                  if (eventData != null && eventData.isNew == true)
                  {
                        _event = activeEvents[i];
                        break;
                  }
            }

            return _event;
      }

      /// <summary>
      /// Returns false when the event has no saved data. Otherwise it asks chainedMatches for the
      /// stage after _eventData.stageIndex, given the HQ level recorded when the player joined. The
      /// event counts as complete when that index is not past the current one.
      /// </summary>
      public bool IsSinglePlayerEventCompleted(SerializableSinglePlayerEvent _event, SinglePlayerEventData _eventData)
      {
            bool completed = false;
            LiveEventData eventData = GameFSM.gameData.GetLiveEventData(_event.id);

            if (eventData != null)
            {
                  int nextStageIndex = _event.chainedMatches.GetNextStageIndex(_eventData.stageIndex, eventData.playerHqLevelWhenJoined);

                  if (_eventData.stageIndex >= nextStageIndex)
                  {
                        completed = true;
                  }
            }

            return completed;
      }

      /// <summary>
      /// The id must have saved data; the stage index is written without a check.
      /// </summary>
      public void SetSinglePlayerEventStage(string _eventId, int _stage)
      {
            LiveEventData eventData = GameFSM.gameData.GetLiveEventData(_eventId);
            eventData.stageIndex = _stage;
      }

      /// <summary>
      /// The id is recorded once even if this is called repeatedly, but the event is registered on
      /// every call, replacing any listed copy with the same id. Configuration is passed as false,
      /// so the event is filed exactly as given.
      /// </summary>
      public void ManuallyRegisterConfiguredEvent(SerializableSinglePlayerEvent _configuredSinglePlayerEvent)
      {
            if (!manuallyRegisteredEvents.Exists(x => x.GetId() == _configuredSinglePlayerEvent.GetId()))
            {
                  manuallyRegisteredEvents.Add(_configuredSinglePlayerEvent);
            }

            RegisterEvent(_configuredSinglePlayerEvent, false);
      }

      //Adding a dev event
      private void AddDevelopmentEvent()
      {
            // Runs only in debug builds or with the developer menu on, and only if a development
            // configurator is assigned; unlike other re-registrations, this event is configured
            // when it is registered.
            if (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled)
            {
                  if (developmentSinglePlayerEvent != null)
                  {
                        RegisterEvent(developmentSinglePlayerEvent.serializableEventTemplate, true, true);
                  }
            }
      }

      /// <summary>
      /// Ids in the saved inactive set are ignored. Finished is tested before started, and started
      /// before previewable, so an event past its end goes to finishedEvents even though it has
      /// also started. An event matching none of the three tests is not listed anywhere.
      /// </summary>
      private void RegisterEvent(SerializableSinglePlayerEvent _event, bool _configurationNeeded, bool _developmentEvent = false)
      {
            if (GameFSM.gameData.inactiveEvents.ContainsKey(_event.GetId()))
            {
                  return;
            }

            bool configureResult = ConfigureEventAndSave(_event, _configurationNeeded);

            if (configureResult == false)
            {
                  return;
            }

            if (_event.HasFinished())
            {
                  UpdateOrAdd(_event, finishedEvents);
            }
            else if (_event.HasStarted())
            {
                  UpdateOrAdd(_event, activeEvents);
            }
            else if (_event.CanBePreviewed())
            {
                  UpdateOrAdd(_event, previewEvents);
            }
      }

      private void RegisterAllEvent (SerializableSinglePlayerEvent _event, bool _developmentEvent = false)
      {
            bool configureResult = ConfigureEventAndSave(_event, true);

            if (configureResult == false) return;

            allEvents.Add(_event);
      }

      /// <summary>
      /// Chooses the HQ level the event is built for: the level stored when the player first joined
      /// if the event is already saved, otherwise the current HQ level. With _configure false, this
      /// step counts as a success. On success, the chosen level is written only when the stored
      /// level is still 0, so an already recorded level is kept.
      /// </summary>
      private bool ConfigureEventAndSave (SerializableSinglePlayerEvent _event, bool _configure)
      {
            string _id           = _event.GetId();
            bool alreadyAdded    = GameFSM.gameData.IsEventAlreadyAdded(_id);

            int levelForHqCalculation;

            if (alreadyAdded)
            {
                  LiveEventData eventData = GameFSM.gameData.GetLiveEventData(_id);
                  levelForHqCalculation = eventData.playerHqLevelWhenJoined;
            }
            else
            {
                  levelForHqCalculation = GameFSM.gameData.GetHqLevel();
            }

            bool configureSuccess;

            if (_configure)
            {
                  configureSuccess = singlePlayerEventConfigurator.ConfigureEvent(_event, levelForHqCalculation);
            }
            else
            {
                  configureSuccess = true;
            }

            if (configureSuccess)
            {
                  LiveEventData eventData = GameFSM.gameData.GetLiveEventData(_id);

                  if (eventData != null && eventData.playerHqLevelWhenJoined == 0)
                  {
                        eventData.SetHqLevelForThisEvent(levelForHqCalculation);
                  }
            }

            return configureSuccess;
      }

      /// <summary>
      /// Replacing in place keeps the event's position, so re-registering an id neither duplicates
      /// nor reorders it.
      /// </summary>
      private void UpdateOrAdd(SerializableSinglePlayerEvent _event, List<SerializableSinglePlayerEvent> _collection)
      {
            int foundIndex = -1;

            for (int i = 0; i < _collection.Count; ++i)
            {
                  if (_collection[i].GetId() == _event.GetId())
                  {
                        foundIndex = i;
                        break;
                  }
            }

            if (foundIndex == -1)
                  _collection.Add(_event);
            else
                  _collection[foundIndex] = _event;
      }

      /// <summary>
      /// With no manual events the list is emptied; otherwise only entries whose id matches a
      /// manually registered event remain.
      /// </summary>
      private void ClearEventsCollection(List<SerializableSinglePlayerEvent> _collection)
      {
            if (manuallyRegisteredEvents.Count == 0)
            {
                  _collection.Clear();
            }
            else
            {
                  _collection.RemoveAll(x => !manuallyRegisteredEvents.Exists(y => y.GetId() == x.id));
            }
      }

      /// <summary>
      /// Counts how many of _quantityToAdd tokens fit before the hero's unlock cost is reached,
      /// starting from the owned amount plus _prevQuantity, and adds that count to _quantityAdded.
      /// Returns false if the hero is already unlocked. Otherwise it returns the result of the last
      /// unit's check, so false means at least one token did not fit, and a _quantityToAdd of 0
      /// returns true. Example: cost 10, owned 8, previous 0 and adding 5 gives 2 added and false.
      /// </summary>
      public bool CheckHeroTokenCanBeReceived(string _resourceName, int _quantityToAdd, ref int _quantityAdded, int _prevQuantity)
      {
            bool result = true;

            HeroFigtherSO hero = null;

            if (_resourceName.Contains("Leonidas"))
            {
                  hero = FighterManager.Instance.heroesUnlocks.GetHeroByName("LEONIDAS_NAME");
            }
            else if (_resourceName.Contains("Minotauro"))
            {
                  hero = FighterManager.Instance.heroesUnlocks.GetHeroByName("MINOTAURO_NAME");
            }

            if (hero.isUnlocked())
            {
                  result = false;
            }
            else
            {
                  // Only the first entry of the hero's unlock cost sets both the resource counted
                  // and the cap.
                  ResourceTypes resourceType = hero.costToUnlockByResources[0].type;
                  int currentNumber = GFFResourcesManager.Instance.GetResource(resourceType, true) + _prevQuantity;

                  int amountToUnlock = hero.costToUnlockByResources[0].quantity;

                  for (int i = 0; i < _quantityToAdd; ++i)
                  {
                        result = (currentNumber < amountToUnlock);
                        if (result == true)
                        {
                              currentNumber++;
                              _quantityAdded++;
                        }
                  }
            }

            return result;
      }

      /// <summary>
      /// Walks the guaranteed resources whose name contains "Token". Names containing "Leonidas"
      /// use the Leonidas running count; every other token name uses the Minotaur count. When only
      /// part of a token's quantity fits, the quantity is cut to that part and the rest is paid
      /// into hardCoinsContent at heroTokensToHardCoinsConversion each. At the default rate, 5
      /// tokens of which 2 fit become 2 tokens plus 30 hard coins.
      /// </summary>
      public ChestReward.ChestRewardInfo FixRewardForHeroTokens(ChestReward.ChestRewardInfo _reward, ref int _prevLeonidas, ref int _prevMinotaur)
      {
            ChestReward.ChestRewardInfo newReward = _reward;
            List<ChestReward.ResourceAndQuantity> newGuaranteeResources = newReward.guaranteeResources;

            for (int i = 0; i < newGuaranteeResources.Count; ++i)
            {
                  int quantityAdded = 0;

                  if (newGuaranteeResources[i].reward.Contains("Token"))
                  {
                        bool result = true;
                        if (newGuaranteeResources[i].reward.Contains("Leonidas"))
                        {
                              result = CheckHeroTokenCanBeReceived(newGuaranteeResources[i].reward, newGuaranteeResources[i].quantity, ref quantityAdded, _prevLeonidas);
                              _prevLeonidas += quantityAdded;
                        }
                        else
                        {
                              result = CheckHeroTokenCanBeReceived(newGuaranteeResources[i].reward, newGuaranteeResources[i].quantity, ref quantityAdded, _prevMinotaur);
                              _prevMinotaur += quantityAdded;
                        }

                        if (!result)
                        {
                              int amountLeft = newGuaranteeResources[i].quantity - quantityAdded;
                              newReward.hardCoinsContent += (amountLeft * heroTokensToHardCoinsConversion);

                              newGuaranteeResources[i].quantity = quantityAdded;
                        }
                  }
            }

            return newReward;
      }
}
