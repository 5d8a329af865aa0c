/*
 * Guides a player who may hire a fighter, owns at least one of the given statue and has fewer than
 * three gladiators into the gladiator residence's hiring window, with that statue already shown.
 * Init checks these conditions and starts the stage machine. UpdateStages then sets up an arrow,
 * camera move or handler for each stage, and each handler unsubscribes itself before resuming,
 * which moves on to the next stage. m_building is found once in Init and used by both the stage
 * setup and the selection handler. The hiring window's scroll is locked when the window opens and
 * unlocked only in the last stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class SilverStatueTutorial : CityTutorial
{
    enum Phases
    {
        DIALOG = 0,
        TAP_BUILDING = 1,
        ACTIVATE_BUTTONS = 2,
        CHOOSE_STATUE = 3,
        CLOSE_WINDOW = 4,
        UNLOCK_PLAYER = 5
    }

    [SerializeField] private StatueSO m_statueSO;
    private Building m_building;
    [SerializeField] private int m_statueIndex = 2;
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (consumed)
        {
            return;
        }
        // A null or empty reason from CanHireFighter means hiring is allowed; any returned text
        // keeps the tutorial from starting.
        bool canHire = string.IsNullOrEmpty(CityManager.Instance.CanHireFighter());
        int gladiatorCount = CityManager.Instance.GetAllGladiators().Count;
        if (canHire && GameFSM.gameData.GetOwnedStatues(m_statueSO) > 0u && gladiatorCount < 3)
        {
            m_building = CityManager.Instance.FindBuilding("GladiatorResidence");
            
            // Without a residence the tutorial stays unstarted, since the TAP_BUILDING stage
            // dereferences m_building.
            if (m_building != null)
            {
                StartTutorial();
            }
        }
    }
    protected override void UpdateStages()
    {
        if (consumed) return;
		
        switch (CurrentStage)
        {
            case (int)Phases.DIALOG:
                ShowDialog(-1);
                break;
            case (int)Phases.TAP_BUILDING:
                float duration = 1f;
                CameraBehaviour.Instance.GoTo(m_building.gameObject.transform.position, 0.2f, true, duration);
                GameFSM.tutorialHelper.ShowArrow3D(m_building.gameObject);
                m_building.onSelectBuilding += OnBuildingSelected;
                // Clearing the current selection makes the player tap the residence again, so
                // onSelectBuilding fires with isSelected true.
                CityManager.Instance.UnselectBuilding();
                CityHud.Instance.buildingSelectedButtons.Close();
                break;
            case (int)Phases.ACTIVATE_BUTTONS:
                CityHud.Instance.gladiatorHiringWindow.OnInitialize += OnWindowOpened;
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton, this, 40f);
                break;
            case (int)Phases.CHOOSE_STATUE:
                // Nothing is set up here; this stage moves on only when Resume is called from
                // elsewhere.
                break;
            case (int)Phases.CLOSE_WINDOW:
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.gladiatorHiringWindow.openButton, this, 40f);
                break;
            case (int)Phases.UNLOCK_PLAYER:
                CityHud.Instance.gladiatorHiringWindow.scroll.enabled = true;
				
                EndTutorialModule();
                break;
        }
    }

    public override void Resume()
    {
        if (consumed) return;
		
        base.Resume();
    }

    void OnBuildingSelected(Building building, bool isSelected)
    {
        // Deselection events are ignored, so the handler stays subscribed until a real selection
        // arrives.
        if (isSelected)
        {
            m_building.onSelectBuilding -= OnBuildingSelected;
            GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler());
        }
    }

    System.Collections.IEnumerator DelayedSelectedBuildingHandler()
    {
        yield return new WaitForEndOfFrame();
        // If a level-up window is open and not already closing, advancing waits for its OnClose,
        // so the arrow does not move on while that window covers the screen.
        if (CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing)
        {
            CityHud.Instance.levelUpWindow.OnClose += DelayedSelectedBuildingHandler_HandleLevelUpOnClosed;
        }
        else
        {
            GameFSM.tutorialHelper.EndArrowAndResume(this);
        }
    }

    void DelayedSelectedBuildingHandler_HandleLevelUpOnClosed()
    {
        CityHud.Instance.levelUpWindow.OnClose -= DelayedSelectedBuildingHandler_HandleLevelUpOnClosed;
        GameFSM.tutorialHelper.EndArrowAndResume(this);
    }


    void OnWindowOpened()
    {
        CityHud.Instance.gladiatorHiringWindow.OnInitialize -= OnWindowOpened;

        // This runs once per subscription because it removes itself first; reopening the window
        // later does not snap again.
        UIScrollRectSnap snapCenter = CityHud.Instance.gladiatorHiringWindow.scroll.GetComponentInChildren<UIScrollRectSnap>();

        if (snapCenter != null)
        {
            snapCenter.SnapToIndex(m_statueIndex);
        }

        // Scrolling stays off until UNLOCK_PLAYER, so the player stays on the entry at
        // m_statueIndex (2 by default). The index is also passed to OnScrollChangeIndex so the
        // window's content matches the snapped position.
        CityHud.Instance.gladiatorHiringWindow.scroll.enabled = false;
        CityHud.Instance.gladiatorHiringWindow.OnScrollChangeIndex(m_statueIndex);

        Resume();
    }
}
