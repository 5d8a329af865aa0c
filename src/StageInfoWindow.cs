/*
 * Shows a chained match before combat, either as a summary of the whole match or as one chosen
 * stage. Each Open hides the map HUD, sets the shield sprite from the stage modes, instantiates a
 * combat or chained frame under framePlaceHolder and records the stage to launch. Close destroys
 * those frames and unhooks the back button. The combat button's payment callback either spends the
 * stage cost or opens the hard-coin purchase window. It then builds a match snapshot for
 * numberOfStage at hqLevel and loads the combat scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageInfoWindow : GFFWindow
{
	public delegate void OnStageInfoWindowOpen();

	public RebornButton backButton;

	public GFFMultiResourceButton combatButton;

	public Text title;

	public Image eventShield;

	public Image eventBg;

	public Transform framePlaceHolder;

	public CombatmWindowFrame combatFrame;

	public ChainedCombatWindowFrame chainedCombatFrame;

	public AudioClip toCombatAudioClip;

	public Sprite defaultShield;

	public Sprite combatsShield;

	public Sprite hordeShield;

	public Sprite survivorShield;

	public Sprite chainedShield;

	public MissionTitleAndDescriptionTooltupButton tooltip;

	/// <summary>
	/// Stage launched by GoToCombat; the summary Open always sets it to 0.
	/// </summary>
	private int numberOfStage;

	/// <summary>
	/// True only between a stage Open and the next Close; it decides whether Close restores the
	/// HUD.
	/// </summary>
	private bool isStage;

	private SerializableChainedMatch match;

	/// <summary>
	/// Passed to the frames, the stage count and the snapshot.
	/// </summary>
	private int hqLevel;

	/// <summary>
	/// Raised only by the stage overload of Open, before its frame is built.
	/// </summary>
	public event OnStageInfoWindowOpen OnOpen;

	private List<GameObject> garbage = new List<GameObject>();

	public void Open(SerializableChainedMatch _match, string _titleKey, int _hqLevel)
	{
		base.Open();
		DisableHud();
		match = _match;
		hqLevel = _hqLevel;
		title.text = RebornLocalization.Get(_titleKey);
		RebornLocalizationExt.ArabicFix(title);
		// match must be assigned first, because ChangeShield reads the field.
		ChangeShield(match);
		// The frame choice uses GetStagesCount with the HQ level, while ChangeShield above uses
		// the stage array length. More than one stage shows the chained frame with a CHAINED
		// tooltip; otherwise the single combat frame uses stage 0's mode.
		if (_match.GetStagesCount(true, hqLevel) > 1)
		{
			tooltip.Initialize(MatchMode.CHAINED);
			InstantiateChainedFrame();
			numberOfStage = 0;
		}
		else
		{
			InstantiateCombatFrame();
			numberOfStage = 0;
			tooltip.Initialize(_match.stages[0].matchMode);
		}
		// The combat button is set up whether or not there is a back button.
		if (backButton != null)
		{
			backButton.OnClickEvent += OnBackButtonClicked;
		}
		if (combatButton != null)
		{
			combatButton.Initialize(null, 0f, OnAttackPaidCallback, "WORLD_MAP_ATTACK", null);
		}
	}

	public void Open(SerializableChainedMatch _match, int _stageNumber, int _hqLevel)
	{
		base.Open();
		DisableHud();
		match = _match;
		if (this.OnOpen != null)
		{
			// Raised after match is set but before hqLevel and the frame. This overload sets no
			// title of its own, so a handler such as SinglePlayerEventWindow's supplies the
			// background image and title.
			this.OnOpen();
		}
		isStage = true;
		numberOfStage = _stageNumber;
		hqLevel = _hqLevel;
		// This overload subscribes without a null check and does not initialize the combat button.
		backButton.OnClickEvent += OnBackButtonClicked;
		ChangeShield(match);
		// _stageNumber must be a valid index into stages.
		tooltip.Initialize(_match.stages[_stageNumber].matchMode);
		InstantiateCombatFrame(numberOfStage);
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);
		// isStage is reset here, so a later summary open re-enables the HUD on close.
		if (!isStage)
		{
			EnabledHud();
		}
		isStage = false;
		if (backButton != null)
		{
			// Undoes the subscription each Open makes, so handlers don't pile up when the window
			// is reopened.
			backButton.OnClickEvent -= OnBackButtonClicked;
		}
		// Destroys the frames that Open instantiated.
		for (int i = 0; i < garbage.Count; i++)
		{
			UnityEngine.Object.Destroy(garbage[i]);
		}
	}

	public void InstantiateChainedFrame()
	{
		ChainedCombatWindowFrame chainedCombatWindowFrame = UnityEngine.Object.Instantiate(chainedCombatFrame);
		chainedCombatWindowFrame.transform.SetParent(framePlaceHolder.transform, false);
		chainedCombatWindowFrame.transform.localPosition = new Vector3(0f, 0f, 0f);
		chainedCombatWindowFrame.Initialize(match, null);
		garbage.Add(chainedCombatWindowFrame.gameObject);
	}

	public void InstantiateCombatFrame()
	{
		CombatmWindowFrame combatmWindowFrame = UnityEngine.Object.Instantiate(combatFrame);
		combatmWindowFrame.transform.SetParent(framePlaceHolder.transform, false);
		combatmWindowFrame.transform.localPosition = new Vector3(0f, 0f, 0f);
		combatmWindowFrame.Initialize(match, hqLevel);
		garbage.Add(combatmWindowFrame.gameObject);
	}

	public void InstantiateCombatFrame(int _stageNumber)
	{
		// The shield follows the chosen stage's mode, replacing the one Open set from the whole
		// match.
		ChangeShield(match, _stageNumber);
		CombatmWindowFrame combatmWindowFrame = UnityEngine.Object.Instantiate(combatFrame);
		combatmWindowFrame.transform.SetParent(framePlaceHolder.transform, false);
		combatmWindowFrame.transform.localPosition = new Vector3(0f, 0f, 0f);
		combatmWindowFrame.Initialize(match, _stageNumber, hqLevel);
		garbage.Add(combatmWindowFrame.gameObject);
	}

	public void OnBackButtonClicked(GameObject _source)
	{
		Close();
	}

	public void OnAttackPaidCallback(bool _paid)
	{
		if (_paid)
		{
			GoToCombat(true, false);
			// The sound plays after GoToCombat has already closed the window.
			SoundManager.Instance.Play2DSound(toCombatAudioClip);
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
		string sceneName = GetSceneName();
		EventTracker.Instance.UIInteraction("GoTo", sceneName, "Scene");
		if (_paid)
		{
			GFFResourcesCollection[] stageCost = GetStageCost();
			if (stageCost != null)
			{
				GFFResourcesCollection gFFResourcesCollection = stageCost[0];
				GFFResourcesManager.Instance.TrySubstract(gFFResourcesCollection);
				if (!_hard)
				{
					EventTracker.Instance.RemoveResource(gFFResourcesCollection.type, gFFResourcesCollection.quantity, EventTracker.ResourcesEventsTypes.Combat, "Start");
				}
			}
			// The snapshot is built for numberOfStage at the HQ level given to Open.
			// GoToCombatScene receives false, because this branch runs only when paid.
			MatchSnapshot matchSnapshot = match.GenerateMatchSnapshot(numberOfStage, hqLevel);
			GameFSM.Instance.GoToCombatScene(matchSnapshot, !_paid);
		}
		Close();
	}

	protected void GoToCombatWithHardCoins(bool _paid)
	{
		if (_paid)
		{
			int totalHardCost = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;
			EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, totalHardCost, EventTracker.ResourcesEventsTypes.Combat, "Start");
			GoToCombat(true, true);
		}
	}

	public void ChangeShield(SerializableChainedMatch _match)
	{
		// More than one stage shows the chained shield whatever the modes are. A single stage is
		// matched by its mode, and a mode without a case leaves the current sprite unchanged.
		if (_match.stages.Length > 1)
		{
			eventShield.sprite = chainedShield;
			return;
		}
		// Reads the match field, so Open must assign it first.
		switch (match.stages[0].matchMode)
		{
		case MatchMode.ROUNDS:
			eventShield.sprite = combatsShield;
			break;
		case MatchMode.DEFAULT:
		case MatchMode.RANDOM:
			eventShield.sprite = defaultShield;
			break;
		case MatchMode.ROUNDS_HORDE:
			eventShield.sprite = hordeShield;
			break;
		case MatchMode.ROUNDS_SURVIVAL:
			eventShield.sprite = survivorShield;
			break;
		}
	}

	public void ChangeShield(SerializableChainedMatch _match, int _stageNumber)
	{
		// Also reads the match field rather than _match, and needs a valid stage index.
		switch (match.stages[_stageNumber].matchMode)
		{
		case MatchMode.ROUNDS:
			eventShield.sprite = combatsShield;
			break;
		case MatchMode.DEFAULT:
		case MatchMode.RANDOM:
			eventShield.sprite = defaultShield;
			break;
		case MatchMode.ROUNDS_HORDE:
			eventShield.sprite = hordeShield;
			break;
		case MatchMode.ROUNDS_SURVIVAL:
			eventShield.sprite = survivorShield;
			break;
		}
	}

	public void SetImageBackgroundAndTitleFromEvent(Texture2D _image, string _titleKey)
	{
		// A null image, such as an event image still downloading, hides the background.
		if (_image != null)
		{
			eventBg.gameObject.SetActive(true);
			Sprite sprite = Sprite.Create(_image, new Rect(0f, 0f, _image.width, _image.height), new Vector2(0.5f, 0.5f));
			eventBg.sprite = sprite;
		}
		else
		{
			eventBg.gameObject.SetActive(false);
		}
		title.text = RebornLocalization.Get(_titleKey);
		RebornLocalizationExt.ArabicFix(title);
	}

	public void DisableHud()
	{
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
		// Uses numberOfStage and NORMAL difficulty; the result is null when no match is configured
		// at that stage.
		BaseMatch configuredMatch = match.GetConfiguredMatch(numberOfStage);
		if (configuredMatch != null)
		{
			costs = configuredMatch.GetCosts(MatchDifficulties.NORMAL);
		}
		return costs;
	}

	public string GetSceneName()
	{
		string sceneName = string.Empty;
		BaseMatch configuredMatch = match.GetConfiguredMatch(numberOfStage);
		if (configuredMatch != null)
		{
			sceneName = configuredMatch.scene;
		}
		return sceneName;
	}
}
