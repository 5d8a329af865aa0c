/*
 * Two-state switch widget. ToggleOption stores the state, fades the ON/OFF text out, swaps it and
 * fades it back. It also slides the thumb, and only when that slide completes does it swap the
 * sprites and enable the button again. Initialize must run first, because it caches the thumb
 * transform used by the slide.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OptionToggle : MonoBehaviour
{
    private const float ANIM_TIME = 0.5f;

    public bool isOn { get; private set; }

    private RectTransform thumbTr;
    public Image thumbImg;
    public Image bgImg;
    public Text toggleTxt;
    public Sprite iconOnSp;
    public Sprite iconOffSp;
    public Sprite bgOnSp;
    public Sprite bgOffSp;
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
        Color finalCol = originalCol;
        finalCol.a = 0f;
        float animTime = (_isForced) ? 0f : 0.25f;

        toggleTxt.DOKill();
        toggleTxt.DOColor(finalCol, animTime).OnComplete(() =>
        {
            toggleTxt.text = (!isOn) ? "OFF" : "ON";
            toggleTxt.DOKill();
            toggleTxt.DOColor(originalCol, animTime);
        });
    }

    private void DoIconTween(bool _isForced)
    {
        btn.interactable = false;

        Vector2 finalPos = thumbTr.anchoredPosition;
        // When off, the thumb goes to enabledIconX; when on, it goes to the negated value. A
        // forced call uses zero duration, and DOKill stops any running slide first.
        finalPos.x = (!isOn) ? enabledIconX : -enabledIconX;
        float animTime = (_isForced) ? 0f : ANIM_TIME;

        thumbTr.DOKill();
        thumbTr.DOAnchorPos(finalPos, animTime).OnComplete(() =>
        {
            if (!isOn)
            {
                thumbImg.sprite = iconOffSp;
                bgImg.sprite = bgOffSp;
            }
            else
            {
                thumbImg.sprite = iconOnSp;
                bgImg.sprite = bgOnSp;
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
