/*
 * Wraps an Animator so it runs only while a non-looping animation plays. SetTrigger and
 * FastForward wake it. Update puts it back to sleep once the current state has finished and a
 * further short delay has passed, invoking the stored callback just before. Setup lazily caches
 * the Animator and a child Graphic, and is called first by most public methods so they work before
 * Awake. On tvOS, waking sets the IsTV bool when HasTVClips is on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
[ExecuteInEditMode]
public class UIAnimatorManager : MonoBehaviour
{
    private const float k_minAnimTime = 0.25f;
    private const string k_tvBool = "IsTV";

    [SerializeField]
    private bool m_hasTVClips;
    private Graphic m_graphic;
    private bool m_isTV;
    private bool m_animatorSleepSoon;
    private bool m_isSetup;
    private Animator m_animator;

    private float m_animatorSleepAt;
    private Action m_callback;

    public bool HasTVClips
    {
        get { return m_hasTVClips; }
        set { m_hasTVClips = value; }
    }

    private void Awake ()
    {
		Setup ();

    }

    private void Update()
    {
        // The isPlaying check keeps the animator from sleeping in edit mode.
        if (Application.isPlaying && m_animator.enabled && m_animator.hasBoundPlayables && Time.unscaledTime > m_animatorSleepAt)
        {
            AnimatorStateInfo animState = m_animator.GetCurrentAnimatorStateInfo(0);
            // Sleep takes two steps. The first pass that sees a finished state (normalizedTime at
            // least 1 and not transitioning) schedules sleep 0.25 s later; the next pass after
            // that invokes the callback and sleeps. Looping states never sleep.
            if (!animState.loop)
            {
                if (m_animatorSleepSoon && !animState.loop)
                {
                    if (m_callback != null)
                    {
                        m_callback();
                    }
                    SleepAnimator();

                }
                else if (!m_animator.IsInTransition(0) && animState.normalizedTime >= 1f)
                {
                    m_animatorSleepSoon = true;
                    m_animatorSleepAt = Time.unscaledTime + k_minAnimTime;
                }
            }
        }
    }

    public void WakeAnimator()
    {
        this.enabled = true;
		Setup ();

        if (!m_animator.enabled)
        {
            m_animator.enabled = true;

            if (Application.isPlaying && m_hasTVClips)
            {
                m_animator.SetBool(k_tvBool, m_isTV);
            }
        }

        m_animatorSleepSoon = false;
        // Gives a newly set trigger at least 0.25 s before Update examines the state.
        m_animatorSleepAt = Time.unscaledTime + k_minAnimTime;
    }

    public void SleepAnimator()
    {
        m_animatorSleepAt = 0f;
        m_animator.enabled = false;
        this.enabled = false;
    }

    public void SetTrigger(string trigger, Action callback = null)
    {
		Setup ();

        if (m_animator.hasBoundPlayables)
        {
            m_callback = callback;
            WakeAnimator();
            m_animator.speed = 1f;
            m_animator.SetTrigger(trigger);
        }
        else if (callback != null)
        {
            callback();
        }
    }

    public void ResetTrigger(string trigger)
    {
		Setup ();

        if (m_animator.hasBoundPlayables)
        {
            m_animator.ResetTrigger(trigger);
        }
    }

    public void SetFloat(string name, float value)
    {
		Setup ();

        m_animator.SetFloat(name, value); 
    }

    public void FastForward(string trigger)
    {
		Setup ();

        if (m_animator.hasBoundPlayables)
        {
            m_callback = FastForwardFinished;
            WakeAnimator();
            // Maximum speed drives the triggered state to its end almost immediately;
            // FastForwardFinished restores speed 1 when the animator sleeps.
            m_animator.speed = float.MaxValue;
            m_animator.SetTrigger(trigger);
        }
    }

    private void FastForwardFinished()
    {
        m_animator.speed = 1f;
    }

	void Setup () 
	{
        if (!m_isSetup)
        {
            m_isSetup = true;
            m_graphic = GetComponentInChildren<Graphic>();
            m_animator = GetComponent<Animator>();
            if (Application.platform == RuntimePlatform.tvOS)
            {
                m_isTV = true;
            }

            CheckCanvasState();
        }
	}

    private void CheckCanvasState()
    {
        if (m_graphic != null)
        {
            Canvas canvas = m_graphic.canvas;
            if (canvas != null)
            {
                // The component's enabled state follows the canvas at setup, and it stays disabled
                // when no canvas is found.
                this.enabled = canvas.enabled;
            }
            else
            {
                this.enabled = false;
            }
        }
    }
}
