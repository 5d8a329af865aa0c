/*
 * Steps the target Dropdown one option back or forward when one of the two arrow buttons is
 * clicked, then refreshes its caption. The arrow handlers are wired once in Start and are never
 * removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWindowFlagChangeDropdownValue : MonoBehaviour
{

	public RebornButton previousArrow;
	public RebornButton nextArrow;

	public Dropdown dropdownToChange;

	// Use this for initialization
	void Start ()
    {
		previousArrow.OnClickEvent += PreviousArrow_OnClickEvent;
		nextArrow.OnClickEvent += NextArrow_OnClickEvent;
	}

    private void NextArrow_OnClickEvent(GameObject _source)
    {
		// The new value is the current index plus one. The Dropdown setter decides what happens
		// past the last option.
		dropdownToChange.value = dropdownToChange.value + 1;
		dropdownToChange.RefreshShownValue();
	}

    private void PreviousArrow_OnClickEvent(GameObject _source)
    {
		// The previous arrow mirrors the next arrow: it sets the current index minus one and
		// refreshes the caption.
		dropdownToChange.value = dropdownToChange.value - 1;
		dropdownToChange.RefreshShownValue();
    }

    // Update is called once per frame
    void Update () {
		
	}
}
