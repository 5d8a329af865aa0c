/*
 * Runs a short tutorial on the multiplayer event setup screen. Init loads the league event and
 * looks for its saved data. It starts only when no saved data exists and the match snapshot type
 * is MULTIPLAYER_EVENT_CONFIG, caching the combat HUD on the way. Stage 0 disables the save button
 * each time it turns active and watches fighters being added or removed. Once
 * CheckFighterForContinue sees the required fighter count, it drops these subscriptions and
 * resumes. Stage 1 points at the save button, and stage 2 raises event 2 and ends the module.
 */
using GladiatorManager.Enums;
using UnityEngine;

public class MultiplayerCombatTutorial : TutorialConsumableStage
{
    private NewCombatHud combatHud;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        LeagueEvent league = MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent");
        MultiplayerEventData savedLeagueData = GameFSM.gameData.SearchMultiplayerEvent(league.GetName());
        
        consumed = false; // reinicio rapido del estado del tutorial

        // With consumed set to false just above, only the absence of saved league data decides
        // whether the tutorial can start.
        if (!consumed && savedLeagueData == null)
        {
            combatHud = FindObjectOfType<NewCombatHud>();
            if (CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG)
            {
                StartTutorial(false);
                GameFSM.SceneExit += GameFSM_SceneExit;
            }
        }
    }

    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                GFFWindow.CloseAll();
                ShowDialog(0);
                // Each time the config state signals the save button as active, DiableSaveButton
                // makes it non-interactable again, until the fighter count condition is met.
                combatHud.multiplayerEventConfigState.OnSaveButtonActive += DiableSaveButton;
                CombatManager.Instance.OnFighterAdded += CheckFighterForContinue;
                CombatManager.Instance.OnFighterRemoved += CheckFighterForContinue;
                break;
            case 1:
                GameFSM.tutorialHelper.ShowArrowUI(combatHud.multiplayerEventConfigState.saveConfigButton.GetComponent<RebornButton>(), this, 0);
                break;
            case 2:
                RaiseEvent(2);
                EndTutorialModule(false);
                break;
        }
    }

    public void CheckFighterForContinue(AbstractFighter _fighter, bool _isPlayer)
    {
        AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
        int fightersCapacity = GameFSM.gameData.fighters.Count;

        // Example: with 5 saved fighters the check passes once 3 are placed; with 2 saved fighters
        // it passes at 2.
        if ((fighters.Length == fightersCapacity) || (fighters.Length == 3))
        {
            combatHud.multiplayerEventConfigState.OnSaveButtonActive -= DiableSaveButton;
            CombatManager.Instance.OnFighterAdded -= CheckFighterForContinue;
            CombatManager.Instance.OnFighterRemoved -= CheckFighterForContinue;
            Resume();
        }
    }

    public void DiableSaveButton()
    {
        combatHud.multiplayerEventConfigState.saveConfigButton.GetComponent<RebornButton>().interactable = false;
    }

    void GameFSM_SceneExit()
    {
        GameFSM.SceneExit -= GameFSM_SceneExit;
    }
}
