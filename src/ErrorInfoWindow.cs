/*
 * An error popup that ignores background clicks. Open shows the given title and body above its
 * siblings, and the supplied callback runs when the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ErrorInfoWindow : GFFWindow
{
    public Text titleLabel;

    public Text msgLabel;

    private Action closedCallback;
    
    protected override void Awake()
    {
        base.Awake();
        this.closeIfBackgroundIsClicked = false;
    }

    public void Open(string _localizedTitle, string _localizedBody, Action _whenClosed)
    {
        base.Open();
        // Being the last sibling makes this window draw over the other windows under the same
        // parent.
        base.transform.SetAsLastSibling();
        this.titleLabel.text = _localizedTitle;
		this.titleLabel.ArabicFix();
        this.msgLabel.text = _localizedBody;
        this.msgLabel.ArabicFix();
        this.closedCallback = _whenClosed;
    }

    public override void Close (bool _withAnimation = true) 
    {
        base.Close (_withAnimation);
        if(closedCallback != null)
        {
            closedCallback();
        }
        // The callback is cleared after it runs, so a later Close without a new Open does not fire
        // it again.
        closedCallback = null;
    }
}
