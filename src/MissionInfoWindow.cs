/*
 * Mission info popup that lets the player pay for a mission and enter its combat, with subclasses
 * supplying the match snapshot. Setup clones a rewards module and a counters module into their
 * placeholders, builds a snapshot for NORMAL difficulty and hands its costs to the cost button.
 * Paying leads through OnAttackPaidCallback to GoToCombat; a shortfall goes first through the
 * hard-currency purchase window and GoToCombatWithHardCoins. The explore button goes straight to
 * the combat scene. Close destroys the cloned modules and resets the difficulty, so the next Setup
 * rebuilds everything.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MissionInfoWindow : GFFWindow
{
	[Header("Mission Info Window: UI objects")]
	public Text levelNameTxt;
	public Image[] stars;
	public Image flagImage;
	public Sprite[] flags;
	public GFFMultiResourceButton costButton;
	public AudioClip toCombatAudioClip;
	public RebornButton exploreBtn;
	public RewardsModuleWorldMapMission rewardsModule;
	public GameObject rewardsPlaceHolder;
	public CounterCombatWindowModule countersModule;
	public GameObject countersPlaceHolder;

	/// <summary>
	/// Mission passed to Setup; subclasses read it when they build the snapshot.
	/// </summary>
	protected MapMission selectedMission;

	public MatchSnapshot MatchSnapshot { get; private set; }

	protected MatchDifficulties selectedDifficulty = MatchDifficulties.NONE;

	private RewardsModuleWorldMapMission rewards;
	private CounterCombatWindowModule counters;
	/// <summary>
	/// True when the current difficulty was already played; the cost button then gets no costs and
	/// GoToCombat takes no coins.
	/// </summary>
	private bool freeReplay;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Subscribing here and unsubscribing in OnDisable keeps one handler attached, even when
		// the window is enabled again.
		exploreBtn.OnClickEvent += OnExploreTouch;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		exploreBtn.OnClickEvent -= OnExploreTouch;
	}

	public override void Open()
	{
		base.Open();
		EventTracker.Instance.UIInteraction("View", name, "Window");
	}

	public virtual bool Setup(MapMission _mission)
	{
		selectedMission = _mission;
		// The rewards clone must exist before the difficulty change, because that method calls
		// rewards.ConfigureRewards.
		InstantiateRewardsModule();
		// This only takes effect because Close resets selectedDifficulty to NONE; if it were still
		// NORMAL, the method would return early and leave the fresh rewards module unconfigured.
		ChangeDifficultyAndRegenerateSnapshot(MatchDifficulties.NORMAL);
		var canBePlayed = true;
		exploreBtn.interactable = true;
		costButton.Toggle(true);

		InstantiateCountersAndConfigure(_mission.mission, canBePlayed);

		return canBePlayed;
	}

	private void InstantiateRewardsModule()
	{
		rewards = Instantiate(rewardsModule);
		// Passing false keeps the clone's local values, so it sits at the placeholder's origin.
		rewards.transform.SetParent(rewardsPlaceHolder.transform, false);
		rewards.transform.localPosition = new Vector3(0, 0, 0);
	}

	private void InstantiateCountersAndConfigure(BaseMatch _base, bool _canPlay)
	{
		counters = Instantiate(countersModule);
		counters.transform.SetParent(countersPlaceHolder.transform, false);
		counters.transform.localPosition = new Vector3(0, 0, 0);
		counters.Initialize(_base, _canPlay);
	}

	protected virtual bool CanBePlayed()
	{
		return FighterManager.Instance.GetNumberOfAvailableFighters() > 0;
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);
		if (rewards != null)
		{
			rewards.CleanRewards();
			Destroy(rewards.gameObject);
		}
		if (counters != null)
		{
			counters.Close();
			Destroy(counters.gameObject);
		}
		// Reset so the NORMAL request in the next Setup counts as a change.
		selectedDifficulty = MatchDifficulties.NONE;
	}

    private void OnExploreTouch(GameObject _source)
	{
		// Explore skips the cost button and the coin deduction and opens the combat scene
		// directly.
		GameFSM.Instance.GoToCombatScene(MatchSnapshot, true);
		Close();
	}

	private void OnAttackPaidCallback(bool _paid)
	{
		if (_paid == true)
		{
			GoToCombat(true, false);
			SoundManager.Instance.Play2DSound(toCombatAudioClip);
		}
		else
		{
			// Not paid: the first cost entry is the coin cost, and the shortfall goes to the buy
			// window, which calls GoToCombatWithHardCoins back with the result.
			var coinsCost = MatchSnapshot.costs[0];
			var diff = GFFResourcesManager.Instance.GetResourcesDiff(coinsCost);
			GFFBuyHardWindow.Instance.Open("BUY_RESOURCES_TO_COMBAT", GoToCombatWithHardCoins, diff);
		}
	}

	protected void GoToCombatWithHardCoins(bool _paid)
	{
		if (_paid)
		{
			// Hard coins are logged as spent here, and _hard is passed as true so GoToCombat
			// doesn't also log the coin removal.
			var cost = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;
			EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, cost, EventTracker.ResourcesEventsTypes.Combat, "Start");
			GoToCombat(_paid, true);
		}
	}

	protected void GoToCombat(bool _paid, bool _hard)
	{
		EventTracker.Instance.UIInteraction("GoTo", MatchSnapshot.scene, "Scene");
 		if (_paid == true)
		{
			// Only the first cost entry is deducted, and only when this is not a free replay and
			// costs exist.
			if (!freeReplay && MatchSnapshot.costs != null && MatchSnapshot.costs.Length > 0)
			{
				var coins = MatchSnapshot.costs[0];
				GFFResourcesManager.Instance.TrySubstract(coins);

				if (!_hard)
				{
					EventTracker.Instance.RemoveResource(coins.type, coins.quantity, EventTracker.ResourcesEventsTypes.Combat, "Start");
				}
			}

			// Within this branch _paid is true, so the scene is requested with false.
			GameFSM.Instance.GoToCombatScene(MatchSnapshot, !_paid);
		}
		Close();
	}

    protected virtual void ChangeDifficultyAndRegenerateSnapshot(MatchDifficulties _difficulty)
	{
		// Picking the same difficulty again returns at once, without rebuilding the snapshot, the
		// cost button or the rewards.
		if (_difficulty == selectedDifficulty)
		{
			return;
		}
		selectedDifficulty = _difficulty;
		MatchSnapshot = GenerateMatchSnapshot(_difficulty);
		var baseMatch = MatchSnapshot.LoadBaseMatch<BaseMatch>();

		var alreadyPlayed = baseMatch.IsAlreadyPlayed(_difficulty);
		freeReplay = alreadyPlayed;
		// An already played difficulty hands the cost button no costs.
		var costs = !alreadyPlayed ? MatchSnapshot.costs : null;

		costButton.Initialize(costs, 0, OnAttackPaidCallback, "WORLD_MAP_ATTACK", null);
		rewards.ConfigureRewards(selectedMission.mission, selectedDifficulty, MatchSnapshot);
	}

    protected abstract MatchSnapshot GenerateMatchSnapshot(MatchDifficulties _difficulty);
}
