/*
 * Opens the pending-rewards window as usual and also shows the registry's message text with the
 * Arabic fix applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class PendingGiftRewardsWindow : PendingRewardsWindow
{
    public Text giftMsg;

    public override void Open(RewardsRegistry _rewardsRegistry)
    {
        base.Open(_rewardsRegistry);

        giftMsg.text = _rewardsRegistry.msg;
        giftMsg.ArabicFix();
    }

}
