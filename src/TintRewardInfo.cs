using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Template script used to show the info of a reward in the USW for Item like structures
/// </summary>
public class TintRewardInfo : ChestRewardInfo
{
	[SerializeField] private UICustomizationItem m_item;
    
	#region Overrides of ChestRewardInfo
    public override void Initialize(RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors)
	{
		// Ignores the caller's flags and always passes false for both thumbnail display and error
		// checks.
		base.Initialize(_reward, false, false);

		if (_reward != null && _reward.rewardType != null)
		{
            var item = _reward.rewardType as TintReward;
            if (item != null)
            {
                m_item.Initialize(item, 0, false);

                if (nameTxt != null)
                {
                    // Skin tints use their own name key; every other tint type shares the generic
                    // one.
                    var key = item.TintType == TintType.Skin ? "SKIN_TINT_NAME" : "TINT_NAME";
                    nameTxt.text = RebornLocalization.Get(key);
                    RebornLocalizationExt.ArabicFix(nameTxt);
                }

                value.text = $"+{item.Uses}";
                // The uses label shows only when there is more than one use; one use shows no
                // number.
                value.enabled = item.Uses > 1;
            }
        }
    }
	/// <summary>
	/// overriden to take no snapshot: the customization item shows the tint
	/// </summary>
	protected override void SetThumbnail()
	{
	}
	#endregion
}
