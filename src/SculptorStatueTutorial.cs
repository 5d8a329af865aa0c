/*
 * Explains statues of one configured orb colour. Init starts at once if a statue of that colour
 * has a level above zero. Otherwise it waits, listening to scene exit and task completion, and
 * starts when an upgrade task on a statue of that colour finishes. StartTutorial and the
 * scene-exit handler remove both listeners, so the start happens once.
 */
using UnityEngine;
using Reborn.TaskManaging;

public class SculptorStatueTutorial : CityTutorial
{
    public OrbManager.OrbColor orbColor;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed)
        {
            bool startTutorial = false;

            var allStatues = CityManager.Instance.GetEntitiesOfType<SculptorStatue>();
            if (allStatues != null && allStatues.Count > 0)
            {
                // The first matching statue is enough; the break stops further starts.
                foreach (var statue in allStatues)
                {
                    if(statue.GetLevel() > 0 && statue.orbColor == orbColor)
                    {
                        startTutorial = true;
                        StartTutorial();
                        break;
                    }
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
        // Only upgrades count. The target must also be a SculptorStatue of the configured colour;
        // any other target is ignored.
        if (_task.type != TaskTypes.UPGRADE)
        {
            return;        
        }

        var statue = _task.GetTarget() as SculptorStatue;
        if (statue != null)
        {
            if(statue.orbColor == orbColor)
            {
                StartTutorial();                
            }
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
