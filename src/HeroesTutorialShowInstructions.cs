/*
 * Opens the heroes info window after the heroes residence is built. For a tutorial not yet
 * consumed, Init listens for building level-ups. The first level-up whose original prefab name is
 * HeroResidence detaches the listener and starts the tutorial. Stage 0 closes all windows and
 * resumes straight to stage 1, which opens the heroes tutorial window; closing that window ends
 * the module, and a scene exit drops whatever listeners remain.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using DG.Tweening;

public class HeroesTutorialShowInstructions : CityTutorial
{
    #region Variables

    #endregion

    #region Functions
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (!consumed)
        {
            GameFSM.SceneExit += GameFSM_SceneExit;
            CityManager.Instance.OnBuildingLevelUp += HandleOnHerosResidenceBuild;
        }
    }
    #endregion

    #region Virtual Functions
    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                {
                    RaiseEvent(0);

                    GFFWindow.CloseAll();
                    // No dialog is shown here; Resume is called directly, so stage 0 waits for no
                    // player input.
                    Resume();
                }
                break;
            case 1:
                {
                    RaiseEvent(1);

                    CityHud.Instance.heroesTutorialWindow.Open();
                    CityHud.Instance.heroesTutorialWindow.OnClose += OnCloseHeroesInfoWindow;
                }
                break;
        }
    }
    #endregion

    #region Other Functions
    private void OnCloseHeroesInfoWindow()
    {
        CityHud.Instance.heroesTutorialWindow.OnClose -= OnCloseHeroesInfoWindow;

        EndTutorialModule();
    }
    private void GameFSM_SceneExit()
    {
        GameFSM.SceneExit -= GameFSM_SceneExit;

        // CityManager and CityHud may already be gone at scene exit, so each is checked before
        // detaching.
        if (CityManager.Instance != null)
        {
            CityManager.Instance.OnBuildingLevelUp -= HandleOnHerosResidenceBuild;
        }

        if (CityHud.Instance != null)
        {
            CityHud.Instance.heroesTutorialWindow.OnClose -= OnCloseHeroesInfoWindow;
        }
    }

    private void HandleOnHerosResidenceBuild(Building _building)
    {
        if (_building.GetOriginalPrefabName() == "HeroResidence")
        {
            CityManager.Instance.OnBuildingLevelUp -= HandleOnHerosResidenceBuild;

            StartTutorial();
        }
    }
    #endregion
}
