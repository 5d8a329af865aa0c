/*
 * Abstract task properties with a completion sound and an icon; subclasses decide CanCreateTask.
 */
using Reborn.TaskManaging;
using UnityEngine;

public abstract class GFFTaskProperty : TaskProperties<TaskTypes>
{
    public AudioClip audioClipWhenCompleted;

    public Sprite icon;

    public abstract bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg);

    /// <summary>
    /// Plays the completion clip on the interface mixer, but only when one is assigned.
    /// </summary>
    public override void DoTaskAction(Task<TaskTypes> _task)
    {
        if (audioClipWhenCompleted != null)
        {
            SoundManager.Instance.Play2DSound(audioClipWhenCompleted, SoundManager.SoundMangerAudiomixers.INTERFACE);
        }
    }
}
