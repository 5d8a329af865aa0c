/*
 * Guides the player through tinting a fighter at the customization building, with the
 * customization window in free mode until it is set back to shop mode. Init starts it at once,
 * skipping the first dialog, when the statue tutorial is done; otherwise it waits for the fighter
 * window to close. Each stage shows a dialog or arrows a control and subscribes to a window event.
 * That event's handler unsubscribes itself and moves the stage on. The last stage passes
 * TintBottleTutorial to EndTutorialModule.
 */
using UnityEngine;
using System.Collections;

public class CustomizationTutorial : CityTutorial 
{
    #region Cached variables

    Building customizationBuilding;
    bool goDirectlyToStageTwo;

    #endregion

    #region Initialization & Finalization

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        // Removed first so repeated Init calls cannot attach these handlers twice.
        GameFSM.SceneExit -= OnSceneExit;
        CityHud.Instance.FighterWindow.OnClose -= OnCloseFighterWindow;

		// Stages 2 and 3 need this; FindObjectOfType gives null when no active
		// CustomizationBuilding exists.
		customizationBuilding = FindObjectOfType<CustomizationBuilding>();

        if (!consumed)
        {
            // Change customization window from Shop mode to FreeMode
            CityHud.Instance.customizationWindow.Mode = CustomizationWindow.UIMode.FreeMode;

            if (!myManager.isTutorialDone<StatueTutorial>())
            {
                CityHud.Instance.FighterWindow.OnClose += OnCloseFighterWindow;
            }
            else
            {
                goDirectlyToStageTwo = true;
		        StartTutorial(false);
            }

            GameFSM.SceneExit += OnSceneExit;
        }
    }
    #endregion

    #region Functions

    protected override void UpdateStages()
    {
        if (!consumed)
        {
            switch (CurrentStage)
            {
                case 0:
                    // The flag jumps past the first dialog to stage 2 and is cleared, so a later
                    // pass through stage 0 resumes instead.
                    if (goDirectlyToStageTwo)
                    {
                        GoToStage(2);
                        goDirectlyToStageTwo = false;
                    }
                    else
                    {
                        Resume();
                    }

                    break;

                case 1:
                    ShowDialog(0);
                    break;

                case 2:
					float Durr = 1.0f;
                    CameraBehaviour.Instance.GoTo(customizationBuilding.gameObject.transform.position, 0.2f, true,Durr);
                    ShowDialog(1);
                    break;

                case 3:
                    GameFSM.tutorialHelper.ShowArrow3D(customizationBuilding.gameObject, this, 2);     
                    customizationBuilding.onSelectBuilding += OnSelectedBuildingHandler;
                    break;

                case 4:
                    // The upgrade button stays disabled until stage 6, leaving the special button
                    // as the way on.
                    CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = false;
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this);
                    CityHud.Instance.customizationWindow.ToggleResetAndRestartButtons(false);
                    CityHud.Instance.customizationSelectWindow.OnOpen += OnOpenCustomizationWindow;
                    break;

                // Stages 5 and 7 have no case; OnOpenCustomizationWindow jumps here and
                // OnOpenMainCustomizationWindow jumps to stage 8.
                case 6:
                    CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = true;
                    ShowDialog(2);
                    break;

                case 8:
                    ShowDialog(3);
                    break;

                case 9:
                    CityHud.Instance.customizationWindow.OnTutorialStageFinished += OnTintSelected;
                    // OnTintSelected resumes when the window raises OnTutorialStageFinished after
                    // this call.
                    CityHud.Instance.customizationWindow.TutorialSelectSlotAndWaitForColorPress();
                    break;
                case 10:
                    ShowDialog(4);
                    break;
                case 11:
                    CityHud.Instance.customizationWindow.OnClose += OnCloseCustomizationWindow;
                    break;

                case 12:
                    ShowDialog(5);
                    break;
                case 13:
                    GFFWindow.CloseAll();
                    CityHud.Instance.customizationWindow.ToggleResetAndRestartButtons(true);
                    CityHud.Instance.customizationWindow.Mode = CustomizationWindow.UIMode.ShopMode;
                    EndTutorialModule(false, true, typeof(TintBottleTutorial));
                    break;
            }
        }
    }

    private void OnCloseFighterWindow()
    {
        // Starts only if the gladiator presentation window isn't open; the handler stays
        // subscribed, so a later close can still start it.
        if (!CityHud.Instance.gladiatorPresentationWindow.IsOpened)
        {
            StartTutorial(false);
        }
    }

    private void OnCloseCustomizationWindow()
    {
        // Shop mode is restored as soon as the main window closes; stage 13 sets it again.
        CityHud.Instance.customizationWindow.Mode = CustomizationWindow.UIMode.ShopMode;
        CityHud.Instance.customizationWindow.OnClose -= OnCloseCustomizationWindow;
        // Resume is deferred to the end of the frame instead of running inside the close event.
        GameFSM.Instance.StartCoroutine(DelayedResume());
    }

    private void OnTintSelected()
    {
        CityHud.Instance.customizationWindow.OnTutorialStageFinished -= OnTintSelected;
        Resume();
    }

    void OnSceneExit()
    {
        GameFSM.SceneExit -= OnSceneExit;
    }

    IEnumerator DelayedResume()
    {
        yield return new WaitForEndOfFrame();
        Resume();
    }

    /// <summary>
    /// Wait for the selection of the customization building
    /// </summary>
    /// <param name="_source"></param>
    /// <param name="_isSeleceted"></param>
    public void OnSelectedBuildingHandler(Building _source, bool _isSeleceted)
    {
        // The selected flag is ignored, so any selection event resumes; removing the handler first
        // makes it fire once.
        customizationBuilding.onSelectBuilding -= OnSelectedBuildingHandler;
		GameFSM.tutorialHelper.EndArrowAndResume(this);
    }  
    
    /// <summary>
    /// Wait for the customization window to open
    /// </summary>
    public void OnOpenCustomizationWindow()
    {
        CityHud.Instance.customizationSelectWindow.OnOpen -= OnOpenCustomizationWindow;
        // The select window's close button and background stay locked until
        // OnOpenMainCustomizationWindow restores them, so the only way on is into the main window.
        CityHud.Instance.customizationSelectWindow.closeButton.interactable = false;
        CityHud.Instance.customizationSelectWindow.DeActivateBackground();
        CityHud.Instance.customizationWindow.OnOpen += OnOpenMainCustomizationWindow;
        GoToStage(6);
    }

    /// <summary>
    /// Wait for the 'real' customization window to open
    /// </summary>
    public void OnOpenMainCustomizationWindow()
    {
        CityHud.Instance.customizationSelectWindow.closeButton.interactable = true;
        CityHud.Instance.customizationSelectWindow.ActivateBackground();
        CityHud.Instance.customizationWindow.OnOpen -= OnOpenMainCustomizationWindow;
        GoToStage(8);
    }

    #endregion
}
