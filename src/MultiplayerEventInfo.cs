/*
 * Drives one multiplayer event's card in the UI. Initialize stores the event, the server time and
 * three callbacks, loads the poster, and picks one display state from the release, end, password
 * and playability checks. Each state method sets which of the configure, enter-combat and password
 * buttons, the two countdowns and the error panel are visible. Countdowns tick once a second
 * through InvokeRepeating: when the preview countdown reaches zero, Release re-runs the state
 * checks, and when the end countdown runs out the card switches to the ended state. Saved
 * per-event data supplies the stored password and the outdated flag that chooses between
 * configuring defense and fighting.
 */
using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventInfo : MonoBehaviour
{
	private static readonly string INVALID_PASSWORD_ERROR_KEY = "INVALID_PASSWORD_ERROR";

	public RebornButton infoButton;

	public RebornButton configureButton;

	public RebornButton passwordProtectedButton;

	public GFFMultiResourceButton enterCombatButton;

	public GameObject timeToStart;

	public GameObject timeLeft;

	public GameObject errorGameObject;

	public Text timeToStartLabel;

	public Text timeLeftLabel;

	public Text eventNameLabel;

	public Text rewardForChangeTeamLabel;

	public ImageSpecialUV eventPoster;

	public CustomLocalization error;

	private MultiplayerEvent multiplayerEvent;

	private Action<MultiplayerEvent> infoAction;

	private Action<MultiplayerEvent, bool, MatchDifficulties> enterCombatAction;

	private Action<MultiplayerEvent> configureCombatAction;

	/// <summary>
	/// Saved record for this event, found by event name. It is null until the player has saved data
	/// for the event; a null record means no saved password and an outdated event.
	/// </summary>
	private MultiplayerEventData multiplayerEventData;

	/// <summary>
	/// Server time given to Initialize. It sets only the first countdown values; the repeating
	/// ticks read fresh time from TimeManager.
	/// </summary>
	private DateTime? serverDateTime;

	/// <summary>
	/// The poster's own button, wired to the same info handler as infoButton.
	/// </summary>
	private RebornButton posterButton;

	/// <summary>
	/// Must run before any other method, since they all read the fields set here. Example: a
	/// released event whose HasEnded returns 0, that has a password and no saved record, goes to
	/// PasswordProtected. With a valid saved password and an empty CanBePlayed result it becomes
	/// playable instead.
	/// </summary>
	public virtual void Initialize(MultiplayerEvent _multiplayerEvent, DateTime? _serverDateTime, Action<MultiplayerEvent> _infoButtonAction, Action<MultiplayerEvent, bool, MatchDifficulties> _enterCombatAction, Action<MultiplayerEvent> _configureAction)
	{
		multiplayerEvent = _multiplayerEvent;
		infoAction = _infoButtonAction;
		enterCombatAction = _enterCombatAction;
		serverDateTime = _serverDateTime;
		configureCombatAction = _configureAction;

		eventNameLabel.text = RebornLocalization.Get(_multiplayerEvent.eventNameKey);
		eventNameLabel.ArabicFix();

		_multiplayerEvent.LoadPoster(PosterLoadedHandler);
		infoButton.OnClickEvent += Info_OnClickEvent;
		posterButton = eventPoster.GetComponent<RebornButton>();
		posterButton.OnClickEvent += Info_OnClickEvent;
		multiplayerEventData = GameFSM.gameData.SearchMultiplayerEvent(_multiplayerEvent.GetName());
		if (_multiplayerEvent.IsReleased(_serverDateTime))
		{
			// A result of zero or less is treated as not yet ended.
			if (_multiplayerEvent.HasEnded(_serverDateTime) <= 0)
			{
				// When there is no saved record, null is checked as the password.
				if (_multiplayerEvent.HasPassword() && !_multiplayerEvent.IsPasswordValid((multiplayerEventData != null) ? multiplayerEventData.GetSavedPassword() : null))
				{
					PasswordProtected();
				}
				else
				{
					string text = _multiplayerEvent.CanBePlayed(_serverDateTime);
					if (string.IsNullOrEmpty(text))
					{
						PlayableAndConfigurable();
					}
					else
					{
						HasError(text);
					}
				}
			}
			else
			{
				EventHasEnded(_multiplayerEvent, _serverDateTime);
			}
		}
		else if (_multiplayerEvent.IsInPreview(_serverDateTime))
		{
			Preview();
		}
		else
		{
			// The event is neither released nor in preview, so the whole card is hidden.
			Toggle(false);
		}
	}

	protected virtual void Info_OnClickEvent(GameObject _source)
	{
		infoAction(multiplayerEvent);
	}

	/// <summary>
	/// Empty hook that derived cards can override.
	/// </summary>
	public virtual void OnClose()
	{
	}

	public void PlayableAndConfigurable()
	{
		// With no saved record the event counts as outdated, so the player configures a defense
		// team before being offered a fight.
		bool isOutdated = ((multiplayerEventData != null) ? multiplayerEventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), multiplayerEvent) : true);
		ConfigureTimeLeftToEnd();
		if (isOutdated)
		{
			ConfigureDefense();
		}
		else
		{
			CanFight();
		}
	}

	public void ConfigureDefense()
	{
		// Shows the hard-coin bonus from GameFSM for changing the defense team with a plus sign;
		// for example, 50 is shown as "+50".
		rewardForChangeTeamLabel.text = $"+{GameFSM.Instance.hardCoinRewardWhenChangeDefenseTeam.ToString()}";
		configureButton.gameObject.SetActive(true);
		enterCombatButton.gameObject.SetActive(false);
		passwordProtectedButton.gameObject.SetActive(false);
		timeToStart.SetActive(false);
		errorGameObject.SetActive(false);
		configureButton.OnClickEvent += delegate(GameObject _source)
		{
			configureCombatAction(multiplayerEvent);
		};
	}

	protected virtual void CanFight()
	{
		configureButton.gameObject.SetActive(false);
		enterCombatButton.gameObject.SetActive(true);
		timeToStart.gameObject.SetActive(false);
		errorGameObject.SetActive(false);
		passwordProtectedButton.gameObject.SetActive(false);
		// Connectivity is sampled once, when the button is set up, not when it is clicked.
		bool internetAvailable = GFFOnlineManager.Instance.IsReady();
		// Costs depend on GetDifficulty, so an override changes both the price and the difficulty
		// passed to enterCombatAction.
		GFFResourcesCollection[] costs = multiplayerEvent.GetCosts(GetDifficulty());
		enterCombatButton.Initialize(costs, 0f, delegate(bool _paid)
		{
			// If the player could not pay, the buy window is opened for the missing amount from
			// GetResourcesDiff. Its result becomes the paid flag passed to enterCombatAction.
			if (!_paid)
			{
				ResourcesCollection<ResourceTypes>[] resourcesDiff = GFFResourcesManager.Instance.GetResourcesDiff(costs);
				GFFBuyHardWindow.Instance.Open("BUY_RESOURCES_TO_COMBAT", delegate (bool _paidWithHardCoins)
				{
					enterCombatAction(multiplayerEvent, _paidWithHardCoins, GetDifficulty());
				}, (List<Task<TaskTypes>>)null, resourcesDiff);
			}
			else if (internetAvailable)
			{
				enterCombatAction(multiplayerEvent, _paid, GetDifficulty());
			}
			else
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("MP_BUTTON_CONNECTION_ERROR"), true);
			}
		}, "FIND_COMBAT", null);
	}

	public void HasError(string _key)
	{
		configureButton.gameObject.SetActive(false);
		enterCombatButton.gameObject.SetActive(false);
		timeToStart.gameObject.SetActive(false);
		passwordProtectedButton.gameObject.SetActive(false);
		ConfigureTimeLeftToEnd();
		errorGameObject.SetActive(true);
		error.SetKey(_key);
	}

	public void Release(DateTime? _serverTime)
	{
		// Called when the preview countdown ends. It repeats the released branch of Initialize but
		// leaves the card unchanged if the event has already ended.
		if (multiplayerEvent.HasEnded(_serverTime) <= 0)
		{
			if (multiplayerEvent.HasPassword() && !multiplayerEvent.IsPasswordValid((multiplayerEventData != null) ? multiplayerEventData.GetSavedPassword() : null))
			{
				PasswordProtected();
				return;
			}
			string text = multiplayerEvent.CanBePlayed(_serverTime);
			if (string.IsNullOrEmpty(text))
			{
				PlayableAndConfigurable();
			}
			else
			{
				HasError(text);
			}
		}
	}

	public void Preview()
	{
		configureButton.gameObject.SetActive(false);
		enterCombatButton.gameObject.SetActive(false);
		timeLeft.gameObject.SetActive(false);
		errorGameObject.SetActive(false);
		passwordProtectedButton.gameObject.SetActive(false);
		ConfigurePreviewTime();
	}

	public void PasswordProtected()
	{
		passwordProtectedButton.gameObject.SetActive(true);
		// Clicking opens the shared name window in password mode.
		passwordProtectedButton.OnClickEvent += PasswordProtectedButton_OnClickEvent;
		configureButton.gameObject.SetActive(false);
		enterCombatButton.gameObject.SetActive(false);
		timeToStart.gameObject.SetActive(false);
		errorGameObject.SetActive(false);
		ConfigureTimeLeftToEnd();
	}

	public void EventHasEnded(MultiplayerEvent _multiplayerEvent, DateTime? _serverDateTime)
	{
		configureButton.gameObject.SetActive(false);
		enterCombatButton.gameObject.SetActive(false);
		timeLeft.gameObject.SetActive(false);
		passwordProtectedButton.gameObject.SetActive(false);
		timeToStart.gameObject.SetActive(false);
		errorGameObject.SetActive(true);
		// The error text is whatever key CanBePlayed reports for the given time.
		string key = _multiplayerEvent.CanBePlayed(_serverDateTime);
		error.SetKey(key);
	}

	private void PasswordProtectedButton_OnClickEvent(GameObject _source)
	{
		CityHud.Instance.writeNameWindow.OpenForPassword();
		CityHud.Instance.writeNameWindow.OnWriteNameEnd += PasswordEntered;
	}

	private void PasswordEntered(string _newPassword)
	{
		// Unsubscribes first, so later uses of the shared name window do not call back into this
		// card.
		CityHud.Instance.writeNameWindow.OnWriteNameEnd -= PasswordEntered;
		if (multiplayerEvent.IsPasswordValid(_newPassword))
		{
			if (multiplayerEventData == null)
			{
				multiplayerEventData = MultiplayerEventData.NewFromMultiplayerEvent(multiplayerEvent);
				GameFSM.gameData.UpdateOrCreateMultiplayerEvent(multiplayerEventData);
			}
			multiplayerEventData.SavePassword(_newPassword);
			// Saving persists the password, so a later Initialize finds it and skips the password
			// state.
			SaveGameManager.Instance.SaveGame();
			PlayableAndConfigurable();
		}
		else
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(INVALID_PASSWORD_ERROR_KEY), true);
		}
	}

	private void PosterLoadedHandler(Texture2D _poster)
	{
		// Copies the material before setting the texture, so the change applies to this poster
		// only and not to the shared material asset.
		Material material = new Material(eventPoster.material);
		eventPoster.material = material;
		eventPoster.material.SetTexture("_ColorTex", _poster);
	}

	public void Toggle(bool _toggle)
	{
		if (_toggle)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	private void ConfigureTimeLeftToEnd()
	{
		timeLeft.gameObject.SetActive(false);
		// Both date strings must be set; otherwise the countdown stays hidden.
		if (!string.IsNullOrEmpty(multiplayerEvent.startDate) && !string.IsNullOrEmpty(multiplayerEvent.endDate))
		{
			DateTime? endDate = multiplayerEvent.GetEndDate();
			DateTime? dateTime = serverDateTime;
			// The subtraction gives null if either date is missing. Example: an end of 18:00 and a
			// server time of 17:30 give 1800 seconds.
			TimeSpan? timeSpan = ((endDate.HasValue & dateTime.HasValue) ? new TimeSpan?(endDate.GetValueOrDefault() - dateTime.GetValueOrDefault()) : null);
			if (timeSpan.HasValue)
			{
				timeLeft.gameObject.SetActive(true);
				RefreshTimeLabel(timeLeftLabel, timeSpan.Value.TotalSeconds);
				// With zero delay the first tick runs at once, then every second, using fresh
				// server time.
				InvokeRepeating("TimeLeftToEndRepeating", 0f, 1f);
			}
		}
	}

	private void ConfigurePreviewTime()
	{
		DateTime? startDate = multiplayerEvent.GetStartDate();
		DateTime? dateTime = serverDateTime;
		TimeSpan? timeSpan = ((startDate.HasValue & dateTime.HasValue) ? new TimeSpan?(startDate.GetValueOrDefault() - dateTime.GetValueOrDefault()) : null);
		if (timeSpan.HasValue)
		{
			timeToStart.gameObject.SetActive(true);
			RefreshTimeLabel(timeToStartLabel, timeSpan.Value.TotalSeconds);
			InvokeRepeating("PreviewTimeRepeating", 0f, 1f);
		}
		else
		{
			timeToStart.gameObject.SetActive(false);
		}
	}

	private void TimeLeftToEndRepeating()
	{
		DateTime? dateTime = TimeManager.Instance.GetServerTime();
		DateTime? endDate = multiplayerEvent.GetEndDate();
		TimeSpan? timeSpan = ((endDate.HasValue & dateTime.HasValue) ? new TimeSpan?(endDate.GetValueOrDefault() - dateTime.GetValueOrDefault()) : null);
		RefreshTimeLabel(timeLeftLabel, timeSpan.Value.TotalSeconds);
		// Once the remaining time is zero or below, the card switches to the ended state and the
		// ticking stops.
		if (timeSpan.Value.TotalSeconds > 0.0)
		{
			RefreshTimeLabel(timeToStartLabel, timeSpan.Value.TotalSeconds);
			return;
		}
		EventHasEnded(multiplayerEvent, dateTime);
		CancelInvoke("TimeLeftToEndRepeating");
	}

	private void PreviewTimeRepeating()
	{
		DateTime? dateTime = TimeManager.Instance.GetServerTime();
		DateTime? startDate = multiplayerEvent.GetStartDate();
		TimeSpan? timeSpan = ((startDate.HasValue & dateTime.HasValue) ? new TimeSpan?(startDate.GetValueOrDefault() - dateTime.GetValueOrDefault()) : null);
		// When the start time is reached, Release re-evaluates the event with the current server
		// time and this countdown stops.
		if (timeSpan.Value.TotalSeconds > 0.0)
		{
			RefreshTimeLabel(timeToStartLabel, timeSpan.Value.TotalSeconds);
		}
		else
		{
			Release(dateTime);
			CancelInvoke("PreviewTimeRepeating");
		}
	}

	private void RefreshTimeLabel(Text _label, double _seconds)
	{
		// Seconds are narrowed to float for the shared date formatter.
		_label.text = Task<ResourceTypes>.GetFormatedDate((float)_seconds);
	}

	/// <summary>
	/// The base card has no difficulty. This value selects costs in CanFight and is passed on to
	/// enterCombatAction.
	/// </summary>
	public virtual MatchDifficulties GetDifficulty()
	{
		return MatchDifficulties.NONE;
	}
}
