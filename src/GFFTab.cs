/*
 * Shows the on or off visual for a tab and makes its button non-interactive while the tab is on.
 */
using UnityEngine;

public class GFFTab : MonoBehaviour
{
    [SerializeField] private GameObject onTab;
    [SerializeField] private GameObject offTab;
    public RebornButton btn;

    public bool toggle
    {
        get
        {
            // The state is read back from onTab's activeInHierarchy, so an inactive parent also
            // reads as false.
            return onTab.activeInHierarchy;
        }
        set
        {
            btn.Button.interactable = !value;
            onTab.SetActive(value);
            offTab.SetActive(!value);
        }
    }
}
