/*
 * Lists clans that match a search box, in pages of up to PAGE_SIZE rows, and reuses the row
 * objects it has already created. Text starting with '#' is looked up as a clan id with every '#'
 * removed. Any other text is a name-prefix search at the current skip offset. Results come back
 * through a callback into SetupRows, which grows the row pool, hides the extra rows, fills each
 * UIClanOverview and updates the paging buttons and the empty-list message. The first search runs
 * by itself on enable, once game initialization is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIJoinClan : MonoBehaviour
{
	private const int PAGE_SIZE = 10;
	/// <summary>
	/// Paging moves by 9 while a page holds 10, so consecutive pages overlap by one clan: skip 0
	/// shows entries 0–9, and the next page shows 9–18.
	/// </summary>
	private const int SKIP_STEP = 9;

	[SerializeField]
	private GameObject rowTemplate = null;

	[SerializeField]
	private InputField nameField = null;

	[SerializeField]
	private Button prevButton = null;

	[SerializeField]
	private Button nextButton = null;

	[SerializeField]
	private GameObject noClansMessage = null;


	private bool isSetup = false;
	private bool hasSearched = false;

	private int skipAmount = 0;
	private int currentPageSize = 0;

	/// <summary>
	/// Number of rows in the pool. It starts at 1 because the template itself serves as the first
	/// row.
	/// </summary>
	private int rowCount = 1;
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
		if (!hasSearched && GameFSM.Instance.IsInitializationDone)
		{
			OnSearchButton();
		}
	}

	public void OnSearchButton()
	{
		skipAmount = 0;
		Search();
	}

	private void Search()
	{
		hasSearched = true;
		string name = nameField.text;

		bool matchTheBeginning = true;
		bool isClanId = false;
		string clanIdOnly = null;

		if (!string.IsNullOrEmpty(name) && name.Length > 0 && name[0] == '#')
		{
			isClanId = true;
			clanIdOnly = name.Replace("#", string.Empty);
		}
		
		if (!isClanId)
		{
			GFFOnlineManager.Instance.FindClan(name, PAGE_SIZE, skipAmount, matchTheBeginning,
				delegate (List<Clan> clans, bool success)
				{
					if (success)
					{
						SetupRows(clans);
					}
				});
		}
		else
		{
			GFFOnlineManager.Instance.FindClanById(clanIdOnly,
				delegate (List<Clan> clans, bool success)
				{
					if (success)
					{
						SetupRows(clans);
					}
				});
		}
	}

	public void OnPrevButton()
	{
		if (skipAmount > 0)
		{
			// Steps back by SKIP_STEP and clamps at 0; skip 5, for example, goes to 0.
			skipAmount -= SKIP_STEP;

			if (skipAmount < 0)
			{
				skipAmount = 0;
			}
		}

		Search();
	}

	public void OnNextButton()
	{
		skipAmount += SKIP_STEP; // so we see the last entry of the previous page

		Search();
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

	private void SetupRows(List<Clan> clans)
	{
		int clanCount = clans.Count;

		// Instantiates only the rows beyond the current pool, placing each one at sibling index i
		// beside the template.
		for (int i = rowCount; i < clanCount; i++)
		{
			GameObject row = GameObject.Instantiate(rowTemplate, rowTemplate.transform.parent);
			row.transform.SetSiblingIndex(i);
			rows.Add(row);
		}

		if (clanCount > rowCount)
		{
			rowCount = clanCount;
		}

		for (int i = 0; i < rows.Count; i++)
		{
			rows[i].SetActive(i < clanCount);
		}

		for (int i = 0; i < clanCount; i++)
		{
			UIClanOverview overview = rows[i].GetComponent<UIClanOverview>();
			overview.RefreshContent(clans[i]);
		}

		currentPageSize = clanCount;

		prevButton.interactable = skipAmount > 0;
		// Next is enabled only when a full page came back.
		nextButton.interactable = currentPageSize >= PAGE_SIZE;
		noClansMessage.SetActive(currentPageSize == 0);
	}
}
