/*
 * Builds the combat info frame for one stage of a chained match. It clones three prefab modules
 * into their placeholders: fixed rewards, an optional guarantee reward, and fighter counters. Both
 * Initialize overloads configure rewards before counters, and the two-argument form always targets
 * stage 0. Each call adds new clones and does not remove modules from earlier calls.
 */
using UnityEngine;
using UnityEngine.UI;
using GladiatorManager.Enums;
using GladiatorManager.SO;

public class CombatmWindowFrame : MonoBehaviour {
	public GameObject fixedRewardPlaceHolder;
	public GameObject guaranteeRewardPlaceHolder;
	public GameObject countersPlaceHolder;

	public RewardsModuleWorldMapMission rewardsModule;
	public GuaranteeRewardsModule guaranteeRewardsModule;
	public CounterCombatWindowModule countersModule;

	public string guaranteeTitleKey;

	public void Initialize(SerializableChainedMatch _match, int _hqLevel)
	{
		ConfigureRewards(_match, 0, _hqLevel);
		ConfigureCounters(_match, 0, _hqLevel);
	}

	public void Initialize(SerializableChainedMatch _match, int _stageNumber, int _hqLevel)
	{
		ConfigureRewards(_match, _stageNumber, _hqLevel);
		ConfigureCounters(_match, _stageNumber, _hqLevel);
	}

	public void ConfigureRewards (SerializableChainedMatch _match, int _stageNumber, int _hqLevel)
    {
		// The clone is parented without keeping world position, then pinned to the placeholder's
		// anchor origin.
		RewardsModuleWorldMapMission subRewardsModuleClone = Instantiate (rewardsModule);
		subRewardsModuleClone.transform.SetParent (fixedRewardPlaceHolder.transform, false);
		subRewardsModuleClone.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0.0f, 0.0f);
		// Rewards are built from the configured match for this stage, the stage's own difficulty,
		// and a snapshot generated for the stage at the given HQ level. _stageNumber must be a
		// valid index into stages.
		subRewardsModuleClone.ConfigureRewards (_match.GetConfiguredMatch(_stageNumber), _match.stages[_stageNumber].difficulty, _match.GenerateMatchSnapshot (_stageNumber, _hqLevel));



		// A stage with a special reward shows exactly one guarantee item. price only serves as a
		// by-ref argument and is not read afterwards.
		if (_match.stages [_stageNumber].hasSpecialReward) {
			GuaranteeRewardsModule guaranteeRewardsModuleClone = Instantiate (guaranteeRewardsModule);
			guaranteeRewardsModuleClone.transform.SetParent (guaranteeRewardPlaceHolder.transform, false);
			guaranteeRewardsModuleClone.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0.0f, 0.0f);

			var price = 0;
			guaranteeRewardsModuleClone.SetGuaranteeItems(guaranteeTitleKey, new ChestReward.ChestRewardInfo[1] { LiveEventManager.Instance.FixRewardForHeroTokens(_match.stages[_stageNumber].specialReward, ref price, ref price) });
		} else {
			// Without a special reward, the guarantee placeholder is hidden instead of being left
			// empty.
			guaranteeRewardPlaceHolder.SetActive (false);
		}
	}

	public void ConfigureCounters (SerializableChainedMatch _match, int _stageNumber, int _hqLevel)
    {
		CounterCombatWindowModule counterCombatWindowModuleClone = Instantiate (countersModule);
		counterCombatWindowModuleClone.transform.SetParent (countersPlaceHolder.transform, false);
		counterCombatWindowModuleClone.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		// canPlay is passed as true, so this path always configures counters and never shows the
		// module's error state.
		counterCombatWindowModuleClone.Initialize (_match, _stageNumber, true, _hqLevel); 
	}
}
