/*
 * Fills a reward info card for an orb reward: after the base setup, it writes the orb's localized
 * name, looked up by color and size, and the quantity with a leading plus sign. The thumbnail is a
 * snapshot of the orb's pack texture, and it is left unchanged when no texture loads.
 */
using UnityEngine;

public class OrbRewardInfo : ChestRewardInfo
{
    public override void Initialize(RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors)
    {
        base.Initialize(_reward, _showThumbnailOnInitialize, _checkForErrors);

        OrbReward orbReward = Reward.rewardType as OrbReward;
        //Show orb name
        nameTxt.text = OrbManager.Instance.orbsDefinition.GetLocalizedName(orbReward.orbColor, orbReward.orbSize);
        nameTxt.ArabicFix();

        //Show quantity
        value.text = "+" + _reward.quantity.ToString();
    }

    protected override void SetThumbnail()
    {
        base.SetThumbnail();

        OrbReward orbReward = Reward.rewardType as OrbReward;

        var orbTexture = OrbManager.Instance.orbsDefinition.LoadPackTexture(orbReward.orbColor, orbReward.orbSize);
        if (orbTexture != null)
        {
            thumbnail.TakeSnapshot(orbTexture);
        }
    }

}
