/*
 * Introduces the sculptor once it is upgraded. Init starts when the first Sculptor found already
 * has a level above zero; otherwise it listens to task completion and scene exit. Any completed
 * upgrade task whose target is a Sculptor then starts it, and StartTutorial removes both
 * listeners. The stages show a dialog and then end.
 */
using Reborn.TaskManaging;

public class SculptorTutorial : CityTutorial
{    
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed)
        {
            bool startTutorial = false;

			var allSculptors = CityManager.Instance.GetEntitiesOfType<Sculptor>();
            if (allSculptors != null && allSculptors.Count > 0)
            {
				// Only the first sculptor in the list is checked.
				if(allSculptors[0].GetLevel() > 0)
                {
					startTutorial = true;
                    StartTutorial();
                }
			}            

            if (!startTutorial)
            {
                GameFSM.SceneExit += GameFSM_SceneExit;
                TaskManager<TaskTypes>.Instance.OnTaskComplete += OnTaskCompleted;
            }
        }
    }


    void OnTaskCompleted(Task<TaskTypes> _task)
    {
        if (_task.type != TaskTypes.UPGRADE)
        {
            return;
        }

        var building = _task.GetTarget() as Sculptor;
        if (building != null)
        {            
            StartTutorial();
        }
    }

    void GameFSM_SceneExit()
    {
        GameFSM.SceneExit -= GameFSM_SceneExit;
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnTaskCompleted;
    }

    public override void StartTutorial(bool _skipQueue = false)
    {
        base.StartTutorial(_skipQueue);
        GameFSM.SceneExit -= GameFSM_SceneExit;
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnTaskCompleted;
    }

    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                {
                    GFFWindow.CloseAll();
                    ShowDialog(0);
                }
                break;
            case 1:
                {
                    EndTutorialModule();
                }
                break;
        }
    }
}
