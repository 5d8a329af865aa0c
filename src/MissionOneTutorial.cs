/*
 * Guides the first campaign mission and is skipped once SelectCombatGladiatorTutorial is done.
 * Stage 0 waits for the map manager to be idle, and stage 1 shows the first dialog. Stage 2
 * centres on the first path's first mission and leaves only its button usable. Stage 3 tops up the
 * mission cost and points at the buy button. Stage 4 only logs the end; MissionOneTutorial is
 * marked consumed in saved data when SelectCombatGladiatorTutorial ends.
 */
using UnityEngine;

public class MissionOneTutorial : TutorialConsumableStage
{
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if(!this.consumed)
        {
            // no reason to do this tutorial if player has already done the first fight
            if (this.myManager.isTutorialDone<SelectCombatGladiatorTutorial>())
            {
                this.Skip();
            }
            else
            {           
                this.StartTutorial();
            }
        }
    }

    protected override void UpdateStages()
    {
        int stage = this.CurrentStage;

        switch (stage)
        {
            case 0:
                // wait for map settings state

                if (MapManager.Instance.IsIdle())
                {
                    this.Resume();
                }
                else
                {
                    // The map is still busy, so all UI buttons stay blocked until the FSM handler
                    // sees the idle state and resumes.
                    GameFSM.tutorialHelper.BlockUIButtons();
                    MapManager.Instance.Fsm.OnStateChange += this.MapManager_Instance_Fsm_OnStateChange;
                }
                break;
            case 1:
                // fire
                this.RaiseEvent(1);

                // show dialog               
                this.ShowDialog();
                break;
            case 2:
                // fire
                this.RaiseEvent(2);

                CampaignMapMission mission = MapManager.Instance.paths[0].campaignMissions[0];

                // center camera
                CameraBehaviour.Instance.GoTo(mission.transform.position, 0.2f);

                GameFSM.tutorialHelper.ShowArrow3D(mission.gameObject, this, 3f, false, false);

                // no more ui
                GameFSM.tutorialHelper.BlockUIButtons(mission.uiBtn.btn);

                // wait for arrow selection
                mission.uiBtn.btn.OnClickEvent += this.SelectedArrowHandler;
                break;
            // Only the resources the player lacks for the mission cost are topped up before the
            // arrow points at the buy button.
            case 3:
                // fire
                this.RaiseEvent(3);

                // add necessary needed gems
                this.AddNeededResources(MapHud.Instance.campaignMissionWindow.costButton.Costs);
                
                // highlight button
                GameFSM.tutorialHelper.ShowArrowUI(MapHud.Instance.campaignMissionWindow.costButton.buyButton, this);
                break;            
            case 4:
                // fire
                this.RaiseEvent(4);

                // Only reports the end event; without EndTutorialModule this module stays active
                // and at the queue head.
                EventTracker.Instance.TutorialEndEvent(this.GetType().ToString(), this.CurrentStage);
                break;

        }    
    }

    private void SelectedArrowHandler(GameObject _obj)
    {
        // stop listening
        MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn.OnClickEvent -= this.SelectedArrowHandler;

        // stop arrow
        GameFSM.tutorialHelper.EndArrowAndResume();
    }

    /// <summary>
    /// Ignores the passed states and checks IsIdle directly, unsubscribing before Resume so stage 1
    /// runs once.
    /// </summary>
    private void MapManager_Instance_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
       if(MapManager.Instance.IsIdle())
        {
            MapManager.Instance.Fsm.OnStateChange -= this.MapManager_Instance_Fsm_OnStateChange;

            this.Resume();
        }
    }
}
