/*
 * Plays a cloud animation around a scene load. Enter stores the callback and marks the entering
 * phase. Exit replaces the callback and marks the leaving phase. EndLoadingScreen fires the
 * animator's "Exit" trigger. EnterAnimationEnds and ExitAnimationEnds each run the stored callback
 * only in their own phase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CloudsTransition : SceneTransition
{
    public Animator cloudsAnimator;
    Action cachedCalback;
    bool entering = true;

    public override void Enter(Action _callback, string[] _levels)
    {
        base.Enter(_callback, _levels);
        entering = true;
        cachedCalback = _callback;
    }

    public void EnterAnimationEnds()
    {
        if (entering)
        {
            cachedCalback();
        }
    }

    public void ExitAnimationEnds()
    {
        if (!entering)
        {
            cachedCalback();
        }
    }

    public override void Exit(Action _callback)
    {
        cachedCalback = _callback;
        entering = false;

        // With exitOnLoaded set, the exit animation starts right away instead of waiting for an
        // explicit EndLoadingScreen.
        if (exitOnLoaded)
        {
            EndLoadingScreen();
        }
    }

    public override void EndLoadingScreen()
    {
        base.EndLoadingScreen();
        cloudsAnimator.SetTrigger("Exit");
    }
}
