/*
 * Drives a city fighter's idle training loop, its sound effects and its head look-at IK. OnEnable
 * hooks animation notifier events and the task manager's manual-task event to handlers, and
 * OnDisable removes them. StartTraining plays Idle and runs a coroutine that waits, fires the
 * attack trigger, sometimes plays an attack sound and restarts itself until StopTraining clears
 * the flag. Initialize fetches the Animator, so it must run before StartTraining, StopTraining or
 * the IK pass use it. A training or leveling-up task aimed at this fighter stops its training.
 */
using UnityEngine;
using System.Collections;
using Reborn.TaskManaging;

public class FighterCityController : MonoBehaviour
{
    public FXHitContainerCity fxContainer;
    
    private Animator myAnimator;
    private bool alreadyTraining = false;
    private Transform lookAtTarget;
    private float currentWeight;
    private Coroutine trainingCoroutine;
    private const string ATTACK_PARAMETER="attack";
    private AnimationNotifier animationNotifier;
    private CityFighter myCityFighter;

    [Tooltip("Most of the sounds will be modified by this pitch. Must in in sync qith the combat one")]
    public float defaultPitchMultiplier=1;

    public bool allowLookAt = true;

    /// <summary>
    /// Passed as the body, head, eyes and clamp weights of SetLookAtWeight, so the head and eyes
    /// turn far more than the body.
    /// </summary>
    private Vector4 ikWeights = new Vector4(0.1f,0.5f,0.8f,0.8f);

    private void Awake()
    {
        myCityFighter = GetComponent<CityFighter>();
    }

    public void Initialize()
    {
        myAnimator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        animationNotifier = GetComponent<AnimationNotifier>();
        if (animationNotifier != null)
        {
            animationNotifier.OnAttackStart += HandleOnAttackStart;
            animationNotifier.OnTaunt += HandleOnTaunt;
            animationNotifier.OnDummyBlock += HandleOnDummyBlock;
            animationNotifier.OnShout += HandleOnShout;

        }

        // The manual-task hook is made only if the task manager already exists when this component
        // is enabled.
        if(TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnManualTask;
        }
    }

    private void HandleOnAttackStart(float _value)
    {
        SoundManager.Instance.Play3DSound(fxContainer.GetSoundClip(fxContainer.attackStart),transform.position, UnityEngine.Random.Range(0.8f, 1.2f),SoundManager.SoundMangerAudiomixers.FX);
    }

    private void HandleOnShout(Object _parameter)
    {
        // The animation event may carry its own clip; when it carries none or a non-clip object, a
        // random shout is used instead.
        AudioClip shoutSound =_parameter as AudioClip;

        if (shoutSound == null)
        {
            shoutSound = fxContainer.GetSoundClip(fxContainer.shouts);
        }

        SoundManager.Instance.Play2DSound(shoutSound,defaultPitchMultiplier, SoundManager.SoundMangerAudiomixers.Alert);
    }

    private void HandleOnDummyBlock()
    {
        SoundManager.Instance.Play2DSound(fxContainer.GetSoundClip(fxContainer.soundFxMetal),defaultPitchMultiplier, SoundManager.SoundMangerAudiomixers.Alert);
    }

    private void HandleOnTaunt()
    {
        SoundManager.Instance.Play2DSound(fxContainer.GetSoundClip(fxContainer.shouts),defaultPitchMultiplier, SoundManager.SoundMangerAudiomixers.Alert);
    }

    private void OnDisable()
    {
        if (animationNotifier != null)
        {
            animationNotifier.OnAttackStart -= HandleOnAttackStart;
            animationNotifier.OnTaunt -= HandleOnTaunt;
            animationNotifier.OnDummyBlock -= HandleOnDummyBlock;
            animationNotifier.OnShout -= HandleOnShout;
        }

        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnManualTask;
        }

    }

    public void StartTraining()
    {
        // The flag keeps repeated calls from starting a second, parallel training loop.
        if (!alreadyTraining)
        {
            myAnimator.Play("Idle");
            trainingCoroutine = StartCoroutine(Training());
            alreadyTraining = true;
        }
    }

    public void StopTraining()
    {
        if(trainingCoroutine!=null)
        {
            StopCoroutine(trainingCoroutine);
            trainingCoroutine = null;
        }
        // Cleared even when no coroutine handle exists, so a running loop sees it at its restart
        // check and ends.
        alreadyTraining = false;
        myAnimator.Play("Idle");
    }

    public void ToogleLookAt(Transform _lookAtTarget)
    {
        // With allowLookAt off, calls are ignored and the existing target is kept; passing null
        // clears the target only when allowed.
        if (allowLookAt)
        {
            lookAtTarget = _lookAtTarget;
        }
    }

    private IEnumerator Training()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 7f));

        myAnimator.SetTrigger(ATTACK_PARAMETER);

        // Plays the attack sound on roughly 30% of attacks.
        if (UnityEngine.Random.Range(0f, 1f) > 0.7f)
        {
            SoundManager.Instance.Play3DSound(fxContainer.GetSoundClip(fxContainer.attackStart),transform.position, UnityEngine.Random.Range(0.8f,1.15f),SoundManager.SoundMangerAudiomixers.FX);
        }

        if (alreadyTraining)
        {
           // Each pass starts a fresh coroutine and stores it, so StopTraining always stops the
           // current run.
           trainingCoroutine =  StartCoroutine(nameof(Training));

        }
    }

    void OnAnimatorIK(int layerIndex)
    {
        if (lookAtTarget != null)
        {
            if (myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                myAnimator.SetLookAtWeight(currentWeight, ikWeights.x, ikWeights.y, ikWeights.z, ikWeights.w);
                myAnimator.SetLookAtPosition(lookAtTarget.position);
                // Eases the weight toward 1: at 60 fps it closes about 0.55% of the gap per frame,
                // so from 0 it reaches roughly 0.5 after two seconds.
                currentWeight = Mathf.Lerp(currentWeight, 1, Time.deltaTime * 0.33f);
            }
            else
            {
                // Leaving Idle drops the look-at at once, so it fades back in from zero on the
                // next return to Idle.
                currentWeight = 0;
            }
        }
        else
        {
            currentWeight = 0;
        }
    }

    private void HandleOnManualTask(Task<TaskTypes> _task)
    {
        // Only training and leveling-up tasks interrupt the idle training loop.
        if (_task.type != TaskTypes.TRAINING && _task.type!=TaskTypes.LEVELING_UP)
        {
            return;
        }

        if (_task.GetTarget() != null)
        {
            CityFighter entity = _task.GetTarget() as CityFighter;

            // Matches on data id, not on the entity reference.
            if (entity.Data.id == myCityFighter.Data.id)
            {
                StopTraining();
            }
        }
    }
}
