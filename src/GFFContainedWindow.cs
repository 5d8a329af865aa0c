/*
 * Child panel that closes itself when its parent window raises OnClose. It subscribes on enable
 * and unsubscribes on disable, with isOpened keeping the handler from being added twice.
 * SetparentWindow must run before the panel is enabled for the subscription to be made.
 */
using UnityEngine;

public class GFFContainedWindow : MonoBehaviour
{
    private GFFWindow parentWindow;
    protected bool isOpened;

    public void SetparentWindow(GFFWindow _parent)
    {
        parentWindow = _parent;
        transform.SetParent(_parent.transform, false);
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    public virtual void Close(bool _withAnimation = true)
    {
        // Both branches deactivate the object at once; no animation is played.
        if (_withAnimation)
        {
            CloseTweenFinished();
        }
        else
        {
            CloseTweenFinished();
        }
    }

    void CloseTweenFinished()
    {
        gameObject.SetActive(false);
    }

    protected virtual void OnEnable()
    {
        if (!isOpened)
        {
            isOpened = true;
            if (parentWindow != null)
            {
                parentWindow.OnClose += HandleParentOnClose;
            }
        }
    }

    protected virtual void OnDisable()
    {
        if (isOpened)
        {
            isOpened = false;
            if (parentWindow != null)
            {
                parentWindow.OnClose -= HandleParentOnClose;
            }
        }
    }

    void HandleParentOnClose()
    {
        Close(false);
    }
}
