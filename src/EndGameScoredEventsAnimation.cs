/*
 * Shows the match score change as a badge and returns its animation. The background fades in, the
 * cup pops in with a sound and particles, the score bounces in, and then the badge moves to the
 * anchor and shrinks.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EndGameScoredEventsAnimation : EndGameWindowAnimationForMatchType
{
    public Transform scoresParent;
    public Image scoresBackground;
    public Image cupImage;
    public Text scoresLabel;
    public Transform destinationAnchor;
    public AudioClip appearSound;
    public ParticleSystem appearParticles;
    public float delay;

    public float fadeInTime = .3f;
    public float cupFadeInTime = .2f;
    public float cupScaleTime = .2f;
    public float scoresFadeInTime = .2f;
    public float scoresScaleTime = .2f;
    public float scaleTime = .25f;
    public float finalTweenTime = .25f;

    public override Sequence CustomAnimation(MatchResult _result)
    {
        gameObject.SetActive(true);

        // Zero and above get a plus sign, e.g. 0 gives "+0" and -5 gives "-5".
        if(_result.m_score >= 0)
        {
            scoresLabel.text = string.Format("+{0}", _result.m_score);
        }
        else
        {
            scoresLabel.text = _result.m_score.ToString();
        }
          

        var seq = DOTween.Sequence();

        var bgTween = scoresBackground.DOFade(0f, fadeInTime).From();

        var cupAlpha = cupImage.DOFade(0f, cupFadeInTime).From();

        // From() shrinks the cup from 1.5 times its scale to its current one after the delay; the
        // sound and particles fire when this scale finishes.
        var cupTween = cupImage.transform.DOScale(cupImage.transform.localScale * 1.5f, cupScaleTime).From().SetEase(Ease.OutQuart).SetDelay(delay).OnComplete(()=>
        {
            SoundManager.Instance.Play2DSound(appearSound, SoundManager.SoundMangerAudiomixers.GUI);
            ParticleSystemManager.Instance.Emit(appearParticles.gameObject, cupImage.transform.position);
        });


        var scoresAlpha = scoresLabel.DOFade(0f, scoresFadeInTime).From();

        var scoresTween = scoresLabel.transform.DOScale(scoresLabel.transform.localScale * 1.5f, scoresScaleTime).From().SetEase(Ease.OutBounce).SetDelay(delay);


        var finalPos = scoresBackground.transform.DOMove(destinationAnchor.position, finalTweenTime);
        // This is an absolute scale of 0.7, not relative to the current one.
        var finalScale = scoresBackground.transform.DOScale(Vector3.one * .7f, finalTweenTime);

        // Append runs after the previous step and Join runs alongside it, so alpha fades start
        // with their scale tweens and the move and shrink play together last.
        seq.Append(bgTween);
        seq.Append(cupTween);
        seq.Join(cupAlpha);
        seq.Append(scoresTween);
        seq.Join(scoresAlpha);
        seq.Append(finalPos);
        seq.Join(finalScale);

        return seq;
    }
}
