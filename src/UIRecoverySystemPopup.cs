/*
 * Lets a user look up recovery data for a player id and shows one row per result. Typing updates
 * the target id and the find button's state. Pressing find clears the old rows, locks the button
 * and asks the online manager for data. The callback then shows either the no-data text or one
 * clone of a hidden template row per entry. The isBusy flag, shared by the input handler and the
 * request, keeps the button locked while a request is pending. Created rows are kept in a list so
 * they can be refreshed or destroyed before the next search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component for recovery popup
/// </summary>
public class UIRecoverySystemPopup : MonoBehaviour
{
    #region EXPOSED_FIELDS

    [SerializeField]
    private Button findButton = null;
    [SerializeField]
    private UIRecoverySystemItem rowTemplate = null;
    [SerializeField]
    private Text noDataText = null;

    #endregion

    #region FIELDS
    private string targetPlayerId;
    /// <summary>
    /// Set from the find press until the callback runs, so editing the id during a request cannot
    /// re-enable the button.
    /// </summary>
    private bool isBusy;
    /// <summary>
    /// Holds only clones; the template is never added, so destroying all rows leaves it in place.
    /// </summary>
    private List<UIRecoverySystemItem> rows = new List<UIRecoverySystemItem>();

    #endregion

    #region BEHAVIOUR_METHODS

    private void Awake()
    {
        // The template stays hidden so only its clones are visible; CreateRows activates each
        // clone itself.
        rowTemplate.gameObject.SetActive(false);
    }

    #endregion

    #region PUBLIC_METHODS


    /// <summary>
    /// Called on input field text change
    /// </summary>
    /// <param name="id"></param>
    public void OnIDChanged (string id)
    {
        // For example, "" gives false, and "abc" gives false while a request is pending but true
        // otherwise.
        findButton.interactable = !string.IsNullOrEmpty(id) && !isBusy;
        targetPlayerId = id;
    }

    public void OnFindButton ()
    {
        isBusy = true;
        noDataText.enabled = false;
        findButton.interactable = false;
        // Old rows go before the request so results from two searches never mix.
        DestroyAllRows();
        GFFOnlineManager.Instance.GetRecoveryData(targetPlayerId, (result, success) =>
        {
            isBusy = false;
            // Re-enabled on failure as well, so the user can retry.
            findButton.interactable = true;
           

            // A failure, a null list and an empty list all end the same way: only the no-data text
            // is shown.
            if (!success || result == null || result.Count <= 0)
            {
                noDataText.enabled = true;
            }
            else
            {
                CreateRows(result);
            }
        });
        

    }

    /// <summary>
    /// Called when stuff changed in popup
    /// </summary>
    public void RefreshRows ()
    {
        for (int i = 0; i < rows.Count; i ++)
        {
            // Every row is passed null rather than a data entry.
            rows[i].RefreshContent(null);
        }
    }


    #endregion

    #region PRIVATE_METHODS

    private void CreateRows (List<OnlineMessageRecoveryData> result)
    {
        if (result != null && result.Count > 0)
        {
            for (int i = 0; i < result.Count; i ++)
            {
                // Parenting the clone to the template's parent puts it in the same layout
                // container.
                GameObject item = Instantiate(rowTemplate.gameObject, rowTemplate.transform.parent);
                if (item != null)
                {
                    UIRecoverySystemItem row = item.GetComponent<UIRecoverySystemItem>();
                    // A clone without the component stays inactive and is not tracked.
                    if (row != null)
                    {
                        row.RefreshContent(result[i]);
                        row.gameObject.SetActive(true);
                        rows.Add(row);
                    }
                }
            }
        }
    }

    private void DestroyAllRows()
    {
        // After RemoveAt(i) the index is decremented, so i is always 0 when an element is taken;
        // with three rows, index 0 is removed three times and the loop ends when the list is
        // empty.
        for (int i = 0; i < rows.Count; i ++)
        {
            if (rows.Count > 0 && i >= 0)
            {
                UIRecoverySystemItem item = rows[i];
                rows.RemoveAt(i);
                Destroy(item.gameObject);
                i--;
            }
        }
    }
    #endregion
}
