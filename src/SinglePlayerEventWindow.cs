/*
 * Shows a single-player live event in a window. Open hides the map HUD, picks one combat frame
 * prefab by the event's chained type and carnival flag, instantiates it, then enters Preview or
 * Completed mode. A once-a-second SetTimer counts down to the start or end date in the label the
 * current mode chose. When the countdown reaches zero, Preview becomes Live, and Live or Completed
 * closes the window. The combat button's payment callback either spends the stage cost and starts
 * the event combat at nextStageNumber, or first sends the player to the hard-coin purchase window.
 * While open, the window passes its downloaded image and title to the map's stage info window each
 * time that window raises OnOpen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SinglePlayerEventWindow : GFFWindow
{
	private enum EventType
	{
		CHAINED,
		NORMAL,
		ROUNDS
	}

	public enum WindowMode
	{
		Preview,
		Live,
		Completed,
		Finished
	}

	public GFFMultiResourceButton combatButton;

	public Text title;

	public Text eventLiveDateValue;

	public Text eventPreviewDateValue;

	public Text eventCompletedDateValue;

	public Text seasonCompleteDailyCombatsValue;

	public Text seasonEventPreviewDateValue;

	public Text seasonEventCompletedDateValue;

	public GameObject previewTimer;

	public GameObject liveTimer;

	public GameObject completedTimer;

	public GameObject eventSeasonDailyTimerComplete;

	public GameObject seasonPreviewTimer;

	public GameObject seasonCompletedTimer;

	public Image eventBackground;

	public Transform framePlaceHolder;

	public CombatmWindowFrame combatFrame;

	public ChainedCombatWindowFrame chainedCombatFrame;

	public SeasonCombatWindowFrame seasonCombatFrame;

	public SeasonCombatWindowFrame seasonWithoutCarnivalCombatFrame;

	public MissionTitleAndDescriptionTooltupButton tooltip;

	public GameOffersButton specialOfferButton;

	private SerializableLiveEvent liveEvent;

	/// <summary>
	/// Chooses which date SetTimer counts toward and which mode follows when the countdown reaches
	/// zero.
	/// </summary>
	private WindowMode windowMode;

	/// <summary>
	/// Stage used for the cost, the scene name and the combat launch; it is 0 while the player has
	/// not joined.
	/// </summary>
	private int nextStageNumber;

	/// <summary>
	/// Null until the image download finishes; it is passed as is to the stage info window.
	/// </summary>
	private Texture2D eventImage;

	/// <summary>
	/// Label that SetTimer writes; each mode method points it at its own label before the timer
	/// runs.
	/// </summary>
	private Text textToShowTimer;

	private LiveEventData eventData;

	private CombatmWindowFrame combatFrameClone;

	/// <summary>
	/// Set only for COMBAT chained events; the mode methods pass Preview, Live and Complete on to
	/// it when it exists.
	/// </summary>
	private ChainedCombatWindowFrame chainedCombatFrameClone;

	private SeasonCombatWindowFrame seasonCombatFrameClone;

	private SeasonCombatWindowFrame seasonWithoutCarnivalClone;

	private EventType eventType;

	/// <summary>
	/// Frame instances created by this window, destroyed in Close.
	/// </summary>
	private List<GameObject> garbage = new List<GameObject>();

	public void Open(SerializableLiveEvent _liveEvent)
	{
		base.Open();
		// Subscribed here and removed in Close, so the handler runs only while this window is
		// open.
		MapHud.Instance.stageInfoWindow.OnOpen += OnOpenInfoStageWindow;
		specialOfferButton.Initialize();
		// Stays hidden until ImageDonwloaded supplies a sprite.
		eventBackground.gameObject.SetActive(false);
		DisableHud();
		liveEvent = _liveEvent;
		eventData = GameFSM.gameData.GetLiveEventData(liveEvent.id);
		// A zero HQ level counts as not yet recorded, so the current HQ level is stored. It is
		// then used for the next stage and for the plain combat frame.
		if (eventData.playerHqLevelWhenJoined == 0)
		{
			eventData.SetHqLevelForThisEvent(GameFSM.gameData.GetHqLevel());
		}
		title.text = RebornLocalization.Get(liveEvent.GetTitleKey());
		RebornLocalizationExt.ArabicFix(title);
		ImageDownloader.Instance.GetImage(liveEvent.GetImgUrl(), ImageDonwloaded, true);
		tooltip.Initialize(liveEvent.GetChainedMatch().chainedType, liveEvent.GetTitleKey(), liveEvent.GetDescKey());
		if (eventData.joined)
		{
			// A joined player continues from the stored stage index and joining HQ level;
			// otherwise the first stage, 0, is used.
			nextStageNumber = liveEvent.GetChainedMatch().GetNextStageIndex(eventData.stageIndex, eventData.playerHqLevelWhenJoined);
		}
		else
		{
			nextStageNumber = 0;
		}
		// COMBAT gets the chained frame, SEASON gets a season frame with or without carnival, and
		// any other type gets the plain combat frame. The frame is built before the mode is
		// chosen, because the mode methods call chainedCombatFrameClone when it exists.
		if (liveEvent.GetChainedMatch().chainedType == ChainedType.COMBAT)
		{
			ChainedMatchMode();
		}
		else if (liveEvent.GetChainedMatch().chainedType == ChainedType.SEASON && !liveEvent.ThereIsACanival())
		{
			SeasonMatchModeWithOutCarnival();
		}
		else if (liveEvent.GetChainedMatch().chainedType == ChainedType.SEASON && liveEvent.ThereIsACanival())
		{
			SeasonMatchMode();
		}
		else
		{
			CombatMatchMode();
		}
		// A completed event skips Preview. Season events use their own completed layout; every
		// other type uses CompletedMode.
		if (GameFSM.gameData.IsEventCompleted(liveEvent.GetEventDataID()))
		{
			if (liveEvent.GetChainedMatch().chainedType != ChainedType.SEASON)
			{
				CompletedMode();
			}
			else
			{
				CompletedModeSeason();
			}
		}
		else
		{
			// Preview is entered even when the start date has passed. The first SetTimer tick then
			// sees a countdown of zero or less and switches to Live.
			PreviweMode();
		}
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);
		// Restores the HUD hidden in Open.
		EnabledHud();
		MapHud.Instance.stageInfoWindow.OnOpen -= OnOpenInfoStageWindow;
		for (int i = 0; i < garbage.Count; i++)
		{
			UnityEngine.Object.Destroy(garbage[i]);
		}
		// Stops the countdown so it no longer runs after the window closes.
		CancelInvoke("SetTimer");
	}

	public void PreviweMode()
	{
		windowMode = WindowMode.Preview;
		// Season events show their own preview timer and label; other types use the plain ones.
		if (liveEvent.GetChainedMatch().chainedType == ChainedType.SEASON)
		{
			seasonPreviewTimer.SetActive(true);
			previewTimer.SetActive(false);
			textToShowTimer = seasonEventPreviewDateValue;
		}
		else
		{
			previewTimer.SetActive(true);
			seasonPreviewTimer.SetActive(false);
			textToShowTimer = eventPreviewDateValue;
		}
		liveTimer.SetActive(false);
		completedTimer.SetActive(false);
		seasonCompletedTimer.SetActive(false);
		eventSeasonDailyTimerComplete.SetActive(false);
		combatButton.gameObject.SetActive(false);
		// Counts down to StartDateTime; at zero SetTimer calls LiveMode.
		InvokeRepeating("SetTimer", 0f, 1f);
		if (chainedCombatFrameClone != null)
		{
			chainedCombatFrameClone.Preview();
		}
	}

	public void LiveMode()
	{
		windowMode = WindowMode.Live;
		liveTimer.SetActive(true);
		textToShowTimer = eventLiveDateValue;
		previewTimer.SetActive(false);
		completedTimer.SetActive(false);
		seasonPreviewTimer.SetActive(false);
		seasonCompletedTimer.SetActive(false);
		eventSeasonDailyTimerComplete.SetActive(false);
		combatButton.gameObject.SetActive(true);
		// Payment results from the button arrive in OnAttackPaidCallback.
		combatButton.Initialize(null, 0f, OnAttackPaidCallback, "WORLD_MAP_ATTACK", null);
		// Fills the label at once, then repeats every second, counting down to EndDateTime.
		SetTimer();
		InvokeRepeating("SetTimer", 0f, 1f);
		if (chainedCombatFrameClone != null)
		{
			chainedCombatFrameClone.Live();
		}
	}

	public void CompletedMode()
	{
		if (liveEvent.GetChainedMatch().chainedType == ChainedType.SEASON)
		{
			seasonCompletedTimer.SetActive(true);
			textToShowTimer = seasonEventCompletedDateValue;
		}
		else
		{
			completedTimer.SetActive(true);
			textToShowTimer = eventCompletedDateValue;
		}
		// Completed counts down to EndDateTime; at zero SetTimer closes the window.
		windowMode = WindowMode.Completed;
		previewTimer.SetActive(false);
		liveTimer.SetActive(false);
		seasonPreviewTimer.SetActive(false);
		eventSeasonDailyTimerComplete.SetActive(false);
		completedTimer.SetActive(true);
		textToShowTimer = eventCompletedDateValue;
		combatButton.gameObject.SetActive(false);
		SetTimer();
		InvokeRepeating("SetTimer", 0f, 1f);
		if (chainedCombatFrameClone != null)
		{
			chainedCombatFrameClone.Complete();
		}
	}

	public void CompletedModeSeason()
	{
		windowMode = WindowMode.Completed;
		combatButton.gameObject.SetActive(false);
		previewTimer.SetActive(false);
		liveTimer.SetActive(false);
		completedTimer.SetActive(false);
		seasonCompletedTimer.SetActive(false);
		seasonPreviewTimer.SetActive(false);
		// Season completion uses a separate daily-combats label and still counts to EndDateTime,
		// because windowMode is Completed.
		eventSeasonDailyTimerComplete.SetActive(true);
		textToShowTimer = seasonCompleteDailyCombatsValue;
		SetTimer();
		InvokeRepeating("SetTimer", 0f, 1f);
	}

	public void FinishedMode()
	{
		// Reached from SetTimer when the Live or Completed countdown ends.
		Close();
	}

	public void ChainedMatchMode()
	{
		chainedCombatFrameClone = UnityEngine.Object.Instantiate(chainedCombatFrame);
		// With worldPositionStays false the prefab keeps its local layout under the placeholder;
		// the next line centres it.
		chainedCombatFrameClone.transform.SetParent(framePlaceHolder.transform, false);
		chainedCombatFrameClone.transform.localPosition = new Vector3(0f, 0f, 0f);
		// Initialized with the event data ID, whereas the plain combat frame gets the joining HQ
		// level.
		chainedCombatFrameClone.Initialize(liveEvent.GetChainedMatch(), liveEvent.GetEventDataID());
		// Tracked so Close destroys it.
		garbage.Add(chainedCombatFrameClone.gameObject);
	}

	public void CombatMatchMode()
	{
		combatFrameClone = UnityEngine.Object.Instantiate(combatFrame);
		combatFrameClone.transform.SetParent(framePlaceHolder.transform, false);
		combatFrameClone.transform.localPosition = new Vector3(0f, 0f, 0f);
		combatFrameClone.Initialize(liveEvent.GetChainedMatch(), eventData.playerHqLevelWhenJoined);
		garbage.Add(combatFrameClone.gameObject);
	}

	public void SeasonMatchMode()
	{
		// Season frames read LiveEventManager's current event, not the liveEvent passed to Open.
		SerializableLiveEvent serializableLiveEvent = LiveEventManager.Instance.currentEvent;
		seasonCombatFrameClone = UnityEngine.Object.Instantiate(seasonCombatFrame);
		seasonCombatFrameClone.transform.SetParent(framePlaceHolder.transform, false);
		seasonCombatFrameClone.transform.localPosition = new Vector3(0f, 0f, 0f);
		seasonCombatFrameClone.Initialize(serializableLiveEvent.GetChainedMatch(), serializableLiveEvent, serializableLiveEvent.GetEventDataID());
		garbage.Add(seasonCombatFrameClone.gameObject);
		SetSeasonMatchesTimers();
	}

	public void SeasonMatchModeWithOutCarnival()
	{
		SerializableLiveEvent serializableLiveEvent = LiveEventManager.Instance.currentEvent;
		seasonWithoutCarnivalClone = UnityEngine.Object.Instantiate(seasonWithoutCarnivalCombatFrame);
		seasonWithoutCarnivalClone.transform.SetParent(framePlaceHolder.transform, false);
		seasonWithoutCarnivalClone.transform.localPosition = new Vector3(0f, 0f, 0f);
		seasonWithoutCarnivalClone.Initialize(serializableLiveEvent.GetChainedMatch(), serializableLiveEvent, serializableLiveEvent.GetEventDataID());
		garbage.Add(seasonWithoutCarnivalClone.gameObject);
		SetSeasonMatchesTimers();
	}

	public void SetSeasonMatchesTimers()
	{
		// The mode method that Open calls afterwards sets these timers again.
		previewTimer.SetActive(true);
		liveTimer.SetActive(false);
		completedTimer.SetActive(false);
	}

	public void UpdateTimer(double _time, Text _text)
	{
		// The remaining seconds are narrowed to float before formatting.
		_text.text = Reborn.TaskManaging.Task<TaskTypes>.GetSpecialFormatedTime((float)_time);
	}

	public void SetTimer()
	{
		// A mode without a case keeps MinValue, which gives a negative countdown and ends the
		// timer.
		DateTime date = DateTime.MinValue;
		switch (windowMode)
		{
		case WindowMode.Preview:
			date = liveEvent.StartDateTime;
			break;
		case WindowMode.Live:
			date = liveEvent.EndDateTime;
			break;
		case WindowMode.Completed:
			date = liveEvent.EndDateTime;
			break;
		}
		// Example: in Preview with a start 90 s after server time, totalSeconds is 90 and the
		// label shows it. At 0 or less the timer is cancelled and the mode moves on.
		double totalSeconds = (date - TimeManager.Instance.GetServerTime()).TotalSeconds;
		if (totalSeconds > 0.0)
		{
			UpdateTimer(totalSeconds, textToShowTimer);
			return;
		}
		// Cancelled before the switch, because LiveMode starts its own repeating timer.
		CancelInvoke("SetTimer");
		switch (windowMode)
		{
		case WindowMode.Preview:
			LiveMode();
			break;
		case WindowMode.Live:
			FinishedMode();
			break;
		case WindowMode.Completed:
			FinishedMode();
			break;
		}
	}

	public void OnAttackPaidCallback(bool _paid)
	{
		// When the player can't pay, the shortfall against the first cost entry opens the
		// hard-coin window, which calls back GoToCombatWithHardCoins. With no configured match,
		// nothing happens.
		if (_paid)
		{
			GoToCombat(true, false);
			return;
		}
		GFFResourcesCollection[] stageCost = GetStageCost();
		if (stageCost != null)
		{
			ResourcesCollection<ResourceTypes> resourcesDiff = GFFResourcesManager.Instance.GetResourcesDiff(stageCost[0]);
			GFFBuyHardWindow.Instance.Open("BUY_RESOURCES_TO_COMBAT", GoToCombatWithHardCoins, resourcesDiff);
		}
	}

	protected void GoToCombat(bool _paid, bool _hard)
	{
		// Logged before payment; the scene name is empty when the stage has no configured match.
		EventTracker.Instance.UIInteraction("GoTo", GetSceneName(), "Scene");
		if (_paid)
		{
			GFFResourcesCollection[] stageCost = GetStageCost();
			if (stageCost != null && stageCost[0] != null)
			{
				// Only the first cost entry is spent.
				GFFResourcesManager.Instance.TrySubstract(stageCost[0]);
				// Hard-coin purchases are logged as HARD_COIN in GoToCombatWithHardCoins instead.
				if (!_hard)
				{
					EventTracker.Instance.RemoveResource(stageCost[0].type, stageCost[0].quantity, EventTracker.ResourcesEventsTypes.Combat, "Start");
				}
			}
			LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(liveEvent.GetEventDataID());
			// Stays null when no event data is stored under this ID.
			MatchsFactory.GenerationDataForSnapshots _gen = null;
			if (liveEventData != null)
			{
				_gen = liveEventData.generationDataForSnapshots;
			}
			GameFSM.Instance.GoToSinglePlayerEventCombat(liveEvent, nextStageNumber, _gen);
		}
		// The window closes whether or not a combat was started.
		Close();
	}

	protected void GoToCombatWithHardCoins(bool _paid)
	{
		if (_paid)
		{
			// Reads the amount the purchase window charged so it can be logged before GoToCombat
			// spends the stage cost.
			int totalHardCost = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;
			EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, totalHardCost, EventTracker.ResourcesEventsTypes.Combat, "Start");
			GoToCombat(true, true);
		}
	}

	public void ImageDonwloaded(Texture2D _image)
	{
		// Kept for OnOpenInfoStageWindow. The sprite covers the whole texture and has a centred
		// pivot.
		eventImage = _image;
		Sprite sprite = Sprite.Create(_image, new Rect(0f, 0f, _image.width, _image.height), new Vector2(0.5f, 0.5f));
		eventBackground.gameObject.SetActive(true);
		eventBackground.sprite = sprite;
	}

	public void OnOpenInfoStageWindow()
	{
		// eventImage is still null if the download hasn't finished; the stage window then hides
		// its background.
		MapHud.Instance.stageInfoWindow.SetImageBackgroundAndTitleFromEvent(eventImage, liveEvent.GetTitleKey());
	}

	public void DisableHud()
	{
		// Hidden for as long as this window is open; EnabledHud in Close shows it again.
		MapHud.Instance.hud.gameObject.SetActive(false);
		MapHud.Instance.resources.gameObject.SetActive(false);
	}

	public void EnabledHud()
	{
		MapHud.Instance.hud.gameObject.SetActive(true);
		MapHud.Instance.resources.gameObject.SetActive(true);
	}

	public GFFResourcesCollection[] GetStageCost()
	{
		GFFResourcesCollection[] costs = null;
		// Cost of the stage at nextStageNumber at NORMAL difficulty. It is null when no match is
		// configured there, and callers check for that before reading element 0.
		BaseMatch configuredMatch = liveEvent.GetChainedMatch().GetConfiguredMatch(nextStageNumber);
		if (configuredMatch != null)
		{
			costs = configuredMatch.GetCosts(MatchDifficulties.NORMAL);
		}
		return costs;
	}

	public string GetSceneName()
	{
		string sceneName = string.Empty;
		BaseMatch configuredMatch = liveEvent.GetChainedMatch().GetConfiguredMatch(nextStageNumber);
		if (configuredMatch != null)
		{
			sceneName = configuredMatch.scene;
		}
		return sceneName;
	}
}
