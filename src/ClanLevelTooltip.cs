/*
 * Clan level panel. Initialize activates it and shows the level, the experience within the current
 * level and the experience needed for the next level, all derived from the clan's total xp. Update
 * hides the panel when a new first or second touch begins outside tooltip-tagged objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClanLevelTooltip : MonoBehaviour {

	private const string TOOLTIPTAGNAME = "TooltipMenu";

	[SerializeField] private Text level;
	[SerializeField] private Text currentExp;
	[SerializeField] private Text nextLevelExp;

	public void Initialize(Clan _clan)
	{
		gameObject.SetActive(true);

		// CalculateLevel's result is shifted by one for display, so a result of 0 is shown as
		// level 1.
		level.text = (Clan.CalculateLevel(_clan.xp ) + 1).ToString();
		// The current and next values are both computed from the same total xp through Clan's
		// static helpers.
		currentExp.text = Clan.GetCurrentLevelExp(_clan.xp).ToString();
		nextLevelExp.text = Clan.GetNextLevelExp(_clan.xp).ToString();

	}

	public void Update(){

		if (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Began)) {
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

    private void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Outside means no raycast hit at the mouse position has a tag containing "TooltipMenu".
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
	for (int i = 0; i < results.Count; i++){
		if(results[i].gameObject.tag.Contains(TOOLTIPTAGNAME)){
			result = false;
		}
	}

	return result;
}
}
