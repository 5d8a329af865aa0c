/*
 * Opens a tooltip after the button has been held for secondsToEnable seconds and closes it on
 * release. It subscribes to the RebornButton press event, taking the button from this object when
 * none is assigned.
 */
using UnityEngine;
using System.Collections;

public class GFFTooltipButton : ToolTipAnchor
{
    public AudioClip tooltipSound;
    public RebornButton btn;
    public bool tooltipEnabled = true;

    public float secondsToEnable = 0.15f;

    void Awake()
    {
        if (btn == null)
            btn = GetComponent<RebornButton>();

        if (btn == null)
        {
            return;
        }

        btn.OnPointerPressEvent += OnPressButton;
    }

    protected void OnPressButton(GameObject _source, bool _isPressed)
    {
        if (!tooltipEnabled)
            return;

        if (tooltip == null)
        {
            return;
        }

        // A release before the delay ends stops the pending show; a release after it hides the
        // tooltip at once.
        if (_isPressed)
        {
            StartCoroutine(ShowWithDelay());
        }
        else if (tooltip.isActiveAndEnabled)
        {            
            tooltip.Hide(false);
        }
        else
        {
            StopAllCoroutines();
        }
    }

    IEnumerator ShowWithDelay()
    {
        yield return new WaitForSeconds(secondsToEnable);
        SoundManager.Instance.Play2DSound(tooltipSound, SoundManager.SoundMangerAudiomixers.UI);
        ShowToolTip();
    }
}
