/*
 * Fills a chest reward entry for a statue reward. It shows the statue's localized name, shows an
 * "x" quantity only when more than one is granted, and renders a snapshot of a freshly
 * instantiated statue model as the thumbnail.
 */
using UnityEngine;

public class StatueRewardInfo : ChestRewardInfo
{
    #region Overrides of ChestRewardInfo
    public override void Initialize(RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors)
	{
        base.Initialize(_reward, _showThumbnailOnInitialize, _checkForErrors);
        StatueSO statueSO = (StatueSO)_reward.rewardType;

        nameTxt.text = RebornLocalization.Get(statueSO.key);
        RebornLocalizationExt.ArabicFix(nameTxt);

        if (value != null)
        {
            // A quantity of 3 shows "x3"; a quantity of 1 hides the label.
            if (_reward.quantity > 1)
                value.text = "x" + _reward.quantity.ToString();
            else
                value.gameObject.SetActive(false);
        }
    }
    protected override void SetThumbnail()
    {
        base.SetThumbnail();
        StatueSO statue = (StatueSO)Reward.rewardType;
        
        var modelInstance = statue.InstantiateModel();
        // The animator is turned off so the model is captured without playing its animation.
        modelInstance.GetComponent<Animator>().enabled = false;

        thumbnail.TakeSnapshot(statue.id, modelInstance, "STATUE");
    }
    #endregion
}
