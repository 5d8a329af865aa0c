/*
 * A selectable difficulty entry in the online match menu. A click lights this entry's background
 * and raises OnDifficultyClicked with its difficulty. Initialize sets the highlight from the
 * current choice, and Toggle turns the button's interactivity on or off.
 */
using UnityEngine;
using System;

public class OnlineDifficulty : MonoBehaviour {

    public RebornButton rebornButton;
    public MatchDifficulties difficulty;
    public GameObject selectedBackground;
    public GameObject circleParent;

    public event System.Action<MatchDifficulties> OnDifficultyClicked;
    private void OnEnable()
    {
        // Subscribing only while enabled means a disabled entry ignores clicks and never raises
        // its event.
        rebornButton.OnClickEvent += HandleOnClickEvent;
    }
    private void OnDisable()
    {
        rebornButton.OnClickEvent -= HandleOnClickEvent;
    }

    /// <summary>
    /// Lights the background when the given difficulty matches this one, and clears it when
    /// they differ.
    /// </summary>
    public void Initialize(MatchDifficulties _difficulty)
    {
        if (difficulty == _difficulty)
        {
            Select();
        }
        else
        {
            Unselect();
        }
    }

    private void HandleOnClickEvent(GameObject _source)
    {
        // Lights only this entry; nothing here clears the highlight of other entries.
        Select();
        if (OnDifficultyClicked!=null)
        {
            OnDifficultyClicked(difficulty);
        }
    }

    public void Select()
    {
        selectedBackground.gameObject.SetActive(true);
    }

    public void Unselect()
    {
        selectedBackground.gameObject.SetActive(false);
    }
    public void Toggle(bool _toggle)
    {
        rebornButton.interactable = _toggle;
    }
}
