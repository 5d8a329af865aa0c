/*
 * Runs one timed fighter action as a spawned GameObject. CreateNewActionController loads a prefab,
 * parents the copy to the target (or the executer) and initializes it; StartExecutingAction then
 * plays the sound, raises OnActionStarts and listens for fighter removal. Subclasses call
 * EndAction when their work is done, which sets hasFinished. The next Update then calls
 * RemoveAction, which runs the one-shot end callback, raises OnActionFinishes, unsubscribes and
 * destroys the object. CancelAction and the removal of the target cut this path short, and the
 * virtual AI hooks default to neutral answers.
 */
using System.Collections;
using UnityEngine;

public class ActionController : MonoBehaviour
{
    [System.Serializable]
    public class SerializableAction
    {
        public ActionController actionController;
        public string actionControllerResourcesPath;
        public float value;

        public SerializableAction() { }

        /// <summary>
        /// The Resources path wins whenever it is set, and the direct reference is used only when
        /// the path is empty. Returns null if both are missing or the load finds nothing.
        /// </summary>
        public ActionController LoadAction()
        {
            ActionController aController = null;
            if (string.IsNullOrEmpty(actionControllerResourcesPath) && actionController != null)
            {
                aController = actionController;
            }
            else if (!string.IsNullOrEmpty(actionControllerResourcesPath))
            {
                aController = Resources.Load<ActionController>(actionControllerResourcesPath);
                if (aController == null)
                {
                    return null;
                }
            }

            return aController;
        }
    }

    protected const int AI_EVALUATION_MAX_WEIGHT = 2;
    private static int DEFAULT_ANIM_INDEX = 4;

    public delegate void ActionControllerEventHandler(ActionController _skillConctroller);

    public event ActionControllerEventHandler OnActionFinishes;
    public event ActionControllerEventHandler OnActionStarts;

    public event System.Action<ActionController, bool> OnRefresh;

    public AbstractFighter Target { get; protected set;}
    public AbstractFighter Executer {get; protected set;}
    public Vector3 TargetPosition { get; protected set;}
    public bool AlreadyStarted { get; protected set;}

    public string animationSelectorParameter = "animationSelectionSkill";
    public int animationSelectionIndex;
    public string triggerName = "doSkill";

    public AudioClip actionSound;

    public SerializableAction Action {get; private set;}
    public int Level { get; private set; }
    public bool Interrupted { get; private set; }
    protected bool hasFinished;
    protected System.Action endCallback;
    protected Hashtable context;

    /// <summary>
    /// Instantiates a copy of the loaded prefab. The context is assigned before InitializeAction so
    /// that overrides can already read it through GetContextEntry.
    /// </summary>
    public static T CreateNewActionController<T>(SerializableAction _action, int actionLevel, AbstractFighter _executer, AbstractFighter _target, Vector3 _positon = default(Vector3), Hashtable _context = null) where T : ActionController
    {
        T aPrefab = _action.LoadAction() as T;
        T action = Instantiate(aPrefab);

        Transform targetTransform;
        if(_target != null)
        {
            targetTransform = _target.transform;
        }
        else
        {
            targetTransform = _executer.transform;
        }

        // The copy is parented to the target, or to the executer when there is no target, and
        // placed at that transform's origin.
        Transform _parent = targetTransform;
        action.transform.SetParent(_parent);
        action.transform.localPosition = Vector3.zero;

        action.context = _context;

        action.InitializeAction(_action, actionLevel, _executer, _target, _positon);

        return action;
    }

