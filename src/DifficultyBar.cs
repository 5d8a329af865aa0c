/*
 * Shows the combat XP multiplier on a slider whose range comes from a difficulty curve. When the
 * multiplier drops to zero or below, a no-XP marker pulses. Toggle pops the bar in or shrinks it
 * away using DOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DifficultyBar : MonoBehaviour
{
    public GameObject noXPObject;

    void Awake()
    {
        // Evaluating the curve at float.MinValue and float.MaxValue reads its far ends as the
        // hardest and easiest multipliers. For example, ends of 2 and 0 give a range of 0..2 and a
        // starting value of 1.
        float difficultHigh = MatchsFactory.Instance.xpModiferByCombatDifficulty.Evaluate(float.MinValue);
        float difficultEasy = MatchsFactory.Instance.xpModiferByCombatDifficulty.Evaluate(float.MaxValue);

        Slider slider = GetComponent<Slider>();
        slider.minValue = difficultEasy;
        slider.maxValue = difficultHigh;
        slider.value = (difficultHigh - difficultEasy) / 2f;

        noXPObject.SetActive(false);
    }

    /// <summary>
    /// <para>Update the bar value with the combat XP multiplier.</para>
    /// <para>A multiplier of zero or less shows the no XP warning.</para>
    /// </summary>
    /// <param name="_combatXPMultiplier"></param>
    public void UpdateBar(float _combatXPMultiplier)
    {
        Slider slider = GetComponent<Slider>();

        slider.value = _combatXPMultiplier;

        if (_combatXPMultiplier <= 0f)
        {
            noXPObject.SetActive(true);
            noXPObject.transform.localScale = Vector3.one;
            noXPObject.transform.DOScale(Vector3.one * 1.2f, 0.75f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }
        else
        {
            // The looping scale tween is stopped before the marker is hidden, so it does not keep
            // running on the inactive object.
            noXPObject.transform.DOKill();
            noXPObject.SetActive(false);
        }
    }

    public void Toggle(bool _option)
    {
        if (_option)
        {
            // Inside this branch _option is true, so f starts at 0.2. A bar already at full scale
            // gets a 1-second pop instead.
            float f = _option ? 0.2f : 0.15f;

            if (transform.localScale.x == 1f)
            {
                f = 1;
            }

            transform.localScale = Vector3.one * 0.8f;
            transform.DOScale(Vector3.one, f).SetEase(Ease.OutBack);
        }
        else
        {
            transform.DOScale(Vector3.zero, 0.15f);
        }
    }
}
