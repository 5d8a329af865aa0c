/*
 * A popup that shows a CSV path: Open activates the window and writes the path into the label, and
 * Close or the close button hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfferConfiguratorCSVWindow : MonoBehaviour
{
    public RebornButton closeButton;
    public Text path;
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps one handler attached per enable cycle.
    /// </summary>
    public void OnEnable()
    {
        closeButton.OnClickEvent += OnCloseButtonClicked;
    }

    public void OnDisable()
    {
        closeButton.OnClickEvent -= OnCloseButtonClicked;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Open(string _csvPath)
    {
        gameObject.SetActive(true);
        path.text = _csvPath;
    }

    private void OnCloseButtonClicked(GameObject _source)
    {
        Close();
    }
}
