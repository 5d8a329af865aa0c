/*
 * Subclasses return a DOTween Sequence for a match result; every instance hides itself on Awake.
 */
using DG.Tweening;
using UnityEngine;

public abstract class EndGameWindowAnimationForMatchType : MonoBehaviour
{
    public abstract Sequence CustomAnimation(MatchResult _result);

    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
