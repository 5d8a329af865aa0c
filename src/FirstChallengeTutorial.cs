/*
 * Introduces normal challenges once SelectCombatGladiatorTutorial is done and the campaign either
 * already holds normal random matches or can create new ones; otherwise it hides the normal and
 * hard progress widgets. Stage 0 continues at once for existing challenges or waits for the map to
 * finish initialising. Stages 1 and 2 show dialogs 0 and 1 in turn. Stage 3 points at the first
 * created challenge button and waits for its click, and stage 4 ends the module.
 */
using UnityEngine;

public class FirstChallengeTutorial : TutorialConsumableStage
{
    /// <summary>
    /// Button picked in stage 3, kept so SelectedArrowHandler unsubscribes from the same button it
    /// subscribed to.
    /// </summary>
    private RandomMissionButton challengeMapButton = null;

    /// <summary>
    /// Set in Init and read by stage 0 to choose between resuming at once and waiting for map
    /// initialisation.
    /// </summary>
    private bool existingChallenges = false;
    private bool newChallenges = false;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        bool  selectCombat = this.myManager.isTutorialDone<SelectCombatGladiatorTutorial>();
       
        if (!this.consumed)
        {            
            if (selectCombat)
            {
                // Existing challenges are counted from saved campaign progress, and new ones come
                // from the generator's creation check; either being positive starts the tutorial.
                this.existingChallenges = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).GetRandomMatchsCount(MatchDifficulties.NORMAL) > 0;
                this.newChallenges = MapManager.Instance.generateNormalChallenges.CheckCreationConditionsForNormalChallenges() > 0;

                if (this.newChallenges || this.existingChallenges)
                { 
                    MapHud.Instance.progressOfNormalCombats.gameObject.SetActive(true);
                    GFFWindow.CloseAll();

                    this.StartTutorial();                
                }
                else
                {
                    // With no challenges available both progress widgets stay hidden, and the
                    // stage stays unconsumed for a later Init.
                    MapHud.Instance.progressOfNormalCombats.gameObject.SetActive(false);
                    MapHud.Instance.progressOfHardCombats.gameObject.SetActive(false);
                }
            }
            else
            {                
                MapHud.Instance.progressOfNormalCombats.gameObject.SetActive(false);
                MapHud.Instance.progressOfHardCombats.gameObject.SetActive(false);
            }
        }
    }

    protected override void UpdateStages()
    {
        switch (this.CurrentStage)
        {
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
                 
                // initial dialog
                this.ShowDialog();
              
                break;
            case 3:
                // fire
                this.RaiseEvent(3);              
                // Needs at least one created challenge button by this stage; an empty list makes
                // this index throw.
                this.challengeMapButton = MapManager.Instance.generateNormalChallenges.ChallengesButtonsCreated[0];

                GameFSM.tutorialHelper.ShowArrow3D(this.challengeMapButton.gameObject, this, 3);

                // center camera
                CameraBehaviour.Instance.GoTo(this.challengeMapButton.transform.position, 0.2f);

                // no more ui
                GameFSM.tutorialHelper.BlockUIButtons(this.challengeMapButton.btn);

                // wait for arrow selection
                this.challengeMapButton.btn.OnClickEvent += this.SelectedArrowHandler;
                break;
            case 4:
                // fire
                this.RaiseEvent(4);

                // end
                this.EndTutorialModule();
                break;

        }        
    }

    /// <summary>
    /// Ignores every progress step except MAP_INI_FINISHED, and unsubscribes before Resume so stage
    /// 1 starts only once.
    /// </summary>
    private void MapManagerInitializationProgressChange(MapManager.MapManagerIdleState.MapProgress _mapProgress)
    {       
        if(_mapProgress == MapManager.MapManagerIdleState.MapProgress.MAP_INI_FINISHED)
        {
            // remove listener
            MapManager.Instance.idleState.OnMapProgressChange -= this.MapManagerInitializationProgressChange;

            // next stage
            this.Resume();
        }        
    }

    /// <summary>
    /// Unsubscribes first so further clicks on the challenge button no longer reach the tutorial,
    /// then hands control to the helper.
    /// </summary>
    private void SelectedArrowHandler(GameObject _obj)
    {
        // stop listening
        this.challengeMapButton.btn.OnClickEvent -= this.SelectedArrowHandler;

        // stop arrow
        GameFSM.tutorialHelper.EndArrowAndResume();
    }

    private void BuyButtonClickHandler(GameObject _obj)
    {
        // stop listening
        MapHud.Instance.randomMissionWindow.costButton.buyButton.OnClickEvent -= this.BuyButtonClickHandler;

        // stop arrow
        GameFSM.tutorialHelper.EndArrowAndResume();
    }
}
