/*
 * Plain informational message: it is marked performed as soon as it is initialized, and it
 * collapses after 0.2 s.
 */
using UnityEngine;

public class OnlineMessageInfo: OnlineMessageAbstract
{
    public override void Initialize(OnlineMessage _onlineMessage)
    {
        base.Initialize(_onlineMessage);
        PerformAction();
        Invoke("HideMessage", 0.2f);

        // With neither body nor source there is nothing to expand, so the preview, source and
        // arrow are hidden. HideMessage hides the arrow again because the base version turns it
        // back on.
        if (string.IsNullOrEmpty(onlineMessage.body) && string.IsNullOrEmpty(onlineMessage.source))
        {
            previewLabel.gameObject.SetActive(false);
            sourceLabel.gameObject.SetActive(false);
            arrow.gameObject.SetActive(false);
        }
    }

    public override void PerformAction()
    {
        base.PerformAction();
    }

    public override void HideMessage()
    {
        base.HideMessage();

        if (string.IsNullOrEmpty(onlineMessage.body) && string.IsNullOrEmpty(onlineMessage.source))
        {
            arrow.gameObject.SetActive(false);
        }
    }
}
