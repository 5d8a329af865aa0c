/*
 * Plays no enter effect: Enter runs its callback at once and skips the base sound.
 * EndLoadingScreen fades the object's CanvasGroup alpha to 0 over 0.5 s and then runs the callback
 * that Exit stored.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SplashToGameTransition : SceneTransition
{
    Action cachedCallback;

    #region implemented abstract members of OBROFENSceneTransition
    public override void Enter(Action _callback, string[] _levels)
    {
        _callback();
    }
    public override void Exit(Action _callback)
    {
        cachedCallback = _callback;

        if (exitOnLoaded)
        {
            EndLoadingScreen();
        }
    }
    public override void EndLoadingScreen()
    {
        CanvasGroup canvas = GetComponent<CanvasGroup>();
        DOTween.To(() => canvas.alpha, (x) => canvas.alpha = x, 0.0f, 0.5f).OnComplete(() => { cachedCallback(); });
    }
    #endregion
}
