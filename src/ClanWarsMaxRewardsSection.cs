/*
 * Shows the highest possible token reward for each tier, taken from the manager singleton on
 * Start, with a fixed placeholder in the perk slot. Initialize can be called again to refresh the
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Section that contains the  max possible clan war reward.
/// </summary>
public class ClanWarsMaxRewardsSection : MonoBehaviour
{
    public Text bronzeRewardText, silverRewardText, goldRewardText, perkRewardText;

    void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        bronzeRewardText.text= ClanWarsManager.Instance.GetMaxWinningResources(ResourceTypes.TOKEN_MULTIPLAYER_WOOD).ToString();
        silverRewardText.text = ClanWarsManager.Instance.GetMaxWinningResources(ResourceTypes.TOKEN_MULTIPLAYER_SILVER).ToString();
        goldRewardText.text = ClanWarsManager.Instance.GetMaxWinningResources(ResourceTypes.TOKEN_MULTIPLAYER_GOLD).ToString();
        perkRewardText.text = "----";
    }
}
