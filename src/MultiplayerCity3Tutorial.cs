/*
 * Reacts to the player's first multiplayer result. On a city load right after a multiplayer match
 * whose snapshot names the current user, it records whether they won and starts. Stage 0 shows
 * dialog 0 for a win or dialog 1 for a loss, and stage 1 ends the module.
 */
using GladiatorManager.Enums;

public class MultiplayerCity3Tutorial : CityTutorial
{
    /// <summary>
    /// Set only in Init from the last match result; it stays false when the tutorial doesn't start.
    /// </summary>
    bool win = false;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        MatchResult result = MatchsFactory.Instance.LastMatchResult;
        bool isMultiplayerMatch = false;
        bool isMyMatchInfo = false;
        bool resultNotNull = result != null;
        if (resultNotNull)
        {
            isMultiplayerMatch = result.matchSnapshot.type == MatchTypes.MULTIPLAYER;
            // ItsMe compares the snapshot's player with the current user, so a result whose
            // snapshot player isn't the current user doesn't start the tutorial.
            isMyMatchInfo = result.matchSnapshot.playerInfo.ItsMe(GameFSM.userSaveGame.GetUserInfo());
        }

        bool startTutorial = false;
        if (!consumed)
        {
            if (resultNotNull)
            {
                if (isMultiplayerMatch)
                {
                    if (isMyMatchInfo)
                    {
                        win = result.IAmTheWinner();
                        startTutorial = true;
                        StartTutorial();
                        if (!startTutorial)
                        {
                            GameFSM.SceneExit += GameFSM_SceneExit;
                        }
                    }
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
                    GFFWindow.CloseAll();
                    RaiseEvent(0);

                    if (win)
                    {
                        ShowDialog(0);
                    }
                    else
                    {
                        ShowDialog(1);
                    }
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
