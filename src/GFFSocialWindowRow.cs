/*
 * Opens the row's url when its button is clicked, with the click handler attached in Start and
 * detached in OnDestroy.
 */
using UnityEngine;

public class GFFSocialWindowRow : MonoBehaviour
{
    public RebornButton button;
    public string url;
    
    public void Start()
    {
        button.OnClickEvent += OnCliCkVisitButton;
    }

    public void OnDestroy()
    {
        button.OnClickEvent -= OnCliCkVisitButton;
    }

    public void OnCliCkVisitButton(GameObject _source)
    {
        Application.OpenURL(url);
    }
}
