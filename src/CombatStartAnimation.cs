/*
 * Plays a one-shot combat intro on a UI group: a shield pops in, two swords slide in from opposite
 * diagonals and clash with a glow, a ribbon and text appear, then the swords swing apart and
 * everything fades out. Awake hides the pieces and records their resting alpha, colours and
 * angles. DoAnimation writes those values back, builds a single DOTween sequence from many tweens,
 * plays it, and at the end deactivates the object and invokes the caller's callback. Most tweens
 * use From(), so the values set in the scene are where each tween lands.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CombatStartAnimation : MonoBehaviour
{
    public Image shield;
    public Image leftSword;
    public Image rightSword;
    public Image ribbon;
    public Image swordGlow;
    public Text text;
    public AudioClip swordSound;
    public AudioClip battleStart;
    public AudioClip crowCombatStart;
    public Transform centerGroupTransform;

    /// <summary>
    /// Stored by DoAnimation and invoked without a null check when the sequence completes, so
    /// callers must pass a non-null action.
    /// </summary>
    private Action callback;

    private Sequence sequence;

    /// <summary>
    /// Resting values captured in Awake. The end of each run fades the group and swords and rotates
    /// the swords, so these are written back before the next run starts.
    /// </summary>
    private float groupAlpha;
    private Color leftSwordColor;
    private Color rightSwordColor;
    private Vector3 leftSwordAngles;
    private Vector3 rightSwordAngles;

    private void Awake()
    {
        // Hidden until their tween starts; each tween's OnStart reactivates its image, so nothing
        // shows early or during a delay.
        shield.gameObject.SetActive(false);
        leftSword.gameObject.SetActive(false);
        rightSword.gameObject.SetActive(false);
        ribbon.gameObject.SetActive(false);
        swordGlow.gameObject.SetActive(false);

        groupAlpha = GetComponent<CanvasGroup>().alpha;
        leftSwordColor = leftSword.color;
        rightSwordColor = rightSword.color;
        leftSwordAngles = leftSword.transform.eulerAngles;
        rightSwordAngles = rightSword.transform.eulerAngles;
    }

    public void DoAnimation(Action _callback)
    {
        callback = _callback;
        gameObject.SetActive(true);

        // Undo the previous run's fade and swing. Positions and scales need no reset because the
        // From() tweens finish back at their scene values.
        GetComponent<CanvasGroup>().alpha = groupAlpha;
        leftSword.color = leftSwordColor;
        rightSword.color = rightSwordColor;
        leftSword.transform.eulerAngles = leftSwordAngles;
        rightSword.transform.eulerAngles = rightSwordAngles;

       SoundManager.Instance.Play2DSound(crowCombatStart, SoundManager.SoundMangerAudiomixers.FX);

        sequence = DOTween.Sequence();

        float duration = 0.3f;
        var scaleTween = DOTween
            .To(() => shield.transform.localScale, x => shield.transform.localScale = x, Vector3.one * 2f, duration)
            .From()
            .OnStart(() => shield.gameObject.SetActive(true)).SetEase(Ease.OutQuart);

        var shieldAlphaTween = DOTween
            .ToAlpha(() => shield.color, x => shield.color = x, 0f, duration)
            .From()
            .SetEase(Ease.OutQuart);

        var scaleFactor = 2f;
        var swordMoveDuration = 0.3f;

        Ease easeType = Ease.OutCubic;

        // The right sword starts 2 units right and 2 below its scene position and slides
        // diagonally back. The left sword below mirrors it to the left, delayed by a quarter of
        // the move time (0.075 s).
        var rightSwordTween = DOTween
            .To(() => rightSword.transform.position, x => rightSword.transform.position = x,
                rightSword.transform.position + Vector3.right * scaleFactor + Vector3.down * scaleFactor,
                swordMoveDuration)
            .From()
            .OnStart(() => rightSword.gameObject.SetActive(true)).SetEase(easeType);

        var rightSwordAlphaTween = DOTween
            .ToAlpha(() => rightSword.color, x => rightSword.color = x, 0f, swordMoveDuration)
            .From()
            .SetEase(easeType);

        float swordGlowDuration = 0.45f;

        // Two yoyo loops of half the glow time each make the glow fade in and back out across the
        // full 0.45 s.
        var swordGlowTween = DOTween
            .ToAlpha(() => swordGlow.color, x => swordGlow.color = x, 0f, swordGlowDuration / 2)
            .SetLoops(2, LoopType.Yoyo)
            .From()
            .OnStart(() => swordGlow.gameObject.SetActive(true));

        var swordGlowRotationTween = DOTween
            .To(() => swordGlow.transform.eulerAngles, x => swordGlow.transform.eulerAngles = x,
                new Vector3(0f, 0f, 35f),
                swordGlowDuration);

        // The clash sound plays when the second, delayed sword arrives.
        var leftSwordTween = DOTween
            .To(() => leftSword.transform.position, x => leftSword.transform.position = x,
                leftSword.transform.position + Vector3.left * scaleFactor + Vector3.down * scaleFactor,
                swordMoveDuration)
            .From()
            .OnStart(() => leftSword.gameObject.SetActive(true))
            .SetDelay(swordMoveDuration / 4)
            .SetEase(easeType)
            .OnComplete(() => { SoundManager.Instance.Play2DSound(swordSound, SoundManager.SoundMangerAudiomixers.FXCombat); });

        var leftSwordAlphaTween = DOTween
            .ToAlpha(() => leftSword.color, x => leftSword.color = x, 0f, swordMoveDuration)
            .From()
            .SetDelay(swordMoveDuration / 4)
            .SetEase(easeType);

        float ribbonDuration = 0.3f;
        var ribbonTween = DOTween
            .To(() => ribbon.transform.localScale, x => ribbon.transform.localScale = x, Vector3.one * 2f, ribbonDuration)
            .From()
            .OnStart(() => ribbon.gameObject.SetActive(true))
            .OnComplete((() =>
            {
                SoundManager.Instance.Play2DSound(battleStart, SoundManager.SoundMangerAudiomixers.FXCombat);
            }));

        var ribbonAlphaTween = DOTween
            .ToAlpha(() => ribbon.color, x => ribbon.color = x, 0f, ribbonDuration)
            .From();

        var textAlphaTween = DOTween
            .ToAlpha(() => text.color, x => text.color = x, 0f, ribbonDuration)
            .From();

        CanvasGroup group = GetComponent<CanvasGroup>();

        float alphaDuration = 0.3f;
        var alphaTween = DOTween.To(() => group.alpha, x => group.alpha = x, 0f, alphaDuration).SetDelay(0.6f);

        // Swing the swords 75 degrees in opposite directions while fading them out; InBack makes
        // each pull back slightly before swinging.
        var rightSwordFinalTween = DOTween.To(() => rightSword.transform.eulerAngles, x => rightSword.transform.eulerAngles = x,
            rightSword.transform.eulerAngles - new Vector3(0f, 0f, 75f), 0.3f).SetEase(Ease.InBack);

        var leftSwordFinalTween = DOTween.To(() => leftSword.transform.eulerAngles, x => leftSword.transform.eulerAngles = x,
            leftSword.transform.eulerAngles + new Vector3(0f, 0f, 75f), 0.3f).SetEase(Ease.InBack);

        var rightSwordFinalAlphaTween = DOTween
            .ToAlpha(() => rightSword.color, x => rightSword.color = x, 0f, 0.3f)
            .SetEase(Ease.Linear);

        var leftSwordFinalAlphaTween = DOTween
            .ToAlpha(() => leftSword.color, x => leftSword.color = x, 0f, 0.3f)
            .SetEase(Ease.Linear);

        sequence.Append(scaleTween);
        sequence.Join(shieldAlphaTween);
        sequence.Append(rightSwordTween);
        sequence.Join(rightSwordAlphaTween);
        sequence.Join(leftSwordTween);
        sequence.Join(leftSwordAlphaTween);

        // Starts the glow at the current end of the sequence, just after the swords are in place.
        // Duration(true) counts loops, so this insert moves the end out by 2 × 0.225 = 0.45 s.
        sequence.Insert(sequence.Duration(true), swordGlowTween);
        // Subtracting swordGlowDuration from the new end gives back the glow's start, so the
        // rotation spans exactly the glow's fade in and out. For example, if the swords finish at
        // 0.6 s, both the glow and the rotation run from 0.6 to 1.05 s.
        sequence.Insert(sequence.Duration(true) - swordGlowDuration, swordGlowRotationTween);

        sequence.Append(ribbonTween);
        sequence.Join(ribbonAlphaTween);
        sequence.Join(textAlphaTween);


        sequence.Append(rightSwordFinalTween);
        sequence.Join(leftSwordFinalTween);
        sequence.Join(rightSwordFinalAlphaTween);
        sequence.Join(leftSwordFinalAlphaTween);

        // Placed half a second before the end of the final sword swing, so the group fade overlaps
        // the swing instead of following it.
        sequence.Insert(sequence.Duration(true) - 0.5f, alphaTween);

        sequence.Play();
        // When the whole sequence ends, the object is hidden, ready for the next DoAnimation call.
        sequence.OnComplete(() =>
        {
            gameObject.SetActive(false);
            callback();
        });
    }
}
