/*
 * Disables the clan button while a clan request is running, and opens the clan popup when it is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649
public class UIClanButton : MonoBehaviour
{

    #region Inspector variables

    [SerializeField]
    private Button clanButton;

    #endregion

    #region Main method

    private void Update()
    {
        var shouldBeInteractable = !Clan.RequestRunning;
        // Writes the property only when it changes, rather than every frame.
        if (clanButton.interactable != shouldBeInteractable)
            clanButton.interactable = shouldBeInteractable;
    }

    #endregion

    #region Button methods

    public void OnClick()
    {
        UIClan.OpenClanPopup();
    }

    #endregion


}
#pragma warning restore 0649
