/*
 * Introduces hard challenges once SelectCombatGladiatorTutorial is done and the campaign holds
 * hard random matches or the epic generator's check, asked about HARD, reports some can be
 * created. It shows the hard progress widget when starting and hides it otherwise. Stage 0 resumes
 * at once or waits for the map's GENERATE_NORMAL_CHALLENGES progress step. Stage 1 closes windows
 * and shows dialog 0, and stage 2 ends the module.
 */
using UnityEngine;

public class FirstHardChallengeTutorial : TutorialConsumableStage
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
                this.existingChallenges = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).GetRandomMatchsCount(MatchDifficulties.HARD) > 0;                
                this.newChallenges = 
                    MapManager.Instance.generateEpicChallenges.CheckCreationConditionsForHardAndEpicChallenges(MatchDifficulties.HARD, false) > 0;

                // When SelectCombatGladiatorTutorial is not done, this stage leaves the hard
                // widget as it is; only the two branches below set it.
                if (this.newChallenges || this.existingChallenges)
                {
                    MapHud.Instance.progressOfHardCombats.gameObject.SetActive(true);

                    this.StartTutorial();
                }
                else
                {
                    MapHud.Instance.progressOfHardCombats.gameObject.SetActive(false);
                }
            }
        }
    }

    protected override void UpdateStages()
    {
        switch (this.CurrentStage)
        {
            // Existing hard matches skip the wait; otherwise the handler below resumes on the
            // map's progress event.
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
    /// Advances only on GENERATE_NORMAL_CHALLENGES and removes itself first, so Resume runs once.
    /// </summary>
    private void MapManagerInitializationProgressChange(MapManager.MapManagerIdleState.MapProgress _mapProgress)
    {
        bool search = false;

        search = _mapProgress == MapManager.MapManagerIdleState.MapProgress.GENERATE_NORMAL_CHALLENGES;

        if (search)
        {

            // remove listener
            MapManager.Instance.idleState.OnMapProgressChange -= this.MapManagerInitializationProgressChange;

            // next stage
            this.Resume();
        }
    }
}
