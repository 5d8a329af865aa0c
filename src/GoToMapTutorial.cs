/*
 * Points the player to the map button once they own at least one fighter. Init skips this tutorial
 * if the combat-gladiator or first-mission tutorial is done. Otherwise it starts at once when
 * fighters exist, or waits for the customization window to close and checks again; a scene exit
 * drops that wait. Stage 0 clears the selection, reports an achievement when the local user is
 * authenticated, and shows the dialog; stage 1 reveals the map button and points an arrow at it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GoToMapTutorial : CityTutorial
{
	#region Functions
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

        if (!consumed)
        {
            if (myManager.isTutorialDone<SelectCombatGladiatorTutorial>() || myManager.isTutorialDone<MissionOneTutorial>())
            {
                Skip();
            }
            else
            {
                if (GameFSM.gameData.fighters.Count > 0)
                {
                    StartTutorial();
                }
                else
                {
                    // Both handlers detach themselves; OnSceneExit also drops the window
                    // subscription so that it does not outlive the scene.
                    GameFSM.SceneExit += OnSceneExit;
                    CityHud.Instance.customizationWindow.OnClose += OnCloseCustomizationWindow;
                }
            }
        }
	}
	#endregion

	#region Virtual Functions
	protected override void UpdateStages()
	{
        if (!consumed)
        {
            switch (CurrentStage)
            {
                case 0:
                    {
                        CityManager.Instance.UnselectBuilding();

                        if (Social.localUser.authenticated == true)
                        {
                            // The completion callback is empty, so a failed report goes unnoticed.
                            Social.ReportProgress("YOUR_STRONGHOLD_ACHIEVEMENT_ID", 100.0d, (bool success) => { });
                        }

                        GameFSM.tutorialHelper.exception = null;

                        GFFWindow.CloseAll();

                        ShowDialog();
                    }
                    break;
                case 1:
                    {
                        CityHud.Instance.mapButton.gameObject.SetActive(true);

                        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.mapButton, this);

                        // The click handler only detaches itself and does not change the stage.
                        CityHud.Instance.mapButton.OnClickEvent += OnMapButtonClicked;
                    }
                    break;
            }
        }
    }
    #endregion
    #region Other Functions
    private void OnCloseCustomizationWindow()
    {
        CityHud.Instance.customizationWindow.OnClose -= OnCloseCustomizationWindow;

        // The window subscription fires once: if no fighter exists yet when the window closes,
        // this path will not start the tutorial.
        if (GameFSM.gameData.fighters.Count > 0)
        {
            StartTutorial();
        }
    }
    private void OnSceneExit()
    {
        GameFSM.SceneExit -= OnSceneExit;

        // CityHud may already be gone when the scene exits, so it is checked before detaching.
        if (CityHud.Instance != null)
        {
            CityHud.Instance.customizationWindow.OnClose -= OnCloseCustomizationWindow;
        }
    }
    private void OnMapButtonClicked(GameObject _source)
    {
        CityHud.Instance.mapButton.OnClickEvent -= OnMapButtonClicked;
    }
    #endregion
}
