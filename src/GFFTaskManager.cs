/*
 * Task manager for TaskTypes that hooks the static GameFSM online-initialized event in Awake and
 * unhooks it in OnDestroy.
 */
using UnityEngine;
using Reborn.TaskManaging;

public class GFFTaskManager : TaskManager<TaskTypes>
{

    protected override void Awake()
    {
        base.Awake();
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unhooking here keeps the static event from holding a reference to a destroyed component.
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {

        }
    }

    private void GameFSM_OnOnlineInitialized()
    {
    }
}
