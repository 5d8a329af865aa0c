/*
 * Shows a fighter's training on two sliders. The front slider is visible only while training is
 * above zero. The back slider is visible only when a training loss is near.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TrainingProgressSlider : MonoBehaviour
{
	public Slider trainFrontSlider;

	public Slider trainBackSlider;

	private Sequence trainingBars;

	private void Awake()
	{
		// Each loss-near call builds a fresh sequence; an earlier one is completed first.
		trainingBars = DOTween.Sequence();
	}

	public void Initialize(CityFighter _fighter, bool animation = false, Ease animationEase = Ease.InExpo, GameObject particles = null, AudioClip sound = null)
	{
		// For example, training 0 hides the front bar.
		trainFrontSlider.gameObject.SetActive(_fighter.Data.training > 0);
		bool trainingLossNear = _fighter.IsTrainingLossNear();
		trainBackSlider.gameObject.SetActive(trainingLossNear);
		BarsAnimation(_fighter, trainingLossNear, animation, animationEase, particles, sound);
	}

	public void BarsAnimation(CityFighter _fighter, bool traininglossNear, bool animation, Ease animationEase, GameObject particles = null, AudioClip sound = null)
	{
		// With training 3 and loss near, the back bar moves to 3 over 0.5 s. Then sound and
		// particles fire, and the front bar moves to 2 over 0.5 s. Join places the front tween at
		// the callback's time, which is after the back tween. This branch always animates and
		// ignores the animation flag.
		if (traininglossNear)
		{
			if (trainingBars != null && trainingBars.IsActive())
			{
				// Kill(true) completes the old sequence first, so the sliders jump to its end
				// values before the new one starts.
				trainingBars.Kill(true);
			}
			trainingBars = DOTween.Sequence();
			if (trainingBars != null)
			{
				trainingBars.Append(trainBackSlider.DOValue(_fighter.Data.training, 0.5f, false).SetEase(animationEase)).AppendCallback(delegate
				{
					if (sound != null)
					{
						SoundManager.Instance.Play2DSound(sound, SoundManager.SoundMangerAudiomixers.CITY_EFFECTS);
					}
					if (particles != null)
					{
						ParticleSystemManager.Instance.Emit(particles, trainFrontSlider.transform.position, true);
					}
				}).Join(trainFrontSlider.DOValue(_fighter.Data.training - 1, 0.5f, false).SetEase(animationEase));
			}
		}
		else
		{
			// Duration is 0 when animation is false. Sound and particles fire right away, not when
			// the tween ends.
			trainFrontSlider.DOValue(_fighter.Data.training, (!animation) ? 0f : 0.5f, false).SetEase(animationEase);
			if (particles != null)
			{
				ParticleSystemManager.Instance.Emit(particles, trainFrontSlider.transform.position, true);
			}
			if (sound != null)
			{
				SoundManager.Instance.Play2DSound(sound, SoundManager.SoundMangerAudiomixers.CITY_EFFECTS);
			}
		}
	}
}
