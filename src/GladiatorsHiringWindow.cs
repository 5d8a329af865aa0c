/*
 * Shows one statue at a time from the statues list, chosen by statueIndex, and lets the player
 * open it to hire a random fighter or buy another copy with hard currency. Open picks the starting
 * index, raises OnInitialize, then fills the statue panel and the fighter-type unlock rows. The
 * scroll view reports a new index through OnScrollChangeIndex, which refreshes the panel. statues
 * and statueIcons are read at the same index, so their entries must line up. Rarity stars are
 * cloned from starTemplate and kept in garbage, so each refresh destroys the previous set.
 */
using Gameflow;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GladiatorsHiringWindow : GFFWindow, IScrollIndex
{
	public delegate void Initialize();
	/// <summary>
	/// Raised in Open after the index is chosen but before the panel is filled.
	/// </summary>
	public event Initialize OnInitialize;

	public static bool isAnimatingStatues;

	public bool openAlwaysinTheSameStatue;
	public int statueIndexToStart;
	public List<StatueSO> statues = new List<StatueSO>();
	public List<Sprite> statueIcons = new List<Sprite>();
	public List<GladiatorUnlockedUI> gladiatorsType;
	public GameObject starTemplate;
	public FighterTypeUnlockSO fighterTypesUnlocks;

	public Image openStatueImage;
	public GameObject starsBar;
	public ScrollRect scroll;
	public RectTransform scrollContent;
	public Text stauteTypeText;
	public Text statsText;
	public Text availableStatues;
	public Text maxGladiators;
	public RebornButton openButton;
	public GFFBuyHardButton hardButton;

	/// <summary>
	/// Always statues[statueIndex] after SetStatue; the purchase and open handlers act on this
	/// value.
	/// </summary>
	[SerializeField] private StatueSO currentStatue;

	GameObject statue;
	/// <summary>
	/// Keeps its value between openings unless the tutorial or openAlwaysinTheSameStatue resets it
	/// in Open.
	/// </summary>
	int statueIndex;
	/// <summary>
	/// Star clones made by InstantiateStar, destroyed and emptied by CleanStars.
	/// </summary>
	private List<GameObject> garbage = new List<GameObject>();



	protected override void OnEnable()
	{
		base.OnEnable();

		// Subscribed on enable and removed on disable, so the handler is attached at most once
		// while the window is active.
		openButton.OnClickEvent += this.HandleOnOpenStatue;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		openButton.OnClickEvent -= this.HandleOnOpenStatue;
	}

	public override void Open()
	{
		base.Open();

		if (GameFSM.Instance.IsTutorialActive())
		{
			statueIndex = 0;
			// The tutorial forces the first statue and resets the scroll content's horizontal
			// position to match; y and z are kept.
			this.scrollContent.localPosition = new Vector3(651, this.scrollContent.localPosition.y, this.scrollContent.localPosition.z);
		} else if (this.openAlwaysinTheSameStatue)
        {
			this.statueIndex = this.statueIndexToStart;
        }
		
		if (OnInitialize != null)
		{
			OnInitialize();
		}

		SetStatueInfo();
		SetUnlockGladiatorsState();
	}

	public override void Close(bool _withAnimation)
	{
		base.Close(_withAnimation);
	}

	private void SetStatue()
	{
		// Throws if statueIndex is outside the statues list.
		currentStatue = statues[statueIndex];
	}

	private void SetStatueInfo()
	{
		SetStatue();

		stauteTypeText.text = RebornLocalization.Get(currentStatue.key);
		RebornLocalizationExt.ArabicFix(stauteTypeText);

		// The owned count decides whether the open button is enabled and is shown as the available
		// quantity.
		uint _quantity = GameFSM.gameData.GetOwnedStatues(currentStatue);

		SetRarity(currentStatue.minRarity, currentStatue.maxRarity);

		statsText.text = currentStatue.stadisticsImprovent;
		RebornLocalizationExt.ArabicFix(statsText);

		SetStatueButtonsState(_quantity);
	}

	private void SetUnlockGladiatorsState()
	{
		FighterTypeUnlockSO.UnlockGroupSerializableContent[] _contents = fighterTypesUnlocks.GetUnlocksGroups();

		for (int i = 0; i < _contents.Length; i++)
		{
			var _content = _contents[i];
			// The i-th unlock group goes to the i-th UI entry, so gladiatorsType needs at least as
			// many entries as there are groups.
			gladiatorsType[i].Initialize(fighterTypesUnlocks, _content);
		}
	}

	private void SetStatueButtonsState(uint _quantity)
	{
		// A null or empty key means a fighter can be hired; any other key is also shown as the
		// localized reason in maxGladiators.
		string _errorKey = CityManager.Instance.CanHireFighter();
		maxGladiators.text = RebornLocalization.Get(_errorKey);
		RebornLocalizationExt.ArabicFix(maxGladiators);

		availableStatues.text = _quantity.ToString();

		hardButton.gameObject.SetActive(false);

		// _quantity is unsigned, so "<= 0" only catches zero. Opening needs both no hiring error
		// and at least one owned statue.
		if (!string.IsNullOrEmpty(_errorKey) || _quantity <= 0)
		{
			openButton.interactable = false;
		}
		else
		{
			openButton.interactable = true;
		}

		GFFResourcesCollection _cost = currentStatue.GetCurrentCost();
		hardButton.gameObject.SetActive(true);
		// The buy button charges the statue's current cost and reports back to AddBoughtStatue.
		hardButton.Initialize("STATUE", "TEST_CONTEXT", this.AddBoughtStatue, _cost.quantity);

		openStatueImage.sprite = statueIcons[statueIndex];
	}

	/// <summary>
	/// Each Rarity value maps to value + 1 stars. For example, min 0 and max 2 give 1 star, the
	/// bar, then 3 stars; min and max both 1 give 2 stars with the bar hidden.
	/// </summary>
	private void SetRarity(Rarity _minRarity, Rarity _maxRarity)
	{
		CleanStars();

		int _minRarityInt = (int)_minRarity + 1;
		int _maxRarityInt = (int)_maxRarity + 1;

		if (_minRarityInt == _maxRarityInt)
		{
			for (int i = 0; i < _maxRarityInt; i++)
			{
				InstantiateStar();
			}

			starsBar.SetActive(false);
		}
		else
		{
			for (int i = 0; i < _minRarityInt; i++)
			{
				InstantiateStar();
			}

			starsBar.SetActive(true);
			// Moving the bar to the end places it after the min stars. The max stars are parented
			// afterwards, so they land after the bar.
			starsBar.transform.SetAsLastSibling();

			for (int i = 0; i < _maxRarityInt; i++)
			{
				InstantiateStar();
			}
		}		
	}

	/// <summary>
	/// The template is switched on only while cloning, so each clone starts active while the
	/// template itself stays hidden.
	/// </summary>
	public void InstantiateStar()
	{
		starTemplate.SetActive(true);
		GameObject _part = Instantiate(starTemplate);
		_part.transform.SetParent(starTemplate.transform.parent);
		_part.transform.localScale = Vector3.one;
		garbage.Add(_part);
		starTemplate.SetActive(false);
	}

	/// <summary>
	/// Called before every rarity redraw so stars from the previous statue do not pile up.
	/// </summary>
	public void CleanStars()
	{
		for (int i = 0; i < garbage.Count; i++)
		{
			Destroy(garbage[i]);
		}
		garbage.Clear();
	}

	/// <summary>
	/// Callback from the hard-currency button. If the purchase failed nothing changes; otherwise
	/// one statue is added, the buttons are refreshed with the new count, the spend is tracked and
	/// the game is saved.
	/// </summary>
	private void AddBoughtStatue(bool _bought)
	{
		if (!_bought)
		{
			return;
		}

		GameFSM.gameData.AddStatue(currentStatue, 1);

		uint quantity = GameFSM.gameData.GetOwnedStatues(currentStatue);

		SetStatueButtonsState(quantity);

		GFFResourcesCollection _cost = currentStatue.GetCurrentCost();

		EventTracker.Instance.RemoveResources(new[] { _cost }, EventTracker.ResourcesEventsTypes.Gladiator, currentStatue.ToString());

		SaveGameManager.Instance.SaveGame();

		return;
	}

	/// <summary>
	/// Draws a fighter for the player's current HQ level, closes every window, then opens the
	/// presentation window in normal (not show-off) mode for that fighter.
	/// </summary>
	private void HandleOnOpenStatue(GameObject _source)
	{
		int _hqLevel = GameFSM.gameData.GetHqLevel();

		FighterData _fighter = FighterManager.Instance.GetRandomStatueFighter(currentStatue, _hqLevel);

		GFFWindow.CloseAll(null);

		CityHud.Instance.OpenGladiatorPresentationWindow(_fighter, false, currentStatue);
	}

	/// <summary>
	/// Called by the scroll view; the index must be valid for both statues and statueIcons.
	/// </summary>
	public void OnScrollChangeIndex(int _index)
	{
		statueIndex =  _index;
		SetStatueInfo();
	}
}
