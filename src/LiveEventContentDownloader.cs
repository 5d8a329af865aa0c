/*
 * Fetches a live event definition in stages. First a DeltaDNA engagement yields the current event
 * id and its preview, start and end dates. Then the event is read from a GameSparks collection
 * through GFFOnlineManager, and its carnival and its matches (fixed or random) are pulled from
 * their own collections and attached. Every remote call reports through a callback; the coroutines
 * make these steps run in order by setting a bool in each callback and yielding one frame at a
 * time until it flips. The caller's callback then receives the assembled event, or null.
 */
using System;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using DeltaDNA;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class LiveEventContentDownloader : MonoBehaviour
{
    private static LiveEventContentDownloader instance;
    /// <summary>
    /// On first access the component is found in the scene and cached; if none exists, this returns
    /// null and searches again on the next access.
    /// </summary>
    public static LiveEventContentDownloader Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<LiveEventContentDownloader>();

                if (instance == null)
                {

                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Collection names passed to GFFOnlineManager. Fixed and random matches are both read from the
    /// same matches collection.
    /// </summary>
    private const string LIVE_EVENT_CARNIVAL_COLLECTION_NAME = "liveEventsCarnival";
    private const string LIVE_EVENT_MATCHES_COLLECTION_NAME = "liveEventsMatches";
    private const string LIVE_EVENT_COLLECTION_NAME = "liveEvents";

    /// <summary>
    /// Decision point sent to DeltaDNA when asking which live event is current.
    /// </summary>
    private const string LIVE_EVENT_DECISION_POINT = "LiveEvents";

    /// <summary>
    /// Without a LiveEventInfo, the DeltaDNA step runs first; the overload below skips it and uses
    /// the info it is given.
    /// </summary>
    public void DownloadLiveEvent(string liveEventId, int liveEventVersion, System.Action<SerializableLiveEvent> _callback)
    {
        StartCoroutine(DonwloadLiveEventCourutine(liveEventId, liveEventVersion, _callback));
    }

    public void DownloadLiveEvent(string liveEventId, LiveEventContentDownloader.LiveEventInfo liveEventInfo, int liveEventVersion, System.Action<SerializableLiveEvent> _callback)
    {
        StartCoroutine(DonwloadLiveEventCourutine(liveEventId, liveEventInfo, liveEventVersion, _callback));
    }

    /// <summary>
    /// This coroutine ends once it has started the second coroutine as a separate one, so a caller
    /// that yields on it does not wait for the download; the result arrives only through the
    /// callback.
    /// </summary>
    public IEnumerator DonwloadLiveEventCourutine(string liveEventId, int liveEventVersion, System.Action<SerializableLiveEvent> callback)
    {
        bool downloadDeltaDNAInfo = false;

        LiveEventContentDownloader.LiveEventInfo liveEventInfo = null;
        GetLiveEventFromDeltaDNA(LIVE_EVENT_DECISION_POINT, (LiveEventContentDownloader.LiveEventInfo _liveEventInfo) =>
        {
            liveEventInfo = _liveEventInfo;
            downloadDeltaDNAInfo = true;
        });

        // Waits until the DeltaDNA callback has run. There is no time limit, so the loop ends only
        // when that callback fires.
        while (!downloadDeltaDNAInfo)
        {
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(DonwloadLiveEventCourutine(liveEventId, liveEventInfo, liveEventVersion, callback));
    }

    /// <summary>
    /// A null info gives a null result. Dates from DeltaDNA always overwrite the fetched event's
    /// dates, and content is only fetched for an accepted event. Carnival and matches that fail to
    /// load are left out, without failing the whole download.
    /// </summary>
    public IEnumerator DonwloadLiveEventCourutine(string liveEventId, LiveEventContentDownloader.LiveEventInfo liveEventInfo, int liveEventVersion, System.Action<SerializableLiveEvent> callback)
    {
        SerializableLiveEvent liveEvent = null;
        bool donwloadLiveEventFromGameSparks = false;
        bool mustDonwloadTheContent = false;
        if (liveEventInfo != null)
        {
            // Asking for "e1" version 3 while DeltaDNA reports "e1" loads e1 at version 3. If
            // DeltaDNA reports "e2" instead, e2 is loaded with version -1, so the caller gets a
            // different event than it asked for.
            if (liveEventId == liveEventInfo.eventId)
            {
                GetLiveEventFromGameSparks(liveEventId, liveEventVersion, (SerializableLiveEvent _event) =>
                {
                    // A fetched event whose id differs from the requested one is discarded, so the
                    // final result is null.
                    if (_event != null && _event.id == liveEventId)
                    {
                        liveEvent = _event;
                        liveEvent.SetDates(liveEventInfo.previewDate, liveEventInfo.startDate, liveEventInfo.endDate);
                        mustDonwloadTheContent = true;
                    }
                    else
                    {
                        liveEvent = null;
                        mustDonwloadTheContent = false;
                    }

                    donwloadLiveEventFromGameSparks = true;
                });
            }
            else
            {
                GetLiveEventFromGameSparks(liveEventInfo.eventId, -1, (SerializableLiveEvent _event) =>
                {
                    if (_event != null)
                    {
                        liveEvent = _event;
                        liveEvent.SetDates(liveEventInfo.previewDate, liveEventInfo.startDate, liveEventInfo.endDate);
                        mustDonwloadTheContent = true;
                    }
                    else
                    {
                        liveEvent = null;
                        mustDonwloadTheContent = false;
                    }

                    donwloadLiveEventFromGameSparks = true;
                });
            }

            while (!donwloadLiveEventFromGameSparks)
            {
                yield return new WaitForEndOfFrame();
            }

            // Only an accepted event reaches this point with a non-null liveEvent; otherwise the
            // null result goes straight to the callback.
            if (mustDonwloadTheContent)
            {
                if (!string.IsNullOrEmpty(liveEvent.GetCarnivalId()))
                {
                    bool downloadCarnival = false;
                    // A null carnival still ends the wait; the event is simply left without one.
                    GetCarnivalFromGameSparks(liveEvent.GetCarnivalId(), 0, (SerializableCarnival carnival) =>
                    {
                        downloadCarnival = true;
                        if (carnival != null)
                        {
                            liveEvent.SetCarnival(carnival);
                        }
                    });

                    while (!downloadCarnival)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                if (!string.IsNullOrEmpty(liveEvent.GetLiveMatchesId()))
                {
                    bool donwloadMathes = false;

                    // Only LiveMatchesType.FIXED uses the fixed loader; every other type is read
                    // as random matches.
                    if (liveEvent.GetLiveMatchesType() == LiveMatchesType.FIXED)
                    {
                        GetLiveMatchesFixed(liveEvent.GetLiveMatchesId(), (SerializableLiveMatchesFixed liveMatches) =>
                        {
                            donwloadMathes = true;
                            if (liveMatches != null)
                                liveEvent.SetLiveMatches(liveMatches);
                        });
                    }
                    else
                    {
                        GetLiveEventMatchesRandom(liveEvent.GetLiveMatchesId(), (SerializableLiveMatchesRandom liveMatches) =>
                        {
                            donwloadMathes = true;
                            if (liveMatches != null)
                                liveEvent.SetLiveMatches(liveMatches);
                        });
                    }

                    while (!donwloadMathes)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }
        else
        {
            liveEvent = null;
        }

        // The event may be only partly filled here if its carnival or matches failed to load.
        if (callback != null)
        {
            callback.Invoke(liveEvent);
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Asks DeltaDNA for the engagement at the decision point and maps the reply to a
    /// LiveEventInfo. Cached replies, a missing or empty "parameters" dictionary, and a missing
    /// "eventParams" all give null. In every branch _OnComplete is called once. The info is built
    /// from both dictionaries merged into one string map.
    /// </summary>
    public void GetLiveEventFromDeltaDNA(string _decisionPoint, Action<LiveEventContentDownloader.LiveEventInfo> _OnComplete)
    {
        Engagement engagements = new Engagement(_decisionPoint);
        Singleton<DDNA>.Instance.RequestEngagement(
            engagements,
            (Dictionary<string, object> response) =>
            {
                LiveEventContentDownloader.LiveEventInfo liveEventInfo = null;
                object objVal;
                var isCached = false;
                // A missing "isCachedResponse" key leaves isCached false, so the reply is treated
                // as fresh.
                response.TryGetValue("isCachedResponse", out objVal);
                if (objVal != null)
                    isCached = (bool)objVal;

                if (!isCached)
                {
                    bool found = response.TryGetValue("parameters", out objVal);
                    if (found)
                    {
                        var decisions = new Dictionary<string, string>();


                        var variants = new Dictionary<string, object>();
                        // The value must be a Dictionary<string, object>; any other type makes
                        // this cast throw.
                        variants = (Dictionary<string, object>)objVal;
                        if (variants != null)
                        {
                            foreach (var variant in variants)
                            {
                                // Values are turned into strings with ToString, so numbers arrive
                                // as text that GetLiveEventFromDictionary parses later.
                                decisions.Add(variant.Key, variant.Value.ToString());
                            }
                            if (decisions.Count > 0)
                            {

                                object objValEvent;
                                bool foundEvent = response.TryGetValue("eventParams", out objValEvent);
                                if (foundEvent)
                                {
                                    var eventDecisions = new Dictionary<string, object>();
                                    eventDecisions = (Dictionary<string, object>)objValEvent;
                                    if (eventDecisions != null)
                                    {
                                        foreach (var variant in eventDecisions)
                                        {
                                            // A key found in both parameters and eventParams makes
                                            // Add throw, because the merged map does not accept
                                            // duplicates.
                                            decisions.Add(variant.Key, variant.Value.ToString());
                                        }
                                        // The info is built only when eventParams is present; with
                                        // parameters alone, the callback receives null.
                                        liveEventInfo = GetLiveEventFromDictionary(decisions);

                                    }
                                }
                                if (_OnComplete != null)
                                    _OnComplete(liveEventInfo);
                            }
                            else
                            {
                                if (_OnComplete != null)
                                    _OnComplete(liveEventInfo);
                            }
                        }
                        else
                        {
                            if (_OnComplete != null)
                                _OnComplete(liveEventInfo);
                        }
                    }
                    else
                    {
                        if (_OnComplete != null)
                            _OnComplete(liveEventInfo);
                    }
                }
                else
                {
                    if (_OnComplete != null)
                        _OnComplete(liveEventInfo);
                }
            }
        );
    }


    /// <summary>
    /// Builds the info from the merged map. The id comes from "liveEventId" and the end date from
    /// the text after '#' in "responseEngagementName". The earlier dates are counted back from the
    /// end date: with end date E, a live duration of 7 and a preview of 2, start is E minus 7 days
    /// and preview is E minus 9 days. A missing id leaves eventId null.
    /// </summary>
    public LiveEventContentDownloader.LiveEventInfo GetLiveEventFromDictionary(Dictionary<string, string> eventParameters)
    {
        string decision = null;
        bool okPreviewDurationToInt = false;
        bool okLiveDurationToInt = false;
        int previewDays = 0;
        int liveDurationDays = 0;
        LiveEventContentDownloader.LiveEventInfo liveEventInfo = new LiveEventContentDownloader.LiveEventInfo();
        var exists = eventParameters.TryGetValue("liveEventId", out decision);
        if (exists)
        {
            liveEventInfo.eventId = decision;
        }
        exists = eventParameters.TryGetValue("responseEngagementName", out decision);
        if (exists)
        {
            // Without a readable end date, the durations are not read at all and every date stays
            // DateTime.MinValue.
            var hasEndDate = GetEventEndDate(decision, out liveEventInfo.endDate);
            if (hasEndDate)
            {
                exists = eventParameters.TryGetValue("eventLiveDuration", out decision);
                if (exists)
                {
                    liveDurationDays = 0;
                    okLiveDurationToInt = int.TryParse(decision, out liveDurationDays);
                    if (!okLiveDurationToInt)
                    {

                    }
                }

                exists = eventParameters.TryGetValue("eventPreviewDuration", out decision);
                if (exists)
                {
                    previewDays = 0;
                    okPreviewDurationToInt = int.TryParse(decision, out previewDays);
                    if (!okPreviewDurationToInt)
                    {

                    }
                }

                // Both durations must parse; if either fails, the end date is set but start and
                // preview stay DateTime.MinValue.
                if (okLiveDurationToInt)
                {
                    if (okPreviewDurationToInt)
                    {
                        liveEventInfo.startDate = liveEventInfo.endDate.AddDays(-liveDurationDays);
                        liveEventInfo.previewDate = liveEventInfo.startDate.AddDays(-previewDays);
                    }
                }
            }
        }

        return liveEventInfo;
    }

    /// <summary>
    /// Reads the end date written after the '#' of the engagement name, as "event#2018-02-13 13:10:00" or
    /// "event#2018-02-13" (midnight), the form the shop offers read too. False when there is none.
    /// </summary>
    private static bool GetEventEndDate(string _engagementName, out DateTime _endDate)
    {
        _endDate = DateTime.MinValue;
        // Exactly one '#' is needed: "a#b#c" splits into three parts and gives false. On any false
        // result, _endDate is DateTime.MinValue.
        string[] splitContent = _engagementName.Split('#');
        return splitContent.Length == 2 && DateTime.TryParseExact(splitContent[1], new string[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" },
            System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _endDate);
    }

    /// <summary>
    /// Hands the callback null when the response has errors. The callback is invoked without a null
    /// check, so it must not be null; the same holds for the three loaders below.
    /// </summary>
    public void GetLiveEventFromGameSparks(string eventId, int version, System.Action<SerializableLiveEvent> callback)
    {
        SerializableLiveEvent liveEvent = null;

        // Versioned read; the version is passed through unchanged, including -1 from the
        // coroutine.
        GFFOnlineManager.Instance.GetCollectionEntryWithVersion<SerializableLiveEvent>(LIVE_EVENT_COLLECTION_NAME,
                                                                                        eventId,
                                                                                        version,
                                                                                        (LogEventResponse _response, SerializableLiveEvent _event) =>
                                                                                        {
                                                                                            if (!_response.HasErrors)
                                                                                            {
                                                                                                liveEvent = _event;

                                                                                            }

                                                                                            callback(liveEvent);
                                                                                        });
    }

    public void GetCarnivalFromGameSparks(string canivalId, int version, System.Action<SerializableCarnival> callback)
    {
        SerializableCarnival canivale = null;

        // Unversioned read of the carnival collection; the version argument is not passed to this
        // call.
        GFFOnlineManager.Instance.GetCollectionEntry<SerializableCarnival>(LIVE_EVENT_CARNIVAL_COLLECTION_NAME,
                                                                           canivalId,
                                                                           (LogEventResponse _response, SerializableCarnival _carnival) =>
                                                                            {
                                                                                if (!_response.HasErrors)
                                                                                {
                                                                                    canivale = _carnival;
                                                                                
                                                                                }
                                                                                                                                                            
                                                                                callback(canivale);
                                                                            });
    }

    public void GetLiveMatchesFixed(string liveMatchesFixed, System.Action<SerializableLiveMatchesFixed> callback)
    {
        SerializableLiveMatchesFixed liveMatches = null;

        // Fixed and random matches share this collection and differ only in the type the entry is
        // read as.
        GFFOnlineManager.Instance.GetCollectionEntry<SerializableLiveMatchesFixed>(LIVE_EVENT_MATCHES_COLLECTION_NAME,
                                                                      liveMatchesFixed,
                                                                      (LogEventResponse _response, SerializableLiveMatchesFixed _liveMatches) =>
                                                                      {
                                                                          if (!_response.HasErrors)
                                                                          {
                                                                              liveMatches = _liveMatches;

                                                                          }

                                                                          callback(liveMatches);
                                                                      });
    }

    public void GetLiveEventMatchesRandom(string liveMatchesRandom, System.Action<SerializableLiveMatchesRandom> callback)
    {
        SerializableLiveMatchesRandom liveMatches = null;

        GFFOnlineManager.Instance.GetCollectionEntry<SerializableLiveMatchesRandom>(LIVE_EVENT_MATCHES_COLLECTION_NAME,
                                                                      liveMatchesRandom,
                                                                      (LogEventResponse _response, SerializableLiveMatchesRandom _liveMatches) =>
                                                                      {
                                                                          if (!_response.HasErrors)
                                                                          {
                                                                              liveMatches = _liveMatches;

                                                                          }

                                                                          callback(liveMatches);
                                                                      });
    }

    /// <summary>
    /// Result of the DeltaDNA step. DateTime.MinValue marks a date that was not set, and eventId
    /// stays null when the reply had none.
    /// </summary>
    public class LiveEventInfo
    {
        public string eventId;
        public DateTime previewDate = DateTime.MinValue;
        public DateTime startDate = DateTime.MinValue;
        public DateTime endDate = DateTime.MinValue;
    }
}
