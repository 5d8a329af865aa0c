/*
 * Walks the player into a first league match. Init loads the league event to read the
 * normal-difficulty cost and the saved event data. It starts when online and the level gate shared
 * with MultiplayerCity1Tutorial is met, or skips itself if the last match played was already
 * multiplayer. The stages show two dialogs and point at the multiplayer button. Once the events
 * window opens, they heal every fighter, grant the gold the match costs and point at the first
 * event's enter-combat button. The window opening is caught through an event that the handler
 * removes before advancing.
 */
using GladiatorManager.Enums;

public class MultiplayerCity2Tutorial : CityTutorial
{
    /// <summary>
    /// Only its cityLvlForTutorial is read, as the level gate.
    /// </summary>
    public MultiplayerCity1Tutorial multiplayerCity1Tutorial;
    /// <summary>
    /// Filled in Init only when the league event loads; stage 3 reads its first entry.
    /// </summary>
    GFFResourcesCollection[] costOfCombat;
    MultiplayerEventData multiplayerEventData;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        bool start = true;

        base.Init(_savedData, _t);
        LeagueEvent leagueEvent = MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent");
        if (leagueEvent != null)
        {
            costOfCombat = leagueEvent.GetCosts(MatchDifficulties.NORMAL);
            multiplayerEventData = GameFSM.gameData.SearchMultiplayerEvent(leagueEvent.GetName());
        }

        if (!consumed)
        {
            bool isOutDated = false;
            if (multiplayerEventData != null)
            {
                isOutDated = !multiplayerEventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), leagueEvent, TimeManager.Instance.GetServerTime()) == start;
            }

            if (isOutDated && GFFOnlineManager.Instance.InternetAvailable)
            {
                if (GameFSM.userSaveGame.GetUserInfo().GetLevel() >= multiplayerCity1Tutorial.cityLvlForTutorial || GameFSM.userSaveGame.forceMultiplayerTutorial)
                {
                    bool startTutorial = false;
                    // A last result of multiplayer type counts as the match already played, so the
                    // tutorial is skipped instead.
                    MatchResult result = MatchsFactory.Instance.LastMatchResult;
                    bool isMultiplayerMatch = false;
                    bool resultNotNull = result != null;
                    if (resultNotNull)
                    {
                        isMultiplayerMatch = result.matchSnapshot.type == MatchTypes.MULTIPLAYER;
                    }
                    if (isMultiplayerMatch)
                    {
                        Skip();
                    }
                    else
                    {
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
                GFFWindow.CloseAll();
                ShowDialog(0);
                break;

            case 1:
                {
                    RaiseEvent(1);
                    ShowDialog(1);
                }
                break;

            case 2:
                {
                    RaiseEvent(2);
                    if (GFFOnlineManager.Instance.InternetAvailable)
                    {
                        // Subscribed before the arrow is shown, so opening the window moves the
                        // tutorial to stage 3.
                        CityHud.Instance.multiplayerEventsWindow.OnOpen += OnOpenMultiplayerWindow;
                        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.multiplayerButton);
                    }
                    else
                    {
                        GameFSM.Instance.GoToCityScene();
                    }
                }
                break;
            case 3:
                RaiseEvent(3);
                if (GFFOnlineManager.Instance.InternetAvailable)
                {
                    HealAllFigthers();
                    // Gold is added to match costOfCombat[0].quantity. For example, a cost of 100
                    // gold calls AddNeededResources with 100.
                    AddNeededResources(new GFFResourcesCollection(ResourceTypes.GOLD, costOfCombat[0].quantity));

                    RebornButton goEventButton = CityHud.Instance.multiplayerEventsWindow.GetFirstEventObjectforTutorial().GetComponent<MultiplayerEventInfo>().enterCombatButton.buyButton;
                    GFFMultiResourceButton multiResourceButton = goEventButton.GetComponentInParent<GFFMultiResourceButton>();
                    if (multiResourceButton != null)
                    {
                        // Refreshed after the gold change, so the button's state reflects the new
                        // balance before it is tested below.
                        multiResourceButton.Refresh();
                    }
                    // If the button is still disabled, ClaimSilent runs on the difficulty entry
                    // when one is present, and the button is forced interactable so the arrow can
                    // be followed.
                    if (!goEventButton.interactable)
                    {
                        MultiplayerEventInfoWithDifficulty eventActiveDifficulty = goEventButton.GetComponentInParent<MultiplayerEventInfoWithDifficulty>();
                        if (eventActiveDifficulty != null)
                        {
                            eventActiveDifficulty.ClaimSilent();
                        }
                        goEventButton.interactable = true;
                    }
                    GameFSM.tutorialHelper.ShowArrowUI(goEventButton, this);
                }
                else
                {
                    GameFSM.Instance.GoToCityScene();
                }
                break;

            case 4:
                RaiseEvent(4);
                EndTutorialModule();
                break;
        }
    }

    public void HealAllFigthers()
    {
        var fighters = CityManager.Instance.GetAllFighters();
        foreach (var fighter in fighters)
        {
            fighter.InstantHeal();
        }
    }

    public void OnOpenMultiplayerWindow()
    {
        GameFSM.Instance.StartCoroutine(WaitForTheEndArrowAndResume());
    }

    public System.Collections.IEnumerator WaitForTheEndArrowAndResume()
    {
        // Removing the handler first means a later opening of the window won't run stage 3 again.
        // Stage 3 then runs after the end of the frame in which the window opened.
        CityHud.Instance.multiplayerEventsWindow.OnOpen -= OnOpenMultiplayerWindow;
        yield return new UnityEngine.WaitForEndOfFrame();
        GoToStage(3);
    }

    void GameFSM_SceneExit()
    {
        GameFSM.SceneExit -= GameFSM_SceneExit;
    }

}
