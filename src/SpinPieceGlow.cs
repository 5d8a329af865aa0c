/*
 * Shows the glow object, then runs a DOTween sequence that grows it to 2.5× over 0.75 s with an
 * OutBack ease and then fades the image out over 0.5 s. The coroutine only starts the sequence and
 * ends after one frame, while DOTween plays the rest.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpinPieceGlow : MonoBehaviour
{
    public Image GlowImage;

    public void PlayGlowEffect()
    {
        gameObject.SetActive(true);
        StartCoroutine(nameof(GlowAnimationCoroutine));
    }
    private IEnumerator GlowAnimationCoroutine()
    {
        var sequence = DOTween.Sequence();
        var glowScaleTween = transform.DOScale(2.5f, 0.75f).SetEase(Ease.OutBack);
        sequence.Append(glowScaleTween);

        var glowFadeOut = GlowImage.DOFade(0, 0.5f);
        sequence.Append(glowFadeOut);
        sequence.Play();
        yield return null;
    }
}
