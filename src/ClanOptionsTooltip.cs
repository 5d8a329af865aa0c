/*
 * Small menu shown over a clan with one button, which opens that clan in the clan window as a
 * visitor. Initialize stores the clan, activates the menu and places it. OnEnable and OnDisable
 * pair the button subscription with visibility. Update hides the menu when a new touch begins
 * outside tooltip-tagged objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClanOptionsTooltip : MonoBehaviour
{
	private const string TOOLTIPTAGNAME = "TooltipMenu";

	public RebornButton viewClan;
	/// <summary>
	/// World-space distance the menu is placed below the position passed to Initialize.
	/// </summary>
	public float offset;

	private Clan userClan;

	private void OnEnable()
	{
		viewClan.OnClickEvent += ViewClan_OnClickEvent;
	}

	private void OnDisable()
	{
		viewClan.OnClickEvent -= ViewClan_OnClickEvent;
	}

	private void Update()
	{
		if (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Began))
		{
			if (IsClickOutOfTooltip())
			{
				Hide();
			}
		}

		if (Input.touchCount > 1 && (Input.GetTouch(1).phase == TouchPhase.Began))
		{
			if (IsClickOutOfTooltip())
			{
				Hide();
			}
		}
	}

	public void Initialize(Clan _userClan, Vector3 _position)
	{
		userClan = _userClan;
		gameObject.SetActive(true);
		// Uses world position. For example, with offset 50 the menu sits 50 units below _position
		// on the y axis.
		transform.position = _position - (Vector3.up * offset);

	}

	void ViewClan_OnClickEvent(GameObject _source)
	{
		// The window is opened first, then loaded with the stored clan in visitor state. After
		// that the menu hides itself, which also unsubscribes the button.
		CityHud.Instance.clanWindow.Open();
		CityHud.Instance.clanWindow.MyClanStateAsVisitor(userClan);
		Hide();
	}

	void Hide()
	{
		gameObject.SetActive(false);
	}

	bool IsClickOutOfTooltip()
	{
		PointerEventData pointerData = new PointerEventData(EventSystem.current)
		{
			position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
		};

		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerData, results);

		bool result = true;
		for (int i = 0; i < results.Count; i++)
		{
			if (results[i].gameObject.tag.Contains(TOOLTIPTAGNAME))
			{
				result = false;
			}
		}

		return result;
	}

	Clan GetClanOfUser(string userId) 
	{
		return null;
	}
}
