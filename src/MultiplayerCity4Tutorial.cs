/// <summary>
/// Waits for a multiplayer results request to finish and starts when it brings new match results or
/// the results window is open, then shows one dialog and ends. Until then it listens to the
/// scene-exit event and the request event. StartTutorial and the scene-exit handler both remove
/// these listeners, so each subscription leads to at most one start.
/// </summary>
public class MultiplayerCity4Tutorial : CityTutorial
{
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed)
        {
            bool startTutorial = false;
            if (!startTutorial)
            {
                GameFSM.SceneExit += GameFSM_SceneExit;
                // Subscribed every time Init runs on an unconsumed tutorial; there is no immediate
                // start check.
                MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds += OnMultiplayerDefenseComplete;
            }
        }
    }

    public override void StartTutorial(bool _skipQueue = false)
    {
        base.StartTutorial(_skipQueue);
        GameFSM.SceneExit -= GameFSM_SceneExit;
        MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds -= OnMultiplayerDefenseComplete;
    }

    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                {
                    RaiseEvent(0);
                    ShowDialog(0);
                }
                break;
            case 1:
                {
                    RaiseEvent(1);
                    EndTutorialModule();
                }
                break;
        }
    }

    void GameFSM_SceneExit()
    {
        GameFSM.SceneExit -= GameFSM_SceneExit;
        MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds -= OnMultiplayerDefenseComplete;
    }

    void OnMultiplayerDefenseComplete()
    {
        bool newDefense = MultiplayerEventsController.Instance.ThereAreNewMatchResults();
        // An open results window is enough to start, even when no new results arrived.
        if (newDefense || CityHud.Instance.multiplayerResultsWindow.IsOpened)
        {
            StartTutorial();
        }
    }
}
