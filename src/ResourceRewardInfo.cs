/*
 * Fills a chest reward entry for a resource reward. It shows the localized resource name and a
 * "+quantity" label, uses the resource's icon texture as the thumbnail, and plays that resource's
 * own sound when the entry finishes appearing.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Template script used to show the resource info inside the USW
/// </summary>
public class ResourceRewardInfo : ChestRewardInfo
{
    #region Overrides of ChestRewardInfo
    public override void Initialize(RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors)
	{
        base.Initialize(_reward, _showThumbnailOnInitialize, _checkForErrors);
        ResourceReward resourceReward = Reward.rewardType as ResourceReward;

        // The localization key is the resource type's string with a leading underscore.
        nameTxt.text = RebornLocalization.Get("_" + resourceReward.resourceType);
        RebornLocalizationExt.ArabicFix(nameTxt);

        // A quantity of 50 displays as "+50".
        value.text = "+" + _reward.quantity.ToString();
    }
    /// <summary>
    /// overriden to show the icon of the rewarded resource as thumbnail
    /// </summary>
    protected override void SetThumbnail()
    {
        base.SetThumbnail();
        var resourceReward = Reward.rewardType as ResourceReward;

        var resourceIcon = GFFResourcesManager.Instance.GetResourceIcon(resourceReward.resourceType);
        var texture = resourceIcon.LoadResourcePackTexture();
        // If the icon texture doesn't load, no snapshot is taken and whatever the base class set
        // is left in place.
        if (texture != null)
        {
            thumbnail.TakeSnapshot(texture);
        }
    }
    public override void AppearEndsFxs(bool _playRaritySound, bool _playRewardSound, bool _playParticles = true)
    {
        var resourceReward = Reward.rewardType as ResourceReward;

        var resourceResourcesIcon = GFFResourcesManager.Instance.GetResourceOption(resourceReward.resourceType);
        AudioClip source = resourceResourcesIcon.sound;

        // appearSound must be set before the base call, because the base method plays the appear
        // effects.
        appearSound = source;
        base.AppearEndsFxs(_playRaritySound, _playRewardSound, _playParticles);
    }
    #endregion
}
