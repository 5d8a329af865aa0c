/*
 * Unlocks multiplayer for players at or above a configured level. Init either starts at once, or
 * hides the multiplayer button and waits for a level-up that lands exactly on that level. While
 * waiting, it listens to the scene-exit and level-up-finish events; StartTutorial and the
 * scene-exit handler both remove those listeners, so neither outlives the scene or fires twice.
 * UpdateStages checks saved league data first, then plays an intro video, shows dialogs, reveals
 * the multiplayer button with an arrow and points at the first event's configure button. Stages
 * that need the online service send the player back to the city scene when it isn't ready.
 */
using UnityEngine.Video;
using UnityEngine;
using System.IO;

public class MultiplayerCity1Tutorial : CityTutorial
{
    /// <summary>
    /// Level from which the tutorial starts. MultiplayerCity2Tutorial reads it too, as its own
    /// level gate.
    /// </summary>
    public int cityLvlForTutorial;
    public VideoPlayer videoPlayer;
    /// <summary>
    /// File name inside the streaming assets folder, joined with Path.Combine in stage 1.
    /// </summary>
    readonly string VIDEO_NAME = "IntroMultiplayer.mp4";
    /// <summary>
    /// Set in stage 0 from the saved league event data.
    /// </summary>
    bool isOutDated;
    VideoPlayer videoPlayerInstance;    

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        // Without online readiness nothing is subscribed; an unconsumed tutorial only hides the
        // multiplayer button in the else branch below.
        if (!consumed && GFFOnlineManager.Instance.IsReady())
        {
            bool startTutorial = false;

            int myLvl = GameFSM.userSaveGame.user.GetLevel();
            // The first two tests together mean level >= cityLvlForTutorial. The save flag forces
            // the start at any level.
            if (myLvl > cityLvlForTutorial || myLvl == cityLvlForTutorial || GameFSM.userSaveGame.forceMultiplayerTutorial)
            {
                startTutorial = true;
                StartTutorial();
            }
            else if (CityHud.Instance != null)
            {
                CityHud.Instance.multiplayerButton.gameObject.SetActive(false);
            }

            if (!startTutorial)
            {
                GameFSM.SceneExit += GameFSM_SceneExit;
                if (CityHud.Instance != null)
                {
                    CityHud.Instance.levelUpWindow.OnLevelUpFinish += CityLevelUpChecker;
                }
            }            
        }
        else if(!consumed && !GFFOnlineManager.Instance.IsReady())
        {
            CityHud.Instance.multiplayerButton.gameObject.SetActive(false);
        }
    }

    public override void StartTutorial(bool _skipQueue = false)
    {
        base.StartTutorial(_skipQueue);
        GameFSM.SceneExit -= GameFSM_SceneExit;
        CityHud.Instance.levelUpWindow.OnLevelUpFinish -= CityLevelUpChecker;
        // The button that was hidden while waiting becomes visible again on start.
        CityHud.Instance.multiplayerButton.gameObject.SetActive(true);
    }

    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                GFFWindow.CloseAll();
                LeagueEvent leagueEvent = MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent");
                // Saved league data means the player has already met the league. An outdated entry
                // jumps straight to the post-video dialog at stage 2, a current one ends the
                // tutorial through stage 5, and no saved data begins with dialog 0.
                MultiplayerEventData multiplayerSaveEventData = GameFSM.gameData.SearchMultiplayerEvent(leagueEvent.GetName());
                if (multiplayerSaveEventData != null)
                {
                    isOutDated = multiplayerSaveEventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), leagueEvent);
                    if(isOutDated)
                    {
                        GoToStage(2);
                    }
                    else
                    {
                        GoToStage(5);
                    }
                }
                else
                {
                    ShowDialog(0);
                }
                break;

            case 1:
                {
                    RaiseEvent(1);

                    if (GFFOnlineManager.Instance.IsReady())
                    {
                        EventTracker.Instance.UIInteraction("VideoStart", "IntroductionVideo", "Multiplayer");

                        string moviePath = Path.Combine(Application.streamingAssetsPath, VIDEO_NAME);
                        // This request is made before the full-screen movie, so the game skips its
                        // initialisation when it comes back from the background. Afterwards the
                        // tutorial jumps to stage 2.
                        GameFSM.Instance.SkipInitializationWhenReturningFromBackground();
                        Handheld.PlayFullScreenMovie(moviePath, Color.black, FullScreenMovieControlMode.Hidden);
                        GoToStage(2);
                    }
                    else
                    {
                        // When offline, the city scene is reloaded instead of continuing.
                        GameFSM.Instance.GoToCityScene();
                    }
                }
                break;
            case 2:
                {
                    RaiseEvent(2);
                    EventTracker.Instance.UIInteraction("VideoFinish", "IntroductionVideo", "Multiplayer");
                    ShowDialog(1);
                }
                break;
            case 3:
                {
                    RaiseEvent(3);
                    if (GFFOnlineManager.Instance.IsReady())
                    {
                        CityHud.Instance.multiplayerButton.gameObject.SetActive(true);
                        EventTracker.Instance.FeatureUnlocked("MultiplayerUnlocked", "Multiplayer");
                        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.multiplayerButton, this);
                    }
                    else
                    {
                        GameFSM.Instance.GoToCityScene();
                    }

                }
                break;
            case 4:
                {
                    RaiseEvent(4);
                    if (GFFOnlineManager.Instance.IsReady())
                    {
                        MultiplayerEventsWindow multiplayerEventsWindow = CityHud.Instance.multiplayerEventsWindow;
                        // If the events window isn't open yet, the tutorial returns to stage 3 and
                        // points at the multiplayer button again.
                        if (multiplayerEventsWindow.IsOpened)
                        {
                            GameObject eventObject = multiplayerEventsWindow.GetFirstEventObjectforTutorial();
                            MultiplayerEventInfo info = eventObject.GetComponent<MultiplayerEventInfo>();
                            RebornButton button = info.configureButton;
                            // The value 45 is passed through to the arrow helper. ClaimSilent
                            // below runs only when the button sits under a difficulty-aware event
                            // entry.
                            GameFSM.tutorialHelper.ShowArrowUI(button, this, 45);
                            MultiplayerEventInfoWithDifficulty eventActiveDifficulty = button.GetComponentInParent<MultiplayerEventInfoWithDifficulty>();
                            if (eventActiveDifficulty != null)
                            {
                                eventActiveDifficulty.ClaimSilent();
                            }
                        }
                        else
                        {
                            GoToStage(3);
                        }
                    }
                    else
                    {
                        GameFSM.Instance.GoToCityScene();
                    }

                }            
                break;
            case 5:
                {
                    RaiseEvent(5);
                    EndTutorialModule();                    
                }
                break;
        }
    }

    void GameFSM_SceneExit()
    {
        GameFSM.SceneExit -= GameFSM_SceneExit;
        if (CityHud.Instance != null)
        {
            CityHud.Instance.levelUpWindow.OnLevelUpFinish -= CityLevelUpChecker;
        }
    }

    void CityLevelUpChecker()
    {
        int myLvl = GameFSM.userSaveGame.user.GetLevel();
        // Only an exact match starts it: with cityLvlForTutorial 5, finishing the level-up into
        // level 5 starts the tutorial. Higher levels are picked up by Init's >= test on a later
        // load.
        if (myLvl == cityLvlForTutorial)
        {
            StartTutorial();
        }
    }
}
