/// <summary>
/// Shows a single dialog at city load when the saved league event data is outdated for the current
/// user and the tutorial isn't consumed; stage 1 ends the module. With no saved league data,
/// isOutDated stays false and nothing starts.
/// </summary>
public class MultiplayerCity5Tutorial : CityTutorial
{
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        bool isOutDated = false;
        LeagueEvent leagueEvent = MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent");
        // The lookup uses the loaded event's name, and the outdated test runs only when saved data
        // is found.
        MultiplayerEventData multiplayerSaveEventData = GameFSM.gameData.SearchMultiplayerEvent(leagueEvent.name);
        if (multiplayerSaveEventData != null)
        {
            isOutDated = multiplayerSaveEventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), leagueEvent);
        }

        if (!consumed)
        {
            if (isOutDated)
            {
                bool startTutorial = false;
                startTutorial = true;
                StartTutorial();
                if (!startTutorial)
                {
                    GameFSM.SceneExit += GameFSM_SceneExit;
                }
            }
        }
    }

    public override void StartTutorial(bool _skipQueue = false)
    {
        base.StartTutorial(_skipQueue);
        GameFSM.SceneExit -= GameFSM_SceneExit;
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
    }
}
