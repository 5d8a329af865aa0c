/*
 * Lets two arrow buttons step a dropdown's selection forward or back, wrapping at both ends, and
 * optionally shows the option count.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownChangerValueWithArrows : MonoBehaviour
{
	public Text totalCount;
	public RebornButton previosResult;
	public RebornButton nextResult;
	public Dropdown dropdown;
	private int index = 0;

	public void OnEnable()
	{
		previosResult.OnClickEvent -= PreviousColorOnClickHandler;
		previosResult.OnClickEvent += PreviousColorOnClickHandler;

		nextResult.OnClickEvent -= NextColorOnClickHandler;
		nextResult.OnClickEvent += NextColorOnClickHandler;

		dropdown.onValueChanged.AddListener(SetColor);
		// The index is synced from the dropdown on each enable, so the arrows start from the shown
		// value.
		index = dropdown.value;
		if (totalCount != null)
		{
			totalCount.text = dropdown.options.Count.ToString();
		}
	}

	/// <summary>
	/// Keeps the index in step when the user picks directly from the dropdown.
	/// </summary>
	public void SetColor(int i)
	{
		index = i;
		dropdown.RefreshShownValue();
	}

	public void OnDisable()
	{
		previosResult.OnClickEvent -= PreviousColorOnClickHandler;
		nextResult.OnClickEvent -= NextColorOnClickHandler;
		dropdown.onValueChanged.RemoveAllListeners();
	}

	private void NextColorOnClickHandler(GameObject _source)
	{
		// Wraps from the last option to the first, so with three options index 2 moves to 0.
		if (index == dropdown.options.Count-1)
		{
			index = 0;
		} else
		{
			index++;
		}
		dropdown.value = index;
		dropdown.RefreshShownValue();
	}

	private void PreviousColorOnClickHandler(GameObject _source)
	{
		// Wraps from the first option back to the last.
		if (index == 0)
		{
			index = dropdown.options.Count -1;
		} else
		{
			index--;
		}
		dropdown.value = index;
		dropdown.RefreshShownValue();
	}
}
