/*
 * Never advances through stages on its own. It waits for the manager to report
 * BuildInfirmaryTutorial complete and then skips itself.
 */
using Reborn.TaskManaging;

public class QuickCompleteInfirmaryTutorial : TutorialConsumableStage
{
    public Building building;
    private Building cachedBuilding;
    private Task<TaskTypes> cachedTask;
    protected bool hasStarted;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        hasStarted = false;

        if (!consumed)
        {
            // Only an unconsumed stage listens, and completions of other tutorial types are
            // ignored.
            myManager.OnTutorialComplete += HandleOnTutorialComplete;
        }
    }

    void HandleOnTutorialComplete(System.Type _stage)
    {
        if(_stage == typeof(BuildInfirmaryTutorial))
        {
            Skip();
        }
    }
    
    protected override void UpdateStages()
    {
    }
}
