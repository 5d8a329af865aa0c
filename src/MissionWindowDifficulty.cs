/*
 * One difficulty option in a mission window. Initialize asks the game progress whether its
 * difficulty is available, already played or disabled, then sets the button's interactivity and
 * dot icons to match. It also shows the match's total power at that difficulty. A click highlights
 * the option, raises OnDifficultyClicked with its difficulty and plays a short squash animation.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class MissionWindowDifficulty : MonoBehaviour
{
    public RebornButton rebornButton;
    public GameObject[] dots;
    public MatchDifficulties difficulty;
    public GameObject selectedBackground;
    public GameObject circleParent;
    public UnityEngine.UI.Text power;

    public event Action<MatchDifficulties> OnDifficultyClicked;

    void OnEnable()
    {
        rebornButton.OnClickEvent += HandleOnClickEvent;
    }

    void OnDisable()
    {
        rebornButton.OnClickEvent -= HandleOnClickEvent;
    }

    public void Initialize(CampaignMatch _match)
    {
        // The button and dots change only for the three states listed; any other state leaves them
        // as they were.
        switch (GameFSM.gameData.progress.IsDifficultyUnlocked(_match, difficulty))
        {
            case GameProgress.CampaignMissionState.AVAILABLE:
            Available();
            break;
            case GameProgress.CampaignMissionState.ALREADY_PLAYED:
            AlreadyPlayed();
            break;
            case GameProgress.CampaignMissionState.DISABLED:
            Disabled();
            break;
        }
        // Power is computed for this option's own difficulty, so each option can show a different
        // value.
        power.text = _match.GetTotalPower(difficulty).ToString();
    }

    public void Disabled()
    {
        rebornButton.interactable = false;
        ToggleDots(false);
    }

    public void Available()
    {
        rebornButton.interactable = true;
        ToggleDots(false);
    }

    public void AlreadyPlayed()
    {
        rebornButton.interactable = true;
        ToggleDots(true);
    }

    /// <summary>
    /// Each dot needs at least two children: child 0 is shown when not played and child 1 when
    /// already played, and exactly one of them is active.
    /// </summary>
    void ToggleDots(bool _toggle)
    {
        if (_toggle)
        {
            foreach(var dot in dots)
            {
                dot.transform.GetChild(0).gameObject.SetActive(false);
                dot.transform.GetChild(1).gameObject.SetActive(true);
            }
        } else {
            foreach (var dot in dots)
            {
                dot.transform.GetChild(0).gameObject.SetActive(true);
                dot.transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    private void HandleOnClickEvent(GameObject _source)
    {
        Select();

        // Select only lights this option; whatever listens to the event decides what happens to
        // the other options.
        if (OnDifficultyClicked != null)
        {
            OnDifficultyClicked(difficulty);
        }

		// Scales to 0.8 over 0.1 s and yoyos back, so two loops end at the starting scale; the
		// guard stops repeated clicks from stacking tweens.
		if (!DOTween.IsTweening(circleParent.transform))
			circleParent.transform.DOScale(Vector3.one * 0.8f, 0.1f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
    }

    public void Select()
    {
        selectedBackground.gameObject.SetActive(true);
    }

    public void Unselect()
    {
        selectedBackground.gameObject.SetActive(false);
    }
}
