using System;
using System.Collections.Generic;

/// <summary>
/// GameData: live events, multiplayer events, multiplayer results, online messages and the
/// rewards waiting to be claimed.
/// </summary>
public partial class GameData
{
	#region Save data

	/// <summary>
	/// Progress in each live event, by event data id (the event id followed by its end date).
	/// </summary>
	public Dictionary<string, LiveEventData> liveEventsData = new Dictionary<string, LiveEventData>();

	/// <summary>
	/// Data id of the live event added last, the one a null id stands for.
	/// </summary>
	public string currentLiveEventId;

	/// <summary>
	/// Single player events switched off for this player, by event id.
	/// </summary>
	public Dictionary<string, DateTime> inactiveEvents = new Dictionary<string, DateTime>();

	/// <summary>
	/// Teams, passwords and scores of the multiplayer events, by event name.
	/// </summary>
	public Dictionary<string, MultiplayerEventData> multiplayerEvents = new Dictionary<string, MultiplayerEventData>();

	/// <summary>
	/// When each opponent was last attacked, by event name and then by player id.
	/// </summary>
	public Dictionary<string, Dictionary<string, DateTime>> lastFightsList = new Dictionary<string, Dictionary<string, DateTime>>();

	public int multiplayerMatchesWon;
	public int multiplayerMatchesLost;

	/// <summary>
	/// Summaries of the multiplayer matches played against this player, by summary id.
	/// </summary>
	public Dictionary<string, MatchResultSummary> matchResultsLog = new Dictionary<string, MatchResultSummary>();

	/// <summary>
	/// Online messages already received, by message id.
	/// </summary>
	public Dictionary<string, OnlineMessage> onlineMessagesLog = new Dictionary<string, OnlineMessage>();

	/// <summary>
	/// Rewards that could not be applied yet, and gifts waiting to be opened.
	/// </summary>
	public List<RewardsRegistry.SaveableRegistry> pendingRewards = new List<RewardsRegistry.SaveableRegistry>();
	public List<RewardsRegistry.SaveableRegistry> pendingRewardsFromGifts = new List<RewardsRegistry.SaveableRegistry>();

	#endregion

	/// <summary>
	/// Raised when a pending reward is stored (false) or removed (true).
	/// </summary>
	public event Action<bool> OnPendingRewardsModified;

	#region Live events

	/// <summary>
	/// Joins the event: its data is created, marked new, the first time, and it becomes the
	/// current event.
	/// </summary>
	public void AddNewEvent(SerializableLiveEvent _liveEvent)
	{
		string id = _liveEvent.GetEventDataID();
		if (!liveEventsData.ContainsKey(id))
		{
			LiveEventData data = new LiveEventData();
			data.eventId = id;
			data.isNew = true;
			data.joined = true;
			liveEventsData.Add(id, data);
		}

		currentLiveEventId = id;
	}

	/// <summary>
	/// Data of the event with this data id, or with this event id (the newest such event); a null id
	/// gives the current event. Null when the event was never added.
	/// </summary>
	public LiveEventData GetLiveEventData(string _id)
	{
		string key = FindLiveEventKey(_id);
		return key != null ? liveEventsData[key] : null;
	}

	public bool IsEventAlreadyAdded(string _id)
	{
		return _id != null && FindLiveEventKey(_id) != null;
	}

	public bool IsJoinedToSinglePlayerEvent(string _id)
	{
		LiveEventData data = GetLiveEventData(_id);
		return data != null && data.joined;
	}

	public bool IsEventCompleted(string _id)
	{
		LiveEventData data = GetLiveEventData(_id);
		return data != null && data.isCompleted;
	}

	public void CompleteEvent(string _id)
	{
		LiveEventData data = GetLiveEventData(_id);
		if (data != null)
		{
			data.isCompleted = true;
		}
	}

