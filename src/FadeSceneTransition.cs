using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FadeSceneTransition : SceneTransition
{
    public Image backGround;
    public CanvasGroup canvasGr;
    static bool firstTime = true;
    Action cachedCallback;

    private void Awake()
    {
        canvasGr = GetComponent<CanvasGroup>();

        if (!firstTime)
        return;

        firstTime = false;    
    }

    /// <summary>
    /// Does not call base.Enter, so the enter sound is never played by this transition.
    /// </summary>
    public override void Enter(Action _callback, string[] _levels)
    {
        
        // If the screen is already fully covered, the callback runs at once and no fade is played.
        if (canvasGr.alpha != 1)
        {
            canvasGr.alpha = 0;
            canvasGr.DOFade(1, 0.5f).OnComplete(()=> { _callback(); });   
        }
        else
        {
            _callback();
        }
    }

    /// <summary>
    /// The callback is kept for EndLoadingScreen, which calls it. base.EndLoadingScreen is not
    /// called, so the exit sound is not played.
    /// </summary>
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
        canvasGr.alpha = 0f;

        // Runs the callback Exit saved, once: GameFSM.EndLoadingScreen may call this with no load
        // ending, or a second time in the same frame (RestartState's after exitOnLoaded's).
        if (cachedCallback != null)
        {
            Action callback = cachedCallback;
            cachedCallback = null;
            callback();
        }
    }
}
