/*
 * Displays one round marker relative to the current round. The current round shows its indicator
 * and its number and pulses, except when it is round 0. Later rounds show only their number.
 * Earlier rounds show a check mark, and the round just before the current one pulses its check.
 * Both pulses raise the static OnTweenFinished when done. The event is static, so subscribers hear
 * completions from every instance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class SpinRoundComponent : MonoBehaviour
{
    public Image checkImage;
    public Text roundNumber;
    public Image indicator;
    public int roundIndex;
    public static event Action OnTweenFinished;

    public void ConfigureComponent(int currentRound)
    {
        if (roundIndex == currentRound)
        {
            if (indicator != null)
            {
                indicator.gameObject.SetActive(true);
            }
            if (checkImage != null)
            {
                checkImage.gameObject.SetActive(false);
            }
            // The number shown is 1-based, so roundIndex 0 displays as "1".
            roundNumber.text = (roundIndex + 1).ToString();
            roundNumber.gameObject.SetActive(true);

            if (currentRound != 0)
            {
                StartCoroutine(nameof(CurrentRoundEffects));
            }

        }
        else if (roundIndex > currentRound)
        {
            if (indicator != null)
            {
                indicator.gameObject.SetActive(false);
            }
            if (checkImage != null)
            {
                checkImage.gameObject.SetActive(false);
            }
            roundNumber.text = (roundIndex + 1).ToString();
            roundNumber.gameObject.SetActive(true);
        }
        else if (roundIndex < currentRound)
        {
            if (indicator != null)
            {
                indicator.gameObject.SetActive(false);
            }
            if (checkImage != null)
            {
                checkImage.gameObject.SetActive(true);
            }
            roundNumber.gameObject.SetActive(false);
            // Only the round right before the current one animates its check, so the check pulse
            // happens once per advance.
            if (roundIndex == currentRound - 1 && currentRound != 0)
            {
                StartCoroutine(nameof(PreviousRoundEffects));
            }
        }
    }
    private IEnumerator CurrentRoundEffects()
    {
        var sequence = DOTween.Sequence();
        var imageScaleTween = transform.DOScale(1.3f, 1f);
        sequence.Append(imageScaleTween);

        var imageScaleNomalTween = transform.DOScale(1f, 0.5f);
        sequence.Append(imageScaleNomalTween);
        sequence.Play();
        sequence.OnComplete(() =>
        {
            OnTweenFinished?.Invoke();
        });
        yield return null;
    }
    private IEnumerator PreviousRoundEffects()
    {
        var sequence = DOTween.Sequence();
        var checkScaleTween = checkImage.transform.DOScale(1.2f, 1f);
        sequence.Append(checkScaleTween);

        // The check settles at 0.8 scale, not at its starting scale.
        var checkScaleNomalTween = checkImage.transform.DOScale(0.8f, 0.5f);
        sequence.Append(checkScaleNomalTween);
        sequence.Play();
        sequence.OnComplete(() =>
        {
            OnTweenFinished?.Invoke();
        });
        yield return null;
    }
}
