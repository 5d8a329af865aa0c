/*
 * Shows one resource's quantity as text and, if a slider is set, as a fill of the manager's
 * maximum capacity for that type. Increases give a short scale pulse. Decreases start a tween
 * whose updates refresh the label and slider. Non-instant changes also play a sound.
 */
using System;
using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GFFResourcesBar : MonoBehaviour
{
    public ResourceTypes type;

	public Image icon;
	public Text label;
	public Slider bar;
	public AudioClip increaseStep;

	[HideInInspector]
	public int currentQuantity;

	private Tweener tweener;
	private Tweener textTweener;

    public virtual void ManualUpdate(int _quantity, bool _instantaneous = false)
	{
		int oldQuantity = currentQuantity;
		currentQuantity = _quantity;
		label.text = _quantity.ToString();

        // During a scene transition, any running tween is stopped and no new one starts.
        if (SceneLoader.ScemeTransitionRunning)
        {
            tweener.Kill();
            tweener = null;
        }

		if (_quantity >= oldQuantity)
		{
            if (bar != null)
            {
			    bar.value = GetProgress();
            }

			if (!SceneLoader.ScemeTransitionRunning)
			{
				// Completing the previous tween first stops pulses from stacking on a scale that
				// is already enlarged.
				if (tweener != null)
				{
					tweener.Complete();
				}

                if (!_instantaneous)
                {
				    tweener = transform.DOScale(transform.localScale * 1.2f, 0.15f).SetLoops(2, LoopType.Yoyo);
                }
			}
		}
		else
		{
            if (bar != null)
            {
			    bar.value = GetProgress();
            }

			if (!SceneLoader.ScemeTransitionRunning)
			{
				if (tweener != null)
				{
					tweener.Complete();
				}

                if (!_instantaneous)
                {
				    // OnTweenUpdateForDecrease redraws the label and slider on each tween step.
				    tweener = DOTween.To(() => currentQuantity, x => currentQuantity = x, _quantity, 0.15f).OnUpdate(OnTweenUpdateForDecrease);
                }
			}
		}

		// No sound for instant updates or within 0.5 seconds of a scene load; pitch varies between
		// 0.9 and 1.1.
		if(!_instantaneous && SceneLoader.TimeSinceLastSceneLoad > 0.5f)
		{
			SoundManager.Instance.Play2DSound(increaseStep, UnityEngine.Random.Range(0.9f, 1.1f), SoundManager.SoundMangerAudiomixers.GUI);
		}
	}

	private void OnTweenUpdateForDecrease()
	{
		label.text = currentQuantity.ToString();
		
        if (bar != null)
        {		    
            bar.value = GetProgress();    
        }
	}

    /// <summary>
    /// For example, 250 held with a capacity of 1000 gives a fill of 0.25.
    /// </summary>
    protected virtual float GetProgress()
    {
        return ((float)currentQuantity/(float)GFFResourcesManager.Instance.GetMaxCapacity(type));
    }

}
