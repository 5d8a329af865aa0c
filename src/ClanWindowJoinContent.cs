/*
 * Shows the clan search list, one page at a time. SearchClan either looks up a single clan by id,
 * when the text starts with '#', or asks the online manager for a page of clans. On success it
 * rebuilds the rows from the row template. Paging is driven by skipAmount together with the last
 * search string and the filtered flag. The Next and Previous buttons change skipAmount and repeat
 * the last search. Initialize must run first, since it sets mainWindow, which every row gets, and
 * shows the unfiltered list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanWindowJoinContent : ClanWindowBaseContent
{

    /// <summary>
    /// The number of clans requested per page. A reply with fewer than this hides the Next button.
    /// </summary>
    const int PAGE_SIZE = 10;
    const string CLAN_SEARCH_RESULTS = "_CLAN_SEARCH_RESULTS";
    const string CLAN_SEARCH_RESULTS_NO_FILTER = "_CLAN_SEARCH_RESULTS_NO_FILTER";

    [SerializeField] public ClanWindowJoinClanTemplate rowTemplate;
    [SerializeField] InputField searchField;
    public RebornButton searchButton;


    public Text searchResultText;

    [SerializeField] RebornButton prevButton;
    [SerializeField] RebornButton nextButton;

    [SerializeField] GameObject noClansMessage;

    List<GameObject> rows = new List<GameObject>();

    /// <summary>
    /// prevSearch and skipAmount together track where paging is. A new search string resets
    /// skipAmount to 0.
    /// </summary>
    string prevSearch = string.Empty;
    int skipAmount = 0;
    int currentPageSize = 0;

    /// <summary>
    /// When true, the Next and Previous buttons repeat the search with prevSearch; when false, with
    /// no filter.
    /// </summary>
    bool isFilteredList;

    public override void Initialize(ClanWindow _mainWindow)
    {
        mainWindow = _mainWindow;
        // The template stays inactive and is only switched on briefly while it is cloned.
        rowTemplate.gameObject.SetActive(false);

        SearchClan();

    }

    public void OnEnable()
    {
        searchButton.OnClickEvent += OnClickSearchButton;
        nextButton.OnClickEvent += OnClickNextButton;
        prevButton.OnClickEvent += OnClickPreviousButton;
    }

    public void OnDisable()
    {
        searchButton.OnClickEvent -= OnClickSearchButton;
        nextButton.OnClickEvent -= OnClickNextButton;
        prevButton.OnClickEvent -= OnClickPreviousButton;
    }

    public void SearchClan(string _searchField = null)
    {
        string searchField = _searchField;
        bool order = true;

		bool isClanId = false;
		string s_clanId = null;

        // A plain SearchClan() passes null. After the first call, prevSearch is null too, so
        // paging without a filter keeps its skipAmount.
        if (searchField != prevSearch)
        {
            prevSearch = searchField;
            skipAmount = 0;
        }

        isFilteredList = !string.IsNullOrEmpty(_searchField);

        if (!string.IsNullOrEmpty(searchField) && searchField.Length > 0)
        {
            searchResultText.text = RebornLocalization.Get(CLAN_SEARCH_RESULTS, new string[] { searchField });
            searchResultText.ArabicFix();

			// An id search strips every '#' from the text, so "#123" looks up "123". It ignores
			// paging.
			if ( searchField[0] == '#' )
			{
				isClanId = true;
				s_clanId = searchField.Replace("#", string.Empty);
			}
			
        }
        else
        {
            searchResultText.text = RebornLocalization.Get(CLAN_SEARCH_RESULTS_NO_FILTER);
            searchResultText.ArabicFix();
        }

		if ( isClanId )
		{
			GFFOnlineManager.Instance.FindClanById ( s_clanId, (List<Clan> clansList,bool success) =>
			{
				// Unity reports a destroyed object as equal to null. The reply is dropped if this
				// panel is gone by the time it arrives. A failed reply also leaves the current
				// rows in place.
				if (this == null)
				{
					return;
				}

				if (success)
				{
					InstantiateClansRows(clansList);
				}
					
			});
		}
		else
		{
			GFFOnlineManager.Instance.FindClan(searchField, PAGE_SIZE, skipAmount, order, (List<Clan> clansList, bool success) =>
			{
				if (this == null)
				{
					return;
				}

				if (success)
				{
					InstantiateClansRows(clansList);
				}
			});
		}
    }

    private void InstantiateClansRows(List<Clan> clans)
    {
        // Rows from the previous result are destroyed before the new ones are built.
        for (int i = 0; i < this.rows.Count; i++)
        {
            GameObject.Destroy(this.rows[i]);
        }

        for (int i = 0; i < clans.Count; i++)
        {
            bool isPar = false;
            rowTemplate.gameObject.SetActive(true);

            // isPar is true for even indexes: 0, 2 and 4 give true, 1 and 3 give false.
            if (i / 2f == (int)(i / 2f))
            {
                isPar = true;
            }

            var row = Instantiate(rowTemplate, rowTemplate.transform.parent);
            // Each clone is placed at sibling index i. Afterwards the results caption is moved
            // back to the top.
            row.transform.SetSiblingIndex(i);

            row.Initialize(clans[i], mainWindow, isPar);

            rowTemplate.gameObject.SetActive(false);
            rows.Add(row.gameObject);
        }

        searchResultText.transform.SetAsFirstSibling();
        currentPageSize = clans.Count;

        prevButton.gameObject.SetActive(skipAmount > 0);
        // Next shows only for a full page. A reply of 10 clans shows it; a reply of 7 hides it.
        // Previous shows whenever skipAmount is above 0.
        nextButton.gameObject.SetActive(currentPageSize >= PAGE_SIZE);

        noClansMessage.SetActive(currentPageSize == 0);
    }

    /// <summary>
    /// skipAmount goes up by one, and the stored search is repeated.
    /// </summary>
    private void OnClickNextButton(GameObject _source)
    {
        skipAmount++;

        if (isFilteredList)
        {
            SearchClan(prevSearch);
        }
        else
        {
            SearchClan();
        }
    }

    private void OnClickSearchButton(GameObject _source)
    {
        SearchClan(searchField.text);
    }

    /// <summary>
    /// skipAmount never drops below 0, so on the first page this simply reloads that page.
    /// </summary>
    private void OnClickPreviousButton(GameObject _source)
    {
        if (skipAmount > 0)
        {
            skipAmount--;
            if (skipAmount < 0)
            {
                skipAmount = 0;
            }
        }

        if (isFilteredList)
        {
            SearchClan(prevSearch);
        }
        else
        {
            SearchClan();
        }
    }
}