    /// <summary>
    /// A null target falls back to the executer, so Target is non-null after this call and
    /// ApplyToMyself returns true for self-cast actions.
    /// </summary>
    public virtual void InitializeAction(SerializableAction _action, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
    {
        Executer = _executer;
        Target = _target != null ? _target : Executer;
        TargetPosition = _targetPosition;
        Action = _action;
        Level = level; 
    }

    /// <summary>
    /// Polls each frame and removes the action as soon as HasFinished reports true, so EndAction
    /// itself never destroys anything.
    /// </summary>
    protected virtual void Update()
    {
        if(HasFinished())
        {
            RemoveAction();
        }
    }

    /// <summary>
    /// When _manual is true, the end callback and OnActionFinishes are skipped; RemoveAction is
    /// called this way when the target is removed. When _destroyAuto is false, the object stays
    /// alive and stays subscribed to OnFighterRemoved.
    /// </summary>
    protected virtual void RemoveAction(bool _manual = false, bool _destroyAuto = true)
    {
        if(!_manual)
        {
            if (endCallback != null)
            {
                // Cleared after the call so that the callback runs at most once.
                endCallback();
                endCallback = null;
            }

            if (OnActionFinishes != null)
            {
                OnActionFinishes(this);
            }
        }

        if(_destroyAuto)
        {
            CombatManager.Instance.OnFighterRemoved -= CombatManager_Instance_OnFighterRemoved;
            Destroy(gameObject);
        }

    }

    /// <summary>
    /// Only the first call has any effect, so a later call with another callback is ignored. The
    /// OnFighterRemoved subscription made here is undone only in RemoveAction with _destroyAuto
    /// set.
    /// </summary>
    public virtual void StartExecutingAction(System.Action _callback = null)
    {
        if(AlreadyStarted)
        {
            return;
        }
        AlreadyStarted = true;
        endCallback = _callback;
        SoundManager.Instance.Play2DSound(actionSound, SoundManager.SoundMangerAudiomixers.FIGHTERS);
        if(OnActionStarts != null)
        {
            OnActionStarts(this);
        }

        CombatManager.Instance.OnFighterRemoved += CombatManager_Instance_OnFighterRemoved;
    }

    /// <summary>
    /// Resetting the trigger keeps a pending skill animation from firing after the action is gone.
    /// Setting hasFinished directly lets Update remove the action on the next frame.
    /// </summary>
    protected virtual void Interrupt()
    {
        Interrupted = true;

        if(!string.IsNullOrEmpty(triggerName))
        {
            Executer.MyAnimator.ResetTrigger(triggerName);
        }
        hasFinished = true;
    }

    /// <summary>
    /// EndAction must run first: Interrupt sets hasFinished, and EndAction does its replay tick
    /// only while hasFinished is still false.
    /// </summary>
    public void CancelAction()
    {
        EndAction();
        Interrupt();
    }

    public void ClearCallback()
    {
        endCallback = null;
    }

	//Nuevo parámetro: _playDefault, por si acaso alguno de sus ejecuciones necesitase
	//reproducir la animación default (DEFAULT_ANIM_INDEX), así volviendo a utilizar el código del padre
    protected virtual void PlayActionAnim(bool _playDefault = false)
    {
        //Solo para el caso de la animación default..
        if(_playDefault)
        {
            Executer.MyAnimator.SetInteger(animationSelectorParameter, DEFAULT_ANIM_INDEX);
        }
        else
        {
            Executer.MyAnimator.SetInteger(animationSelectorParameter, animationSelectionIndex);
        }
        
        // The selector integer is set before the trigger fires, then the executer's idle selector
        // is refreshed from GetIdleAnimation(true).
        Executer.MyAnimator.SetTrigger(triggerName);

        int idleAnim = (int)Executer.GetIdleAnimation(true);
        Executer.MyAnimator.SetInteger(Executer.animationSelectionIdleParamater, idleAnim);
    }

    protected virtual void Refresh(bool _positiveChange = false)
    {
        if(this.OnRefresh != null)
        {
            this.OnRefresh(this, _positiveChange);
        }
    }
    #region effect conditions handlers

    /// <summary>
    /// Each handler removes itself from its event before starting, so one subscription starts the
    /// action at most once.
    /// </summary>
    private ActionController HandleOnReadyToExecuteSkill(AbstractFighter _who)
    {
        Executer.OnReadyToExecuteSkill -= HandleOnReadyToExecuteSkill;
        StartExecutingAction();

        return this;
    }

    private void HandleOnAttackReceived(AbstractFighter _fighter, AttackTypes _attackType, float _damage)
    {
        Target.OnAttackReceived -= HandleOnAttackReceived;
        StartExecutingAction();
    }

    private AbstractFighter.AttackResult HandleOnAttackReceivedInEnemies(AbstractFighter.AttackResult _attackResult)
    {
        Executer.OnAttack -= HandleOnAttackReceivedInEnemies;
        StartExecutingAction();
        return _attackResult;
    }

    #endregion

    /// <summary>
    /// Matches fighters by id rather than by reference. Ends the action and removes it manually, so
    /// neither OnActionFinishes nor the end callback is raised, but the object is still destroyed.
    /// </summary>
    private void CombatManager_Instance_OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
    {
        if(_fighter.GetFighterId() == Target.GetFighterId())
        {
            EndAction();
            RemoveAction(true);
        }
    }

    public bool ApplyToMyself()
    {
        return Target == Executer;
    }

    /// <summary>
    /// Only the first call sets hasFinished and advances the replay tick count, so repeated calls
    /// are harmless. The this != null test uses Unity's overloaded equality, which is false for a
    /// destroyed object.
    /// </summary>
    protected virtual void EndAction()
    {
        if(!hasFinished)
        {
            hasFinished = true;
	        if (this != null) {
	            string animationDescription = null;
	            CombatManager.Instance.ReplayManager.IncrementTickCount(animationDescription);
	        }
        }
    }

	/// <summary>
	/// Determines whether this instance has finished.
	/// </summary>
	/// <returns><c>true</c> if this instance has finished; otherwise, <c>false</c>.</returns>
	public bool HasFinished() {
		return hasFinished;
	}

    public void HackTargetPosition(Vector3 _newPosition)
    {
        TargetPosition = _newPosition;
    }

    #region AI code

    /// <summary>
    /// Defaults for the AI are no readable effect, no error, weight 0 and position Vector3.zero,
    /// and subclasses override them.
    /// </summary>
    public virtual string GetReadableEffect(bool _positive)
    {
        return string.Empty;
    }

    /// <summary>
    /// Takes over the other action's executer and target; the base class copies nothing else.
    /// </summary>
    public virtual void MergeWith(ActionController _action)
    {
        Executer = _action.Executer;
        Target = _action.Target;
    }

    public virtual string DoErrorsCheckBeforeApply()
    {
        return null;
    }

    public virtual int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        return 0;
    }

