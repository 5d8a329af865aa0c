/*
 * Shows the clan leaderboard for the player's clan. Each time it is enabled with a current clan,
 * it requests one page from the online manager and, on success, stores the returned rank and lays
 * out one row per clan. Rows are cloned from the scene template and kept in rows for reuse. They
 * are then shown or hidden to match the latest result, so the row list only grows.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIClanLeaderboard : MonoBehaviour
{
    public const int PAGE_SIZE = 1;

    // SerializeFields
    [SerializeField]
    private GameObject rowTemplate;
    [SerializeField]
    private GameObject leaderboardEmpty;
    [SerializeField]
    private GameObject ellipsis;

    //Runtime
    private bool isSetup;
    /// <summary>
    /// Number of rows already built; starts at 1 because the template itself serves as the first
    /// row.
    /// </summary>
    private int rowCount = PAGE_SIZE;
    private List<GameObject> rows = new List<GameObject>();

    private void Awake()
    {
        if (!isSetup)
        {
            Setup();
        }
    }

    private void OnEnable()
    {
        // Whichever of Awake or OnEnable runs first does the setup; the flag keeps the template
        // from being added to rows twice.
        if (!isSetup)
        {
            Setup();
        }

        if (Clan.Current != null)
        {
            GFFOnlineManager.Instance.GetClanLeaderboard(Clan.Current.teamId, PAGE_SIZE, (List<Clan> clans, int ranking, bool success) =>
            {
                // A failed request changes nothing, leaving the previous rows on screen.
                if (success)
                {
                    Clan.Current.leaderboardRank = ranking;
                    SetupRows(clans);
                }

            });
        }
    }

    private void Setup()
    {
        isSetup = true;
        if (rows.Count == 0 && rowTemplate != null)
        {
            rows.Add(rowTemplate);
        }

        rowTemplate.SetActive(false);
    }

    /// <summary>
    /// Display the clans on the clan leaderboard.
    /// </summary>
    /// <param name="clans">The clans to display</param>
    private void SetupRows(List<Clan> clans)
    {
        int count = clans.Count;
        bool showEllipsis = false;
        bool hasClan = (Clan.Current != null);
        // Builds only the missing rows: with rowCount 1 and five clans, rows 1 to 4 are cloned; a
        // later call with three clans clones none and hides rows 3 and 4.
        for (int i = rowCount; i < count; i++)
        {
            GameObject row = Instantiate(rowTemplate, rowTemplate.transform.parent);
            if (clans[i].leaderboardRank <= 2)
            {
                // Clans ranked 2 or better keep their list position; lower ranks are placed one
                // sibling further along and turn the ellipsis on.
                row.transform.SetSiblingIndex(i);
            }
            else
            {
                showEllipsis = true;
                row.transform.SetSiblingIndex(i + 1);
            }

            rows.Add(row);
        }

        if (count > rowCount)
        {
            rowCount = count;
        }
        
        // Rows past the current count are hidden, not destroyed, so a later, larger result can
        // reuse them.
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].SetActive(i < count);
        }

        for (int i = 0; i < count; i++)
        {
            UIClanOverview clanOverview = rows[i].GetComponent<UIClanOverview>();
            clanOverview.RefreshContent(clans[i]);
            
            bool isHighlighted = false;

            if (hasClan && clans[i].teamId == Clan.Current.teamId)
            {
                isHighlighted = true;
            }
            
            clanOverview.SetHighlighted(isHighlighted);
        }

        leaderboardEmpty.SetActive(count == 0);
        ellipsis.SetActive(showEllipsis);
    }
}
