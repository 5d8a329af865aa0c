/*
 * Shows the detail view of one clan war capture point, once the online service is ready. Open
 * caches the point and requests its details, and the callback swaps the loading view for the
 * content and builds the info state. The action button switches between the info view and the
 * ranking view by swapping which handler is attached. The combat and give-orders checks store a
 * flag and an error key that the click handlers later read. Per-second timers count down the
 * cooldowns and run the checks again when time is up. A received clan order reloads the same
 * point.
 */
using System;
using Reborn.ServerTime;
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsCapturePointWindows : GFFWindow
{
	/// <summary>
	/// Localization keys. The error keys are stored in combatError or giveOrdersError and are only
	/// turned into text when the player clicks a blocked button.
	/// </summary>
	private const string GO_TO_LEADERBOARDS_KEY = "CAPTURE_POINT_INFO_WINDOW_GO_TO_LEADERBOARDS";
	private const string GO_BACK = "GO_BACK";
	private const string GIVE_ORDERS_KEY = "CAPTURE_POINT_INFO_GIVE_ORDERS";
	private const string CANCEL_GIVE_ORDERS_KEY = "_CANCEL";
	private const string GIVE_ORDERS_ERROR_MAX_ORDERS_GIVEN = "GIVE_ORDERS_ERROR_MAX_ORDERS_GIVEN";
	private const string GIVE_ORDERS_ERROR_NOT_MINIMUM_ROLE = "GIVE_ORDERS_ERROR_NOT_MINIMUM_ROLE";
	private const string GIVE_ORDERS_ERROR_HAS_ORDERS = "GIVE_ORDERS_ERROR_HAS_ORDERS";
	private const string CAN_COMBAT_ERROR_WAR_IN_PREVIEW = "CAN_COMBAT_ERROR_WAR_IN_PREVIEW";
	private const string CANT_COMBAT_ERROR_WHEN_WAR_END = "CANT_COMBAT_ERROR_WHEN_WAR_END";
	private const string CAN_COMBAT_ERROR_WAIT_UNTIL_COOLDONW = "CAN_COMBAT_ERROR_WAIT_UNTIL_COOLDONW";
	private const string NO_INTERNET_ERROR = "MP_BUTTON_CONNECTION_ERROR";
	private const string ERROR_SPECTATOR = "ERROR_SPECTATOR";
	private const string NO_AVAILABLE_FIGHTER_ERROR = "ALL_FIGHTERS_BUSY_ERROR";

	/// <summary>
	/// Age limit in seconds (600, ten minutes) passed to GetLatestScoreAndConsume when the score
	/// feedback is built.
	/// </summary>
	private const float SECONDS_TO_DISCARD_LATEST_SCORE_FEEDBACK = 600;

	[SerializeField] private Text titleText;

	[SerializeField] private GameObject loading;

	[SerializeField] private GameObject content;

	//ranking and battle history
	[SerializeField] private ClanWarsCapturePointBattleHistoricComponent battleHistoricComponent;


	//capture point score
	[SerializeField] private ClanWarsCapturePointScoreComponent scoreComponent;

	//capture point info
	[SerializeField] private ClanWarsCapturePointInfoComponent capturePointInfo;

	//Combat button
	[SerializeField] private RebornButton playButton;

	//leaderboards and back button
	[SerializeField] private RebornButton actionButton;
	[SerializeField] private Text actionButtonText;

	//more orders button
	[SerializeField] private RebornButton giveOrdersButton;
	[SerializeField] private Text giveOrdersButtonText;
	[SerializeField] private GameObject giveOrdersCooldown;
	[SerializeField] private Text giveOrdersCooldownText;

	[SerializeField] private GameObject cooldownSection;
	[SerializeField] private Text cooldownTime;

	[SerializeField] private Color deActivateButtonColor;
	[SerializeField] private Color combatButtonActivateColor;
	[SerializeField] private Color giveOrderActivateColor;
	[SerializeField] private Color cancelYourOrderColor;

	/// <summary>
	/// Set in Open before the detail request and reused by every later refresh, including the
	/// reload in OnClanOrderReceive.
	/// </summary>
	private ClanWarsCapturePoint cachedCapturePoint;

	/// <summary>
	/// Recomputed by SetCombatButtonState and SetGiveOrdersButtonState. The click handlers read
	/// these values instead of checking the conditions again. cancelOrders takes precedence over
	/// canGiveOrders in both the click handler and the button appearance.
	/// </summary>
	private String combatError = String.Empty;
	private String giveOrdersError = String.Empty;
	private bool canCombat = false;
	private bool canGiveOrders = false;
	private bool cancelOrders = false;

	/// <summary>
	/// actionButton is not subscribed here because SetInfoState and SetLeaderBoardState attach its
	/// handler. That is why OnDisable removes both possible handlers.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		playButton.OnClickEvent += OnClickCombatButton;
		giveOrdersButton.OnClickEvent += OnClickGiveOrdersButton;
		ClanWarsManager.Instance.OnOrderReceive += OnClanOrderReceive;
	}

	/// <summary>
	/// The received index is ignored, and any order that arrives while the window is open reloads
	/// the whole cached point.
	/// </summary>
	private void OnClanOrderReceive(int _index)
	{
		if (IsOpened)
			Open(cachedCapturePoint);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		playButton.OnClickEvent -= OnClickCombatButton;
		actionButton.OnClickEvent -= OnGoLeaderBoardsClicked;
		actionButton.OnClickEvent -= OnGoBackClicked;
		giveOrdersButton.OnClickEvent -= OnClickGiveOrdersButton;
		// The manager instance is checked for null before unsubscribing here, which OnEnable does
		// not do.
		if (ClanWarsManager.Instance != null)
			ClanWarsManager.Instance.OnOrderReceive -= OnClanOrderReceive;
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);
	}

	/// <summary>
	/// When offline, only an error is shown, and neither the window nor cachedCapturePoint changes.
	/// Otherwise loading stays visible until UpdateCapturePointInfo runs.
	/// </summary>
	public void Open(ClanWarsCapturePoint _capturePoint)
	{
		if (!GFFOnlineManager.Instance.IsReady())
		{
			string message = RebornLocalization.Get(ClanWarsCapturePointWindows.NO_INTERNET_ERROR);
			ErrorMessageManager.Instance.ShowError(message, true);
			return;
		}

		base.Open();
		EventTracker.Instance.ClanWarInteraction(_capturePoint, true);
		cachedCapturePoint = _capturePoint;
		loading.SetActive(true);
		content.SetActive(false);
		ClanWarsManager.Instance.GetCapturePointDetailInfo(cachedCapturePoint.index, UpdateCapturePointInfo);
	}

	public void SetOrderToAttack()
	{
		giveOrdersButton.interactable = false;
	}

	public void UpdateCapturePointInfo(bool _succes)
	{
		// If the call fails, nothing changes, so the loading object stays active.
		if (_succes)
		{
			// Unity's overloaded equality makes this true for a destroyed component, so a late
			// callback after destruction stops here.
			if (this == null)
			{
				return;
			}

			if (cachedCapturePoint != null)
			{
				cachedCapturePoint.UpdateScore(cachedCapturePoint.Score);
			}

			if (content != null)
			{
				content.SetActive(true);
			}

			if (loading != null)
			{
				loading.SetActive(false);
			}

			SetInfoState();
		}
	}

	/// <summary>
	/// Removing a delegate that is not attached does nothing. The two removals followed by one add
	/// therefore leave exactly one leaderboards handler, however often this runs.
	/// </summary>
	private void SetInfoState()
	{
		actionButton.OnClickEvent -= OnGoLeaderBoardsClicked;
		actionButton.OnClickEvent -= OnGoBackClicked;
		actionButton.OnClickEvent += OnGoLeaderBoardsClicked;

		actionButtonText.text = RebornLocalization.Get(ClanWarsCapturePointWindows.GO_TO_LEADERBOARDS_KEY);
		actionButtonText.ArabicFix();	// MC-3473

		battleHistoricComponent.gameObject.SetActive(false);
		capturePointInfo.gameObject.SetActive(true);

		SetGeneralInfo();

		capturePointInfo.Setup(cachedCapturePoint);
	}

	/// <summary>
	/// Reached only through OnGoLeaderBoardsClicked, which has already detached the leaderboards
	/// handler, so the button ends up with the go-back handler.
	/// </summary>
	private void SetLeaderBoardState()
	{
		actionButton.OnClickEvent += OnGoBackClicked;

		actionButtonText.text = RebornLocalization.Get(ClanWarsCapturePointWindows.GO_BACK);
		actionButtonText.ArabicFix();	// MC-3473

		battleHistoricComponent.gameObject.SetActive(true);
		capturePointInfo.gameObject.SetActive(false);

		battleHistoricComponent.Initialize(cachedCapturePoint.AttackersRanking);

		SetGeneralInfo();
	}

	private void SetGeneralInfo()
	{
		// The arena number shown is one-based: combatIndex 0 displays as arena 1.
		titleText.text = RebornLocalization.Get("CLAN_WARS_ARENA") + " " + (cachedCapturePoint.MyTeamOptions.combatIndex + 1);
		titleText.ArabicFix();	// MC-3473

		// The latest score change within the 600-second window is shown by scoreComponent next to
		// the current total.
		int scoreFeedback = cachedCapturePoint.GetLatestScoreAndConsume(SECONDS_TO_DISCARD_LATEST_SCORE_FEEDBACK, false, true);
		scoreComponent.Configure(cachedCapturePoint.MyTeamOptions, cachedCapturePoint.EnemyTeamOptions,
		                         cachedCapturePoint.Score, scoreFeedback);

		// Switching views also calls this, so eligibility is checked again on every view change.
		SetCombatButtonState();
		SetGiveOrdersButtonState();

		ConfigureCooldownTimer();
	}

	private void ConfigureCooldownTimer()
	{
		// When the next attack is still in the future, SetCombatCooldownTimer runs immediately and
		// then every second until it cancels itself.
		if (cachedCapturePoint.PlayerNextAttack > TimeManager.Instance.GetServerTime())
		{
			InvokeRepeating("SetCombatCooldownTimer", 0f, 1f);
		}
		else
		{
			cooldownSection.SetActive(false);
		}
	}

	/// <summary>
	/// The button stays clickable when combat is blocked, so a click shows the stored combatError
	/// instead.
	/// </summary>
	private void OnClickCombatButton(GameObject _source)
	{
		if (canCombat)
		{
			EventTracker.Instance.ClanWarInteraction(cachedCapturePoint);
			ClanWarsManager.Instance.StartClanWarMultiplayerMatch(cachedCapturePoint);
		}
		else
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(combatError));
		}
	}

	private void OnGoLeaderBoardsClicked(GameObject _source)
	{
		actionButton.OnClickEvent -= OnGoLeaderBoardsClicked;
		SetLeaderBoardState();
	}

	private void OnGoBackClicked(GameObject _source)
	{
		actionButton.OnClickEvent -= OnGoBackClicked;
		SetInfoState();
	}

	/// <summary>
	/// A click has three outcomes: cancel the user's own order with target -1, give an order for
	/// this arena, or show giveOrdersError. When giving an order, the local order date is set
	/// first. For example, at server time T with ordersCooldownInMinutes 30 it becomes T plus 30
	/// minutes, which SetGiveOrdersButtonState then reads as a running cooldown.
	/// </summary>
	private void OnClickGiveOrdersButton(GameObject _source)
	{
		if (cancelOrders)
		{
			cancelOrders = false;
			ClanWarsManager.Instance.RemoveOrder(ClanWarsManager.Instance.GetUserGivenOrder());
			GFFOnlineManager.Instance.ClanWarsGiveOrder(Clan.Current.teamId, -1);
			EventTracker.Instance.ClanWarFightOrdered();
		}
		else if (canGiveOrders)
		{
			ClanWarsManager.Instance.GetClanWarData().clanWarsOrderDate = TimeManager.Instance
					.GetServerTime().AddMinutes(ClanWarsManager.Instance.ordersCooldownInMinutes);
			GFFOnlineManager.Instance.ClanWarsGiveOrder(Clan.Current.teamId, cachedCapturePoint.MyTeamOptions.combatIndex);
		}
		else
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(giveOrdersError));
		}
	}

	//refresh Combat Button and error
	private void SetCombatButtonState()
	{
		// Clears any earlier error before CanCombat may write its own reason into combatError.
		combatError = String.Empty;

		bool isContestableCapturePoint = cachedCapturePoint.CanCombat(ref combatError);
		bool isInWarState = ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar;
		bool isInPreviewState = ClanWarsManager.Instance.ClanWarState == ClanWarState.InPreview;
		bool isSpectator = ClanWarsManager.Instance.IsSpectator;

		// The comparison is strict, so at exactly PlayerNextAttack the cooldown still counts as
		// unfinished.
		bool playerCooldownFinish = cachedCapturePoint.PlayerNextAttack < TimeManager.Instance.GetServerTime();

		// Starts as allowed and is cleared by priority: spectator first, then the war state. In
		// war, both the fighter check and the cooldown check run. If both fail, the cooldown error
		// is kept because it is assigned last.
		canCombat = true;

		if (isSpectator)
		{
			canCombat = false;
			combatError = ERROR_SPECTATOR;
		}
		else if (isInWarState)
		{
			if (isContestableCapturePoint)
			{
				if (FighterManager.Instance.GetNumberOfAvailableFighters() <= 0)
				{
					canCombat = false;
					combatError = NO_AVAILABLE_FIGHTER_ERROR;
				}

				if (!playerCooldownFinish)
				{
					canCombat = false;
					combatError = CAN_COMBAT_ERROR_WAIT_UNTIL_COOLDONW;
				}
			}
			else
			{
				// A point that CanCombat rejects keeps whatever error key CanCombat wrote.
				canCombat = false;
			}
		}
		else if (isInPreviewState)
		{
			canCombat = false;
			combatError = CAN_COMBAT_ERROR_WAR_IN_PREVIEW;
		}
		else
		{
			canCombat = false;
			combatError = CANT_COMBAT_ERROR_WHEN_WAR_END;
		}

		// Only the colour reflects the result, and the button stays interactable.
		if (!canCombat)
		{
			playButton.GetComponent<Image>().color = deActivateButtonColor;
		}
		else
		{
			playButton.GetComponent<Image>().color = combatButtonActivateColor;
		}
	}

	//refresh Give Orders button state
	private void SetGiveOrdersButtonState()
	{
		// The checks below run in priority order and stop at the first match: the user's own order
		// on this arena, role, spectator, the team order cap, an existing order in this arena,
		// then the order cooldown.
		bool alreadyHasAnOrderInThisArena = ClanWarsManager.Instance
						.HasOrdersInThisCapturePoint(cachedCapturePoint.MyTeamOptions.combatIndex);
		// Only the Soldier and ClanMaster roles pass this check.
		bool currentMemberIsAbleToGiveOrders = (Clan.CurrentMember.role == ClanRole.Soldier ||
											Clan.CurrentMember.role == ClanRole.ClanMaster);
		// True while the cooldown is still running.
		bool cooldownRunning = TimeManager.Instance.GetServerTime() < ClanWarsManager.Instance
				.GetClanWarData().clanWarsOrderDate;

		// For example, a maxNumberOfOrders of 3 with 3 orders already held counts as reached.
		bool currentTeamHasReachedMaximumOrders = ClanWarsManager.Instance.MyTeam.orders.Count >= ClanWarsManager.Instance.maxNumberOfOrders;
		bool isSpectator = ClanWarsManager.Instance.IsSpectator;

		// Resets the button to its visible, allowed state before any check can block it.
		giveOrdersButton.gameObject.SetActive(true);
		giveOrdersCooldown.SetActive(false);
		giveOrdersError = string.Empty;

		canGiveOrders = true;
		cancelOrders = false;

		SetGiveOrdersButtonAppereance();

		ClanWarDetails.WarOrder currentOrdersForMe = ClanWarsManager.Instance.GetUserGivenOrder();

		// The user's own order here switches the button to cancel mode before any other check, so
		// role, cap or cooldown never block cancelling.
		if (currentOrdersForMe != null && currentOrdersForMe.targetIndex == cachedCapturePoint.MyTeamOptions.combatIndex)
		{
			cancelOrders = true;
			SetGiveOrdersButtonAppereance();
			return;
		}

		if (!currentMemberIsAbleToGiveOrders)
		{
			canGiveOrders = false;
			giveOrdersError = ClanWarsCapturePointWindows.GIVE_ORDERS_ERROR_NOT_MINIMUM_ROLE;
			SetGiveOrdersButtonAppereance();
			return;
		}

		if (isSpectator)
		{
			canGiveOrders = false;
			cancelOrders = false;
			giveOrdersError = ERROR_SPECTATOR;
			SetGiveOrdersButtonAppereance();
			return;
		}

		if (currentTeamHasReachedMaximumOrders)
		{
			canGiveOrders = false;
			giveOrdersError = ClanWarsCapturePointWindows.GIVE_ORDERS_ERROR_MAX_ORDERS_GIVEN;
			SetGiveOrdersButtonAppereance();
			return;
		}

		if (alreadyHasAnOrderInThisArena)
		{
			canGiveOrders = false;
			giveOrdersError = ClanWarsCapturePointWindows.GIVE_ORDERS_ERROR_HAS_ORDERS;
			SetGiveOrdersButtonAppereance();
			return;
		}

		// The cooldown sets no error key; the button is hidden and replaced by the countdown.
		if (cooldownRunning)
		{
			canGiveOrders = false;
			SetOrdersCooldownMode();
			return;
		}
	}

	/// <summary>
	/// The three modes are cancel, allowed and blocked; allowed and blocked share the same label
	/// and differ only in colour.
	/// </summary>
	private void SetGiveOrdersButtonAppereance()
	{
		if (cancelOrders)
		{
			giveOrdersButtonText.text = RebornLocalization.Get(ClanWarsCapturePointWindows.CANCEL_GIVE_ORDERS_KEY);
			giveOrdersButtonText.ArabicFix();
			giveOrdersButton.GetComponent<Image>().color = cancelYourOrderColor;
		}
		else if (canGiveOrders)
		{
			giveOrdersButtonText.text = RebornLocalization.Get(ClanWarsCapturePointWindows.GIVE_ORDERS_KEY);
			giveOrdersButtonText.ArabicFix();	// MC-3473
			giveOrdersButton.GetComponent<Image>().color = giveOrderActivateColor;
		}
		else
		{
			giveOrdersButtonText.text = RebornLocalization.Get(ClanWarsCapturePointWindows.GIVE_ORDERS_KEY);
			giveOrdersButtonText.ArabicFix();	// MC-3473
			giveOrdersButton.GetComponent<Image>().color = deActivateButtonColor;
		}
	}

	private void SetOrdersCooldownMode()
	{
		giveOrdersButton.gameObject.SetActive(false);
		giveOrdersCooldown.SetActive(true);
		// Ticks at once and then every second until SetOrdersCooldownTimer stops it.
		InvokeRepeating("SetOrdersCooldownTimer", 0f, 1f);
	}

	private void SetOrdersCooldownTimer()
	{
		DateTime serverTime = TimeManager.Instance.GetServerTime();
		TimeSpan currentCooldown = ClanWarsManager.Instance.GetClanWarData().clanWarsOrderDate - serverTime;

		if (currentCooldown.TotalSeconds > 0)
		{
			giveOrdersCooldownText.text = Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate((float)currentCooldown.TotalSeconds);
		}
		else
		{
			// When the cooldown reaches zero, the timer stops its own repeat and runs the full
			// check again, which may show the button or choose another block.
			CancelInvoke("SetOrdersCooldownTimer");
			SetGiveOrdersButtonState();
		}
	}

	private void SetCombatCooldownTimer()
	{
		// Shows the section on each tick. Once the time runs out, the section is hidden and the
		// combat state is checked again, now with the cooldown finished.
		cooldownSection.SetActive(true);

		float currentCooldown = (float)(cachedCapturePoint.PlayerNextAttack -
										TimeManager.Instance.GetServerTime()).TotalSeconds;

		if (currentCooldown > 0f)
		{
			string date = Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate(currentCooldown);
			cooldownTime.text = date;
		}
		else
		{
			CancelInvoke("SetCombatCooldownTimer");
			cooldownSection.SetActive(false);
			SetCombatButtonState();
		}
	}
}
