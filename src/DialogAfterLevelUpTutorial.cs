/*
 * Runs only after LevelUpTutorial is recorded as consumed in the saved data; it shows dialog 0,
 * and the next stage reports step 1 and ends the module. If LevelUpTutorial is not done at Init,
 * this stage waits for a later Init.
 */
using UnityEngine;

public class DialogAfterLevelUpTutorial : TutorialConsumableStage
{   
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if(!this.consumed && this.myManager.isTutorialDone<LevelUpTutorial>() )
        {                  
            this.StartTutorial();                       
        }
    }

    protected override void UpdateStages()
    {
        switch (this.CurrentStage)
        {           
            case 0:
                // initial dialog
                this.ShowDialog(0);                            
                break;
            case 1:
                // fire
                this.RaiseEvent(1);
                this.EndTutorialModule();               
                break;
        }
    }
}
