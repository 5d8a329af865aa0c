/*
 * Points the player toward building the heroes residence once the headquarters reaches
 * cityLvlForTutorial. Init skips the tutorial if the residence already exists and starts it at
 * once if the HQ level is at or above the threshold. Otherwise it listens for building level-ups
 * until the scene exits. The stages show a dialog, point an arrow at the build button, then point
 * at the configured construction tab and end the module.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using DG.Tweening;

public class HeroesTutorialShowBuilding : CityTutorial
{
    #region Variables
    /// <summary>
    /// cityLvlForTutorial is the HQ level threshold; buildingConstructionTab indexes
    /// constructionWindow.buttons in stage 2.
    /// </summary>
    public  int  cityLvlForTutorial;
    public  int  buildingConstructionTab;
    #endregion

    #region Functions
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (!consumed)
        {

            bool needTutorial = false;
            int lastUserLevel = GameFSM.userSaveGame.user.GetLevel();

            int hqLevel = GameFSM.gameData.GetHqLevel();

            Building heroBuildingExists = CityManager.Instance.FindBuilding(UniqueBuildingTypes.HEROES_RESIDENCE);

            if (heroBuildingExists != null)
            {
                Skip();
            }
            else
            {
                // This is hqLevel >= cityLvlForTutorial: with a threshold of 5, HQ level 5 or 7
                // starts the tutorial, while level 4 waits for level-up events.
                if (hqLevel > cityLvlForTutorial || hqLevel == cityLvlForTutorial)
                {
                    needTutorial = true;
                    StartTutorial();
                }

                if (needTutorial == false)
                {
                    // These listeners are removed only on scene exit; HandleOnHqLevelUp does not
                    // detach itself.
                    GameFSM.SceneExit           += GameFSM_SceneExit;
                    CityManager.Instance.OnBuildingLevelUp += HandleOnHqLevelUp;
                }
            }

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
                    ShowDialog();
                }
                break;
            case 1:
                {
                    RaiseEvent(1);

                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildButton, this);
                }
                break;
            case 2:
                {
                    RaiseEvent(2);

                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.buttons[buildingConstructionTab], this);
                    // The arrow is shown and the module ends in the same stage, so no click on the
                    // tab is awaited.
                    EndTutorialModule();
                }
                break;
        }
    }
    #endregion

    #region Other Functions
    private void GameFSM_SceneExit()
    {
        GameFSM.SceneExit -= GameFSM_SceneExit;

        if (CityManager.Instance != null)
        {
            CityManager.Instance.OnBuildingLevelUp -= HandleOnHqLevelUp;
        }
    }
    private void HandleOnHqLevelUp(Building _building)
    {
        // The new level must equal the threshold exactly; a level above it does not start the
        // tutorial.
        if (_building.GetOriginalPrefabName() == "Headquarters"
            && _building.GetLevel() == cityLvlForTutorial)
        {
            StartTutorial();
        }
    }
    #endregion
}
