/*
 * Row in a promotion view showing a stat's icon, localized name, current value and next value.
 * RowAnimation returns a scale pulse that rewrites the two values and colors the next value green,
 * playing a sound and particles while it runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PromoteStatRow : MonoBehaviour
{
    public Image backgroundImg;
    public Image statImg;
    public Text statNameTxt;
    public Text currentValueTxt;
    public Text nextValueTxt;

    public Color greenColor;

    [Header("Animation")]
    public AudioClip clip;
    public ParticleSystem levelUpParticles;

    private void Awake()
    {
        // Particles stay hidden until the row's tween starts.
        levelUpParticles.gameObject.SetActive(false);
    }

    public void Initialize(Sprite _statSprite, string _statName, int _currentValue, int _nextValue, bool _showBackground)
    {
        backgroundImg.enabled = _showBackground;
        statImg.sprite = _statSprite;
        statNameTxt.text = RebornLocalization.Get(_statName);
        statNameTxt.ArabicFix();
        currentValueTxt.text = _currentValue.ToString();
        nextValueTxt.text = _nextValue.ToString();
    }

    public Tween RowAnimation(int _currentValue, int _nextValue)
    {
        // Scales to 1.3 over 0.14 seconds and, with two yoyo loops, back to normal, about 0.28
        // seconds in all; OnStepComplete fires after each loop, so the values are written at the
        // peak and again at the end.
        Tween tween = transform.DOScale(1.3f, 0.14f).SetLoops(2, LoopType.Yoyo);
        tween.OnStepComplete(() =>
        {
            currentValueTxt.text = _currentValue.ToString();
            nextValueTxt.text = _nextValue.ToString();

            nextValueTxt.color = greenColor;
        });

        tween.OnStart(() =>
        {
            SoundManager.Instance.Play2DSound(clip, SoundManager.SoundMangerAudiomixers.ui);

            levelUpParticles.gameObject.SetActive(true);
        });

        tween.OnComplete(() =>
        {
            // Particles are hidden again once both loops finish.
            levelUpParticles.gameObject.SetActive(false);
        });

        return tween;
    }
}
