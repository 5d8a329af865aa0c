/*
 * Modal yes/no dialog: Open stores a callback, optionally sets a localized title and body, and
 * pauses the game by zeroing timeScale. A button click passes true or false to the callback,
 * detaches both handlers and closes the window, and Close restores timeScale to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class YesNoWindow : GFFWindow
{
    public Text title;
    public Text body;
    
    public RebornButton yesButton;
    public RebornButton noButton;

    protected System.Action<bool> buyCallback;

    protected override void Awake()
    {
        base.Awake();

        instancedBackground.GetComponent<RebornButton>().useDefaultAudioClipIfNull = false;
        // Clicking the background neither closes the dialog nor plays the default sound.
        closeIfBackgroundIsClicked = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (yesButton != null)
        {
            yesButton.OnClickEvent += OnClickYes;
        }
        if (noButton != null)
        {
            noButton.OnClickEvent += OnClickNo;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (yesButton != null)
        {
            yesButton.OnClickEvent -= OnClickYes;
        }
        if (noButton != null)
        {
            noButton.OnClickEvent -= OnClickNo;
        }
    }

    public void Open(System.Action<bool> _buyCallback, string _titleKey = null, string _bodyKey = null)
    {
        Open();
        buyCallback = _buyCallback;

        // A null key leaves the current text in place.
        if (_titleKey != null)
        {
            title.text = RebornLocalization.Get(_titleKey);
            title.ArabicFix();
        }

        if (_bodyKey != null)
        {
            body.text = RebornLocalization.Get(_bodyKey);
            body.ArabicFix();
        }

        Time.timeScale = 0;
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);

        Time.timeScale = 1;
    }

    private void OnClickYes(GameObject _source)
    {
        BuyCallbackWrapper(true);
    }

    private void OnClickNo(GameObject _source)
    {
        BuyCallbackWrapper(false);
    }

    protected virtual void BuyCallbackWrapper(bool _bool)
    {
        // The callback runs while time is still frozen, before Close restores it.
        if(buyCallback != null)
            buyCallback(_bool);

        // Handlers are detached so further clicks do nothing until OnEnable attaches them again.
        if (yesButton != null)
        {
            yesButton.OnClickEvent -= OnClickYes;
        }
        if (noButton != null)
        {
            noButton.OnClickEvent -= OnClickNo;
        }

        Close(true);
    }
}
