/*
 * Relays Unity animation events on this GameObject to game code in two ways: one-shot Action
 * callbacks kept in a list per event kind, and ordinary C# events that stay subscribed. Animation
 * clips call the public methods by name. For most kinds, ProcessCallbacksList runs and empties the
 * matching list, then raises the event, so a registered callback fires once while an event
 * subscriber fires on every occurrence. Heavy floor hit, attack start, shout, skill scream, skill
 * FX, jump, taunt and dodge have no list and only raise their event, passing along any float or
 * Object argument. Awake caches the Animator that MeasureTimeBetweenTwoEventsInCurrentState reads
 * clip event times from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// -------------------------------------------------------------------------------	
// This class notifies an animator that any animation registred NotifierEvent has been raised.
//
// You can use this class easily : Just add it to the same gameobject of the animator you want to notify
// Then to subscribe to events you need to explicitly notify : animatorNotifierComponent.OnHit event.
//
// Pay close attention on that, if you subscribe the animation evvent with the same mechanism as previously,
// you may receive this event several time because several animation are sharing the same event.

public class AnimationNotifier : MonoBehaviour {
    /// <summary>
    /// The handler shapes match the argument kinds a Unity animation event can carry: none, a
    /// float, an Object reference or a string.
    /// </summary>
    public delegate void AnimationNotifyHandler();
    public delegate void AnimationNotifyHandlerWithFloat(float _parameter);
    public delegate void AnimationNotifyHandlerWithObject(UnityEngine.Object _parameter);
    public delegate void AnimationNotifyHandlerWithString(string _parameter);
    
    // These are the multiple callback that can be used to register to animation event
    public event AnimationNotifyHandler OnHit;
    public event AnimationNotifyHandler OnDummyHit;
    public event AnimationNotifyHandler OnSkillHit;

    public event AnimationNotifyHandler OnDummyBlock;
    public event AnimationNotifyHandler OnBlock;

    public event AnimationNotifyHandler OnHitGround;
    public event AnimationNotifyHandlerWithFloat OnHeavyHitFloor;

    public event AnimationNotifyHandler OnMovementStart;
    public event AnimationNotifyHandler OnMovementEnd;
    

    public event AnimationNotifyHandlerWithFloat OnAttackStart;
    public event AnimationNotifyHandlerWithObject OnShout;
    public event AnimationNotifyHandler OnSkillScream;
    public event AnimationNotifyHandlerWithObject OnSkillFx;
    public event AnimationNotifyHandler OnDodge;
    public event AnimationNotifyHandler OnTaunt;
    public event AnimationNotifyHandler OnJump;

    public event AnimationNotifyHandler OnStandUp;
    public event AnimationNotifyHandler OnSkillTickIncrease;
    public event AnimationNotifyHandler OnPresentationFinishes;

    public event AnimationNotifyHandler OnWeaponFX;

    /// <summary>
    /// One-shot lists, one per event kind. The capacity of 3 only presizes the list and does not
    /// limit how many callbacks can register. Each list is emptied the next time its event method
    /// runs.
    /// </summary>
    private List<Action> hitCallbacks = new List<Action>(3);
    private List<Action> dummyHitCallbacks = new List<Action>(3);
    private List<Action> skillHitCallbacks = new List<Action>(3);
    private List<Action> blockCallbacks = new List<Action>(3);
    private List<Action> dummyBlockCallbacks = new List<Action>(3);
    private List<Action> hitGroundCallbacks = new List<Action>(3);
    private List<Action> movementStartCallbacks = new List<Action>(3);
    private List<Action> movementEndCallbacks = new List<Action>(3);
    private List<Action> standUpCallback = new List<Action>(3);
    private List<Action> skillTickIncreaseCallback = new List<Action>(3);
    private List<Action> presentationFinishesCallback = new List<Action>(3);
    
    private List<Action> weaponFXCallback = new List<Action>(3);

    /// <summary>
    /// Set in Awake and null if the GameObject has no Animator; only the timing measurement uses
    /// it.
    /// </summary>
    private Animator myAnimator;
    
    void Awake()
    {
        myAnimator = GetComponent<Animator>();
    }

    /// <summary>
    /// No duplicate or null check: adding the same Action twice runs it twice on the next hit. A
    /// null entry makes reading Target throw; the outer handler logs it and skips Clear, so later
    /// entries do not run and the null stays queued.
    /// </summary>
    public void RegistreHitCallback(Action _hitCallback)
    {
        hitCallbacks.Add(_hitCallback);
    }
    public void RegistreDummyHitCallback(Action _hitCallback)
    {
        dummyHitCallbacks.Add(_hitCallback);
    }
    public void RegistreSkillHitCallback(Action _skillHitCallback)
    {
        skillHitCallbacks.Add(_skillHitCallback);
    }
    public void RegistreBlockCallback(Action _blockCallback)
    {
        blockCallbacks.Add(_blockCallback);
    }
    public void RegistreDummyBlockCallback(Action _dummyBlockCallback)
    {
        dummyBlockCallbacks.Add(_dummyBlockCallback);
    }
    public void RegistreHitGroundCallback(Action _hitGroundCallback)
    {
        hitGroundCallbacks.Add(_hitGroundCallback);
    }
    public void RegisterMovementStartCallback(Action _movementStartCallback)
    {
        movementStartCallbacks.Add(_movementStartCallback);
    }
    public void RegisterMovementEndCallback(Action _movementEndCallback)
    {
        movementEndCallbacks.Add(_movementEndCallback);
    }
    public void RegisterStandUpCallback(Action _movementEndCallback)
    {
        standUpCallback.Add(_movementEndCallback);
    }
    public void RegisterSkillTickIncrease(Action _skillTickIncreaseCallaback)
    {
        skillTickIncreaseCallback.Add(_skillTickIncreaseCallaback);
    }
    public void RegisterPresentationFinishesCallback(Action _presentationFinishesCallback)
    {
        presentationFinishesCallback.Add(_presentationFinishesCallback);
    }
    /// <summary>
    /// Empties the one-shot lists below so queued callbacks never run; subscribers to the C# events
    /// stay attached.
    /// </summary>
    public void RemoveAllCallbacks()
    {
        hitCallbacks.Clear();
        dummyHitCallbacks.Clear();
        blockCallbacks.Clear();
        dummyBlockCallbacks.Clear();
        hitGroundCallbacks.Clear();
        movementStartCallbacks.Clear();
        movementEndCallbacks.Clear();
        standUpCallback.Clear();
        skillHitCallbacks.Clear();
        skillTickIncreaseCallback.Clear();
        presentationFinishesCallback.Clear();
    }

    /// <summary>
    /// Drops only pending plain hit callbacks; dummy hit and skill hit callbacks stay queued.
    /// </summary>
    public void RemoveHitCallbacks()
    {
        hitCallbacks.Clear();
    }    
    
    public void RemoveHitGroundCallbacks()
    {
        hitGroundCallbacks.Clear();
    }

    public void RemoveSkillHitCallbacks()
    {
        skillHitCallbacks.Clear();
    }

    /// <summary>
    /// Invoked by name from an animation event: queued hit callbacks run once, then OnHit
    /// subscribers are notified.
    /// </summary>
    public void AttackHitAnimationEvent()
    {
        ProcessCallbacksList(hitCallbacks, OnHit);
    }

    public void AttackDummyHitAnimationEvent()
    {
        ProcessCallbacksList(dummyHitCallbacks, OnDummyHit);
    }

    public void SkillHitAnimationEvent()
    {
        ProcessCallbacksList(skillHitCallbacks, OnSkillHit);
    }

    public void BlockAnimationEvent()
    {
        ProcessCallbacksList(blockCallbacks, OnBlock);
    }

    public void DummyBlockAnimationEvent()
    {
        ProcessCallbacksList(dummyBlockCallbacks, OnDummyBlock);
    }

    public void HitGroundEvent()
    {
        ProcessCallbacksList(hitGroundCallbacks, OnHitGround);
    }
    
    /// <summary>
    /// Has no one-shot list, so only current subscribers receive _option, and with none subscribed
    /// the call does nothing.
    /// </summary>
    public void HeavyHitFloorEvent(float _option)
    {
        if (OnHeavyHitFloor != null)
        {
            OnHeavyHitFloor(_option);
        }
    }
    
    public void AttackStartEvent(float _value)
    {
        if (OnAttackStart != null)
        {
            OnAttackStart(_value);
        }
    }   
    
    /// <summary>
    /// The Object comes from the animation event's object reference and is passed on unchanged;
    /// nothing checks that it is an AudioClip.
    /// </summary>
    public void ShoutEvent(UnityEngine.Object _audioClip)
    {
        if (OnShout != null)
        {
            OnShout(_audioClip);
        }
    }   
    
    public void SkillScreamEvent()
    {
        if (OnSkillScream != null)
        {
            OnSkillScream();
        }
    }
    
    public void SkillFxEvent(UnityEngine.Object _audioClip)
    {
        if (OnSkillFx != null)
        {
            OnSkillFx(_audioClip);
        }
    }
    
    public void JumpEvent()
    {
        if (OnJump != null)
        {
            OnJump();
        }
    }
    
    public void TauntEvent()
    {
        if (OnTaunt != null)
        {
            OnTaunt();
        }
    }
    
    public void DodgeEvent()
    {
        if (OnDodge != null)
        {
            OnDodge();
        }
    }

    public void MovementStartEvent()
    {
        ProcessCallbacksList(movementStartCallbacks, OnMovementStart);
    }

    public void MovementEndEvent()
    {
        ProcessCallbacksList(movementEndCallbacks, OnMovementEnd);
    }

    public void StandUpEvent()
    {
        ProcessCallbacksList(standUpCallback, OnStandUp);
    }

    public void SkillTickIncreaseEvent() 
    {
        ProcessCallbacksList(skillTickIncreaseCallback, OnSkillTickIncrease);
    }
    
    /// <summary>
    /// Animation events must name this method exactly, without the Event suffix the other handlers
    /// use.
    /// </summary>
    public void PresentationFinish() 
    {
        ProcessCallbacksList(presentationFinishesCallback, OnPresentationFinishes);
    }
    
    public void WeaponFxAnimationEvent()
    {
        ProcessCallbacksList(weaponFXCallback, OnWeaponFX);
    }
    
    /// <summary>
    /// Runs each one-shot callback once, then raises the matching event. Callbacks whose Target is
    /// null are skipped; static methods have a null Target, so they are never invoked. If a
    /// callback throws, the exception is logged, the remaining callbacks still run and the list is
    /// then cleared. The event is raised in both cases.
    /// </summary>
    private void ProcessCallbacksList(List<Action> _callbacks, AnimationNotifyHandler _event)
    {
        try
        {
            // Count is read on every pass, so a callback that registers another on the same list
            // gets that one run in this same pass, and it is then cleared too.
            for (int i = 0; i < _callbacks.Count; i++)
            {
                Action c = _callbacks[i];
                if (c.Target == null)
                {
                    continue;
                }
                try
                {
                    c();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, this);
                }
            }
            // Clearing after the loop makes every registration one-shot; a caller must register
            // again before the next occurrence.
            _callbacks.Clear();
        }
        catch (Exception e)
        {
            Debug.LogException(e, this);
        }

        // The event is raised after the list is cleared, so a subscriber that registers a callback
        // here has it queued for the next occurrence, not run now.
        if (_event != null)
        {
            _event();
        }
    }
    
    public float  MeasureTimeBetweenTwoEventsInCurrentState(string _event1, string _event2)
    {
        // Reads only layer 0 and uses its first clip, so a clip must be playing on that layer or
        // indexing clipInfo[0] throws.
        AnimatorClipInfo[] clipInfo = myAnimator.GetCurrentAnimatorClipInfo(0);

        AnimationClip clip = clipInfo[0].clip;
        AnimationEvent[] events = clip.events;
        // -1 marks a name that was not found and still enters the subtraction below.
        float Event1Time = -1;
        float Event2Time = -1;
        // If a name appears more than once, the last matching event's time wins. Because of the
        // else-if, passing the same name for both arguments sets only Event1Time, so a match at
        // 0.4 gives -1 - 0.4 = -1.4.
        foreach (AnimationEvent ae in events)
        {
            if (ae.functionName == _event1)
            {
                Event1Time = ae.time;
            }
            else if (ae.functionName == _event2)
            {
                Event2Time = ae.time;
            }
        }

        // Times are in seconds along the clip: _event1 at 0.2 and _event2 at 0.5 give 0.3. The
        // result is negative if _event2 comes first. A missing _event2 with _event1 at 0.2 gives
        // -1.2.
        return Event2Time - Event1Time;
    }
}
