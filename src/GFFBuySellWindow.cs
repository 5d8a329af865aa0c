/*
 * Modal dialog with a title, a message and a single resource button. It opens with a cost and a
 * context, and returns the button's result (bought or not, and a hard-coin amount) to the caller
 * once it has closed itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GFFBuySellWindow : GFFWindow
{
    public GFFSingleResourceButton resourcesButton;
    
    public static GFFBuySellWindow Instance { get; private set; }

    public Text title;
    public Text message;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        // Turns off the base window's background-click close, so the dialog ends only through the
        // resource button's result.
        closeIfBackgroundIsClicked = false;
    }

    private Action<bool,int> callback;

    protected override void OnEnable ()
    {
        base.OnEnable ();
    }

    protected override void OnDisable ()
    {
        base.OnDisable ();
    }

    public void Open(string _title, string _message, string _context, GFFResourcesCollection _cost, Action<bool,int> _callback, bool _isBuying = true)
    {
        base.Open ();
        
        title.text = _title;
        title.ArabicFix();

        message.text = _message;
        message.ArabicFix();
        
        callback = _callback;
        resourcesButton.Initialize(_cost, _context, CallbackWrapper, _isBuying);        
    }

    void CallbackWrapper( bool _bought, int _hardCoins )
    {
        // Closes first, so the caller's callback runs with the dialog already closed.
        Close(true);
        callback (_bought, _hardCoins);
    }

}
