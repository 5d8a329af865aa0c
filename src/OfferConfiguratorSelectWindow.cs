/*
 * Shows a pick list built from a Dropdown's options, with one row per option except the first, and
 * writes the chosen row back into that dropdown. Open builds the rows and preselects the
 * dropdown's current choice. Clicking a row runs OnRowSelected, which moves the single highlight.
 * Both buttons end in Close, which unsubscribes and destroys every row so the next Open starts
 * from an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OfferConfiguratorSelectWindow : MonoBehaviour 
{
	public RebornButton closeButton;
	public RebornButton selectButton;
	public OffersConfiguratorSelectTemplate template;
	public OffersConfiguratorSelectTemplate selectedRow;


	/// <summary>
	/// Set by Open and read by OnSelectButton, so Select only works after Open.
	/// </summary>
	private Dropdown dropdown;


	/// <summary>
	/// Holds one row per option from index 1 up, so a row's list position is its option index minus
	/// one.
	/// </summary>
	private List<OffersConfiguratorSelectTemplate> createdRows = new List<OffersConfiguratorSelectTemplate>();

	/// <summary>
	/// Handlers are attached here and removed in OnDisable, so a window that is shown and hidden
	/// repeatedly never holds a duplicate subscription.
	/// </summary>
	public void OnEnable()
	{
		closeButton.OnClickEvent  += OnCloseButton;
		selectButton.OnClickEvent  += OnSelectButton;
	}

	public void OnDisable()
	{
		closeButton.OnClickEvent  -= OnCloseButton;
		selectButton.OnClickEvent  -= OnSelectButton;
	}

	public void Open(Dropdown _dropdown)
	{
		gameObject.SetActive(true);
		dropdown = _dropdown;

		int value = dropdown.value;
		List<Dropdown.OptionData> options = _dropdown.options;
		for(int i = 0; i < options.Count; i++)
		{
			InstantiateRow(options[i], i);
		}

		// Option 0 has no row, so a value of 0 selects nothing, and any other value maps to the
		// row one place lower: a dropdown value of 3 picks createdRows[2].
		if(value > 0)
		{
			selectedRow = createdRows[value - 1];
			selectedRow.SelectRow();
		}
	}

	public void Close()
	{
		for(int i = 0; i < createdRows.Count; i++)
		{
			createdRows[i].OnRowSelected -= OnRowSelected;
			Destroy(createdRows[i].gameObject);
		}
		createdRows.Clear();
		selectedRow = null;
		gameObject.SetActive(false);
	}

	private void InstantiateRow(Dropdown.OptionData _info, int _index)
	{
		// The first option never gets a row.
		if(_index == 0)
			return;
		// The template is switched on only while it is cloned so the copy starts active, then
		// hidden again so it never shows as a row itself.
		template.gameObject.SetActive(true);
		OffersConfiguratorSelectTemplate entry = Instantiate(template);
		entry.transform.parent = template.transform.parent;
		entry.transform.localPosition = Vector3.zero;
		entry.transform.localScale = Vector3.one;
		entry.Initialize(_info, _index);
		entry.OnRowSelected  += OnRowSelected;
		createdRows.Add(entry);
		template.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears every highlight before setting one, so at most one row is highlighted and held in
	/// selectedRow.
	/// </summary>
	private void OnRowSelected(int _index)
	{
		for(int i = 0; i < createdRows.Count; i++)
		{
			createdRows[i].DeselectRow();
		}
		createdRows[_index].SelectRow();
		selectedRow = createdRows[_index];
	}

	private void OnSelectButton(GameObject _source)
	{
		// With no row chosen the dropdown keeps its old value, and the window still closes.
		if(selectedRow != null)
			dropdown.value = selectedRow.index;
		Close();
	}

	private void OnCloseButton(GameObject _source)
	{
		Close();
	}


	
}