    public virtual Vector3 GetAISkillPositionForFloorSkills(AbstractFighter _executer, AbstractFighter _triggerTarget, ActiveSkillSO _skill, SkillAIEvaluationTrigger _trigger, out string _error)
    {
        _error = null;
        return Vector3.zero;
    }
    #endregion

    public virtual bool CanBeInterrupted()
    {
        return false;
    }

    public virtual bool ShouldInterrupt()
    {
        return false;
    }

    /// <summary>
    /// A missing key gives default(T), while a stored value of another type throws on the cast.
    /// </summary>
    public T GetContextEntry<T>(string _key)
    {
        if(context.ContainsKey(_key))
        {
            return (T)context[_key];
        }
        else
        {
            return default(T);
        }
    }

    /// <summary>
    /// Plays the animation only when the executer is idle outside its own turn, or when its FSM is
    /// in the executeManualAction state.
    /// </summary>
    protected static void TryPlayAnimHelper(ActionController _actionController, bool _playDefaultAnim = false)
    {
        AbstractFighter _abstractFighter = _actionController.Executer;
        bool fighterIsIdle = _abstractFighter.IsIdle() && !_abstractFighter.IsMyTurn();
        bool playerUsingSkill = _abstractFighter.Fsm.GetCurrentState() == _abstractFighter.executeManualAction;
        bool execute = fighterIsIdle || playerUsingSkill;
        if (execute)
        {
            _actionController.PlayActionAnim(_playDefaultAnim);
        }
    }
}
