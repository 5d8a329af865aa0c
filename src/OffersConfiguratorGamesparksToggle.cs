/*
 * A two-state LIVE/PREVIEW switch animated with DOTween. ToggleOption stores isOn, fades the label
 * out, swaps its text and fades it back in. At the same time it slides the thumb and swaps the
 * sprites when the slide finishes. Initialize must run first because it caches the thumb
 * RectTransform that the slide uses, and it applies the starting state without animation.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class OffersConfiguratorGamesparksToggle : MonoBehaviour
{
	public bool isOn { get; private set; }
	private const float ANIM_TIME = 0.5f;

	private RectTransform thumbTr;

	public Image thumbImg;
	public Image bgImg;
	public Text toggleTxt;
	public Sprite iconOnSp, iconOffSp, bgOnSp, bgOffSp;
	public float enabledIconX;
	public RebornButton btn;

	public void Initialize(bool _enabled)
	{
		thumbTr = thumbImg.GetComponent<RectTransform>();
		ToggleOption(_enabled, true);
	}

	private void DoTextTween(bool _isForced)
	{
		Color originalCol = toggleTxt.color;
		Color targetCol = originalCol;
		targetCol.a = 0;

		// Half of ANIM_TIME in each direction, so the fade out and fade in together match the 0.5
		// s slide. A forced toggle uses 0.
		float animTime = (!_isForced) ? ANIM_TIME / 2 : 0;

		toggleTxt.DOKill();
		toggleTxt.DOColor(targetCol, animTime).OnComplete(() =>
		{
			// Animating out and mid way --> Switch value
			toggleTxt.text = (isOn) ? "LIVE" : "PREVIEW";

			// Animating in --> Restore colour
			toggleTxt.DOKill();
			toggleTxt.DOColor(originalCol, animTime);
		});
	}

	private void DoIconTween(bool _isForced)
	{
		// The button stays non-interactable until the slide completes, so it cannot be toggled
		// again mid-slide.
		btn.interactable = false;
		Vector2 posTarget = thumbTr.anchoredPosition;
		// When on, the thumb sits at -enabledIconX; when off, at +enabledIconX.
		posTarget.x = (isOn) ? -enabledIconX : enabledIconX;

		float animTime = (!_isForced) ? ANIM_TIME : 0;

		thumbTr.DOKill();
		thumbTr.DOAnchorPos(posTarget, animTime).OnComplete(() =>
		{
			if (isOn)
			{
				thumbImg.sprite = iconOnSp;
				bgImg.sprite = bgOnSp;
			}
			else
			{
				thumbImg.sprite = iconOffSp;
				bgImg.sprite = bgOffSp;
			}

			btn.interactable = true;
		});
	}

	public void ToggleOption(bool _toggle, bool _isForced = false)
	{
		isOn = _toggle;

		DoTextTween(_isForced);
		DoIconTween(_isForced);
	}
}
