/*
 * Shows the current war's earned token rewards against their maximums, plus XP and fame when those
 * texts are assigned. Initialize reads fresh data from the manager on every call, so it can be
 * re-run to refresh the texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsRewardSection : MonoBehaviour
{
    public Text bronzeRewardText, silverRewardText, goldRewardText, xpRewardText, fameRewardText;

    public void Initialize()
    {
        // Reads the manager's current war data, unlike the last-war panel, which is handed a
        // finished war's data.
        var cwData = ClanWarsManager.Instance.GetClanWarData();
        ResourceTypes bronzeResource = ResourceTypes.TOKEN_MULTIPLAYER_WOOD;
        ResourceTypes silverResource = ResourceTypes.TOKEN_MULTIPLAYER_SILVER;
        ResourceTypes goldResource = ResourceTypes.TOKEN_MULTIPLAYER_GOLD;

        // Each reward is shown as earned over the manager's maximum. XP and fame are optional
        // fields, and their maximums are the manager's fixed caps.
        bronzeRewardText.text = cwData.GetWinningResources(bronzeResource) + "/" + ClanWarsManager.Instance.GetMaxWinningResources(bronzeResource);
        silverRewardText.text = cwData.GetWinningResources(silverResource) + "/" + ClanWarsManager.Instance.GetMaxWinningResources(silverResource);
        goldRewardText.text = cwData.GetWinningResources(goldResource) + "/" + ClanWarsManager.Instance.GetMaxWinningResources(goldResource);
        if (xpRewardText != null)
        {
            xpRewardText.text = cwData.GetWinningXP() + "/" + ClanWarsManager.MAX_WINNING_XP;
        }
        if (fameRewardText != null)
        {
            fameRewardText.text = cwData.GetWinningFame() + "/" + ClanWarsManager.MAX_WINNING_FAME;
        }
    }
}
