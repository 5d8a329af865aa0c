/*
 * Fills a capture point's info panel from the viewer's own team options: multiplier, reward
 * quantity and sprite, clan fame, a fixed XP label, the difficulty sprite, and one fighter class
 * counter per restriction slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsCapturePointInfoComponent : MonoBehaviour {

    [SerializeField] private Text amountOfPointsPerSample;
    [SerializeField] private Text rewardQuatity;
    [SerializeField] private Text fameQuatity;
    [SerializeField] private Text xpQuatity;
    [SerializeField] private Image rewardImage;
    [SerializeField] private Image difficultyImage;
    [SerializeField] private Sprite regularDifficultySprite;
    [SerializeField] private Sprite hardDifficultySprite;
    [SerializeField] private Sprite epicDifficultySprite;
    [SerializeField] private FighterQuantityCounter[] counters;

    public void Setup(ClanWarsCapturePoint _capturePoint) {

        amountOfPointsPerSample.text = _capturePoint.MyTeamOptions.multiplier.ToString();
        rewardQuatity.text = _capturePoint.MyTeamOptions.reward.quantity.ToString();
        xpQuatity.text = "+1";
        fameQuatity.text = "+" + _capturePoint.MyTeamOptions.clanFameReward.ToString();
        rewardImage.sprite = _capturePoint.MyTeamOptions.reward.rewardType.GetSprite();

        // Only NORMAL, HARD and EPIC map to a sprite; any other difficulty leaves the image's
        // current sprite in place.
        MatchDifficulties difficulty = _capturePoint.GetDifficulty(_capturePoint.MyTeamOptions.difficulty);
        switch (difficulty) {
            case MatchDifficulties.NORMAL: difficultyImage.sprite = regularDifficultySprite; break;
            case MatchDifficulties.HARD: difficultyImage.sprite = hardDifficultySprite; break;
            case MatchDifficulties.EPIC: difficultyImage.sprite = epicDifficultySprite; break;
        }

        // Runs over the length of the capture point's fighterClassRestrictions but reads
        // MyTeamOptions.classRestrictions at each index. Slots past the number of counters are
        // skipped, and counters past the number of slots keep what they showed before.
        for (int i = 0; i < _capturePoint.fighterClassRestrictions.Length; ++i) {
            if (i < counters.Length) {
                counters[i].Initialize(_capturePoint.MyTeamOptions.classRestrictions[i]);
            }
        }
    }

}
