/*
 * Fills the reward list of a world-map mission for one difficulty. Each fixed resource reward of
 * the match snapshot becomes a clone of a template icon pair. If the match was already played on
 * that difficulty, or there are no fixed rewards, a localized "reward claimed" message shows
 * instead. Every call first removes the icons from the previous call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardsModuleWorldMapMission : MonoBehaviour
{
    public MatchSnapshot MatchSnapshot { get; private set; }

    public GFFResourceIconPair defaultRewardPair;
    public Text rewardsMsg;

    public void ConfigureRewards(BaseMatch _baseMatch, MatchDifficulties _difficulty, MatchSnapshot _MatchSnapshot)
    {
        this.CleanRewards();
        this.MatchSnapshot = _MatchSnapshot;
        // The template is turned on while cloning so the clones start active, and turned off again
        // at the end.
        this.defaultRewardPair.gameObject.SetActive(true);

        // A difficulty already played counts as claimed, so its rewards are not listed again.
        bool rewardClamed = _baseMatch.IsAlreadyPlayed(_difficulty);

        RewardsRegistry missionRewards = this.MatchSnapshot.LoadAllFixedRewards();

        if (rewardClamed == false && missionRewards != null)
        {
            this.rewardsMsg.gameObject.SetActive(false);

            Dictionary<ResourceReward, RewardCollection> collection = missionRewards.GetRegisteredRewardIfExist<ResourceReward>();

            foreach (var item in collection)
            {
                GFFResourceIconPair temp = Instantiate(this.defaultRewardPair);
                temp.SetReward(item.Value);
                temp.transform.SetParent(this.defaultRewardPair.transform.parent, false);
            }
        }
        else
        {
            // Also reached when the snapshot has no fixed rewards, so the same claimed message
            // shows in that case.
            this.rewardsMsg.gameObject.SetActive(true);
            this.rewardsMsg.text = RebornLocalization.Get("REWARD_CLAIMED");
            this.rewardsMsg.ArabicFix();
        }

        this.defaultRewardPair.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys every sibling of the template except the template itself, which removes all icons
    /// from the last call.
    /// </summary>
    public void CleanRewards()
    {
        foreach (Transform child in this.defaultRewardPair.transform.parent)
        {
            if (child != this.defaultRewardPair.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
