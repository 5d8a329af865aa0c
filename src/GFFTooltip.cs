/*
 * Gives every GFFTooltip a shared open and close behavior: only one is open at a time, opening
 * scales in from zero, and hiding scales down before closing. Subclasses hook in through
 * ScaleAnimaitonEnded, called when the opening tween ends, and HideAnimaitonEnded, called after an
 * animated hide.
 */
using UnityEngine;
using DG.Tweening;

public class GFFTooltip : Tooltip
{
	public bool animated = true;
	public RectTransform originalAnchor;

	/// <summary>
	/// Show sets this before activating the object, so the Awake that the activation triggers does
	/// not hide the tooltip again.
	/// </summary>
	bool initialized;
	static GFFTooltip lastOpenedTooltip;

    protected void Awake ()
    {
        if (!initialized)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Any new touch with the first or second finger closes the tooltip with animation.
    /// </summary>
    protected virtual void Update()
    {
        if ((Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Began))
                    || (Input.touchCount > 1 && (Input.GetTouch(1).phase == TouchPhase.Began)))
        {
            Hide(true);
        }
    }

    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, System.Action _doAnimation)
    {
		// Another open tooltip is closed with animation; reopening the same one closes it
		// instantly first.
		if (lastOpenedTooltip != null && lastOpenedTooltip != this) {
			lastOpenedTooltip.Hide (true);
		} else if (lastOpenedTooltip != null && lastOpenedTooltip == this) {
			lastOpenedTooltip.Hide (false);
		}

		transform.DOKill (true);
		transform.localScale = Vector3.one;
		initialized = true;
        gameObject.SetActive(true);
		var r = base.Show(_target, _offset, _toolTipPosition, () =>
        {
            if (_doAnimation != null)
				_doAnimation();

			if (animated) {
				// From makes the tween run from scale zero up to the current scale of one over 0.3
				// seconds.
				transform.DOScale (Vector3.zero, 0.3f).From().SetEase (Ease.OutBack).OnComplete (ScaleAnimaitonEnded);
			}
        });

		lastOpenedTooltip = this;
            
        return r;
    }

    /// <summary>
    /// HideAnimaitonEnded runs only when _withAnimation is true: after the shrink tween when
    /// animated is on, at once when it is off.
    /// </summary>
    public override void Hide(bool _withAnimation)
    {
        if (_withAnimation)
        {
			transform.DOKill (false);
			transform.localScale = Vector3.one;

			if (animated) {
				transform.DOScale (Vector3.one * 0.1f, 0.15f).SetEase (Ease.InBack).OnComplete (() => {
					base.Hide (_withAnimation);
					HideAnimaitonEnded ();
				});
			} else {
				base.Hide (_withAnimation);
				HideAnimaitonEnded ();
			}
        }
        else
        {
            base.Hide(_withAnimation);
        }
    }

    public virtual void ScaleAnimaitonEnded()
    {

    }

    public virtual void HideAnimaitonEnded()
    {

    }
}
