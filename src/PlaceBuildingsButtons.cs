/*
 * Shows OK and cancel buttons floating over a building and routes their clicks to actions supplied
 * by the caller. Setup fills the panel and subscribes the click handlers. A click runs its action,
 * plus any one-shot secondary action, and then calls Close, which hides the panel and
 * unsubscribes, so handlers do not pile up across repeated openings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlaceBuildingsButtons : GFFUIFloat
{
    public RebornButton okButton;
    
    public RebornButton noButton;

    Building myBuilding;
    Action okAction;
    Action noAction;
    
    /// <summary>
    /// Guards Setup and Close: while true, further Setup calls are ignored, so the handlers are
    /// subscribed once per opening.
    /// </summary>
    bool opened;

    /// <summary>
    /// Extra callback run once by the next OK click; a click on either button clears it.
    /// </summary>
    Action m_secondaryAction;
    
    protected override void Awake()
    {
        base.Awake();

        myRectTransform = GetComponent<RectTransform>();

        gameObject.SetActive(false);
    }
    public void Setup(Building _target, System.Action _okAction, System.Action _noAction)
    {
        if (!opened)
        {
            opened = true;
            myBuilding = _target;
            offset3D = _target.selectedButtonsBottomOffset;

            Open(_target.transform);
            
            okAction = _okAction;
            noAction = _noAction;
                        
            noButton.OnClickEvent += NoButton;

            // Without an OK action the OK button is hidden and never subscribed; removing the
            // handler again in Close is harmless, since removing an absent delegate does nothing.
            if (okAction == null)
            {
                okButton.gameObject.SetActive(false);
            }
            else
            {
                okButton.gameObject.SetActive(true);
                okButton.OnClickEvent += OKButton;
            }
        }
    }

	public void SetupSecondaryAction(Action action)
	{
        m_secondaryAction = action;
    }

    public override void Open(Transform _target)
    {
        base.Open(_target);
        // NextClick is set a quarter second ahead on unscaled time, both on opening and on
        // closing.
        NextClick = Time.unscaledTime + 0.25f;
    }

    public override void Close()
    {
        NextClick = Time.unscaledTime + 0.25f;

        if (opened)
        {
            opened = false;

            gameObject.SetActive(false);

            okButton.OnClickEvent -= OKButton;
            noButton.OnClickEvent -= NoButton;
        }
    }

    public void OKButton(GameObject _source)
    {
        okAction();

        if(m_secondaryAction != null)
        {
            m_secondaryAction();
            m_secondaryAction = null;
        }
        
        Close();
    }

    public void NoButton(GameObject _source)
    {
        noAction();
        m_secondaryAction = null;
        Close();
    }
}
