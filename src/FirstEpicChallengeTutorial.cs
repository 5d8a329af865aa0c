/*
 * Introduces epic challenges once SelectCombatGladiatorTutorial is done and the campaign either
 * holds epic random matches or the generator reports that epic ones can be created; the HUD
 * widgets are left untouched. Stage 0 resumes at once for existing matches or waits for the map's
 * GENERATE_HARD_CHALLENGES progress step. Stage 1 closes windows and shows dialog 0, and stage 2
 * ends the module.
 */
using UnityEngine;

public class FirstEpicChallengeTutorial : TutorialConsumableStage
{
    private bool existingChallenges = false;
    private bool newChallenges = false;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        bool selectCombat = this.myManager.isTutorialDone<SelectCombatGladiatorTutorial>();
      
        if (!this.consumed)
        {          
            if (selectCombat)
            {
                // Either count being positive starts the tutorial. With neither, the stage stays
                // unconsumed and is checked again on the next Init.
                this.existingChallenges = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).GetRandomMatchsCount(MatchDifficulties.EPIC) > 0;                
                this.newChallenges = 
                    MapManager.Instance.generateEpicChallenges.CheckCreationConditionsForHardAndEpicChallenges(MatchDifficulties.EPIC, false) > 0;

                if (this.newChallenges || this.existingChallenges)
                {
                    this.StartTutorial();
                }             
            }
        }
    }

    protected override void UpdateStages()
    {
        switch (this.CurrentStage)
        {
            // Existing epic matches skip the wait; with only creatable ones, the stage resumes
            // from the map progress handler below.
            case 0:
                // wait for map settings state
                if (this.existingChallenges)
                {
                    this.Resume();
                }
                else if (!this.existingChallenges && this.newChallenges)
                {
                    // generate normal mission
                    MapManager.Instance.idleState.OnMapProgressChange += this.MapManagerInitializationProgressChange;
                }

                break;
            case 1:
                // close all windows
                GFFWindow.CloseAll();

                // fire
                this.RaiseEvent(1);

                // initial dialog
                this.ShowDialog();
                break;
            case 2:
                // fire
                this.RaiseEvent(2);

                // end
                this.EndTutorialModule();
                break;

        }
    }    

    /// <summary>
    /// Resumes only on the GENERATE_HARD_CHALLENGES step and unsubscribes first, so later progress
    /// reports cannot advance the stage again.
    /// </summary>
    private void MapManagerInitializationProgressChange(MapManager.MapManagerIdleState.MapProgress _mapProgress)
    {
        bool search = false;

        search = _mapProgress == MapManager.MapManagerIdleState.MapProgress.GENERATE_HARD_CHALLENGES;            

        if (search)
        {

            // remove listener
            MapManager.Instance.idleState.OnMapProgressChange -= this.MapManagerInitializationProgressChange;

            // next stage
            this.Resume();
        }
    }
}
