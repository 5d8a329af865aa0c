/*
 * Reveals a reward card by flipping it over with a DOTween sequence, then plays the card's appear
 * effects if it has them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Plays the flip animation that reveals a reward card.
/// </summary>
public class MultiChestsRewardInfo : MonoBehaviour
{
    /// <summary>
    /// The card scales up from zero over 0.15 seconds, then turns to 270 degrees about Y over 0.2
    /// seconds. At that angle the card is edge-on, so the back image is hidden and the border
    /// enabled without the swap being visible. The card then turns back to face-on over 0.2
    /// seconds. The appear effects start only after the whole sequence completes.
    /// </summary>
    public void FlipAnimation()
    {
        ChestRewardInfo chestRewardInfo = GetComponent<ChestRewardInfo>();

        Sequence flipFlopSequence = DOTween.Sequence();
        Vector3 cachedScale = transform.localScale;

        Tween scaleTween = transform.DOScale(0f, 0.15f).From().SetEase(Ease.OutCubic);
        Tween rotateTyTween = transform.DORotate(Vector3.up * 270f, 0.2f).OnComplete(() =>
        {
            chestRewardInfo.backImage.gameObject.SetActive(false);
            chestRewardInfo.border.enabled = true;
        });
        Tween reScale = transform.DORotate(Vector3.zero, 0.2f);

        flipFlopSequence.Append(scaleTween);
        flipFlopSequence.Append(rotateTyTween);
        flipFlopSequence.Append(reScale);
        flipFlopSequence.Play();
        flipFlopSequence.OnComplete(() =>
        {
            if (chestRewardInfo.HasAppearAnimation())
            {
                chestRewardInfo.AppearEndsFxs(true, true, true);
            }
        });
    }
}
