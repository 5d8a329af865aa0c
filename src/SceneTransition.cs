/*
 * Base for loading-screen transitions. Enter and EndLoadingScreen each schedule a sound clip after
 * a configured delay, so an override that skips the base call plays no sound. Exit is left to each
 * subclass.
 */
using Reborn;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class SceneTransition : MonoBehaviour
{
    [Header("PROPERTIES")]
    public Image filledProgress;
    /// <summary>
    /// When set, subclasses run EndLoadingScreen directly from Exit.
    /// </summary>
    public bool exitOnLoaded;
    public AudioClip soundClipEnter;
    public AudioClip soundClipExit;
    public float soundDelayOn;
    public float soundDelayOff;

    public abstract void Exit(Action _callback);
    public virtual void Enter(Action _callback, string[] _levels)
    {
        StartCoroutine(DelayedSoundPlay(soundClipEnter, soundDelayOn));
    }
    public virtual void EndLoadingScreen()
    {
        StartCoroutine(DelayedSoundPlay(soundClipExit, soundDelayOff));
    }
    public void SetProgress(float _progress)
    {
        if(filledProgress != null)
        {

        }
    }
    
    IEnumerator DelayedSoundPlay(AudioClip _clip, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        // A missing clip only skips playback; the delay still elapses.
        if (_clip != null)
        {
            SoundManager.Instance.Play2DSound(_clip, false, 1f, 1f, SoundManager.SoundMangerAudiomixers.MUSIC, true);
        }
    }
}
