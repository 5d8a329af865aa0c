/*
 * Small popup that asks for a message name. The accept button is shown only while the name field
 * is non-empty. Accepting hides the popup and passes the name to the caller's
 * CreateAndSaveMessage. It then clears the field, which hides the accept button again for the next
 * Open.
 */
using UnityEngine;
using UnityEngine.UI;


public class OnlineMessagesSceneMessageNameWindow : MonoBehaviour
{
    public InputField messageName;
    public RebornButton acceptButton;

    OnlineMessageSceneNewMessageWindow caller;

    public void OnEnable()
    {
        acceptButton.OnClickEvent += Close;
        messageName.onValueChanged.AddListener(OnNameChange);
    }

    public void OnDisable()
    {
        acceptButton.OnClickEvent -= Close;
        messageName.onValueChanged.RemoveListener(OnNameChange);
    }

    public void Open(OnlineMessageSceneNewMessageWindow _caller)
    {
        gameObject.SetActive(true);
        caller = _caller;
    }

    public void Close(GameObject _source)
    {
        gameObject.SetActive(false);
        // The name is read before the field is cleared; Open must have set caller first.
        caller.CreateAndSaveMessage(messageName.text);

        messageName.text = string.Empty;
    }

    void OnNameChange(string _s)
    {
        acceptButton.gameObject.SetActive(!string.IsNullOrEmpty(_s));
    }
}
