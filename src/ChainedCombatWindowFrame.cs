/*
 * Builds the frame for a chained, multi-stage live event: a scroll module showing stage progress
 * and two guarantee-reward panels. One panel lists special rewards from every playable stage, and
 * the other lists only those up to the current stage. Initialize must run first because it stores
 * the match, event id and live event data that both builders read, and it builds the scroll before
 * the rewards. Complete, Live and Preview afterwards only toggle which panels are visible.
 * Complete also uses the current-stage module created during Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GladiatorManager.Enums;
using GladiatorManager.SO;
using StagesChainedMatchStrings = GladiatorManager.Constants.StagesChainedMatchStrings;

public class ChainedCombatWindowFrame : MonoBehaviour {
	 
	private const string SP_EVENT_FINAL_TITLE = "SINGLE_PLAYER_EVENT_REWARDS_FINISH";

	public GameObject finalGuaranteePlaceHolder;
	public GameObject currentGuaranteePlaceHolder;
	public GameObject chainedScrollPlaceHolder;

	public ChainedModule chainedModulePrefab;
	public GuaranteeRewardsModule guaranteeRewardsPrefab;


	public string finalGuaranteeTitle;
	public string currentGuaranteeTitle;

	private ChainedModule chainedModule;
	private SerializableChainedMatch chainedMatch;

	private string eventId;
	private LiveEventData eventData;

	/// <summary>
	/// Kept so that Complete can hide the title of the current-stage panel.
	/// </summary>
	private GuaranteeRewardsModule currentGuaranteeRewardsModuleClone;

	public int TESTSTAGE;
	public int TESTROUND;

	public void Initialize (SerializableChainedMatch _chainedMatch, string _eventId)
    {
		chainedMatch = _chainedMatch;
		eventId = _eventId;
		eventData = GameFSM.gameData.GetLiveEventData(eventId);
		InstantiateAndConfigureChainedScroll();
		InstantiateAndConfigureRewards();
	}

	public void InstantiateAndConfigureRewards()
    {
		// Without an event id, stage stays 0, so only stage 0 counts as reached.
		var stage = 0;
		if (!string.IsNullOrEmpty (eventId)) {
			stage = GameFSM.gameData.GetCurrentStageByEventId (eventId);
		}

		List<ChestReward.ChestRewardInfo> lastStagesGuaranteesRewards = new List<ChestReward.ChestRewardInfo>();
		List<ChestReward.ChestRewardInfo> previousStagesGuaranteesRewards = new List<ChestReward.ChestRewardInfo>();

		var price = 0;

		// The final-rewards list is filled only while the current stage is below
		// GetStagesCount(true, ...). Once the player reaches that point the list stays empty, and
		// the final panel is hidden below.
		if (stage < chainedMatch.GetStagesCount (true, eventData.playerHqLevelWhenJoined)) {
			for (int i = 0; i < chainedMatch.GetStagesCount (false, eventData.playerHqLevelWhenJoined); i++) {

				// A stage contributes only if it can be played at the HQ level recorded when the
				// player joined and it has a special reward.
				if (chainedMatch.stages [i].StageCanBePlayed(i, eventData.playerHqLevelWhenJoined)) {
					if (chainedMatch.stages [i].hasSpecialReward) {
						// price is passed by ref for both arguments, so it is reset to 0 before
						// each call to keep one stage's value from carrying into the next.
						price = 0;
						lastStagesGuaranteesRewards.Add (LiveEventManager.Instance.FixRewardForHeroTokens (chainedMatch.stages [i].specialReward, ref price, ref price));
					}
				}
			}
		}

		// The loop includes the current stage, bounded by the number of stages.
		for (int i = 0; i <= stage && i < chainedMatch.GetStagesCount (false, eventData.playerHqLevelWhenJoined); i++) {
			// Uses the same filters as the final list, but stops after the current stage. For
			// example, at stage 2 with special rewards on stages 1 and 3, this list gets stage 1's
			// reward and the final list gets both.
			if (chainedMatch.stages [i].StageCanBePlayed(i, eventData.playerHqLevelWhenJoined)) {

				if (chainedMatch.stages [i].hasSpecialReward) {
					price = 0;
					previousStagesGuaranteesRewards.Add (LiveEventManager.Instance.FixRewardForHeroTokens (chainedMatch.stages [i].specialReward, ref price, ref price));
				}
			}
		}

		// An empty final list hides its placeholder instead of creating an empty module. The
		// current-stage list always gets a module, even when it is empty.
		if (lastStagesGuaranteesRewards.Count > 0) {
			InstantiateAndSetGuaranteeRewards(finalGuaranteeTitle, finalGuaranteePlaceHolder, lastStagesGuaranteesRewards);
		} else {
			finalGuaranteePlaceHolder.SetActive(false);
		}

		currentGuaranteeRewardsModuleClone = InstantiateAndSetGuaranteeRewards(currentGuaranteeTitle, currentGuaranteePlaceHolder, previousStagesGuaranteesRewards);

	}

	public void InstantiateAndConfigureChainedScroll()
    {
		// Parenting with worldPositionStays false makes the clone take its layout from the
		// placeholder, and it is then pinned to the anchor origin.
		chainedModule = Instantiate (chainedModulePrefab);
		chainedModule.transform.SetParent (chainedScrollPlaceHolder.transform, false);
		chainedModule.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0.0f, 0.0f);

		int stage = 0;
		if (!string.IsNullOrEmpty (eventId)) {
			LiveEventData currentEventData = GameFSM.gameData.GetLiveEventData(eventId);
			if (currentEventData.joined) {
				// Only a player who has joined moves past stage 0. The shown stage is the match's
				// next index after the stored stageIndex.
				stage = chainedMatch.GetNextStageIndex(currentEventData.stageIndex, currentEventData.playerHqLevelWhenJoined);
			}
		}

		// A completed event passes one past the computed next stage to the scroll module.
		if (eventData.isCompleted) {
			chainedModule.Initialize (chainedMatch, stage + 1, 0, true, eventData.playerHqLevelWhenJoined);
		} else {
			chainedModule.Initialize (chainedMatch, stage, 0, true, eventData.playerHqLevelWhenJoined);
		}
	}

	public GuaranteeRewardsModule InstantiateAndSetGuaranteeRewards(string _title, GameObject _placeHolder, List<ChestReward.ChestRewardInfo> _guaranteeRewards)
	{
		GuaranteeRewardsModule guaranteeRewards = Instantiate (guaranteeRewardsPrefab);
		guaranteeRewards.transform.SetParent (_placeHolder.transform, false);
		guaranteeRewards.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0.0f, 0.0f);
		// Scale is reset to 1 after parenting so the module keeps its authored size inside the
		// placeholder.
		guaranteeRewards.transform.localScale = new Vector3(1f, 1f, 1f);

		// SetGuaranteeItems takes an array, so the list is copied element by element. An empty
		// list gives an empty array.
		ChestReward.ChestRewardInfo[] guaranteeItems = new ChestReward.ChestRewardInfo[_guaranteeRewards.Count];
		for( int i =0; i<guaranteeItems.Length; i++)
		{
			guaranteeItems[i] = _guaranteeRewards[i];
		}
		guaranteeRewards.SetGuaranteeItems(_title, guaranteeItems );
		guaranteeRewards.gameObject.SetActive (true);

		return guaranteeRewards;
	}

	/// <summary>
	/// Shows the current-stage panel without its title and hides the final panel. If Initialize
	/// never ran, the stored module is null and this throws.
	/// </summary>
	public void Complete()
    {
		currentGuaranteePlaceHolder.gameObject.SetActive (true);
		currentGuaranteeRewardsModuleClone.moduleTitle.gameObject.SetActive (false);

		finalGuaranteePlaceHolder.gameObject.SetActive (false);
    }

	/// <summary>
	/// Live shows both panels.
	/// </summary>
	public void Live()
    {
		currentGuaranteePlaceHolder.gameObject.SetActive (true);
		finalGuaranteePlaceHolder.gameObject.SetActive (true);

	}

	/// <summary>
	/// Preview shows only the final-rewards panel.
	/// </summary>
	public void Preview()
    {
		finalGuaranteePlaceHolder.gameObject.SetActive (true);
		currentGuaranteePlaceHolder.gameObject.SetActive (false);
	}

}
