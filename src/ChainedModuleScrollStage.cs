/*
 * Sets up one stage entry of a chained match. Initialize stores the match, stage index and HQ
 * level, then sets the played or unplayed look, the special-reward and class-restriction markers,
 * and the shield sprite from the stage's match mode. A click opens the map stage info window with
 * the stored values, but the click is only hooked up when the entry was set up from the main
 * window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChainedModuleScrollStage: MonoBehaviour
{
	public Image background;
	public Image shield;
	public Image blueBg;
	public Image barBg;
	public Image chestImage;
	public Image arrow;
	public GameObject guaranteeReward;
	public GameObject countersWarning;
	public Sprite defaultShield;
	public Sprite roundsShield;
	public Sprite hordeShield;
	public Sprite survivalShield;
	public Sprite checkPointBg;
	public Sprite normalBg;
	public Sprite disabledChest;
	public Sprite enabledChest;
	public RebornButton stageButton;

	private SerializableChainedMatch match;
	private int stageNumber;
	private int hqLevel;

	public void Initialize(SerializableChainedMatch _match, int _stageNumber, bool _played, bool _calledFromMainWindow, int _hqLevel)
	{
		if(_calledFromMainWindow)
			stageButton.OnClickEvent += OnStageButtonClicked;

		match = _match;
		stageNumber = _stageNumber;
		hqLevel = _hqLevel;

		if(_played)
			PlayedStageState();
		else
			NotPlayedStageState();

		if(match.stages[_stageNumber].hasSpecialReward)
			guaranteeReward.SetActive(true);
		else
			guaranteeReward.SetActive(false);

		// The warning shows only when the first restriction entry names a specific class. An empty
		// array or a first entry of ALL hides it, and later entries are never checked.
		if (match.stages[_stageNumber].fighterClassRestrictions.Length > 0)
		{
			if (match.stages[_stageNumber].fighterClassRestrictions[0].fighterType != FighterTypes.ALL)
				countersWarning.SetActive(true);
			else
				countersWarning.SetActive(false);
		}
		else
			countersWarning.SetActive(false);

		// DEFAULT and RANDOM share the default shield, and any other mode leaves the sprite as it
		// was.
		switch(match.stages[_stageNumber].matchMode)
		{
		case MatchMode.DEFAULT:
			shield.sprite = defaultShield;
			break;
		case MatchMode.RANDOM:
			shield.sprite = defaultShield;
			break;
		case MatchMode.ROUNDS:
			shield.sprite = roundsShield;
			break;
		case MatchMode.ROUNDS_HORDE:
			shield.sprite = hordeShield;
			break;
		case MatchMode.ROUNDS_SURVIVAL:
			shield.sprite = survivalShield;
			break;
		}
	}

	public void PlayedStageState()
	{
		chestImage.sprite = enabledChest;
		blueBg.gameObject.SetActive(true);
		barBg.gameObject.SetActive(true);
		arrow.gameObject.SetActive(true);
	}

	public void NotPlayedStageState()
	{
		chestImage.sprite = disabledChest;
		blueBg.gameObject.SetActive(false);
		barBg.gameObject.SetActive(false);
		arrow.gameObject.SetActive(false);
	}

	public void OnStageButtonClicked(GameObject _source)
	{
		MapHud.Instance.stageInfoWindow.Open(match, stageNumber, hqLevel);
	}
}
