/*
 * Covers a scene load by fading a canvas in and sliding the background into place, then plays the
 * reverse on exit. Enter plays the base sound and runs FallAnimation in entering mode. If the
 * canvas is already fully visible, the callback runs at once. Exit stores the callback.
 * EndLoadingScreen, which runs immediately when exitOnLoaded is set, runs FallAnimation in leaving
 * mode with that stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Reborn;

public class LoadingTransition : SceneTransition
{
    public Image backGround;
    public CanvasGroup canvasGr;
    Action cachedCallback;

    Vector3 startingPos = Vector3.zero;
    #region implemented abstract members of OBROFENSceneTransition

    private void Awake()
    {
        canvasGr = GetComponent<CanvasGroup>();
        canvasGr.alpha = 0;
        startingPos = backGround.rectTransform.localPosition;
    }

    public override void Enter(Action _callback, string[] _levels)
    {
        base.Enter(_callback, _levels);

        // If Awake recorded a zero position, the background's position is read again before
        // animating.
        if (startingPos == Vector3.zero)
        {
            startingPos = backGround.rectTransform.localPosition;
        }

        if (canvasGr.alpha != 1)
        {
            StartCoroutine(FallAnimation(true, _callback));
        }
        else
        {
            _callback();
        }
    }

    System.Collections.IEnumerator FallAnimation(bool _entering, Action _callback)
    {
        if (_entering)
        {
            canvasGr.alpha = 0;
            canvasGr.DOFade(1, 0.5f);
            yield return new WaitForSeconds(0.55f);
        }

        // The target y is startingPos.y times sign. Entering slides to y 0, and leaving slides
        // back to the starting y. With a start y of 800, entering moves to 0 and leaving moves
        // back to 800.
        int sign = 0;

        if (!_entering)
        {
            sign = 1;
        }

        Tweener aux = backGround.rectTransform.DOLocalMove(new Vector3(startingPos.x, (startingPos.y * sign), startingPos.x), 0.5f).OnComplete(() =>
        {
            // In entering mode the callback fires when the slide completes. In leaving mode it
            // fires after the fade below instead.
            if (_entering && _callback != null)
            {
                _callback();
            }
        });

        if (_entering)
        {
            aux.SetEase(Ease.OutCubic);
        }
        else
        {
            aux.SetEase(Ease.InCubic);
            // When leaving, the canvas snaps to full alpha 0.1 s into the slide and fades out over
            // 0.5 s. The callback runs about 0.65 s after the slide starts.
            yield return new WaitForSeconds(0.1f);
            canvasGr.alpha = 1;
            canvasGr.DOFade(0, 0.5f);
            yield return new WaitForSeconds(0.55f);
            if (_callback != null)
            {
                _callback();
            }
        }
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
        base.EndLoadingScreen();
        StartCoroutine(FallAnimation(false, cachedCallback));
    }
    #endregion
}
