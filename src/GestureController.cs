/*
 * Static gate that rate-limits button presses, with all state shared by every caller. A press is
 * accepted only while input is enabled and no screen wait is in progress. It also needs a short
 * frame delay to have passed, which is armed when WaitingForScreens goes from true to false, and
 * the per-press cooldown to have elapsed.
 */
using UnityEngine;

public static class GestureController 
{    
    private const float k_buttonPressDeltaTime = 0.25f;

    private const float k_nextFrameTime = 0.06f;

    private static float m_nextFrameTimer;
    private static float m_nextButtonPress = k_buttonPressDeltaTime;

    private static bool m_inputIsEnabled = true;
    private static bool m_waitingForScreens;
    private static bool m_dragIsEnabled = true;

    public static void EnableInput (bool state)
    {		
		m_inputIsEnabled = state;
	}
    public static void EnableDrag(bool state)
    {
        m_dragIsEnabled = state;
    }

    public static bool CanDrag
    {
        get { return m_dragIsEnabled; }
    }

    public static bool WaitingForScreens
    {
        get { return m_waitingForScreens; }
        set {  
            if (m_waitingForScreens && !value)
            {
                m_nextFrameTimer = Time.unscaledTime + k_nextFrameTime;
            }
            m_waitingForScreens = value; 
        }
    }

    public static bool CanPressButton(float delay = 0f, bool allowMultitouch = false)
    {
        if (m_inputIsEnabled && !m_waitingForScreens && Time.unscaledTime >= m_nextFrameTimer)
        {
            if (Time.unscaledTime >= m_nextButtonPress || allowMultitouch)
            {
                // Example: a press accepted at 10.0 s with delay 0.5 blocks later presses until
                // 10.75 s, unless allowMultitouch is passed.
                m_nextButtonPress = Time.unscaledTime + k_buttonPressDeltaTime + delay;
                return true;
            }
        }

        return false;
    }
}