	public void MarkSpecialRewardToBeClaimed(string _id)
	{
		LiveEventData data = GetLiveEventData(_id);
		if (data != null)
		{
			data.hasRewardToBeClaimed = true;
			data.isClaimed = false;
		}
	}

	/// <summary>
	/// Stage the player has reached in the event, -1 before the first one.
	/// </summary>
	public int GetCurrentStageByEventId(string _id)
	{
		LiveEventData data = GetLiveEventData(_id);
		return data != null ? data.stageIndex : -1;
	}

	private string FindLiveEventKey(string _id)
	{
		if (_id == null)
		{
			_id = currentLiveEventId;
			if (_id == null)
			{
				return null;
			}
		}

		if (liveEventsData.ContainsKey(_id))
		{
			return _id;
		}

		// An event id without its end date: the current event first, else the last one stored.
		string prefix = _id + "_";
		if (currentLiveEventId != null && currentLiveEventId.StartsWith(prefix, StringComparison.Ordinal) && liveEventsData.ContainsKey(currentLiveEventId))
		{
			return currentLiveEventId;
		}

		string found = null;
		foreach (string key in liveEventsData.Keys)
		{
			if (key.StartsWith(prefix, StringComparison.Ordinal))
			{
				found = key;
			}
		}

		return found;
	}

	#endregion

	#region Multiplayer events

	/// <summary>
	/// Null when nothing is stored for this event.
	/// </summary>
	public MultiplayerEventData SearchMultiplayerEvent(string _eventName)
	{
		MultiplayerEventData data = null;
		if (_eventName != null)
		{
			multiplayerEvents.TryGetValue(_eventName, out data);
		}

		return data;
	}

	public void UpdateOrCreateMultiplayerEvent(MultiplayerEventData _eventData)
	{
		multiplayerEvents[_eventData.eventId] = _eventData;
	}

	public void DeleteMultiplayerEvent(string _eventName)
	{
		multiplayerEvents.Remove(_eventName);
	}

	/// <summary>
	/// The multiplayer events whose team holds this fighter.
	/// </summary>
	public List<MultiplayerEventData> SearchFighterFromMultiplayerEvents(FighterData _fighter)
	{
		List<MultiplayerEventData> result = new List<MultiplayerEventData>();
		foreach (MultiplayerEventData data in multiplayerEvents.Values)
		{
			if (data != null && data.fightersConfig != null && data.fightersConfig.Exists(x => x.fighterId == _fighter.id))
			{
				result.Add(data);
			}
		}

		return result;
	}

	public void LogMultiplayerMatch(bool _won)
	{
		if (_won)
		{
			multiplayerMatchesWon++;
		}
		else
		{
			multiplayerMatchesLost++;
		}
	}

	public void AddPlayerToLastFightList(string _eventName, string _playerId, DateTime _date)
	{
		Dictionary<string, DateTime> fights;
		if (!lastFightsList.TryGetValue(_eventName, out fights))
		{
			fights = new Dictionary<string, DateTime>();
			lastFightsList.Add(_eventName, fights);
		}

		fights[_playerId] = _date;
	}

	#endregion

	#region Multiplayer results

	/// <summary>
	/// A new list with the logged results, newest first.
	/// </summary>
	public List<MatchResultSummary> GetMatchResultsLog()
	{
		List<MatchResultSummary> log = new List<MatchResultSummary>(matchResultsLog.Values);
		log.Sort((x, y) => y.matchDate.CompareTo(x.matchDate));
		return log;
	}

	public void RegisterMachsResultsInLog(List<MatchResultSummary> _results)
	{
		for (int i = 0; i < _results.Count; i++)
		{
			matchResultsLog[_results[i].GetId()] = _results[i];
		}
	}

	public bool IsMatchResultSummaryAlreadyRegistered(string _id)
	{
		return matchResultsLog.ContainsKey(_id);
	}

