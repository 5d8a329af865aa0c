/*
 * Runs the first-training tutorial once the campaign match named in missionCompletedCondition has
 * a result. Init scans non-hero city fighters; one with training above zero stops the scan.
 * Otherwise the first full-health warrior is cached, and the tutorial starts if that warrior
 * cannot level up and the sword-and-shield training building allows at least its meta level. The
 * stages lead from a dialog to selecting the building, opening the training window and training
 * the cached fighter, with its gold cost added. They then report an achievement, offer Facebook
 * login and end. Deselecting the building while stage 1 or 2 waits resets to stage 1.
 */
using UnityEngine;


public class TrainingTutorial : CityTutorial
{
    /// <summary>
    /// Identifies the match by campaignId, pathId and name when looking up its campaign result.
    /// </summary>
    public CampaignMatch missionCompletedCondition;

    CityFighter cachedFighter;
    TrainingBuilding cachedTraining;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, global::Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed)
        {
            GameProgress.CampaignResultData campaign = GameFSM.gameData.progress.GetCampaignResult(missionCompletedCondition.campaignId, missionCompletedCondition.pathId, missionCompletedCondition.GetName());
            if (campaign != null)
            {
                bool fighterAlwaysTrained = false;
                foreach (var _c in CityManager.Instance.GetAllFighters())
                {
                    if (_c.Data.type != FighterTypes.HERO)
                    {
                        if (_c.Data.training > 0)
                        {
                            fighterAlwaysTrained = true;
                            break;
                        }
                        else
                        {
                            // Only fighters whose normalizedHealth is exactly 1 go on; a fighter
                            // at 0.8 is skipped.
                            if (_c.Data.normalizedHealth != 1f)
                                continue;

                            // The first full-health warrior is cached and later warriors do not
                            // replace it.
                            if (cachedFighter == null && _c.Data.type == FighterTypes.WARRIOR)
                                cachedFighter = _c;

                            if (fighterAlwaysTrained == false && cachedFighter != null && !cachedFighter.Data.CanLevelUp())
                            {
                                cachedTraining = (TrainingBuilding)CityManager.Instance.FindBuilding(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);
                                // Example: a building max level of 3 starts the tutorial for a
                                // warrior at meta level 2 or 3, but not at 4.
                                if (cachedTraining != null && cachedTraining.GetMaxGladiatorLevel() >= cachedFighter.Data.GetMetaLevel(true))
                                {
                                    StartTutorial();
                                    break;
                                }
                            }
                            else
                            if (fighterAlwaysTrained)
                            {
                                Skip();
                            }
                        }
                    }
                }
            }
        }
    }

    public override void StartTutorial(bool _skipQueue = false)
    {
        base.StartTutorial(_skipQueue);

        // The SceneExit handler removes the Facebook window subscription that stage 6 may add.
        GameFSM.SceneExit += GameFSM_SceneExit;
    }

    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                GFFWindow.CloseAll();
                ShowDialog(-1);
                break;
            case 1:
                RaiseEvent(1);
                CameraBehaviour.Instance.GoTo(cachedTraining.transform.position, 0.5f, true, 0.5f);
                GameFSM.tutorialHelper.ShowArrow3D(cachedTraining.gameObject, this);
                cachedTraining.onSelectBuilding += SelectedBuildingHandler;
                break;
            case 2:
                RaiseEvent(2);
                GameFSM.tutorialHelper.exception = null;
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75);
                // Resume is subscribed directly as the handler; stage 4 and ResetToSafeState
                // remove it.
                CityHud.Instance.trainingWindow.OnInitialize += Resume;
                break;
            case 3:
                RaiseEvent(3);
                cachedTraining.onSelectBuilding -= SelectedBuildingHandler;
                break;
            case 4:
                CityHud.Instance.trainingWindow.OnInitialize -= Resume;
                // Looks up the cached fighter's entry in the training window and passes its gold
                // cost to AddNeededResources before pointing at its action button.
                AddNeededResources(new GFFResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.trainingWindow.FindGladiator(cachedFighter).goldCost));
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.trainingWindow.FindGladiator(cachedFighter).actionButton, this, 100);
                // Closing the training window resumes; stage 5 removes this subscription.
                CityHud.Instance.trainingWindow.OnClose += Resume;
                break;
            case 5:

                CityHud.Instance.trainingWindow.OnClose -= Resume;
                RaiseEvent(4);
                GFFWindow.CloseAll();
                ShowDialog(-1);

                // Social.ReportProgress is called only for an authenticated user; in Unity's
                // Social API a progress of 100 marks the achievement complete, and the callback
                // ignores the result.
                if (UnityEngine.Social.localUser.authenticated)
                {
                    UnityEngine.Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100, (_success) =>
                    {
                    });
                }

                break;
            case 6:
                // The Facebook window is offered only when the user is not logged in and login is
                // enabled; otherwise, and when the window closes, Skip is called.
                if (!Facebook.Unity.FB.IsLoggedIn && GameFSM.Instance.enableFacebookLogin)
                {
                    CityHud.Instance.facebookWindow.Open();
                    CityHud.Instance.facebookWindow.OnClose += OnFacebookWindowClose;
                }
                else
                    Skip();
                break;
            case 8:
                RaiseEvent(5);
                EndTutorialModule(false);
            break;
        }
    }

    protected void SelectedBuildingHandler(Building _building, bool _isSelected)
    {
        // Runs on GameFSM.Instance so the coroutine runs independently of this object.
        GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
    }

    protected System.Collections.IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected)
    {
        // WaitForEndOfFrame delays the check until the current frame has finished rendering.
        yield return new WaitForEndOfFrame();

        // Selection events from any other building are ignored.
        if (_building == cachedTraining)
        {
            if (_isSelected)
            {
                GameFSM.tutorialHelper.EndArrowAndResume(null);
            }
            else
            {
                ResetToSafeState();
            }
        }
    }

    void OnFacebookWindowClose()
    {
        CityHud.Instance.facebookWindow.OnClose -= OnFacebookWindowClose;
        Skip();
    }

    void ResetToSafeState()
    {
        cachedTraining.onSelectBuilding -= SelectedBuildingHandler;
        CityHud.Instance.trainingWindow.OnInitialize -= Resume;

        // Setting CurrentStage directly and calling UpdateStages re-runs stage 1: camera move,
        // arrow and a fresh subscription, which does not duplicate because it was removed just
        // above.
        CurrentStage = 1;
        UpdateStages();
    }

    void GameFSM_SceneExit()
    {
        GameFSM.SceneExit -= GameFSM_SceneExit;

        CityHud.Instance.facebookWindow.OnClose -= OnFacebookWindowClose;
    }
}
