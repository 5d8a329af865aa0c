/*
 * Developer popup that shows a text message. It stays attached to the close button only while it
 * is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeveloperSceneInfoMessagePanel : MonoBehaviour
{

    //INSPECTOR SETTINGS

    // Serializable Fields
    public RebornButton close; // Close Button

    public Text messageText; // The text to show

    public void Open(string message)
    {
        // The handler is attached here and removed in OnCloseHandler, so it is only subscribed
        // while the panel is shown.
        this.close.OnClickEvent += this.OnCloseHandler;
        this.gameObject.SetActive(true);
        this.messageText.text = message;
    }

    public void OnCloseHandler(GameObject _source)
    {
        this.gameObject.SetActive(false);
        this.close.OnClickEvent -= this.OnCloseHandler;
    }
}