	/// <summary>
	/// Null when no result has this id.
	/// </summary>
	public MatchResultSummary GetMatchSummary(string _id)
	{
		MatchResultSummary summary = null;
		if (_id != null)
		{
			matchResultsLog.TryGetValue(_id, out summary);
		}

		return summary;
	}

	public MatchResultSummary GetMatchSummaryUsingMatchSnapshotId(string _matchSnapshotId)
	{
		foreach (MatchResultSummary summary in matchResultsLog.Values)
		{
			if (summary != null && summary.matchSnapshotId == _matchSnapshotId)
			{
				return summary;
			}
		}

		return null;
	}

	public void RemoveMatchSummary(string _id)
	{
		matchResultsLog.Remove(_id);
	}

	#endregion

	#region Online messages

	/// <summary>
	/// A new list with the logged messages, newest first.
	/// </summary>
	public List<OnlineMessage> GetOnlineMessagesLog()
	{
		List<OnlineMessage> log = new List<OnlineMessage>(onlineMessagesLog.Values);
		log.Sort((x, y) => y.deliveryDate.CompareTo(x.deliveryDate));
		return log;
	}

	public void RegisterOnlineMessagesInLog(List<OnlineMessage> _messages)
	{
		for (int i = 0; i < _messages.Count; i++)
		{
			RegisterSingleOnlineMessageInLog(_messages[i]);
		}
	}

	public void RegisterSingleOnlineMessageInLog(OnlineMessage _message)
	{
		onlineMessagesLog[_message.id] = _message;
	}

	public bool IsOnlineMessageAlreadyRegistered(string _id)
	{
		return onlineMessagesLog.ContainsKey(_id);
	}

	/// <summary>
	/// Returns false when no message has this id.
	/// </summary>
	public bool RemoveOnlineMessage(string _id)
	{
		return onlineMessagesLog.Remove(_id);
	}

	#endregion

	#region Pending rewards

	/// <summary>
	/// Keeps the rewards of the registry that are still unclaimed, gifts apart from the rest. A
	/// registry already stored is replaced; null is ignored.
	/// </summary>
	public void StorePendingReward(RewardsRegistry _registry)
	{
		if (_registry == null)
		{
			return;
		}

		RewardsRegistry.SaveableRegistry saveable = new RewardsRegistry.SaveableRegistry(_registry);
		List<RewardsRegistry.SaveableRegistry> list = _registry.isAGift ? pendingRewardsFromGifts : pendingRewards;

		int index = list.FindIndex(x => x.id == saveable.id);
		if (index >= 0)
		{
			list[index] = saveable;
		}
		else
		{
			list.Add(saveable);
		}

		if (OnPendingRewardsModified != null)
		{
			OnPendingRewardsModified(false);
		}
	}

	/// <summary>
	/// The oldest pending reward (or gift), without removing it; null when there is none.
	/// </summary>
	public RewardsRegistry GetFirstPendingReward(bool _fromGifts = false)
	{
		List<RewardsRegistry.SaveableRegistry> list = _fromGifts ? pendingRewardsFromGifts : pendingRewards;
		return list.Count > 0 ? list[0].LoadRegistry() : null;
	}

	public bool IsRewardRegistryAlreadyStored(RewardsRegistry _registry)
	{
		if (_registry == null || string.IsNullOrEmpty(_registry.Id))
		{
			return false;
		}

		string id = _registry.Id;
		return pendingRewards.Exists(x => x.id == id) || pendingRewardsFromGifts.Exists(x => x.id == id);
	}

	public void RemoveRewardsReigstry(RewardsRegistry _registry)
	{
		if (_registry == null || string.IsNullOrEmpty(_registry.Id))
		{
			return;
		}

		string id = _registry.Id;
		int removed = pendingRewards.RemoveAll(x => x.id == id) + pendingRewardsFromGifts.RemoveAll(x => x.id == id);

		if (removed > 0 && OnPendingRewardsModified != null)
		{
			OnPendingRewardsModified(true);
		}
	}

	#endregion
}
