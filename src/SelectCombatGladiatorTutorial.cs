/*
 * Walks the player through the first fight. Init finds the combat HUD, hides its record and AR
 * buttons and starts at once if the stage is unconsumed. Stage 0 waits for the HUD's
 * place-fighters state, and stage 1 points at the first fighter slot. Stage 2 blocks UI and waits
 * for a fighter to be added. Stage 3 points at the start-combat button, and stage 4 ends the
 * module once the combat shows results.
 */
using UnityEngine;

public class SelectCombatGladiatorTutorial : TutorialConsumableStage
{
    private NewCombatHud combatHud;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if(!this.consumed)
        {     
            // Requires a NewCombatHud in the scene whenever this stage is unconsumed; without one
            // the next line throws.
            this.combatHud = FindObjectOfType<NewCombatHud>();
            this.combatHud.placeFightersState.recordCombatButton.gameObject.SetActive(false);
            this.combatHud.placeFightersState.arButton.gameObject.SetActive(false);
          
            this.StartTutorial();
        }
    }

    protected override void UpdateStages()
    {
        switch (this.CurrentStage)
        {
            // Only a transition into placeFightersState resumes; if the HUD is already in it, the
            // stage waits for the next state change.
            case 0:
                // wait for combathud to exist
                this.combatHud.Fsm.OnStateChange += this.HandleOnStateChange;            
                break;
            case 1:
                // show dialog 
                this.ShowDialog();
                             
                // highlight slot
                GameFSM.tutorialHelper.ShowArrowUI(this.combatHud.placeFightersState.fightersScroll[0].button, this);
                break;
            case 2:            
                // fire event
                this.RaiseEvent(1);

                this.ShowDialog();

                // With all buttons blocked and auto disabled, progress comes only from
                // CombatManager's fighter-added event.
                GameFSM.tutorialHelper.BlockUIButtons();
                GameFSM.tutorialHelper.DisableAutoButton();

                // listen for fighter selected
                CombatManager.Instance.OnFighterAdded += this.HandleOnFighterAdded;
                break;
            case 3:
                // fire
                this.RaiseEvent(2);

                // show dialog
                this.ShowDialog();

                // higlight button
                GameFSM.tutorialHelper.ShowArrowUI(this.combatHud.placeFightersState.toCombatButton, this);
                break;
            case 4:
                // fire
                this.RaiseEvent(3);
                GameFSM.tutorialHelper.CleanText();

                // add listener for end game state so the player no longer gets instructions
                CombatManager.Instance.Fsm.OnStateChange += (FSM.FSMState _oldState, FSM.FSMState _newState) => {
                    if (_newState == CombatManager.Instance.shwoingResultsState)
                    {
                        // Ends this module and also marks MissionOneTutorial, GoToMapTutorial and
                        // this type consumed in saved data.
                        this.EndTutorialModule(false, true, typeof(MissionOneTutorial), typeof(GoToMapTutorial), typeof(SelectCombatGladiatorTutorial));                      
                    }
                };

                break;
        }    
    }

    private void HandleOnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if(_newState == this.combatHud.placeFightersState)
        {
            this.combatHud.Fsm.OnStateChange -= this.HandleOnStateChange;
            this.Resume();
        }
    }

    /// <summary>
    /// Resumes on the first added fighter whatever its side, then unsubscribes.
    /// </summary>
    private void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        // resume
        this.Resume();    

        CombatManager.Instance.OnFighterAdded -= this.HandleOnFighterAdded;
    }
}
