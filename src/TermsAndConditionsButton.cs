/*
 * Opens a help FAQ section with a fixed id when the RebornButton on the same object is clicked.
 */
using Reborn.TaskManaging;
using UnityEngine;

public class TermsAndConditionsButton : MonoBehaviour
{
    private RebornButton rebornButton;

    private readonly string TERMS_AND_CONDITIONS_ID = "55";
    void Awake()
    {
        // Without a RebornButton on this object, the null checks below leave the component doing
        // nothing.
        rebornButton = GetComponent<RebornButton>();
    }

    void OnEnable()
    {
        if (rebornButton != null)
        {
            rebornButton.OnClickEvent += RebornButton_OnClickEvent;
        }
    }
    void OnDisable()
    {
        if (rebornButton != null)
        {
            rebornButton.OnClickEvent -= RebornButton_OnClickEvent;
        }
    }

    private void RebornButton_OnClickEvent(GameObject _source)
    {
        GameFSM.Instance.HelpShiftProperty.ShowFAQSection(TERMS_AND_CONDITIONS_ID);
    }
}
