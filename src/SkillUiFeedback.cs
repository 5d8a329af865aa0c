/*
 * A floating badge that shows one skill's current value on a fighter. Initialize sets the id and
 * icon and hides the badge. Each Refresh activates the object and runs a coroutine that rounds and
 * shows the value, or hides the badge when the value rounds to 0. The coroutine finishes any
 * running tweens, then pops the badge large or shrinks it with a color flash, depending on whether
 * the change is positive.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A UI element instance for a particula skill and fighter. Shows the current skill effect on the given fighter
/// </summary>
public class SkillUiFeedback : MonoBehaviour 
{
    public string Id { get; private set; }
    public Image icon;
    public Text valueText;
    public Ease easeType;
    public Color positiveTextColor = Color.green;
    public Color negativeTextColor = Color.red;
    public float scaleFactor = 1.5f;
    public float scaleDownDelay = 0.4f;
    public float appearTweenTime = 0.3f;

	// Variables
    float currentValue;
    bool valueIsPercentage;
    Tween activeTween;
    Tween activeTweenText;
    Color originalColor;

    public void Initialize(string _id, Sprite _icon)
    {
        Id = _id;
        icon.sprite = _icon;
        gameObject.SetActive(false);
        // Saves the text color so that each refresh can reset it before tinting.
        originalColor = valueText.color;
    }

    public void Refresh(float _newValue, bool _positive, bool _valuIsPercentage = false)
    {
        gameObject.SetActive(true);

        // Dont do anything if game object is always innactive
        if (!gameObject.activeInHierarchy) return;

        StartCoroutine(RefreshCoroutine(_newValue, _positive, _valuIsPercentage));
    }

    public IEnumerator RefreshCoroutine(float _newValue, bool _positive, bool _valuIsPercentage)
    {
        valueIsPercentage = _valuIsPercentage;
        currentValue = _newValue;

        // For example, a percentage of 0.254 becomes 25 and shows "25%"; a plain 2.4 shows "2"; a
        // percentage of 0.004 rounds to 0 and hides the badge.
        int roundedCurrentValue = !valueIsPercentage ? Mathf.RoundToInt(currentValue) : Mathf.RoundToInt(currentValue * 100);

        if (roundedCurrentValue == 0)
        {
            currentValue = 0;
            gameObject.SetActive(false);
            yield break;
        }

        if (valueIsPercentage)
        {
            valueText.text = string.Format("{0}%", roundedCurrentValue);
        }
        else
        {
            valueText.text = roundedCurrentValue.ToString();
        }

        if (activeTween != null)
        {
            // Completing the previous tween snaps it to its end values before a frame is waited,
            // so the new animation starts from a settled scale and color.
            activeTween.Complete();
            yield return new WaitForEndOfFrame();
        }
        if (activeTweenText != null)
        {
            activeTweenText.Complete();
            yield return new WaitForEndOfFrame();
        }

        // Scale and color are reset so that both branches start from the same state.
        transform.localScale = Vector3.one;
        valueText.color = originalColor;

        if (_positive)
        {
            if (currentValue != 0)
            {
                gameObject.SetActive(true);
                valueText.gameObject.SetActive(true);

                float targetTweenTime = appearTweenTime;

                // The badge starts at scaleFactor and, after scaleDownDelay, shrinks to 1 over
                // appearTweenTime; with the defaults, it goes from 1.5 to 1, starting at 0.4 s and
                // taking 0.3 s.
                transform.localScale = Vector3.one * scaleFactor;
                activeTween = transform.DOScale(Vector3.one, targetTweenTime).SetEase(easeType).SetDelay(scaleDownDelay);
                activeTweenText = valueText.DOColor(positiveTextColor, targetTweenTime).SetLoops(2, LoopType.Yoyo);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (currentValue != 0)
            {
                valueText.gameObject.SetActive(true);
                float targetTweenTime = 0.12f;

                // A negative change shrinks the badge to half size and back, 0.12 s each way,
                // while the text flashes to the negative color.
                activeTween = transform.DOScale(Vector3.one * 0.5f, targetTweenTime).SetLoops(2, LoopType.Yoyo);
                activeTweenText = valueText.DOColor(negativeTextColor, targetTweenTime).SetLoops(2, LoopType.Yoyo);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public bool IsInitialized()
    {
        // True once Initialize has been given a non-empty id.
        return !string.IsNullOrEmpty(Id);
    }
}
