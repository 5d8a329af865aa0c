/*
 * Singleton MonoBehaviour that loads every tutorial stage from saved data and tracks one active
 * stage. Stages ask to start through TryStartModule, which queues them and begins the head when
 * nothing is active. EndModule re-enables saving and achievements, records consumed stages,
 * dequeues the head and begins the next. StartNextModule only peeks, so a stage stays at the queue
 * head until EndModule removes it. Only the active stage gets per-frame Update calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Stage assets initialised in array order by Init; FindStage and IsSomeTutorialActive also
    /// search this array.
    /// </summary>
    public TutorialConsumableStage[] stages;

    /// <summary>
    /// Pending stages; the head is the running one and is removed only in EndModule.
    /// </summary>
    private Queue<TutorialConsumableStage> queue;

    [Serializable]
    public class TutorialSaveInfo
    {
        public bool consumed = false;
        public bool hasAddedResources = false;
    }

    public static Tutorial Instance { get; private set; }
    public TutorialConsumableStage ActiveStage { get; private set; }

    public delegate void TutorialCompleteDelegate(Type _stage);

    public event TutorialCompleteDelegate OnTutorialComplete;

    private void Awake()
    {
        if (Tutorial.Instance == null)
        {
            Tutorial.Instance = this;
        }
    }

    private void OnDestroy()
    {
        if(Tutorial.Instance == this)
        {
            Tutorial.Instance = null;
        }
    }

    private void Update()
    {
        if(this.ActiveStage != null)
        {
            this.ActiveStage.Update();
        }
    }


    /// <summary>
    /// Each stage gets its save record, created empty if its type has none, before its Init. The
    /// queue is built first because a stage's Init may already call StartTutorial. With tutorials
    /// disabled the GameObject is deactivated and the queue stays unset.
    /// </summary>
    public static Tutorial Init()
	{
        if (Tutorial.Instance == null)
        {
            Tutorial.Instance = GameObject.FindObjectOfType<Tutorial>();
        }

        if (Tutorial.Instance != null)
        {
            // without tutorial
            if (!GameFSM.Instance.enableTutorial)
            {
                Tutorial.Instance.gameObject.SetActive(false);
            }
            else
            {
                Tutorial.Instance.queue = new Queue<TutorialConsumableStage>();

                foreach (TutorialConsumableStage stage in Tutorial.Instance.stages)
                {

                    if (!GameFSM.gameData.tutorialStages.ContainsKey(stage.GetType()))
                    {
                        GameFSM.gameData.AddTutorialStage(stage.GetType(), new TutorialSaveInfo());
                    }

                    stage.Init(GameFSM.gameData.tutorialStages[stage.GetType()], Tutorial.Instance);
                }
            }
        }


        return Tutorial.Instance;
	}

    public static void StartCoroutineTutorial(IEnumerator _routine)
    {
        Tutorial.Instance.StartCoroutine(_routine);
    }

    /// <summary>
    /// With skipQueue the stage becomes active and begins at once, replacing any active stage
    /// without touching the queue.
    /// </summary>
    public void TryStartModule(TutorialConsumableStage _stage, bool skipQueue = false)
    {
        if(!skipQueue)
        {
            this.queue.Enqueue(_stage);

            if(this.ActiveStage == null)
            {            
                this.StartNextModule();           
            }
        }
        else
        {
            ActiveStage = _stage;
            ActiveStage.TutorialBegin();
        }
    }

    public void AddedResources(TutorialConsumableStage _stage)
    {
        GameFSM.gameData.MarkTutorialStageAddedResources(_stage.GetType());

        // save
        SaveGameManager.Instance.SaveGame();
    }

    public void EndModule(TutorialConsumableStage _stage, bool _holdQueue, bool _shouldEndThisStage,  
        params System.Type[] _aditionalEndStages)
    {
        // Undoes the saving and achievements lock applied in TutorialBegin.
        SaveGameManager.Instance.ToggleSaving(true);
        AchievementsManager.Instance.ToggleAchievementsSystem(true);

        // Removes the queue head, whichever stage it is, unless the queue is held.
        if (!_holdQueue && this.queue.Count > 0)
        {
            this.queue.Dequeue();
        }

        this.ActiveStage = null;

        if(_shouldEndThisStage)
        {
            GameFSM.gameData.MarkTutorialStageAddedResources(_stage.GetType());
            GameFSM.gameData.MarkTutorialStageConsumed(_stage.GetType());
        }

        if (_aditionalEndStages != null)
        {           
            foreach(Type stage in _aditionalEndStages)
            {
                if (!GameFSM.gameData.tutorialStages.ContainsKey(stage))
                {
                    GameFSM.gameData.AddTutorialStage(stage, new TutorialSaveInfo());
                }

                GameFSM.gameData.MarkTutorialStageConsumed(stage);
            }
        }
        
        // Through EndTutorialModule the params array is empty rather than null, so this save runs
        // even with no extra stages.
        if (_shouldEndThisStage || _aditionalEndStages != null)
        {
            SaveGameManager.Instance.SaveGame();
        }

        if (!_holdQueue)
        {
            if(!GameFSM.Instance.IsExitting)
            {
                this.StartNextModule();
            }
        }

        if(this.OnTutorialComplete != null)
        {
            this.OnTutorialComplete(_stage.GetType());
        }
    }

    /// <summary>
    /// False when the type has no save record; otherwise the stored consumed flag, not the stage's
    /// in-memory one.
    /// </summary>
    public bool isTutorialDone<T>() where T: TutorialConsumableStage
    {
        bool exists =  GameFSM.gameData.tutorialStages.ContainsKey(typeof(T));
        bool done = exists && GameFSM.gameData.tutorialStages[typeof(T)].consumed;

        return exists ? done : false;
    }

    /// <summary>
    /// Matches the exact type only; since the loop does not break, it returns the last match or
    /// null.
    /// </summary>
    public T FindStage<T>() where T: TutorialConsumableStage
    {
        T _stage = null;
        foreach(TutorialConsumableStage stageCheck in this.stages)
        {
            if(stageCheck.GetType() == typeof(T))
            {
                _stage = (T)stageCheck;
            }
        }

        return _stage;
    }

    private void StartNextModule()
    {
        if(this.queue.Count > 0)
        { 
            this.ActiveStage = this.queue.Peek();
        
            // The head becomes ActiveStage even while exiting, but TutorialBegin is not called
            // then.
            if(!GameFSM.Instance.IsExitting)
            {
                this.ActiveStage.TutorialBegin();
            }
        }
    }

    public bool IsSomeTutorialActive()
    {
        bool result = false;
        foreach(TutorialConsumableStage stage in this.stages)
        {
            if (stage == this.ActiveStage)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Reads activeSelf, so Init's deactivation with tutorials off makes this false whatever the
    /// parents' state.
    /// </summary>
    public bool IsActive()
    {
        return this.gameObject.activeSelf;
    }
}
