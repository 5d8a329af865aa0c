/*
 * Base for tutorial stages stored as ScriptableObject assets, each a numbered step machine. Init
 * copies the saved flags, and StartTutorial asks the manager to queue the stage. TutorialBegin
 * resets to step 0 and locks saving and achievements, while Resume and GoToStage move the step and
 * rerun UpdateStages. EndTutorialModule marks the stage consumed and hands it back to the manager.
 * ShowDialog walks the dialogs array through dialogIndex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TutorialConsumableStage : ScriptableObject
{
    /// <summary>
    /// Not serialized, so it starts at 0 on load and is advanced only by ShowDialog.
    /// </summary>
    [NonSerialized]
    public int dialogIndex = 0;

    [HideInInspector]
    public Tutorial myManager = null;

    [HideInInspector]
    public bool consumed = false;
    public int CurrentStage { get; protected set; }

    [HideInInspector]
    public bool hasAddedResources = false;

    public DialogBundle[] dialogs;

    [Serializable]
    public class DialogBundle
    {
        public string key;
        public Sprite sprite;
        public bool isOnlyText;
        public GFFWindow tutorialWindow;
    }

    public virtual void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        this.myManager = _t;
        this.consumed = _savedData.consumed;
        this.hasAddedResources = _savedData.hasAddedResources;
    }

    /// <summary>
    /// Stages already consumed never reach the manager.
    /// </summary>
    public virtual void StartTutorial(bool _skipQueue = false)
    {
        if (!this.consumed)
        {
            this.myManager.TryStartModule(this, _skipQueue);
        }
    }

    public virtual void TutorialBegin()
    {
        EventTracker.Instance.TutorialStartEvent(this.GetType().ToString());

        // The first step runs before saving and achievements are disabled.
        this.CurrentStage = 0;
        this.UpdateStages();

        // disable save and achievements during tutorial
        SaveGameManager.Instance.ToggleSaving(false);
        AchievementsManager.Instance.ToggleAchievementsSystem(false);
    }

    public virtual void Resume()
    {
        this.CurrentStage += 1;
        this.UpdateStages();
    }

    /// <summary>
    /// Sets only the in-memory flag; the saved record is not marked consumed, so isTutorialDone for
    /// this type reads whatever is stored.
    /// </summary>
    protected void Skip()
    {
        this.consumed = true;
    }

    protected abstract void UpdateStages();

    /// <summary>
    /// -1 means continue from dialogIndex, and an out-of-range index falls back to the last dialog.
    /// Afterwards dialogIndex points past the one shown: with dialogIndex 0, two calls of
    /// ShowDialog() show dialogs 0 and 1, and ShowDialog(5) with two dialogs shows dialog 1 and
    /// leaves dialogIndex at 2.
    /// </summary>
    public void ShowDialog(int _forceIndex = -1, bool _updateIndex = true)
    {
        if (_forceIndex == -1)
        {
            _forceIndex = this.dialogIndex;
        }

        if (_forceIndex < 0 || _forceIndex >= this.dialogs.Length)
        {
            string errorMessage = string.Format("Tutorial {0} Dialog index {1} is out of range, max: {2}", this.name, _forceIndex, this.dialogs.Length);

            _forceIndex = this.dialogs.Length - 1;
        }

        // A tutorial window takes precedence over text-only, which takes precedence over a speaker
        // dialog.
        if (this.dialogs[_forceIndex].tutorialWindow != null)
        {
            GameFSM.tutorialHelper.ShowTutorialWindow(this.dialogs[_forceIndex].tutorialWindow,
                this.dialogs[_forceIndex].sprite, this);
        }
        else if (this.dialogs[_forceIndex].isOnlyText)
        {
            GameFSM.tutorialHelper.ShowTutorialText(this.dialogs[_forceIndex].key);
        }
        else
        {
            GameFSM.tutorialHelper.ShowTutorialDialog(this.dialogs[_forceIndex].key,
                  this.dialogs[_forceIndex].sprite, this);
        }

        if (_updateIndex)
        {
            this.dialogIndex = _forceIndex;
            this.dialogIndex++;
        }
    }

    protected void RaiseEvent(int _index)
    {
        EventTracker.Instance.TutorialStepEvent(this.GetType().ToString(), _index, false);
    }

    protected void GoToStage(int _stage)
    {
        this.CurrentStage = _stage;
        this.UpdateStages();
    }

    public virtual void Update()
    {
    
    }

    /// <summary>
    /// Only resources failing HasEnoughResource are topped up, by the negation of GetResourceDiff
    /// for that cost.
    /// </summary>
    protected void AddNeededResources(params GFFResourcesCollection[] _resources)
    {
        for(int i = 0; i < _resources.Length; i++)
        {
            if(!GFFResourcesManager.Instance.HasEnoughResource(_resources[i].type, _resources[i].quantity))
            {
                ResourceTypes type = _resources[i].type;
                int diff = GFFResourcesManager.Instance.GetResourceDiff(_resources[i].type, _resources[i].quantity);
                GFFResourcesManager.Instance.TryAdd(type, -diff, null, false, false, true);
            }
        }
    }

    /// <summary>
    /// Guarded by hasAddedResources, which Init loads from the save record; setting it here does
    /// not save it.
    /// </summary>
    protected void AddResourcesOnce(params GFFResourcesCollection[] _resources)
    {
        if (!this.hasAddedResources)
        {
            foreach (GFFResourcesCollection resource in _resources)
            {
                GameFSM.Instance.prefabs.resourcesManager.TryAdd(resource.type, resource.quantity,
                    null, false, true, true);
            }

            this.hasAddedResources = true;
        }
    }

    /// <summary>
    /// _shouldSave is passed as EndModule's _shouldEndThisStage, so false leaves the saved record
    /// unmarked while the in-memory consumed flag is still set.
    /// </summary>
    public virtual void EndTutorialModule(bool _holdQueue = false, bool _shouldSave = true, params System.Type[] _finishAditionalModules)
    {
        this.consumed = true;
        
        EventTracker.Instance.TutorialEndEvent(this.GetType().ToString(), this.CurrentStage);

        this.myManager.EndModule(this, _holdQueue, _shouldSave, _finishAditionalModules);
    }
}
