/*
 * Shows a round banner for a fixed time: it activates itself, fills a localized title and the
 * round number, plays an animator state, then hides itself when a tween-based delay ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NextRoundAnimatedUI : MonoBehaviour
{
    private static readonly string NEXT_ROUND_KEY = "_ROUND";
    private static readonly string ANIM_STATE = "NextRoundAnimState";
    private static readonly float ANIM_LENGTH = 2.25f;

    public RectTransform animatedParent;
    public Text roundTitle;
    public Text roundValue;
    public Animator myAnimator;

    public void Toggle(bool _toggle)
    {
        gameObject.SetActive(_toggle);
    }

    public void NextRoundAnimation(int _round)
    {
        Toggle(true);

        roundTitle.text = RebornLocalization.Get(NEXT_ROUND_KEY);
        roundTitle.ArabicFix();
        // Shows the next number after _round, so 0 displays 1 and 4 displays 5.
        roundValue.text = (_round + 1).ToString();

        myAnimator.Play(ANIM_STATE);

        // An empty sequence holding only a 2.25 s interval acts as a timer, and its completion
        // deactivates the object whatever state the animator is in.
        Sequence animationSequence = DOTween.Sequence();
        animationSequence.AppendInterval(ANIM_LENGTH);
        animationSequence.OnComplete(() =>
        {
            Toggle(false);
        });
    }
}
