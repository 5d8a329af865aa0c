/*
 * Fame breakdown panel for a clan. Initialize activates the panel and fills in total, clan-war and
 * base fame. Update then closes the panel when a new touch begins anywhere outside objects tagged
 * as tooltip menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClanFameTooltip : MonoBehaviour
{
	private const string TOOLTIPTAGNAME = "TooltipMenu";

    [SerializeField] private Text totalFame;
    [SerializeField] private Text clanWarFame;
    [SerializeField] private Text BaseFame;

    public void Initialize(Clan _clan)
    {
		gameObject.SetActive(true);

		totalFame.text = _clan.totalFame.ToString();
		// Base fame is not stored on the clan and is derived here. For example, 1200 total minus
		// 300 war fame gives 900.
		BaseFame.text = (_clan.totalFame - _clan.clanWarFame).ToString();
		clanWarFame.text = _clan.clanWarFame.ToString();
	}

	public void Update()
	{
		if (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Began))
		{
            if (IsClickOutOfTooltip())
            {
                Hide();
            }
        }

		// The second touch is also checked, so a second finger landing outside closes the panel
		// even while the first finger is held down.
		if (Input.touchCount > 1 && (Input.GetTouch(1).phase == TouchPhase.Began))
		{
            if (IsClickOutOfTooltip())
            {
                Hide();
            }
        }
	}

    private void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Raycasts at Input.mousePosition. The result is true unless any hit object's tag contains
    /// "TooltipMenu" as a substring, and no hits at all counts as outside.
    /// </summary>
    private bool IsClickOutOfTooltip()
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
			if(results[i].gameObject.tag.Contains(TOOLTIPTAGNAME))
            {
				result = false;
			}
        }

		return result;
    }
}
