/*
 * Drives one combat unit on a hex grid. It holds the unit's combat math, its damage-condition
 * bookkeeping, its turn-step entry points and a finite state machine; the nested state classes
 * (intro, idle, selecting a target, moving, fighting, pushed, fleeing, grounded, dying and others)
 * do the per-frame work. Initialize or InitializeAsBanner runs first, and both call ManualAwake,
 * which caches sibling components, registers the serialized state objects with the FSM and
 * subscribes to the LifeModule kill event. A step starts in DoStartStepActions, which refills
 * movement and attack points and moves an idle fighter into SelectingTarget; control then passes
 * to MovingState or FightingState and ends in EndStepState, which reports back to the
 * TurnsManager. Attacks travel as AttackResult objects: a dice roll, the attack or defense result
 * table, CalculateDamage and finally ApplyDamage, with events letting other components rewrite
 * results along the way.
 */
using GladiatorManager.Enums;
using UnityEngine;
using System.Collections;
using System;
using VALVAVEL.Utils;
using Zalrinix.Hexagons;
using System.Collections.Generic;
using DRAVOLIN;

/// <summary>
/// The RequireComponent attributes make Unity add a LifeModule, AnimationNotifier,
/// HighlightOnSkillDrag and FighterIK whenever a subclass is attached, because ManualAwake and the
/// states read them without null checks. SelectionBase makes a click in the Scene view select this
/// object rather than a child mesh.
/// </summary>
[RequireComponent(typeof(LifeModule))]
[RequireComponent(typeof(AnimationNotifier))]
[RequireComponent(typeof(HighlightOnSkillDrag))]
[RequireComponent(typeof(FighterIK))]
[SelectionBase]
public abstract class AbstractFighter : MonoBehaviour, ITurnTarget
{
#region Attacks Animations
	public enum ATTACK_ANIMATIONS
	{
		FrontRange1 = 0,
		FrontRange2 = 1,
		Back = 2,
		Run = 3,
		Ground = 4,
		Execute = 5
	};
#endregion
#region Hits Animations
	/// <summary>
	/// Written as an int into animationSelectorParameter by ApplyDamage, after GetHitAnimation has
	/// chosen it, so the numeric values are what the animator receives.
	/// </summary>
	public enum HIT_ANIMATIONS
	{
		Front = 0,
		Back = 1,
		Pushed = 2,
		Ground = 3,
		MoveThrough = 4,
		Pulled = 5,
		Dash = 6
	};
#endregion
#region Die Anmations
	/// <summary>
	/// Cast to int into animationSelectorDeathParameter by DeathState.SetAnimatorDie. Wall and
	/// Spikes are only chosen after a pushed death reaches a cell the fighter cannot stay on; Cliff
	/// is chosen when the line walked behind the fighter crosses a cliff cell.
	/// </summary>
	enum DIE_ANIMATIONS
	{
		Front = 0,
		Back = 1,
		Ground = 2,
		Wall = 3,
		Spikes = 4, 
		Pushed = 5,
		Cliff = 6
	};
#endregion
#region Move Animations
	public enum MOVE_ANIMATIONS
	{
		Normal		= 0,
		MoveThrough = 1,
		DodgeLeft	= 2,
		DodgeRight	= 3,
		DodgeBack = 4,
		SideStepF = 5,
		SideStepB = 6,
		MoveBack = 7
	};
#endregion
#region Idle Animations
	/// <summary>
	/// Written into the idle selection parameter. GetIdleAnimation picks among Normal, Ground,
	/// Stunned and Blind, and SowingResultsState writes Win.
	/// </summary>
	public enum IDLE_ANIMATIONS
	{
		Normal = 0,
		Stunned = 1,
		Blind = 2,
		Ground = 3,
		WaitingExecutionWinner = 4,
		WaitingExecutionLooser = 5,
		Win = 6,
		FLYING = 7,
	}
#endregion
#region Memorable deaths
	/// <summary>
	/// None means an ordinary death. FromCounter is set by MarkForMemorableDeath; while either the
	/// executer or the receiver value is not None, snapping is forced off and ApplyDamage skips the
	/// hit animation trigger.
	/// </summary>
	public enum MEMORABLE_DEATHS
	{
		None = -1,
		FromCounter = 0
	}
#endregion

#region Delegates
#region OnAttackReceived
	/// <summary>
	/// Raised by ApplyDamage on every call made while the fighter is alive, including trap hits
	/// where the attacker is null. The damage passed is the amount before currentDamageMultiplier
	/// is applied. ExecuteManualAction listens to it so an interruptible skill ends when the
	/// fighter is hit.
	/// </summary>
	public delegate void AttackReceivedHandler(AbstractFighter _other,AttackTypes _attackType, float _totalDamage);
	public event AttackReceivedHandler OnAttackReceived;
#endregion
#region OnAttack
	/// <summary>
	/// A handler returns the result to continue with. This is a multicast delegate that returns a
	/// value, so when several handlers are attached, the caller receives only the last handler's
	/// return.
	/// </summary>
	public delegate AttackResult AttackHandle(AttackResult _attackResult);
	public event AttackHandle OnAttack; 
#endregion
#region OnPreAttack
	/// <summary>
	/// Invoked in FightingState.Attack for each target right after the result is generated; the
	/// returned object is what gets stored for processing, so a handler can replace the result
	/// before any damage, push or block happens.
	/// </summary>
	public delegate AttackResult PreAttackHandle(AttackResult _attackResult);
	public event PreAttackHandle OnPreAttack; 
#endregion
#region OnCounterReceived
	/// <summary>
	/// Invoked on the fighting fighter after each counter action finishes. If the returned result
	/// has become BLOCK or DODGE, the coroutine raises its expected block or dodge count so the
	/// last wait covers the extra work.
	/// </summary>
	public delegate AttackResult PreCounterHandle(AttackResult _attackResult);
	public event PreCounterHandle OnCounterReceived; 
#endregion
#region OnReadyToExecuteSkill
	public delegate ActionController ReadyToExecuteSkill(AbstractFighter _who);
	public event ReadyToExecuteSkill OnReadyToExecuteSkill; 
#endregion
#region On Clicked
	/// <summary>
	/// Both click events come from the EventTrigger entries added in Awake. They fire only while
	/// the fighter is alive, the tutorial helper is not blocking buttons, and no drag order is
	/// running or just done.
	/// </summary>
	public delegate void ClickedHandler(AbstractFighter _who);
	public event ClickedHandler OnClickedUp;
	public event ClickedHandler OnClickedDown;
#endregion
#region On Ready To Start Step
	/// <summary>
	/// Raised with this fighter as sender each time IdleState is entered; subscribers use it as the
	/// point where the fighter can start a new step.
	/// </summary>
	public event EventHandler OnReadyToStartStep;
#endregion
#region Condition Controller
	/// <summary>
	/// The quantity is the number of controllers of that damage type still registered after the add
	/// or remove, so 0 on removal means the condition has gone.
	/// </summary>
	public delegate void ConditionControllerHandler(ConditionController _condition, int _quantity);
	public event ConditionControllerHandler OnConditionAdded;
	public event ConditionControllerHandler OnConditionRemoved;
#endregion
#region Condition Miss
	/// <summary>
	/// Raised from ApplyDamage when a condition roll does not apply the condition and one of
	/// DoSaveRoll's out flags was set. The bool carries the primary-stat out flag. Conditions aimed
	/// at the attacker itself never raise it.
	/// </summary>
	public delegate void ConditionMissHandler(DamageCondition.DamageConditionSerializable _condition, bool _byReductionModifiers);
	public event ConditionMissHandler OnConditionMiss;
#endregion
#region Hack Successes
	/// <summary>
	/// Lets handlers rewrite the success count rolled in RollDiceForSucceses. The value returned by
	/// the last handler becomes the roll, and a negative value turns the result into a defender
	/// result in GenerateAttackResult.
	/// </summary>
	public delegate int HackSuccesesHandler(int _currentSuccess, AbstractFighter _target);
	public event HackSuccesesHandler OnSuccesesCalculated;
#endregion
#region On Killed
	/// <summary>
	/// Static, so one event carries the death of every fighter. OnExit sets it to null, which drops
	/// all subscribers at once when combat exits.
	/// </summary>
	public static event Action<AbstractFighter> OnKilled;
#endregion
#region On Absorved
	public delegate void AttackAbsorved();
	/// <summary>
	/// Raised by ApplyDamage when the damage was zero or the life module is invulnerable and no
	/// condition was applied on that hit.
	/// </summary>
	public event AttackAbsorved OnAttackAbsorved;
#endregion
#region On Movement Ended
	/// <summary>
	/// After a path end that was not interrupted, the bool is true only when attack points remain
	/// and enemies are in range; an interrupted move reports false.
	/// </summary>
	public delegate void MovementEnded(bool _thereAreEnemiesInRange, AbstractFighter _who);
	public event MovementEnded OnMovementEnded;
#endregion
#region On Movement Started
	/// <summary>
	/// Raised at the end of MovingState.Enter once a movement action controller exists and has been
	/// started.
	/// </summary>
	public delegate void OnMovementStarted(ActionController movementAction);
	public event OnMovementStarted MovementStarted;
#endregion
#endregion
	
#region Exposed Variables
	/// <summary>
	/// Class of this fighter. It selects per-class skill animations, keys defense multipliers when
	/// this fighter is the attacker, and decides whether the name is localized (heroes only).
	/// </summary>
	public FighterTypes type;
	/// <summary>
	/// Evaluated against elapsed seconds both by the snap in LateUpdate and by PushedState, so its
	/// time axis sets how fast both kinds of movement complete.
	/// </summary>
	public CurveScriptableObject pushCurve; 
	public List<PassiveSkillSO> passiveSkills;
	public List<PassiveSkillSO.PassiveSkillSOSerializable> serializablePassiveSkills;
	public List<ActiveSkillSO> activeSkills;
	[Tooltip("Forze fighter lvl. Use < 0 for disable")]
	public int forceLvl = -1;
	
	/// <summary>
	/// Registered as attack modifiers in ManualAwake, so they are rolled against every target this
	/// fighter hits.
	/// </summary>
	public DamageCondition.DamageConditionSerializable[] debugDamageConditions;
	/// <summary>
	/// Read from the result's attacker in ProcessBlock; when true, the result's target loses all of
	/// its remaining attack points.
	/// </summary>
	public bool resetAttackerAttackPointsWhenBlock;
	/// <summary>
	/// In debug builds, when non-empty, RollDiceForSucceses returns these values in order instead
	/// of rolling and wraps around to the first after the last.
	/// </summary>
	public int[] debugSucceses;
	
	/// <summary>
	/// Banners take damage without multipliers, conditions, hit reactions or labels, use their own
	/// transform as head, and leave DeathState.Enter early.
	/// </summary>
	[SerializeField]
	private bool m_isBanner;
	
	/// <summary>
	/// Serialized state instances. ManualAwake registers them with the FSM, and the rest of the
	/// code compares the current state against these exact references, so replacing one at runtime
	/// breaks those checks.
	/// </summary>
	[Space(10)][Header("States")]
	public IntroState introState;
	public IdleState idleState;
	public FightingState fightingState;
	public PushedState pushedState;
	public MovingState movingState;
	public FleeState fleeState;
	public DeathState deathState;
	public SowingResultsState showingResultsState;
	public StunnedState stunnedState;
	public SelectingTarget selectingTarget;
	public EndStepState endStepState;
	public ExecuteManualAction executeManualAction;
	public GroundedState groundedState;
	public DissapearingState dissapearingState;
	public SurrenderState surrenderState;
#endregion
	
	private Transform myTransform;
	/// <summary>
	/// Seconds since the current snap started. It is reset to 0 whenever snapping is switched on
	/// and feeds pushCurve in LateUpdate.
	/// </summary>
	private float snapCurveEvaluationtime;
	/// <summary>
	/// Resting point between actions. LateUpdate pulls toward it, a fresh step resets it to the
	/// current position, and PushedState.Exit sets it to the centre of the cell the fighter ended
	/// on.
	/// </summary>
	private Vector3 desiredFixedPosition;
	private bool snapToDesiredFixedPosition;
	private AbstractFighter selectedEnemy;
	private Transform headTransform;
	/// <summary>
	/// Cell under cachedPosition and its six neighbours; GetPoint recomputes both only when the
	/// queried position changes.
	/// </summary>
	private HexCoord cachedPoint;
	private HexCoord[] cachedNeighbourghs;
	
	/// <summary>
	/// Each counter mirrors the number of registered ConditionControllers for one damage type, so
	/// IsConditionActive answers from an int. SetDamageConditionCounters keeps them in step on
	/// every register and unregister.
	/// </summary>
	private int damageConditionStunCount;
	private int damageConditionBleedCount;
	private int damageConditionBlindCount;
	private int damageConditionCrippleCount;
	private int damageConditionArmorBreakCount;
	private int damageConditionPoisonCount;
	
	private UnityEngine.EventSystems.EventTrigger myEventTrigger;
	
	/// <summary>
	/// Caches transform on first read; later reads skip the engine lookup.
	/// </summary>
	public Transform MyTransform{ 
		get { 
			if (myTransform == null)
				myTransform = this.transform;
			return myTransform;
		} 
		private set { myTransform = value;}
	} 
	
	public LifeModule MyLifeModule {get; private set;}
	public Animator MyAnimator { get; private set; }
	public FighterRotationMovement FighterMovementRotation {get; private set;}
	public NewFighterAI MyAI{get; private set;}
	
	/// <summary>
	/// The side is decided by the GameObject tag, so every side check in this class follows the
	/// tag.
	/// </summary>
	public bool IsPlayer { get { return this.gameObject.CompareTag("Player"); } }
	public bool IsBanner{ get { return m_isBanner; } }
	
	public FSM Fsm { get; private set; }
	
	/// <summary>
	/// Setting it also points the IK at the enemy's transform, or clears the IK target when set to
	/// null.
	/// </summary>
	public AbstractFighter SelectedEnemy { get { return selectedEnemy; } 
		private set{ 
			selectedEnemy = value; 
			if (value != null){
				MyIk.SetTarget(value.MyTransform);
			}else{
				MyIk.SetTarget(null);
			}
		} 
	}

	public FighterStats MyStats { get; private set; }

	public AbstractFighterFXAndSound Fx {get; private set;}
	
	public AnimationNotifier AnimationNotifier {get; private set;}

	public FighterData Data { get; set; }
	
	public FighterEquipment Equipment {get; private set;}
	
	public FighterIK MyIk {get; private set;}
	
	public CombatStatistics MyCombatStatistics{get; private set;}
	
	public Transform Hip {get; private set;}
	
	/// <summary>
	/// Cleared at the start of a step that was not interrupted and set when SelectingTarget leaves
	/// for MovingState or FightingState.
	/// </summary>
	public bool DidSomethingOnLastTurnStep {get; private set;}

	/// <summary>
	/// 1-based order in which fighters of this side were initialized; the first player fighter gets
	/// 1 and the first enemy fighter also gets 1.
	/// </summary>
	public int AddedIndex {get; private set;}
	
	/// <summary>
	/// While true, CanBeInterrupted returns false.
	/// </summary>
	public bool TargetOfSkillLock {get; set;}
	
	public int Kills {get; private set;}
	
	public MEMORABLE_DEATHS MemorableDeathExecuter {get; set;}
	
	public MEMORABLE_DEATHS MemorableDeathReceiver {get; protected set;}

	/// <summary>
	/// Per damage type, the condition modifiers this fighter tries on each target it hits. Several
	/// entries of one type are merged into one when read through GetAllDamageModifiers.
	/// </summary>
	protected Dictionary<DamageTypes, List<DamageCondition.DamageConditionSerializable>> damageModifiers = new Dictionary<DamageTypes, List<DamageCondition.DamageConditionSerializable>>();
	/// <summary>
	/// Per damage type, the conditions currently on this fighter; the list counts drive the
	/// counters above and IsConditionActive.
	/// </summary>
	protected Dictionary<DamageTypes, List<ConditionController>> conditionControllers = new Dictionary<DamageTypes, List<ConditionController>>();
	/// <summary>
	/// Points spent during a step, such as movement and attack. Values are clamped at 0, and a
	/// missing key reads as 0.
	/// </summary>
	protected Dictionary<StatType, int> consumableStatPoints = new Dictionary<StatType, int>();
	/// <summary>
	/// Product of every multiplier registered for an attacker type; a type never registered reads
	/// as 1.
	/// </summary>
	private Dictionary<FighterTypes, float> defenseMultipliersByType = new Dictionary<FighterTypes, float>();
	
	/// <summary>
	/// Starts at float.MaxValue on every axis so the first GetPoint call cannot hit the cache.
	/// </summary>
	private Vector3 cachedPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
	
	/// <summary>
	/// Fighters made to flee by this fighter's attack results. InterruptStep interrupts those still
	/// moving, and each entry is removed when its flee finishes.
	/// </summary>
	private List<AbstractFighter> otherFightersDoingActions = new List<AbstractFighter>();

	public static string seedID = "AbstractFighter";
	private static readonly string HEAD_TRANSFORM_NAME = "Head";
	/// <summary>
	/// GetActiveSkillIndex caps returned indices at this value minus one.
	/// </summary>
	private static readonly int MAX_ACTIVE_SKILLS = 4;
	/// <summary>
	/// Half of this is added along the fighter's forward axis when a push or a pushed death ends on
	/// a border cell, so the fighter stops short of the wall edge.
	/// </summary>
	private static readonly float SNAP_OFFSET_WHEN_WALL_BORDER = 3.5f;
	private static readonly int IDLE_TAG_HASH = Animator.StringToHash("IdleAnimationStateTag");
	/// <summary>
	/// Only incremented in Initialize; each value gives the next AddedIndex for its side.
	/// </summary>
	private static int totalPlayerFightersInitialized = 0;
	private static int totalEnemyFightersInitialized = 0;
	
	[Space(10)][Header("Animator")]
	public string hitAnimatorParameter = "hit";
	public string animationSelectorParameter = "animationSelection";
	public string animationSelectionIdleParamater = "animationSelectionIdle";
	public string animationSelectorDeathParameter = "animationSelectionDeath";
	public string animationMemorableDeathParameter = "memorableDeath";
	
	/// <summary>
	/// In debug builds any value other than 0 replaces the initiative stat, and that includes the
	/// default of -1.
	/// </summary>
	public int debugInitiative = -1;

	private static readonly string DEFAULT_SKILL_ANIMATION_FILE = "Sword_Habilities_Animations";
	private static readonly string DEFAULT_SKILL_ANIMATION_CLIP_NAME = "Skills_General_Invoque_Tactic";
	
	public int InitialPower { get; set; }
	
	public GFFGrid MyGrid{get; protected set;}
	
	/// <summary>
	/// Multiplies incoming damage in ApplyDamage, except damage from conditions.
	/// ModifyDamageMultiplier shifts it by additive steps around 1.
	/// </summary>
	private float currentDamageMultiplier = 1f;
	
	#region Attack Result
	/// <summary>
	/// Carries one attack from the roll to its resolution. After GenerateAttackResult, attacker is
	/// the fighter whose action this result is; for a negative roll that is the defender, so a
	/// counter's attacker is the one who was attacked.
	/// </summary>
	[Serializable]
	public class AttackResult
	{
		public AttackTypes attackType;
		public float damage;
		public int successes;
		public AbstractFighter target;
		public AbstractFighter attacker;
		public int pushedCells;
		public int fleePoints;
		public HexCoord attackerHexpoint;
		public HexCoord targetHexPoint;
		public bool isCritic;
		public bool affectsGrounded;
		/// <summary>
		/// Set by CheckAttackResultTable and passed to CalculateDamage as the custom multiplier. A
		/// BLOCK sets it to 0, and ProcessBlock fires openToCounter only when it is above 0.
		/// </summary>
		public float damageModifier = 1f;
		/// <summary>
		/// Which attack of the step this is, counted from the attack points already spent; see
		/// GenerateAttackResult.
		/// </summary>
		public int succesiveAttacksCounter = 1;
		
		/// <summary>
		/// Compares current life with the raw damage, without invulnerability or
		/// currentDamageMultiplier, so it predicts from the unscaled number only.
		/// </summary>
		public bool TargetWillDie()
		{
			return target.MyLifeModule.GetCurrentLife() <= damage;
		}
		
		public override string ToString()
		{
			// Rich-text colour for the console: cyan when the attacker is a player, yellow
			// otherwise.
			string color = attacker.IsPlayer ? "cyan" : "yellow";
			return string.Format("<color=" + color + ">[AttackResult] {0} From: {1} To:{2} Damage:{3} Succeses:{4} Pushed Cells:{5} Flee Points:{6}</color>", 
				attackType.ToString(), attacker.name, target.name, damage.ToString(), successes.ToString(), pushedCells.ToString(), fleePoints.ToString());
		}
	}
	
	public class CombatStatistics
	{
		public int attacksDone;
		public int attacksFromFightersReceived;
	}
	#endregion
	
	/// <summary>
	/// Runs when the LifeModule reports a kill. It broadcasts the static OnKilled first, then moves
	/// to DeathState with the killer under the "who" key, which DeathState uses to add a kill to
	/// that fighter.
	/// </summary>
	void HandleOnKill (GameObject _who)
	{
		AbstractFighter killer = null;
		if (this.gameObject != this.gameObject)
		{
			killer = _who.GetComponent<AbstractFighter>();
		}

		if (OnKilled != null)
			OnKilled(this);
		
		Fsm.ChangeState(deathState, new Hashtable{{"who", killer}});
	}
	
	/// <summary>
	/// Runs after animation each frame, so the snap overrides the animated position. Lerping from
	/// the current position with a curve value that grows with time makes the fighter converge on
	/// desiredFixedPosition; once the curve returns 1 the fighter sits exactly on it.
	/// </summary>
	protected virtual void LateUpdate() {
	    if( snapToDesiredFixedPosition )
	    {
		    snapCurveEvaluationtime += Time.deltaTime;
	        MyTransform.position = Vector3.Lerp( MyTransform.position, desiredFixedPosition, pushCurve.curve.Evaluate(snapCurveEvaluationtime) );
	    }
	}
	
	/// <summary>
	/// Both pointer handlers apply the same guards: dead fighters, a blocking tutorial and any drag
	/// in progress or just finished all swallow the click.
	/// </summary>
	public void OnPointerDownDelegate(UnityEngine.EventSystems.PointerEventData data)
	{
			if (this.IsDead() || GameFSM.tutorialHelper.blockingButtons)
				return;
			if (DragToGiveOrderController.Dragging || DragToGiveOrderController.DragDone)
				return;
			if (OnClickedDown != null)
			{
				OnClickedDown(this);
			}
	}
	
	public void OnPointerUpDelegate(UnityEngine.EventSystems.PointerEventData data)
	{
			if (this.IsDead() || GameFSM.tutorialHelper.blockingButtons)
				return;
			if (DragToGiveOrderController.Dragging || DragToGiveOrderController.DragDone)
				return;
			if (OnClickedUp != null)
			{
				OnClickedUp(this);
			}
	}
	
	/// <summary>
	/// Editor-only helper that draws a 2-unit blue line behind the fighter, along negative forward,
	/// when it is selected.
	/// </summary>
	void OnDrawGizmosSelected(){
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(this.transform.position, this.transform.position + this.transform.forward * -2f);
	}
	
	#region Damage Conditions
	/// <summary>
	/// Stores what Copy returns, grouped by the condition's damage type; entries with no condition
	/// asset are ignored. Later use counting and merging work on the stored entry.
	/// </summary>
	public void RegisterDamageCondition(DamageCondition.DamageConditionSerializable _damageCondition)
	{
		if (_damageCondition.damageCondition == null)
			return;
		if (!damageModifiers.ContainsKey(_damageCondition.damageCondition.damageType))
		{
			damageModifiers.Add(_damageCondition.damageCondition.damageType, new List<DamageCondition.DamageConditionSerializable>());
		}

		damageModifiers[_damageCondition.damageCondition.damageType].Add(_damageCondition.Copy());
	}

	/// <summary>
	/// Appends the controller, refreshes the counter for its type from the new list length and
	/// reports that length. For example, a second stun gives quantity 2.
	/// </summary>
	public void RegisterConditionController(ConditionController _conditionController)
	{
		DamageTypes type = _conditionController.GetDamageType();
		if (!conditionControllers.ContainsKey(type))
		{
			conditionControllers.Add(type, new List<ConditionController>());
		}

		int quantity = 0;
		conditionControllers[type].Add(_conditionController);
		quantity = conditionControllers[type].Count;
		SetDamageConditionCounters(type, quantity);
		
		if (this.OnConditionAdded != null)
		{
			OnConditionAdded(_conditionController, quantity);
		}
	}

	/// <summary>
	/// Returns the live dictionary, so callers see and can change the real lists.
	/// </summary>
	public Dictionary<DamageTypes, List<ConditionController>> GetAllDamageConditionControllers()
	{
		return conditionControllers;
	}

	/// <summary>
	/// Removes the whole list for the modifier's damage type, not just the given entry, so every
	/// modifier of that type stops being tried on attacks.
	/// </summary>
	public void UnregisterDamageConditions(DamageCondition.DamageConditionSerializable _valuePair)
	{
		if (damageModifiers.ContainsKey(_valuePair.damageCondition.damageType))
		{
			damageModifiers.Remove(_valuePair.damageCondition.damageType); 
		}
	}

	/// <summary>
	/// Does nothing when the type was never registered. Otherwise it removes the controller,
	/// refreshes the counter and fires OnConditionRemoved with the remaining count.
	/// </summary>
	public void UnregisterConditionControllers(ConditionController _conditionController)
	{
		int quantity = 0;

		DamageTypes types = _conditionController.GetDamageType();
		if (conditionControllers.ContainsKey(types))
		{
			conditionControllers[types].Remove(_conditionController); 
			quantity = conditionControllers[types].Count;
			SetDamageConditionCounters(types, quantity);
			
			//Restore the normal idle animation when the condition showing it is gone
			AnimatorStateInfo currentState = MyAnimator.GetCurrentAnimatorStateInfo(0);
			bool inBlindIdle = types == DamageTypes.BLIND && currentState.IsName("IdleBlind");
			bool inStunnedIdle = types == DamageTypes.STUN && currentState.IsName("IdleStunned");
			if (inBlindIdle || inStunnedIdle)
			{
				// The idle pose is restored only when the last controller of the type has gone;
				// another stun or blind still registered keeps the current pose.
				if (quantity == 0)
				{
					int idleAnimation = (int)GetIdleAnimation(true);
					MyAnimator.SetInteger("animationSelectionIdle", idleAnimation);
					MyAnimator.SetTrigger("forceIdle");
					// Grounded fighters keep their ground pose. Others jump straight to IdleNormal
					// rather than waiting for the forceIdle transition.
					if (!IsGrounded())
					{
						MyAnimator.Play("IdleNormal");
					}
				}
			}

			if (this.OnConditionRemoved != null)
			{
				OnConditionRemoved(_conditionController, quantity);
			}
		}
	}

	/// <summary>
	/// Types other than the six listed have no counter; IsConditionActive falls back to the
	/// controller list for them.
	/// </summary>
	private void SetDamageConditionCounters(DamageTypes _damageType, int _newQuantity)
	{
		switch (_damageType) 
		{
		case DamageTypes.STUN:
			damageConditionStunCount = _newQuantity;
			break;
		case DamageTypes.BLEED:
			damageConditionBleedCount = _newQuantity;
			break;
		case DamageTypes.BLIND:
			damageConditionBlindCount = _newQuantity;
			break;
		case DamageTypes.CRIPPLE:
			damageConditionCrippleCount = _newQuantity;
			break;
		case DamageTypes.ARMOR_BREAK:
			damageConditionArmorBreakCount = _newQuantity;
			break;
		case DamageTypes.POISON:
			damageConditionPoisonCount = _newQuantity;
			break;
		}
	}

	/// <summary>
	/// Returns the oldest registered controller of the type, or null when none is registered.
	/// </summary>
	public ConditionController GetActiveConditionController(DamageTypes _damageType)
	{
		ConditionController controller = null;

		if (conditionControllers.ContainsKey(_damageType) && conditionControllers[_damageType].Count > 0)
		{
			controller = conditionControllers[_damageType][0];
		}

		return controller;
	}

	public float GetStatValue(StatType _type)
	{
		return MyStats.GetStat(_type).GetTotalValue();
	}
	
	/// <summary>
	/// Returns one entry per damage type that has modifiers. As a side effect, any type with
	/// several modifiers is merged in place into a single entry.
	/// </summary>
	public DamageCondition.DamageConditionSerializable[] GetAllDamageModifiers()
	{
		List<DamageCondition.DamageConditionSerializable> accumulatedModifiers = new List<DamageCondition.DamageConditionSerializable>();
		foreach (var modifier in damageModifiers) {
			if (modifier.Value.Count > 0)
				accumulatedModifiers.Add(GetAccumulatedDamageModifier(modifier.Key));
		}

		return accumulatedModifiers.ToArray();
	}

	/// <summary>
	/// For a type that was never registered, returns a new empty DamageConditionSerializable.
	/// </summary>
	private DamageCondition.DamageConditionSerializable GetAccumulatedDamageModifier(DamageTypes _damageType)
	{
		DamageCondition.DamageConditionSerializable accumulatedModifier = new DamageCondition.DamageConditionSerializable();
		if (damageModifiers.ContainsKey(_damageType))
		{
			List<DamageCondition.DamageConditionSerializable> modifiers = damageModifiers[_damageType];
			// Several modifiers of one type are merged into one, which replaces them in the list.
			// A single modifier is returned as is, without removal.
			if (modifiers.Count > 1)
			{
				// Each pass merges entry i, removes it and steps i back, so i stays at 0 and the
				// loop drains the list. Three entries take three passes, then the one merged entry
				// is appended.
				for (int i = 0; i < modifiers.Count; i++) {
					accumulatedModifier.MergeWith(modifiers[i]);
					modifiers.RemoveAt(i);
					--i;
				}
				modifiers.Add(accumulatedModifier);
			}
			else{
				// Expects at least one entry; GetAllDamageModifiers only calls this for lists with
				// Count above 0.
				accumulatedModifier = modifiers[0];
			}
		}
		return accumulatedModifier;
	}
	#endregion
	
	#region API

	/// <summary>
	/// The six counted types are answered from their counters; any other type is answered from the
	/// controller list.
	/// </summary>
	public bool IsConditionActive(DamageTypes _damageType)
	{
		bool isconditionActive = false;
		
		switch (_damageType)
		{
		case DamageTypes.STUN:
			isconditionActive = damageConditionStunCount > 0;
			break;
		case DamageTypes.BLEED:
			isconditionActive = damageConditionBleedCount > 0;
			break;
		case DamageTypes.BLIND:
			isconditionActive = damageConditionBlindCount > 0;
			break;
		case DamageTypes.CRIPPLE:
			isconditionActive = damageConditionCrippleCount > 0;
			break;
		case DamageTypes.ARMOR_BREAK:
			isconditionActive = damageConditionArmorBreakCount > 0;
			break;
		case DamageTypes.POISON:
			isconditionActive = damageConditionPoisonCount > 0;
			break;
		default:
			isconditionActive = conditionControllers.ContainsKey(_damageType) && conditionControllers[_damageType].Count > 0;
			break;
		}
		
		return isconditionActive;
	}
	
	/// <summary>
	/// Checks the lists rather than the counters, so types without a counter are covered too.
	/// </summary>
	public bool IsSomeConditionActive()
	{
		bool result = false;
		foreach (var item in conditionControllers)
		{
			if (item.Value.Count > 0)
			{
				result = true;
				break;
			}
		}
		return result;
	}
	
	#region Defense Multiplier For Type
	// You'll get additional damage (in percent) when you are atacked from fighters from the corresponding FighterTypes
	public void RegisterDefenseMultiplierForType(FighterTypes _type, float _quantity)
	{
		// Multipliers compound. Registering 1.2 and then 1.5 for one type stores 1.8, and
		// RollDiceForSucceses multiplies the defender's DEFENSE by the value kept for the
		// attacker's type.
		if (!defenseMultipliersByType.ContainsKey(_type))
		{
			defenseMultipliersByType.Add(_type, 1f);
		}

		defenseMultipliersByType[_type] = defenseMultipliersByType[_type] * _quantity;
	}

	public float GetDefenseMultiplierByType(FighterTypes _type)
	{
		float calculatedMultiplier = 1f;
		if (defenseMultipliersByType.ContainsKey(_type))
		{
			calculatedMultiplier = defenseMultipliersByType[_type];
		}

		return calculatedMultiplier;
	}
	#endregion
	
	/// <summary>
	/// Full setup for a combat fighter: components, grid, side index, initiative, life, skills from
	/// Data, equipment modifiers and animator overrides. It finishes by entering idle and
	/// subscribing OnExit, so it must complete before any step starts.
	/// </summary>
	public virtual void Initialize(GFFGrid _grid, float _lifeProgress, bool _clampMaxHealth)
	{
		ManualAwake();
		
		MyGrid = _grid;
		if (IsPlayer)
		{
			totalPlayerFightersInitialized++;
			AddedIndex = totalPlayerFightersInitialized;
		}
		else
		{
			totalEnemyFightersInitialized++;
			AddedIndex = totalEnemyFightersInitialized;
		}

		float attackStat = this.GetStatValue(StatType.ATTACK);
		float moveStat = this.GetStatValue(StatType.MOVEMENT_POINTS);
		// Initiative is floor(move × attack − armor / 5), then multiplied by the class modifier.
		// For example, move 3, attack 10 and armor 20 give floor(30 − 4) = 26, and a modifier of
		// 1.5 gives 39, which HackBaseValue writes as the stat's base.
		float initialInititative = Mathf.FloorToInt(moveStat * attackStat - this.GetStatValue(StatType.ARMOR) / ARMOR_NUMBER_TWEAK);
		FighterStats.StatEntry initiativeStat = MyStats.GetStat(StatType.INITIATIVE);
		initialInititative = initialInititative * MyStats.GetBaseStat(StatType.INITIATIVE).modiferByClass;
		initiativeStat.HackBaseValue(initialInititative);
		
		// Snapped before desiredFixedPosition is read, so the resting point starts from the
		// snapped position.
		MyGrid.Snap(MyTransform);
		desiredFixedPosition = MyTransform.position;
		MyAI.Initialize(MyGrid);

		float healthStat = MyStats.GetStat(StatType.HEALTH).GetTotalValue();
		MyLifeModule.SetMaxLife(healthStat);

		// Only fighters with Data get clamped life, restored life progress and skills loaded by
		// id; others keep the full max life set above.
		if (Data != null)
		{
			if (_clampMaxHealth)
				MyLifeModule.ClampMaxLife(Data.normalizedHealth);
				
			MyLifeModule.SetLifeProgress(_lifeProgress);

			// Skills that FighterManager cannot load come back null and are skipped.
			foreach (var passiveSkillId in Data.passiveSkills)
			{
				SkillScriptableObject skill = FighterManager.Instance.LoadSkill(passiveSkillId.Key, true);
				if (skill != null)
				{
					this.AddSkill(skill, true);
				}
			}
			foreach (var activeSkillId in Data.activeSkills)
			{
				SkillScriptableObject skill = FighterManager.Instance.LoadSkill(activeSkillId.Key, false);
				if (skill != null)
				{
					this.AddSkill(skill, false);
				}
			}
		}
		
		// Attack modifiers come from the item in the RightWeapon slot, whatever its type, and from
		// the item in the LeftWeapon slot only when it is a shield. Any Weapon component in either
		// slot is given this fighter's AnimationNotifier.
		if (Equipment != null)
		{
			EquipableItem leftHand = Equipment.GetItem(SlotType.RightWeapon);
			if (leftHand != null && leftHand.itemPrefab != null && leftHand.itemPrefab.equipmentInfo != null)
			{
				foreach (var modifier in leftHand.itemPrefab.equipmentInfo.damageModifiers)
				{
					RegisterDamageCondition(modifier);
				}
			}
			
			Weapon weapon = Equipment.GetWeapon();
			if (weapon != null) weapon.Initialize(this.GetComponent<AnimationNotifier>());

			EquipableItem rightHand = Equipment.GetItem(SlotType.LeftWeapon);
			if (rightHand != null && rightHand.itemPrefab != null && rightHand.itemPrefab.equipmentInfo != null && 
				rightHand.itemPrefab.equipmentInfo.type == EquipableType.SHIELD)
			{
				foreach (var modifier in rightHand.itemPrefab.equipmentInfo.damageModifiers)
				{
					RegisterDamageCondition(modifier);
				}
			}
			if (rightHand != null)
			{
				Weapon rightWeapon = rightHand.GetComponent<Weapon>();
				if (rightWeapon != null) rightWeapon.Initialize(this.GetComponent<AnimationNotifier>());
			}
		}
		
		FloorMarksAndShadows shadows = this.GetComponent<FloorMarksAndShadows>();
		if (shadows != null)
			shadows.Initialize();

		// Runs after the skills are added, because it maps each active skill's clip by its index
		// in activeSkills.
		this.LoadAndConfigureSkillsAnimations();
		
		InitialPower = MyStats.GetPower(false);
		Fsm.ChangeState(idleState);
		// Subscribed so OnExit can unsubscribe itself and clear the static OnKilled when combat
		// ends.
		CombatManager.Instance.OnExit += OnExit;
	}
	
	/// <summary>
	/// Minimal setup for a banner: components, grid and max life only, with no initiative, skills,
	/// equipment or state change.
	/// </summary>
	public void InitializeAsBanner(GFFGrid grid) {
		ManualAwake();
		this.MyGrid = grid;
		float healthStat = MyStats.GetStat(StatType.HEALTH).GetTotalValue();
		MyLifeModule.SetMaxLife(healthStat);
	}
	
	/// <summary>
	/// Adds an EventTrigger at runtime whose pointer down and up entries forward to the click
	/// handlers below, so the prefab needs no event wiring of its own.
	/// </summary>
	void Awake()
	{
		FighterMovementRotation = this.GetComponent<FighterRotationMovement>();
		myEventTrigger = gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
		var pointerDownEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
		pointerDownEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
		pointerDownEntry.callback.AddListener(delegate(UnityEngine.EventSystems.BaseEventData data) {
			OnPointerDownDelegate((UnityEngine.EventSystems.PointerEventData)data);
		});
		myEventTrigger.triggers.Add(pointerDownEntry);
		var pointerUpEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
		pointerUpEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;
		pointerUpEntry.callback.AddListener(delegate(UnityEngine.EventSystems.BaseEventData data) {
			OnPointerUpDelegate((UnityEngine.EventSystems.PointerEventData)data);
		});
		myEventTrigger.triggers.Add(pointerUpEntry);
	}
	
	/// <summary>
	/// Shared by both initializers. Each call adds another HandleOnKill subscription to the life
	/// module and registers debugDamageConditions again.
	/// </summary>
	protected void ManualAwake ()
	{
		MyLifeModule = this.GetComponent<LifeModule>();
		MyAnimator = this.GetComponent<Animator>();
		MyAI = this.GetComponent<NewFighterAI>();
		MyIk = this.GetComponent<FighterIK>();
		MyStats = this.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats;
		Fx = this.GetComponent<AbstractFighterFXAndSound>();
		AnimationNotifier = this.GetComponent<AnimationNotifier>();
		Equipment = this.GetComponent<FighterEquipment>();
		MyCombatStatistics = new CombatStatistics();
		MyLifeModule.OnKill += new LifeModule.KilledHandler(HandleOnKill);
		
		// Takes the first transform named Head in the hierarchy. Banners use their own transform,
		// and a fighter with no Head keeps null, which GetHeadPoint replaces with the root
		// transform.
		if (!m_isBanner)
		{
			foreach (var transform in this.GetComponentsInChildren<Transform>())
			{
				if (transform.name.CompareTo(HEAD_TRANSFORM_NAME) == 0)
				{
					headTransform = transform;
					break;
				}
			}
		}
		else
		{
			this.headTransform = transform;
		}
		
		// The FSM knows only the states listed here; a state left out cannot be entered.
		Fsm = FSM.CreateFSM(this);
		Fsm.AddFSMState(idleState, fightingState, movingState, deathState, showingResultsState, stunnedState, selectingTarget, endStepState, 
			pushedState, fleeState, executeManualAction, groundedState, dissapearingState, introState, surrenderState);
		MemorableDeathExecuter = MEMORABLE_DEATHS.None;
		MemorableDeathReceiver = MEMORABLE_DEATHS.None;
		
		foreach (var mod in debugDamageConditions)
		{
			RegisterDamageCondition(mod);
		}
	}

	public int GetFighterLevel()
	{
		return MyStats.GetLevel();
	}
	
	/// <summary>
	/// Range comes from the ATTACK_RANGE stat truncated to int; banners are excluded unless asked
	/// for.
	/// </summary>
	public AbstractFighter[] GetEnemiesInRange(bool includeBanners = false)
	{
		int range = (int)GetStatValue(StatType.ATTACK_RANGE);
		return MyGrid.InAttackRange(this, range, IsPlayer, includeBanners);
	}
	
	/// <summary>
	/// Allowed when not grounded, not stunned and the hex distance is at most the range. For
	/// example, range 2 passes at distance 2 and fails at distance 3.
	/// </summary>
	public bool CanAttackTo(AbstractFighter _target)
	{
		bool result = true;
		
		bool grounded = IsGrounded();
		bool stunned = IsConditionActive(DamageTypes.STUN);
		int range = (int)GetStatValue(StatType.ATTACK_RANGE);
		int distanceToTarget = HexCoord.Distance(GetPoint(), _target.GetPoint());

		result = !grounded && !stunned && !(range < distanceToTarget);
		
		return result;
	}

	/// <summary>
	/// Only the one cell behind the fighter, at exactly the attacker's range along the facing,
	/// counts. A range-1 attacker must stand on the cell directly opposite the facing direction.
	/// </summary>
	public bool IsBack(AbstractFighter _attacker)
	{
		bool result = false;
		
		Vector2 hexDirection = GFFGrid.GetHexForwardDirection(MyTransform.localEulerAngles.y);
		HexCoord fwdDirection = new HexCoord((int)hexDirection.x, (int)hexDirection.y);
		HexCoord myPoint = GetPoint();
		float defenserRange = _attacker.GetStatValue(StatType.ATTACK_RANGE);
		HexCoord backDirection = myPoint - fwdDirection.Scale(defenserRange);
		
		result = _attacker.GetPoint() == backDirection;
		
		return result;
	}
	
	public void ToggleSnapToDesiredPosition(bool _toggle, Vector3 _newDesiredPosition = new Vector3())
	{
		// Memorable deaths and the results pose force snapping off so their own placement is not
		// pulled back.
		if (MemorableDeathExecuter != MEMORABLE_DEATHS.None || MemorableDeathReceiver != MEMORABLE_DEATHS.None)
		{
			_toggle = false;
		}
		
		if (Fsm.GetCurrentState() == showingResultsState)
		{
			_toggle = false;
		}
		
		// A new target also restarts the curve time. When _toggle is true and no position is
		// given, the default Vector3 (the origin) becomes the target.
		if (_toggle)
		{
			desiredFixedPosition = _newDesiredPosition;
			snapCurveEvaluationtime = 0f;
		}
		
		snapToDesiredFixedPosition = _toggle;  
	}

	/// <summary>
	/// Falls back to the root transform when there is no head; with _local it returns the head in
	/// this fighter's local space.
	/// </summary>
	public Vector3 GetHeadPoint(bool _local = false)
	{
		Vector3 targetPoint = Vector3.zero;
		Transform head = GetHead();
		if (head == null)
		{
			head = this.transform;
		}
		
		if (!_local)
		{
			targetPoint = head.position;
		}
		else
		{
			targetPoint = MyTransform.InverseTransformPoint(head.position);
		}
		return targetPoint;
	}
	
	public Transform GetHead()
	{
		return this.headTransform;
	}
	
	/// <summary>
	/// Transform.Find with a plain name only searches direct children. The result is cached, and
	/// while it is null the search is repeated on each call.
	/// </summary>
	public Transform GetHips()
	{
		if (Hip == null)
		{
			Hip = this.transform.Find("Hip");
		}
		return Hip;
	}
	
	/// <summary>
	/// True when any of three holds: the FSM is in groundedState, or the base layer's current or
	/// next animator state is IdleGround. The animator checks catch the pose during transitions
	/// into or out of the state.
	/// </summary>
	public bool IsGrounded()
	{
		bool fsmCondition = Fsm != null && Fsm.GetCurrentState() == groundedState;
		bool animationCondition = MyAnimator != null && MyAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleGround");
		bool nextAnnimationCondition = MyAnimator != null && MyAnimator.GetNextAnimatorStateInfo(0).IsName("IdleGround");
		return fsmCondition || animationCondition || nextAnnimationCondition;
	}

	
	public void ToShowingResults(bool _win, Vector3 _position, Quaternion _rotation)
	{
		Fsm.ChangeState(showingResultsState, new Hashtable{{"win", _win}, {"position", _position}, {"rotation", _rotation}});
	}
	
	public HexCoord GetPoint(Vector3 _offset)
	{
		// Unity's overloaded == null is true for a destroyed component, which returns a fixed
		// sentinel cell instead of touching MyGrid.
		if (this == null)
		{
			return new HexCoord(-999, -999);
		}
		
		Vector3 pos = this.transform.position + _offset;
		// The cache compares the exact position, so any movement recomputes the cell and refills
		// cachedNeighbourghs in place.
		if (pos != cachedPosition)
		{
			cachedPosition = pos;
			cachedPoint = MyGrid.GetPoint(cachedPosition);
			if (cachedNeighbourghs == null)
			{
				this.cachedNeighbourghs = new HexCoord[6];
			}
			this.cachedPoint.Neighbors(ref cachedNeighbourghs);
		}
		return cachedPoint;
	}
	

	public HexCoord GetPoint()
	{
		return GetPoint(Vector3.zero);
	}
	
	/// <summary>
	/// Fills the neighbour cache through GetPoint on first use; afterwards it returns the
	/// neighbours of the last queried position.
	/// </summary>
	public HexCoord[] GetNeighbours()
	{
		if (cachedNeighbourghs == null)
		{
			cachedPoint = GetPoint();
		}
			
		return cachedNeighbourghs;
	}
	
	/// <summary>
	/// Only these four states read autoMode, so all of them switch together.
	/// </summary>
	public void SetAutoMode(CombatManager.AUTO_MODE _autoMode)
	{
		selectingTarget.autoMode = _autoMode;
		fightingState.autoMode = _autoMode;
		fleeState.autoMode = _autoMode;
		endStepState.autoMode = _autoMode;
	}
	
	/// <summary>
	/// Prefers the Data name over the GameObject name; only HERO fighters pass it through
	/// localization.
	/// </summary>
	public string GetFighterName()
	{
		string name = string.Empty;
		
		if (HasData())
		{
			name = Data.name;
		}
		else
		{
			name = this.name;
		}
		
		if (type == FighterTypes.HERO)
		{
			name = RebornLocalization.Get(name);
		}
		
		return name;
	}

	public string GetFighterId()
	{
		string id = string.Empty;

		if (HasData())
		{
			id = Data.id;
		}
		else
		{
			id = this.gameObject.name;
		}

		return id;
	}
	
	public void MarkForMemorableDeath(bool _attacker, AttackResult _attackResult)
	{
		if (_attacker)
		{
			MemorableDeathExecuter = MEMORABLE_DEATHS.FromCounter;
		}
		else
		{
			MemorableDeathReceiver = MEMORABLE_DEATHS.FromCounter;
		}
	}
	
	/// <summary>
	/// Priority is grounded (unless ignored), then stun, then blind. A standing fighter that is
	/// both stunned and blind gets Stunned.
	/// </summary>
	public IDLE_ANIMATIONS GetIdleAnimation(bool _ignoreGrounded = false)
	{
		IDLE_ANIMATIONS result = IDLE_ANIMATIONS.Normal;
		
		if (IsGrounded() && !_ignoreGrounded)
		{
			result = IDLE_ANIMATIONS.Ground;
		}
		else if(IsConditionActive(DamageTypes.STUN))
		{
			result =  IDLE_ANIMATIONS.Stunned;
		}
		else if(IsConditionActive(DamageTypes.BLIND))
		{
			result = IDLE_ANIMATIONS.Blind;
		}
		
		return result;
	}
	
	public bool HasData()
	{
		return Data != null ? true : false;
	}
	
	public void AddedToArenaCelebration()
	{
		MyAnimator.SetTrigger("taunt");
	}
	
	/// <summary>
	/// The callback runs when the animation notifier reports the ground hit of the entry animation.
	/// </summary>
	public void ArenaEnterAnimation(Action _callback, bool _doTaunt = false)
	{
		MyAnimator.SetBool("enterarenaTaunt", _doTaunt);
		MyAnimator.Play("EnterArena");
		this.GetComponent<FloorMarksAndShadows>().FadeInShadows();
		AnimationNotifier.RegistreHitGroundCallback(_callback);
	}
	
	/// <summary>
	/// Checks the same idle tag as IsIdle, by name instead of by hash.
	/// </summary>
	public bool IsInIdleAnimation()
	{
		return MyAnimator.GetCurrentAnimatorStateInfo(0).IsTag("IdleAnimationStateTag");
	}
#endregion
	
	/// <summary>
	/// Unsubscribes itself and clears all OnKilled subscribers when the CombatManager exits.
	/// </summary>
	public void OnExit(CombatManager.EXIT_REASON _reason)
	{
		CombatManager.Instance.OnExit -= OnExit;
		OnKilled = null;
	}
	
	/// <summary>
	/// Players get -1. In multiplayer, a nonzero power recorded for this fighter's id wins;
	/// otherwise a nonzero round power is split by each fighter's share of the summed
	/// GetPower(false). Other matches use GetPower(true) in the same way. For example, a round
	/// power of 300 and a fighter with 50 out of a 150 total gives 100.
	/// </summary>
	public float GetEnemyMissionPower()
	{
		if (IsPlayer)
			return -1f;
		
		float thisEnemyPower = MyStats.GetPower(false);
		var match = CombatManager.Instance.MatchSnapshot;
		if (match.type == MatchTypes.MULTIPLAYER)
		{
			if (HasData())
			{
				var fighterInfo = match.enemyInfo.GetFighter(Data.id);
				if (fighterInfo.power != 0)
				{
					thisEnemyPower = fighterInfo.power;
				}
				else
				{	
					// In this branch a round power of 0 leaves the GetPower(false) value read
					// above.
					float enemyTeamPower = CombatManager.Instance.MatchSnapshot.GetRoundSnapshot(CombatManager.Instance.RoundIndex, false).roundPower; 
					if (enemyTeamPower != 0)
					{
						//Sum of all enemies power
						float totalEnemyTeamPower = 0f;
						var fighters = CombatManager.Instance.GetFighters(IsPlayer);
						foreach (var fighter in fighters)
						{
							totalEnemyTeamPower += fighter.MyStats.GetPower(false);
						}
						float thisEnemyPowerConstribution = MyStats.GetPower(false) / totalEnemyTeamPower;
						thisEnemyPower = thisEnemyPowerConstribution * enemyTeamPower;	
					}
				}
			}
		}
		else
		{
			float enemyTeamPower = CombatManager.Instance.MatchSnapshot.GetRoundSnapshot(CombatManager.Instance.RoundIndex, false).roundPower; 
			if (enemyTeamPower == 0)
			{
				thisEnemyPower = MyStats.GetPower(true);
			}
			else
			{
				//Sum of all enemies power
				float totalEnemyTeamPower = 0f;
				var fighters = CombatManager.Instance.GetFighters(IsPlayer);
				foreach (var fighter in fighters)
				{
					totalEnemyTeamPower += fighter.MyStats.GetPower(true);
				}
				float thisEnemyPowerConstribution = MyStats.GetPower(true) / totalEnemyTeamPower;
				thisEnemyPower = thisEnemyPowerConstribution * enemyTeamPower;
			}
		}
		
		return thisEnemyPower;
	}
	
	/// <summary>
	/// One-shot flag consumed by the next DoStartStepActions, which ends that step immediately.
	/// </summary>
	private bool skipMyTurnVolatil;
	/// <summary>
	/// Delay before the next DelayedStartStep; it is set back to 0 once used.
	/// </summary>
	private float startStepDelayVolatil;

	public void SkipNextTurn()
	{
		skipMyTurnVolatil = true;
	}
	
	/// <summary>
	/// True only when this fighter is stunned, its life percentage is above 0.1, not every fighter
	/// in GetFighters(IsPlayer) is stunned, and no non-banner fighter in GetFighters(!IsPlayer) has
	/// it as its AI priority target.
	/// </summary>
	public bool Ignore()
	{
		bool ignore = false;
		var enemies = CombatManager.Instance.GetFighters(IsPlayer);
		bool allEnemiesStuned = true;
		foreach (var enemy in enemies)
		{
			// Stops at the first fighter that is not stunned, since one such fighter settles the
			// result.
			allEnemiesStuned &= enemy.IsConditionActive(DamageTypes.STUN);
			if (!allEnemiesStuned)
			{
				break;
			}
		}
		bool anyEnemyIsTargetingMe = false;
		var allies = CombatManager.Instance.GetFighters(!IsPlayer);
		foreach (var ally in allies)
		{
			if (ally.IsBanner)
				continue;
			var enemyTarget = ally.MyAI.GetPriorityEnemyIfSet();
			if (enemyTarget == this)
			{
				anyEnemyIsTargetingMe = true;
				break;
			}
		}
		
		ignore = !allEnemiesStuned && IsConditionActive(DamageTypes.STUN) && MyLifeModule.GetPercentage() > 0.1f && !anyEnemyIsTargetingMe;
		return ignore;
	}
	
	/// <summary>
	/// A grounded fighter stands up; any other fighter is sent to idle, with forceIdle triggered
	/// only when its idle pose is Normal.
	/// </summary>
	public void ResetForNextRound()
	{
		if (IsGrounded())
		{
			groundedState.StandUpAndGoToIdle();
		}
		else
		{
			var idleAnimation = GetIdleAnimation();
			if (idleAnimation == IDLE_ANIMATIONS.Normal)
			{
				MyAnimator.SetTrigger("forceIdle");	
			}
			ChangeStateToIdle();
		}
	}
	
	public void SetDelayWhenStepStarts(float _delay)
	{
		startStepDelayVolatil = _delay;
	}

	/// <summary>
	/// Armor is divided by this both for initiative and for damage, so 25 armor counts as 5.
	/// </summary>
	private const float ARMOR_NUMBER_TWEAK = 5f;
	
	#region Combat methods
	/// <summary>
	/// Called on the defender. Multipliers are offsets around 1 that add up; the custom multiplier
	/// is decremented first so a value of 1 adds nothing. For example, a back attack with received
	/// 1.2, backstab 1.5 and no critic gives 1 + 0.2 + 0.5 = 1.7, clamped at 0 or more, times the
	/// armor curve value, times the attacker's DAMAGE.
	/// </summary>
	public float CalculateDamage(AbstractFighter _attacker, AttackTypes _attackType, bool _isCritic, float _customDamageMultiplier = 1f)
	{
		float weaponMod = 0f;
		float defenserReceivedMultiplier = 0f;
		float backMultiplier = 0f;
		float barriersMultiplier = 0f;
		float criticMultiplier = 0f;
		_customDamageMultiplier--;
		
		float normalizedDamage = 0f;
		float attackStat = _attacker.GetStatValue(StatType.DAMAGE);
		// Damage conditions skip armor and every multiplier. normalizedDamage stays 0 here, so
		// the damage returned is 0 for that type.
		if (_attackType != AttackTypes.DAMAGE_CONDITION)
		{
			// The armor-to-attack ratio is read on the CombatManager curve. For example, armor 50
			// becomes 10, which against DAMAGE 20 feeds 0.5 to the curve.
			float armor = this.GetStatValue(StatType.ARMOR) / ARMOR_NUMBER_TWEAK;
			float armor_attack = armor / attackStat;
			barriersMultiplier = CombatManager.Instance.damageArmorRelation.Evaluate(armor_attack);
			if (_attackType == AttackTypes.COUNTER)
			{
				defenserReceivedMultiplier = GetStatValue(StatType.COUNTER_DAMAGE_RECEIVED_MULTIPLIER ) - 1f;
			}
			if (_attackType == AttackTypes.BACK)
			{
				float backDamageReceivedMultiplier = GetStatValue(StatType.BACKSTAB_DAMAGE_RECEIVED_MULTIPLIER) - 1f;
				float backStabMultiplier = _attacker.GetStatValue(StatType.BACKSTAB_DAMAGE_MULTIPLIER) - 1f;
				backMultiplier = backDamageReceivedMultiplier + backStabMultiplier;
			}
			if (_isCritic)
			{
				criticMultiplier = _attacker.GetStatValue(StatType.CRITICAL_DAMAGE_MULTIPLIER) - 1f;
			}
			
			normalizedDamage = 1f + (_customDamageMultiplier + weaponMod + defenserReceivedMultiplier + backMultiplier + criticMultiplier);
			
			normalizedDamage =  Mathf.Clamp(normalizedDamage, 0f, float.MaxValue);
			
			normalizedDamage *= barriersMultiplier;
		}
		return attackStat * normalizedDamage;
	}
	
	/// <summary>
	/// Order matters here: tick, statistics and OnAttackReceived come before the banner shortcut,
	/// then the multiplier, condition rolls, absorb feedback, hit animation or death, label and
	/// finally the life change.
	/// </summary>
	public void ApplyDamage(AbstractFighter _attacker, AttackTypes _type, float _totalDamage, 
			bool _isCritic = false, bool _playHitAnimation = true, HIT_ANIMATIONS _hitAnimation = HIT_ANIMATIONS.Front, DamageTypes _damageType = DamageTypes.NONE
			, DamageCondition.DamageConditionSerializable _damageConditions = null)
	{
		if (IsDead())
			return;
		
		string context = null;
		
		
		CombatManager.Instance.ReplayManager.IncrementTickCount(context);

		// Counted only for hits from a fighter that do damage while the fighter is vulnerable.
		if (_attacker != null && !MyLifeModule.invulnerable && _totalDamage != 0f)
		{
			MyCombatStatistics.attacksFromFightersReceived++;
		}
		if(OnAttackReceived != null)
		{
			OnAttackReceived(_attacker, _type, _totalDamage);
		}
		
		// Banners skip multipliers, conditions, animations and labels. A non-skill hit makes the
		// attacker face the nearest enemy at its next end step.
		if (IsBanner)
		{
			if (_type != AttackTypes.SKILL)
			{
				_attacker.endStepState.VolatilLookAtNearestEnemy();
			}
			
			MyLifeModule.DoDamage(_totalDamage);
			return;
		}

		// Damage conditions applies directly, no multipliers
		if (_type != AttackTypes.DAMAGE_CONDITION)
		{
			_totalDamage *= currentDamageMultiplier;
		}
		
		// Damage conditions
		bool aConditionApplied = false;
		if (!MyLifeModule.invulnerable)
		{
			if (_type != AttackTypes.DAMAGE_CONDITION && _type != AttackTypes.CLIFF)
			{
				Fx.OnHit(_totalDamage);
			}

			// Conditions are rolled when a fighter hit with non-condition damage, or when explicit
			// conditions were passed, as traps do; explicit conditions replace the attacker's
			// modifiers.
			if ((_attacker != null && _type != AttackTypes.DAMAGE_CONDITION) || _damageConditions != null)
			{
				bool usingAttackerModifiers = _damageConditions == null;
				DamageCondition.DamageConditionSerializable[] conditionsToTry = null;

				if (usingAttackerModifiers)
				{
					conditionsToTry = _attacker.GetAllDamageModifiers();
				}
				else
				{
					conditionsToTry = new DamageCondition.DamageConditionSerializable[]{ _damageConditions };
				}
				
				foreach (var modifier in conditionsToTry)
				{
					if (modifier.damageCondition == null)
						continue;

					// Ignore?
					bool ignore(AttackTypes attackType){return attackType == _type;}
					// A modifier skips this hit when its ignore list contains the incoming attack
					// type.
					if(modifier.ignoreAttackTypes != null && modifier.ignoreAttackTypes.Length > 0 
						&& Array.Exists(modifier.ignoreAttackTypes, ignore))
					{
						continue;
					}

					DamageTypes type = modifier.damageCondition.damageType;
					// A modifier that targets its own executer goes onto the attacker, so this
					// fighter's damage reduction does not apply and the multiplier is 1.
					float savingMultiplier = !modifier.targetIsExecuter ? MyStats.GetDamageReduction(type).GetTotalChanceMultiplier() : 1f;
					bool saveThrowAsPrimaryStatTest = false;
					bool saveThrowAsAdversaryStatTest = false;
					
					int primaryStat = MyStats.GetPower(false);
					int adversaryStat = 0;
					// With explicit conditions there may be no attacker, so both power values are
					// this fighter's own.
					if (usingAttackerModifiers)
					{
						adversaryStat = _attacker.MyStats.GetPower(false);
					}
					else
					{
						adversaryStat = primaryStat;
					}
					// savedFromDamageCondition is true when DoSaveRoll returns false, and that
					// branch is the one that creates the condition.
					bool savedFromDamageCondition = !modifier.DoSaveRoll(savingMultiplier, primaryStat, adversaryStat, out saveThrowAsPrimaryStatTest, out saveThrowAsAdversaryStatTest);
					if (savedFromDamageCondition)
					{
						aConditionApplied = true;
						if (modifier.targetIsExecuter && usingAttackerModifiers)
						{
							ConditionController.NewCondition(_attacker, _attacker, modifier);
						}
						else
						{
							ConditionController.NewCondition(_attacker, this, modifier);
						}
						// Only modifiers stored on the attacker count uses. Reaching the maximum
						// drops every modifier of that damage type from the attacker.
						if (usingAttackerModifiers)
						{
							modifier.IncreasesUses();
							if (modifier.MaxUsesReached())
							{
								_attacker.UnregisterDamageConditions(modifier);
							}
						}
					}
					// MISS
					if (!savedFromDamageCondition)
					{
						// When DoSaveRoll returns true, a use is counted and OnConditionMiss fires
						// only if an out flag was set and the condition was aimed at this fighter.
						if (saveThrowAsPrimaryStatTest || saveThrowAsAdversaryStatTest)
						{
							modifier.IncreasesUses();
							if (!modifier.targetIsExecuter && OnConditionMiss != null)
							{
								OnConditionMiss(modifier, saveThrowAsPrimaryStatTest);
							}
						}
					}
					if (usingAttackerModifiers && modifier.MaxUsesReached())
					{
						_attacker.UnregisterDamageConditions(modifier);
					}
				}
			}
		}
		// Absorved
		if (MyLifeModule.invulnerable || _totalDamage == 0f)
		{
			// Absorb feedback is skipped when a condition landed, so a zero-damage condition hit
			// does not look blocked.
			if (!aConditionApplied)
			{
				if (this.OnAttackAbsorved != null)
				{
					OnAttackAbsorved();
				}

				Fx.OnHitBlocked(true);
			}
		}
		// The death check uses life before DoDamage below. With 10 life and 10 damage, DeathState
		// is entered first and the life module is reduced afterwards.
		if (MyLifeModule.currentLife - _totalDamage > 0f)
		{
			if (!IsDead())
			{
				if (_playHitAnimation)
				{
					IDLE_ANIMATIONS idleAnimation = GetIdleAnimation();
					MyAnimator.SetInteger(animationSelectionIdleParamater, (int)idleAnimation);
					// A fighter marked for a memorable death keeps its scripted animation; only
					// the idle selection is updated.
					if (MemorableDeathReceiver == MEMORABLE_DEATHS.None)
					{
						MyAnimator.SetInteger(animationSelectorParameter, (int)_hitAnimation);
						MyAnimator.SetTrigger(hitAnimatorParameter);
					}
				}
			}
		}
		// Death
		else
		{
			// DeathState reads "who" to add a kill and "attackType" to pick the death animation.
			Fsm.ChangeState(deathState, new Hashtable{{"who", _attacker}, {"attackType", _type}});
		}
		
		// Damage labels
		if (!aConditionApplied || _totalDamage != 0)
		{
			// The label is shown unless a condition landed with zero damage; counters are labelled
			// as normal hits.
			AttackTypes attackTypeToShowInLabel = _type == AttackTypes.COUNTER ? AttackTypes.NORMAL : _type;
			GFFLabelManager.Instance.ShowDamageLabel(MyTransform, -_totalDamage, attackTypeToShowInLabel, _isCritic, _damageType);
		}
		
		MyLifeModule.DoDamage(_totalDamage);
		// A grounded fighter that survives any hit stands up again.
		if (IsGrounded() && !IsDead())
		{
			groundedState.StandUpAndGoToIdle();
		}
	}
	
	/// <summary>
	/// Trap damage has no attacker, so only the passed conditions are rolled. Straight back pushes
	/// play the Back hit, others the Front hit.
	/// </summary>
	public void ApplyTrapDamage(float _totalDamage, DamageCondition.DamageConditionSerializable _conditions, bool _backDamage)
	{
		HIT_ANIMATIONS hitAnimation = _backDamage ? HIT_ANIMATIONS.Back : HIT_ANIMATIONS.Front;
		ApplyDamage(null, AttackTypes.TRAP, _totalDamage, false, true, hitAnimation, DamageTypes.NONE, _conditions);
	}
	
	/// <summary>
	/// Steps are added around 1 and rounded to one decimal. Starting from 1, a multiplier of 1.5
	/// gives 1.5, and a later 0.8 gives 1.5 − 0.2 = 1.3.
	/// </summary>
	public void ModifyDamageMultiplier(float _multiplier)
	{
		float quantity = 1f;
		quantity = _multiplier - 1f;

		currentDamageMultiplier += quantity;
		currentDamageMultiplier = (float)Math.Round(currentDamageMultiplier, 1);
	}

	public HIT_ANIMATIONS GetHitAnimation(AttackResult _attackResult)
	{
		return GetHitAnimation(_attackResult.target, _attackResult.attackType, _attackResult.pushedCells);
	}

	/// <summary>
	/// Priority is grounded, then push, then pull (negative cells), then back attack; everything
	/// else plays Front.
	/// </summary>
	public HIT_ANIMATIONS GetHitAnimation(AbstractFighter _target, AttackTypes _type, int _pushedCells)
	{
		HIT_ANIMATIONS animationToUse = HIT_ANIMATIONS.Front;
		
		if (_target.IsGrounded())
		{
			animationToUse = HIT_ANIMATIONS.Ground;
		}
		else if (_pushedCells > 0)
		{
			animationToUse = HIT_ANIMATIONS.Pushed;
		}
		else if (_pushedCells < 0)
		{
			animationToUse = HIT_ANIMATIONS.Pulled;
		}
		else if (_type == AttackTypes.BACK)
		{
			animationToUse = HIT_ANIMATIONS.Back;
		}

		return animationToUse;
	}
	
	/// <summary>
	/// Called on the original attacker when the roll was negative, so result.attacker is already
	/// the defender. A DODGE swaps the roles back; any result whose attacker cannot reach its
	/// target becomes a BLOCK with no push.
	/// </summary>
	public virtual void CheckDefenseResultTable(ref AttackResult _attackResult)
	{
		if (_attackResult.attackType == AttackTypes.DODGE)
		{
			var target = _attackResult.attacker;
			_attackResult.attacker = _attackResult.target;
			_attackResult.target = target;
		}
		
		if (!_attackResult.attacker.CanAttackTo(_attackResult.target))
		{
			_attackResult.attackType = AttackTypes.BLOCK;
			_attackResult.pushedCells = 0;
		}
		
		// The push is scaled by the target's PUSH_MULTIPLIER and floored, so 2 cells at 1.5 give
		// 3, and a grounded target is not pushed at all.
		_attackResult.pushedCells = Mathf.FloorToInt(_attackResult.pushedCells * _attackResult.target.GetStatValue(StatType.PUSH_MULTIPLIER));
		
		if (_attackResult.target.IsGrounded())
		{
			_attackResult.pushedCells = 0;
		}

		float modifier = MyStats.GetStat(StatType.MOVEMENT_POINTS).Multiplier;
		// Flee points are scaled by this fighter's movement multiplier and rounded, so 3 at 0.5
		// gives 2 (Mathf rounds halves to even).
		_attackResult.fleePoints = Mathf.RoundToInt(_attackResult.fleePoints * modifier);
	}
	
	/// <summary>
	/// damageModifier is max(1, |successes| − 5), so successes of 1 to 5 give 1 and 7 gives 2.
	/// Counters then multiply it by the attacker's COUNTER_DAMAGE_MULTIPLIER.
	/// </summary>
	public virtual void CheckAttackResultTable(ref AttackResult _attackResult)
	{
		if (_attackResult.successes < 0)
		{
			_attackResult.successes = 0;
		}
		
		// Negative successes were already clamped to 0 above, so the absolute value only matters
		// for values raised by handlers.
		_attackResult.damageModifier = Mathf.Clamp((Mathf.Abs(_attackResult.successes) - 5), 1, float.MaxValue);
		if (_attackResult.attackType == AttackTypes.COUNTER)
		{
			_attackResult.damageModifier *= _attackResult.attacker.GetStatValue(StatType.COUNTER_DAMAGE_MULTIPLIER );
		}

		_attackResult.pushedCells = Mathf.FloorToInt(_attackResult.pushedCells * _attackResult.target.GetStatValue(StatType.PUSH_MULTIPLIER));
		
		// A BLOCK cancels damage, push and flee. A grounded target keeps the damage but loses the
		// push unless the attack affects grounded fighters.
		if (_attackResult.attackType == AttackTypes.BLOCK)
		{
			_attackResult.damageModifier = 0;
			_attackResult.pushedCells = 0;
			_attackResult.fleePoints = 0;
		}
		else if (_attackResult.target.IsGrounded() && !_attackResult.affectsGrounded)
		{
			_attackResult.pushedCells = 0;
		}
		
		float modifier = MyStats.GetStat(StatType.MOVEMENT_POINTS).Multiplier;
		_attackResult.fleePoints = Mathf.RoundToInt(_attackResult.fleePoints * modifier);
	}
	
	/// <summary>
	/// Only acts while the combat state is current. A pending skip ends the step at once; a fighter
	/// not yet idle gets a one-shot listener that runs the final call on its next entry into
	/// idleState and then unsubscribes itself.
	/// </summary>
	public void DoStartStepActions(bool _interrupted)
	{
		if (CombatManager.Instance.Fsm.GetCurrentState() != CombatManager.Instance.combatState)
		{
			return;
		}
		if (skipMyTurnVolatil)
		{
			skipMyTurnVolatil = false;
			EndStep();
			return;
		}
		if (Fsm.GetCurrentState() != idleState)
		{
			FSM.ChangeStateHandler onStateChangeHandlerDelegate = null;
			onStateChangeHandlerDelegate = new FSM.ChangeStateHandler((oldState, newState) => 
			{ 
				if(newState == idleState)
				{
					DoStartStepActionsFinalCall(_interrupted);
					Fsm.OnStateChange -= onStateChangeHandlerDelegate;
				}
				return;
			});
			Fsm.OnStateChange += onStateChangeHandlerDelegate;
		}
		else
		{
			DoStartStepActionsFinalCall(_interrupted);
		}
	}
	
	/// <summary>
	/// An interrupted step keeps its remaining points. A fresh step zeroes them and refills them
	/// from the stats, so Cripple halves the movement refill, for example 5 to 2.
	/// </summary>
	void DoStartStepActionsFinalCall(bool _interrupted)
	{
		if (!_interrupted)
		{
			desiredFixedPosition = MyTransform.position;
			ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
			ResetConsumableStatPoints(StatType.ATTACK_POINTS);
			int moveStat = (int)GetStatValue(StatType.MOVEMENT_POINTS);
			int attackStat = (int)GetStatValue(StatType.ATTACK_POINTS);
			ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, moveStat);
			ModifyConsumableStatPoints(StatType.ATTACK_POINTS, attackStat);
			DidSomethingOnLastTurnStep = false;
		}
		
		IDLE_ANIMATIONS idleAnimationInOrderToSkipGroundedCheck = GetIdleAnimation();
		// A grounded or standing-up fighter first stands up; the delayed start then runs from the
		// stand-up callback.
		if (idleAnimationInOrderToSkipGroundedCheck == IDLE_ANIMATIONS.Ground || groundedState.StandingUp) 
		{
			MyAnimator.SetInteger(animationSelectionIdleParamater, (int)IDLE_ANIMATIONS.Ground);
			groundedState.StandUpAndGoToIdle(() => { StartCoroutine(DelayedStartStep(startStepDelayVolatil));startStepDelayVolatil = 0f; });
		}
		else
		{
			MyAnimator.SetInteger(animationSelectionIdleParamater, (int)idleAnimationInOrderToSkipGroundedCheck);
			StartCoroutine(DelayedStartStep(startStepDelayVolatil));
			startStepDelayVolatil = 0f;
		}
	}
	

	/// <summary>
	/// After the delay, a stunned fighter ends its step. Otherwise the step moves to
	/// SelectingTarget only if this fighter still holds the turn and is idle.
	/// </summary>
	private IEnumerator DelayedStartStep(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		MyGrid.ClearColor();
		if (SkipMyTurn())
		{
			EndStep();
		}
		else
		{
			bool inIdleState = Fsm.GetCurrentState() == idleState;
			
			if (IsMyTurn())
			{
				if (inIdleState)
				{
					Fsm.ChangeState(selectingTarget);
				}
			}
		}
	}
	
	/// <summary>
	/// The step holder goes through EndStepState, which reports to the TurnsManager; any other
	/// fighter simply returns to idle.
	/// </summary>
	public void EndStep()
	{
		if (IsMyTurn())
		{
			Fsm.ChangeState(endStepState);
		}
		else
		{
			Fsm.ChangeState(idleState);
		}
	}
	
	public GameObject GetGameObject()
	{
		return this.gameObject;
	}
	
	public bool IsMyTurn()
	{
		return this == (AbstractFighter)CombatManager.Instance.TurnsManager.StepTarget;
	}
	
	public bool SkipMyTurn()
	{
		return IsConditionActive(DamageTypes.STUN);
	}
	
	/// <summary>
	/// Interrupts the current state, then every fleeing fighter this one set moving that is alive
	/// and still in its moving state, and forgets them all.
	/// </summary>
	public void InterruptStep(ITurnTarget _who, string reason)
	{
		CommonFighterState cfs = Fsm.GetCurrentState() as CommonFighterState;
		cfs.Interrupt(_who);
		foreach (AbstractFighter item in otherFightersDoingActions)
		{
			if (!item.IsDead())
			{
				if (item.Fsm.GetCurrentState() == item.movingState)
				{
					(item.Fsm.GetCurrentState() as CommonFighterState).Interrupt(_who);
				}
			}
		}
		otherFightersDoingActions.Clear();
	}
	
	public float GetInitiative()
	{
		if (Debug.isDebugBuild && debugInitiative != 0)
		{
			return debugInitiative;
		}
		return MyStats.GetStat(StatType.INITIATIVE).GetTotalValue();
	}
	
	/// <summary>
	/// Ready when the combat manager is not in its last-death state and this fighter is idle or
	/// grounded.
	/// </summary>
	public bool ReadyToStartStep()
	{
		bool inDeathState = CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.lastDeathState;
		bool inIdleState = Fsm.GetCurrentState() == idleState;
		bool grounded = IsGrounded();
		
		return !inDeathState && (inIdleState || grounded);
	}
	
	public bool IsIdle()
	{
		bool result = false;
		
		if (MyAnimator != null)
		{
			AnimatorStateInfo currentState = MyAnimator.GetCurrentAnimatorStateInfo(0);
			
			// Idle means the base layer's current state carries the idle tag.
			result = currentState.tagHash == IDLE_TAG_HASH || currentState.tagHash == IDLE_TAG_HASH;
		}
		
		return result;
	}
	
	public bool IsDead()
	{
		return MyLifeModule.IsDead();
	}
	
	/// <summary>
	/// Interrupts the current step holder and starts the skill on this fighter. It returns true
	/// only when the turn has moved away from the previous holder and that fighter, not in a skill,
	/// idle or grounded, had to be forced back to idle.
	/// </summary>
	public bool InterruptAndExecuteSkill(SkillScriptableObject _skill, ActionController _action, bool _duplicated)
	{
		bool result = false;
		
		AbstractFighter currentlyExecutingFighter = CombatManager.Instance.TurnsManager.StepTarget as AbstractFighter;
		CombatManager.Instance.TurnsManager.InterruptCurrentStep(this, "Skill execution");
		
		Fsm.ChangeState(executeManualAction, new Hashtable(){{"action", _action}, {"skill", _skill}, {"duplicated", _duplicated}});
		
		AbstractFighter currentStepTarget = (AbstractFighter)CombatManager.Instance.TurnsManager.StepTarget;
		if (currentlyExecutingFighter != currentStepTarget && !currentlyExecutingFighter.IsExecutingASkill() && 
		    currentlyExecutingFighter.Fsm.GetCurrentState() != currentlyExecutingFighter.idleState && 
		    currentlyExecutingFighter.Fsm.GetCurrentState() != currentlyExecutingFighter.groundedState)
		{
			currentlyExecutingFighter.ChangeStateToIdle();
			result = true;
		}
		
		return result;
	}
	
	public bool IsExecutingASkill()
	{
		return Fsm.GetCurrentState() == executeManualAction;
	}
	
	/// <summary>
	/// Every part must allow it: a running skill or movement action must be interruptible, the
	/// fighter must not be grounded before its ground hit, no skill lock may be set, and while
	/// pushed it must not be over a cell it cannot stay on or cannot access.
	/// </summary>
	public bool CanBeInterrupted()
	{
		bool executingSkillCondition = IsExecutingASkill();
		bool canBeInterruptedCondition = executingSkillCondition && (executeManualAction.ActionController == null || (executeManualAction.ActionController != null && executeManualAction.ActionController.CanBeInterrupted()));
		
		bool movingCondition = Fsm.GetCurrentState() == movingState;
		bool movementActionCondition = movingState.MovingActionController != null && movingState.MovingActionController.CanBeInterrupted();
		
		bool groundedCondition = IsGrounded() && !groundedState.GroundHit;
		
		bool pushedThroughCanStay = false;
		if (Fsm.GetCurrentState() == pushedState)
		{
			GFFGridCell fighterCell = MyGrid.GetCell(GetPoint());
			
			if (fighterCell != null)
			{
				pushedThroughCanStay = !fighterCell.CanStay || (fighterCell.CanStay && !fighterCell.IsAccessible(this));
			}
		}
		
		return ((!executingSkillCondition || (executingSkillCondition && canBeInterruptedCondition == true))
			&& (!movingCondition || (movingCondition && movementActionCondition == true)) && !groundedCondition && !TargetOfSkillLock
			&& !pushedThroughCanStay);
	}
	
	/// <summary>
	/// Each skill is added at most once to its list.
	/// </summary>
	public void AddSkill(SkillScriptableObject _skill, bool _passive)
	{
		if (_passive)
		{
			PassiveSkillSO passive = _skill as PassiveSkillSO;
			if (!passiveSkills.Contains(passive))
			{
				passiveSkills.Add(passive);
			}
		}
		else
		{
			ActiveSkillSO active = _skill as ActiveSkillSO;
			if (!activeSkills.Contains(active))
			{
				activeSkills.Add(active);
			}
		}
	}
	
	/// <summary>
	/// Returns -1 for a skill not in the list; indices of 4 and up map to 3.
	/// </summary>
	public int GetActiveSkillIndex(ActiveSkillSO _skillSO)
	{
		int index = activeSkills.IndexOf(_skillSO);
		if (index >= MAX_ACTIVE_SKILLS)
		{
			index = MAX_ACTIVE_SKILLS - 1;
		}
		return index;
	}
	
	/// <summary>
	/// Builds a fresh override controller on the base controller, copies any overrides already
	/// present, then plugs each active skill's clip into the slot named Skill plus the skill's list
	/// index.
	/// </summary>
	private void LoadAndConfigureSkillsAnimations()
	{
		RuntimeAnimatorController runtimeController = MyAnimator.runtimeAnimatorController;
		AnimatorOverrideController overrideController = runtimeController as AnimatorOverrideController;
		
		if (overrideController != null)
		{
			runtimeController = overrideController.runtimeAnimatorController;
		}

		AnimatorOverrideController newController = new AnimatorOverrideController();
		newController.name = string.Format("{0}_OverrideCopy", MyAnimator.runtimeAnimatorController.name);
		newController.runtimeAnimatorController = runtimeController;
		
		if (overrideController != null)
		{
			List<KeyValuePair<AnimationClip, AnimationClip>> overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();
			overrideController.GetOverrides(overrides);
			for (int i = 0; i < overrides.Count; i++)
			{
				newController[overrides[i].Key.name] = overrides[i].Value;
			}
		}
		
		for (int i = 0; i < activeSkills.Count; i++)
		{
			ActiveSkillSO skill = activeSkills[i];
			AnimationClip[] skillClips = null;
			AnimationClip skillClip = null;
			string animationFile = string.Empty;
			string clipName = string.Empty;
			// An entry for this exact class wins and stops the scan; otherwise the last ALL entry
			// seen is used, and with neither the default file and clip are used.
			foreach (var item in skill.animationByClass)
			{
				//Try by class - specific skill animations
				if (item.fighterType == type)
				{
					animationFile = item.skillAnimationsFile;
					clipName = item.skillClipName;
					break;
				}
				
				//By all class
				if (item.fighterType == FighterTypes.ALL) {
					animationFile = item.skillAnimationsFile;
					clipName = item.skillClipName;
				}
			}
			
			//Or use default skill animation file
			if (string.IsNullOrEmpty(clipName))
			{
				animationFile = DEFAULT_SKILL_ANIMATION_FILE;
				clipName = DEFAULT_SKILL_ANIMATION_CLIP_NAME;
			}

			// Loads every clip under the resources path and keeps the first one whose name
			// matches.
			skillClips = Resources.LoadAll<AnimationClip>(animationFile);
			
			foreach (var item in skillClips)
			{
				if (item.name == clipName)
				{
					skillClip = item;
					break;
				}
			}
			
			if (skillClip == null)
			{
				continue;
			}

			// Overrides the clip named SkillN in the base controller, where N is the skill's index
			// in activeSkills. A skill whose clip is not found leaves its slot unchanged.
			string overrideClipName = "Skill" + i;	
			
			newController[overrideClipName] = skillClip;
			skillClips = null;
		}

		MyAnimator.runtimeAnimatorController = newController;
	}
	
	//Used in battle to avoid triggers conflictive events, and to allow do skills when anim events triggers are not added
	public bool IsReadyToExecuteSkill()
	{
		// Not ready while grounded or during a move-through. While pushed, it is ready only over a
		// cell it cannot stay on or cannot access.
		bool result = true;
		
		result = !IsGrounded();
		
		if (result && Fsm.GetCurrentState() == movingState)
		{
			MoveThroughActionController moveThroughActionController = movingState.MovingActionController as MoveThroughActionController;
			result = moveThroughActionController == null;
		}
		
		if (result && Fsm.GetCurrentState() == pushedState)
		{
			GFFGridCell fighterCell = MyGrid.GetCell(GetPoint());
			
			if (fighterCell != null)
			{
				result = !fighterCell.CanStay || (fighterCell.CanStay && !fighterCell.IsAccessible(this));
			}
		}
		return result;
	}
	
	public void ResetConsumableStatPoints(StatType _statType)
	{
		// Subtracts the current balance, leaving 0; Cripple does not apply because the amount is
		// negative.
		ModifyConsumableStatPoints(_statType, -GetConsumableStatPoints(_statType));
	}
	
	public int ModifyConsumableStatPoints(StatType _statType, int _quantity)
	{
		if (!consumableStatPoints.ContainsKey(_statType))
		{
			consumableStatPoints.Add(_statType, 0);
		}
		
		// IS CRYPLE
        if (_statType == StatType.MOVEMENT_POINTS && IsConditionActive(DamageTypes.CRIPPLE) && _quantity > 0)
        {
            // Cripple halves gained movement, rounding down. Example: 5 becomes 2. Negative
            // amounts are applied in full.
            _quantity = Mathf.FloorToInt((float)_quantity / 2);
        }

        consumableStatPoints[_statType] = consumableStatPoints[_statType] + _quantity;
        // Clamped at 0, so spending more than the balance leaves 0 rather than a negative value;
        // the new balance is returned.
        consumableStatPoints[_statType] = Mathf.Clamp(consumableStatPoints[_statType], 0, int.MaxValue);

        return consumableStatPoints[_statType];
	}
	
	public int GetConsumableStatPoints(StatType _statType)
	{
		if (!consumableStatPoints.ContainsKey(_statType))
		{
			return 0;
		}
		return consumableStatPoints[_statType];
	}
	
	public void ChangeStateToPush(AttackResult _attackResult)
	{
		ChangeStateToPush(_attackResult, 0f);
	}
	
	/// <summary>
	/// Parameters travel by string key in the Hashtable. PushedState reads attackResult, pushAngle
	/// and the optional TargetCell.
	/// </summary>
	public void ChangeStateToPush(AttackResult _attackResult, float _pushAngle)
	{
		Fsm.ChangeState(pushedState, new Hashtable(){{"attackResult", _attackResult}, {"pushAngle", _pushAngle}});
	}
	
	public void ChangeStateToPush(AttackResult _attackResult, HexCoord _targetCell, float _pushAngle)
	{
		Fsm.ChangeState(pushedState, new Hashtable(){{"attackResult", _attackResult}, {"pushAngle", _pushAngle}, {"TargetCell", _targetCell}});
	}

	public void ChangeStateSelectingTarget()
	{
		Fsm.ChangeState(selectingTarget);
	}
	
	public void ChangeStateSelectingTarget(HexCoord selectedPoint)
	{
		// SelectingTarget reads this point only in the auto modes.
		Fsm.ChangeState(selectingTarget, new Hashtable(){{SelectingTarget.SELECTED_POINT_PARAM, selectedPoint}});
	}
	
	
	

	public void ChangeStateToFlee(AttackResult _attackResult)
	{
		Fsm.ChangeState(fleeState, new Hashtable(){{"attackResult", _attackResult}});
	}
	
	public void ChangeStateToIdle()
	{
		// A dead fighter is never taken out of deathState by this method.
		if (Fsm.GetCurrentState() != deathState)
			Fsm.ChangeState(idleState);
	}
	
	public void ChangeStatusToGround()
	{
		Fsm.ChangeState(groundedState);
	}

	public void ToDissapearState(bool _inmediate)
	{
		Fsm.ChangeState(dissapearingState, new Hashtable(){{DissapearingState.INMEDIATE_KEY, _inmediate}});
	}
	
	public void ChangeStatusToMoving(HexCoord _point, bool _force = false)
	{
		// With force set, MovingState moves even when the target is the fighter's own cell.
		Fsm.ChangeState(movingState, new Hashtable(){{"selectedPoint", _point},{"force", _force} });
	}

	public void ChangeStatusToIntro()
	{
		Fsm.ChangeState(introState);
	}

	public void ChangeStatusToSurrender()
	{
		Fsm.ChangeState(surrenderState);
	}
	#endregion
	
	
	
#region States

	/// <summary>
	/// Shared base for the fighter states. Init caches the owner cast to AbstractFighter, Interrupt
	/// stops rotation movement, and EnterDone advances the replay tick; the states call it once
	/// their Enter setup is done.
	/// </summary>
	[Serializable]
	public class CommonFighterState : FSM.FSMState 
	{
		protected AbstractFighter myOwner ;
		
		public override void Init ()
		{
			base.Init ();
			myOwner = owner as AbstractFighter;
		}
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
		}
		
		public virtual void Interrupt(ITurnTarget _who)
		{
			myOwner.FighterMovementRotation.Interrupt();
		}
		
		// Record a replay check point
		protected void EnterDone() {
			string context = null;
			if (fsm.GetPreviousState() != null) {

				CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			} else {
				CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			}
		}
	}

	#region IdleState
	
	[Serializable]
	public class IntroState : CommonFighterState
	{
		/// <summary>
		/// Root motion drives the intro animation and snapping is off so the snap does not fight
		/// it; Exit turns root motion off again.
		/// </summary>
		public override void Enter (Hashtable _parameters)
		{
			base.Enter(_parameters);
			
			myOwner.ToggleSnapToDesiredPosition(false);
			myOwner.MyAnimator.applyRootMotion = true;
			
			EnterDone();
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
			myOwner.MyAnimator.applyRootMotion = false;
		}
	}

	[Serializable]
	public class IdleState : CommonFighterState{

		/// <summary>
		/// Entering idle pulls the fighter back to its resting point and raises OnReadyToStartStep.
		/// </summary>
		public override void Enter (Hashtable _parameters)
		{
			
			base.Enter(_parameters);
			
			myOwner.ToggleSnapToDesiredPosition(true, myOwner.desiredFixedPosition);
			
			if(myOwner.OnReadyToStartStep != null)
			{
				myOwner.OnReadyToStartStep(myOwner, null);
			}
		
			// Only non-player fighters track additions, removals and combat start; Exit removes
			// the same subscriptions.
			if (!myOwner.IsPlayer)
			{
				CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
				CombatManager.Instance.OnFighterRemoved += HandleOnFighterAdded;
                CombatManager.OnCombatStarted += CombatManager_OnCombatStarted;
			}
		    
		    // Clears a forceIdle trigger still set from earlier calls so it does not fire later.
		    myOwner.MyAnimator.ResetTrigger("forceIdle");
		    
		    EnterDone();
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
		    base.Exit(_nextState);
		    if (!myOwner.IsPlayer)
		    {
		        CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
		        CombatManager.Instance.OnFighterRemoved -= HandleOnFighterAdded;
                CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
		    }
		}
		
		/// <summary>
		/// Also used for removals. A change on this fighter's own side is ignored; otherwise the
		/// fighter turns and aims its IK at the nearest enemy.
		/// </summary>
		void HandleOnFighterAdded (AbstractFighter _addedFighter, bool _isPlayer)
		{
            if (myOwner == null)
                return;

			if (_addedFighter.IsPlayer == myOwner.IsPlayer)
			{
				return;
			}
			
			AbstractFighter nearestEnemy = myOwner.MyGrid.GetNearestEnemy(myOwner);
			
			if (nearestEnemy != null)
			{
				myOwner.FighterMovementRotation.LookAtPoint(nearestEnemy.transform.position);
				myOwner.MyIk.SetTarget(nearestEnemy.transform);
			}
		}

        void CombatManager_OnCombatStarted(CombatManager _combatManager)
        {
            myOwner.FighterMovementRotation.RotateInmediately();
        }
	}
	
	#endregion
	
	#region SelectingTarget
	
	/// <summary>
	/// Decides what a fighter does next in its step: the player clicks a cell or an enemy in manual
	/// mode, while the AI picks in the auto modes. It leaves for MovingState, FightingState or
	/// EndStep.
	/// </summary>
	[Serializable]
	public class SelectingTarget : CommonFighterState
	{
		public const string SELECTED_POINT_PARAM = "SELECTED_POINT_PARAM";
		private HexCoord selectedPoint;
		private bool pointSelected;
		/// <summary>
		/// One-shot flag set by SetManualPosition; the next Enter uses m_manualPositionLocation and
		/// clears it.
		/// </summary>
		private bool m_manualPositionMode;
		
		public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.MANUAL;
		private HexCoord m_manualPositionLocation = HexCoord.origin;
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);

			selectedPoint = HexCoord.origin;
			pointSelected = false;

			AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!myOwner.IsPlayer);
			int moveCount = myOwner.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);
			int attackCount = myOwner.GetConsumableStatPoints(StatType.ATTACK_POINTS);

			// With no points left or no enemies, the step ends at once.
			if ((moveCount <= 0 && attackCount <= 0) || enemies.Length == 0)
			{
				EnterDone();
				myOwner.EndStep();
				return;
			}

			// Extra movement cost next to enemies, passed to both the grid selection and the AI.
			int stopearCost = (int)myOwner.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST);
			if (m_manualPositionMode)
			{
				m_manualPositionMode = false;
				pointSelected = true;
				selectedPoint = m_manualPositionLocation;
			}
			else if (autoMode == CombatManager.AUTO_MODE.MANUAL)
			{
				// Shows reachable cells for the remaining movement and the enemies that can be
				// clicked; the handlers below unsubscribe both.
				myOwner.MyGrid.StartSelectingCell(myOwner, moveCount, UnityEngine.Color.green * 0.5f, stopearCost, false);
				myOwner.MyGrid.OnCellClicked += HandleOnCellClicked;

				myOwner.MyGrid.StartSelectingEnemies(enemies);
				myOwner.MyGrid.OnEnemyCellClicked += HandleOnEnemyCellClicked;
				EnterDone();

			} else
			{
				AbstractFighter enemyTarget = null;
				if (myOwner.MyAI.GetPriorityEnemyIfSet() != null)
				{
					enemyTarget = myOwner.MyAI.GetPriorityEnemyIfSet();
				}
				
				if (_parameters != null && _parameters.ContainsKey(SELECTED_POINT_PARAM))
				{
					selectedPoint = (HexCoord)_parameters[SELECTED_POINT_PARAM];
					pointSelected = true;
				}

				bool destinationHasEnemyTarget = false;

				// Passes true when no attack points remain.
				bool includeAttackPoints = attackCount == 0;
				// The AI either finds a destination (fight at once if an enemy target is there,
				// otherwise move in Update) or finds nothing, in which case the fighter attacks
				// from here when possible.
				if (!pointSelected && myOwner.MyAI.GetTargetCell(moveCount, stopearCost, includeAttackPoints, false, ref selectedPoint, ref enemyTarget, ref destinationHasEnemyTarget))
				{
					if (destinationHasEnemyTarget)
					{
						EnterDone();
						GoToFightingIfPossible(attackCount);
					}
					else
					{
						pointSelected = true;
						myOwner.SelectedEnemy = enemyTarget;
						EnterDone();
					}
				} else if(!pointSelected)
				{
					EnterDone();
					GoToFightingIfPossible(attackCount);
				}
				else
				{
					EnterDone();
				}
			}
		}
		
		/// <summary>
		/// Counts as having acted only when leaving for moving or fighting.
		/// </summary>
		public override void Exit (FSM.FSMState _nextState)
		{			
			base.Exit (_nextState);
			if (_nextState == myOwner.movingState || _nextState == myOwner.fightingState)
			{
				myOwner.DidSomethingOnLastTurnStep = true;
			}
		    selectedPoint = new HexCoord();

		}

		/// <summary>
		/// Attacks only with attack points left, at least one enemy in range and no stun; otherwise
		/// the step ends.
		/// </summary>
		private void GoToFightingIfPossible(int _attackPoints)
		{
			AbstractFighter[] enemiesInRange = null;
			if (_attackPoints > 0)
			{
				int range = (int)myOwner.GetStatValue(StatType.ATTACK_RANGE);
				enemiesInRange = myOwner.MyGrid.InAttackRange(myOwner, range, myOwner.IsPlayer);
			}
			bool stunned = myOwner.IsConditionActive(DamageTypes.STUN);
			if (enemiesInRange!= null && enemiesInRange.Length > 0 && !stunned)
			{
				ChangeState(myOwner.fightingState, new Hashtable{{"enemies", enemiesInRange}});
			}
			else
			{
				myOwner.EndStep();
			}
		}
		
		private void GoToMoving(HexCoord _selectedPoint)
		{
			bool stunned = myOwner.IsConditionActive(DamageTypes.STUN);
			if (!stunned)
			{
				ChangeState(myOwner.movingState, new Hashtable{{"selectedPoint", _selectedPoint}});
			}
			else
			{
				myOwner.EndStep();
			}
		}
		
		/// <summary>
		/// Clicking the fighter's own cell ends the step without moving; any other cell is walked
		/// to by Update.
		/// </summary>
		private void HandleOnCellClicked(HexCoord _cell)
		{
			UnsuscribeFromGrid();
			
			selectedPoint = _cell;
			pointSelected = true;
            if (selectedPoint == myOwner.GetPoint())
            {
                ChangeState(myOwner.idleState);
                myOwner.EndStep();
            }
		}
		
		/// <summary>
		/// Fights only if the clicked cell holds an enemy in range. Otherwise pointSelected stays
		/// set, and in manual mode Update moves toward that cell.
		/// </summary>
		private void HandleOnEnemyCellClicked(HexCoord _cell)
		{
			UnsuscribeFromGrid();
			
			selectedPoint = _cell;
			pointSelected = true;

			int range = (int)myOwner.GetStatValue(StatType.ATTACK_RANGE);
			AbstractFighter[] enemiesInRange = myOwner.MyGrid.InAttackRange(myOwner, range, myOwner.IsPlayer);
			foreach (var item in enemiesInRange)
    		{
    			if (item.GetPoint() == _cell)
    			{
		    		ChangeState(myOwner.fightingState, new Hashtable{{"enemies", new AbstractFighter[]{item}}});
		    		break;
		    	}
    		}
		}
		
		private void UnsuscribeFromGrid (){
		    myOwner.MyGrid.OnCellClicked -= HandleOnCellClicked;
		    myOwner.MyGrid.OnEnemyCellClicked -= HandleOnEnemyCellClicked;
		    myOwner.MyGrid.ClearColor();
		}

		/// <summary>
		/// The next Enter goes to this cell without asking the player or the AI, and the selected
		/// enemy is cleared.
		/// </summary>
		public void SetManualPosition(HexCoord manualLocation)
		{
			m_manualPositionMode = true;
			m_manualPositionLocation = manualLocation;
			myOwner.SelectedEnemy = null;
		}
		
		public override void Update ()
		{
			base.Update ();
			if(autoMode == CombatManager.AUTO_MODE.MANUAL)
			{
				if (pointSelected)
				{
					GoToMoving(selectedPoint);
				}
			} else {
				// Semi-auto waits for a right mouse click before acting on the chosen point; full
				// auto acts immediately.
				if((autoMode == CombatManager.AUTO_MODE.SEMI_AUTO && Input.GetMouseButtonDown(1)) || autoMode == CombatManager.AUTO_MODE.FULL_AUTO)
				{
					if (pointSelected)
					{
		    			GoToMoving(selectedPoint);
					}
				}
			}
		}
	}
	#endregion
	#region TurnEnd
	/// <summary>
	/// Closes a fighter's step. After a move, or when asked to look at the nearest enemy, it
	/// chooses a facing, then reports the step end to the TurnsManager on exit unless interrupted.
	/// </summary>
	[Serializable]
	public class EndStepState : CommonFighterState
	{
		private HexCoord selectedPoint;
		private bool pointSelected;
		private bool interrupted;
		private bool m_volatilLookAtNearestEnemy;
		
		public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.MANUAL;
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			
			string context = null;
			CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			
			selectedPoint = HexCoord.origin;
			pointSelected = false;
			interrupted = false;
			// Invulnerability lasts until this fighter's step ends, and both point pools are
			// emptied here.
			myOwner.MyLifeModule.invulnerable = false;
			myOwner.ResetConsumableStatPoints(StatType.ATTACK_POINTS);
			myOwner.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
			
			if (fsm.GetPreviousState() == myOwner.movingState || m_volatilLookAtNearestEnemy)
			{
				if (autoMode == CombatManager.AUTO_MODE.MANUAL)
				{
					// The player picks a facing cell within 1 of the fighter.
					myOwner.MyGrid.StartSelectingCell(myOwner, 1, UnityEngine.Color.yellow, 1, true);
					myOwner.MyGrid.OnCellClicked += HandleOnCellClicked;
				} 
				else
				{
					AbstractFighter fighterToLook = null;
					var priorityFighter = myOwner.MyAI.GetPriorityEnemyIfSet();
					// The AI faces its priority enemy unless that is a banner, otherwise the
					// nearest enemy it does not ignore, and otherwise its own cell.
					if (priorityFighter != null &&! priorityFighter.IsBanner)
					{
						fighterToLook = priorityFighter;
					}
					else
					{
						fighterToLook = myOwner.MyAI.GetNearestEnemyExludingIgnoredOnes(CombatManager.Instance.GetFighters(!myOwner.IsPlayer));
					}
					
					if (fighterToLook != null)
					{
						selectedPoint = fighterToLook.GetPoint();
					}
					else
					{
						selectedPoint = myOwner.GetPoint();
					}
					
					pointSelected = true;
				}
				EnterDone();
			}
			else
			{
				EnterDone();
				myOwner.StartCoroutine(DelayedGoToIdle());
			}
		}
		
		/// <summary>
		/// Waits at least one frame, then until an idle animation plays, and goes to idle only if
		/// the fighter is still in this state.
		/// </summary>
		IEnumerator DelayedGoToIdle()
		{
			yield return new WaitForEndOfFrame();
			while (!myOwner.IsIdle())
			{
				yield return new WaitForEndOfFrame();
			}
			
			if (myOwner.Fsm.GetCurrentState() == myOwner.endStepState)
			{
				ChangeState(myOwner.idleState);
			}
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
			UnsuscribeFromGrid();
			
			// Faces the chosen cell at the fighter's own height so the turn stays level.
			if (pointSelected)
			{
				Vector3 desiredLookAt = myOwner.MyGrid.GetPosition(selectedPoint);
				desiredLookAt.y = myOwner.MyTransform.position.y;
				myOwner.FighterMovementRotation.LookAtPoint(desiredLookAt,true);
			}
			
			// An interrupted step is not reported, since the interrupter now drives the turn.
			if (!interrupted)
			{
				CombatManager.Instance.TurnsManager.EndStep(myOwner);
			}
		    myOwner.otherFightersDoingActions.Clear();
            m_volatilLookAtNearestEnemy = false;
		}
		
		public override void Interrupt (ITurnTarget _who)
		{
			base.Interrupt (_who);
			interrupted = true;			
		}
		
		public override void Update ()
		{
			base.Update ();

			if (interrupted)
			{
				return;
			}
			if(autoMode == CombatManager.AUTO_MODE.MANUAL)
			{
				if (pointSelected)
				{
					ChangeState(myOwner.idleState);
				}
			} else {
				if((autoMode == CombatManager.AUTO_MODE.SEMI_AUTO && Input.GetMouseButtonDown(1)) || autoMode == CombatManager.AUTO_MODE.FULL_AUTO)
				{
					if (pointSelected)
					{
		    			ChangeState(myOwner.idleState);
					}
				}
			}
		}
		
		/// <summary>
		/// Clicking the fighter's own cell is ignored, so the player has to pick a direction.
		/// </summary>
		private void HandleOnCellClicked(HexCoord _hexCord)
		{
			if (_hexCord != myOwner.GetPoint())
			{
    			selectedPoint = _hexCord;
				pointSelected = true;
			}
		}

		private void UnsuscribeFromGrid (){
		    myOwner.MyGrid.OnCellClicked -= HandleOnCellClicked;
		}
		
		public void VolatilLookAtNearestEnemy() {
			m_volatilLookAtNearestEnemy = true;
		}
	}
	#endregion
	#region MovingState
	/// <summary>
	/// Runs one movement through an ActionController: the default walk, a move-through past an
	/// enemy, or a forced move. When the path ends, the fighter selects again, fights or ends its
	/// step.
	/// </summary>
	[Serializable]
	public class MovingState : CommonFighterState
	{
		public MovementActionController.SerializableMovementAction defaultMovementSkill;
		public MovementActionController.SerializableMovementAction moveThroughSkill;
		public ActionController.SerializableAction forcedMovementSkill;
		
		public ActionController MovingActionController{get; private set;}
		
		private bool forceMovement;
		
		/// <summary>
		/// Seconds since the movement action started; after securityTime (7 s) the move is
		/// abandoned.
		/// </summary>
		float timeCounter; //Temporal security fix
		bool interrupted;
		private float securityTime = 7f;
		
		public bool IsFlee{get; private set;}
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			
			// A Hashtable returns null for a missing key, so without a movementAction the target
			// comes from "selectedPoint" instead.
			MovingActionController = (ActionController)_parameters["movementAction"];
			
			HexCoord selectedPoint = new HexCoord(0, 0);
			
			timeCounter = 0;
			interrupted = false;

			if (MovingActionController != null)
			{
				selectedPoint = HexCoord.AtPosition(MovingActionController.TargetPosition);
			}
			else
			{
				selectedPoint = (HexCoord)_parameters["selectedPoint"];
			}
			
			forceMovement = false;
			if (_parameters.ContainsKey("force"))
			{
				forceMovement = (bool)_parameters["force"];
			}
			
			if (_parameters.ContainsKey("Flee"))
			{
				IsFlee = (bool)_parameters["Flee"];
			}
			else
			{
				IsFlee = false;
			}
			
			HexCoord fighterPoint = myOwner.GetPoint();
			// A target on the fighter's own cell with no force skips moving and goes straight to
			// the path-end decision.
			if (selectedPoint == fighterPoint && !forceMovement)	
			{
				WhatToDoWhenPathEnds(false, false, false);
			}
			else
			{
				myOwner.ToggleSnapToDesiredPosition(false);
				if (MovingActionController == null)
				{
					AbstractFighter moveThroughTarget =  IsMoveThrough(selectedPoint);
					
					if (forceMovement)
					{
						MovingActionController = ActionController.CreateNewActionController<ActionController>(forcedMovementSkill, 0, myOwner, myOwner, selectedPoint.Position3D(), null);
					}
					else
					{
						if (moveThroughTarget == null)
						{
							MovingActionController = ActionController.CreateNewActionController<MovementActionController>(defaultMovementSkill, 0, myOwner, myOwner, selectedPoint.Position3D(), new Hashtable{{"Flee", IsFlee}});
							// Late completions are ignored once the fighter has left this state.
							// The callback passes the controller's point, path and interruption
							// results to the decision.
							MovingActionController.StartExecutingAction(delegate
							{
								if (myOwner.Fsm.GetCurrentState() != myOwner.movingState)
								{
									return;
								}
								MovementActionController movementSkill = (MovementActionController)MovingActionController;
								WhatToDoWhenPathEnds(movementSkill.EnoughtMovementPoints, movementSkill.ThereIsPath, movementSkill.Interrupted);
							}
							);
							
						}
						else
						{
							MovingActionController = ActionController.CreateNewActionController<MoveThroughActionController>(moveThroughSkill, 0, myOwner, moveThroughTarget, selectedPoint.Position3D(), new Hashtable{{"Flee", IsFlee}});
						}
					}
				}
				// Controllers not started above, namely forced, move-through or passed in, are
				// started here with a callback that reports no points and no path.
				if (!MovingActionController.AlreadyStarted)
				{
					MovingActionController.StartExecutingAction( delegate{ WhatToDoWhenPathEnds(false, false, MovingActionController.Interrupted); } );
				}
				if (MovingActionController != null && myOwner.MovementStarted != null)
				{
					myOwner.MovementStarted(MovingActionController);
				}
			}
			
			EnterDone();
		}
		
		public override void Update ()
		{
			base.Update ();

			// After the security time, movement points are zeroed and the path end is forced so
			// the fighter cannot stay in this state.
			if (MovingActionController.AlreadyStarted)
			{
				timeCounter += Time.deltaTime;
				if (timeCounter >= securityTime)
				{
					myOwner.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
					WhatToDoWhenPathEnds(false, false, false);
				}
			}
		}
		
		/// <summary>
		/// Acts only when movement points ran out or there is no path. Interrupted moves go idle if
		/// it is not this fighter's turn. Otherwise remaining movement with a path selects again,
		/// attack points with enemies in range fight, and anything else ends the step.
		/// </summary>
		private void WhatToDoWhenPathEnds(bool _enoughMovementPoints, bool _path, bool _interrupted)
		{
			if (!_enoughMovementPoints || !_path)
			{
				myOwner.ToggleSnapToDesiredPosition(true, myOwner.GetPoint().Position3D());
				AbstractFighter[] enemies = myOwner.GetEnemiesInRange(true);
				if (_interrupted)
				{
					if (!myOwner.IsMyTurn())
					{
						ChangeState(myOwner.idleState);
					}
					if (myOwner.OnMovementEnded != null)
					{
						myOwner.OnMovementEnded(false, myOwner);
					}
				}
				else
				{
					bool canAttack = myOwner.GetConsumableStatPoints(StatType.ATTACK_POINTS) > 0;
					bool canMove = myOwner.GetConsumableStatPoints(StatType.MOVEMENT_POINTS) > 0;
					
					if (canMove && _path) 
					{
						ChangeState(myOwner.selectingTarget);
					}
					else if (canAttack && enemies.Length > 0)
					{
						ChangeState(myOwner.fightingState, new Hashtable{{"enemies", enemies}});
					}
					else
					{
						myOwner.EndStep();
					}
					if (myOwner.OnMovementEnded != null)
					{
						myOwner.OnMovementEnded(canAttack && enemies.Length > 0, myOwner);
					}
				}
			}
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
			
			// Leaving the state early cancels a movement still running.
			if (MovingActionController != null && !MovingActionController.HasFinished())
			{
				MovingActionController.CancelAction();
			}
		}
		
		/// <summary>
		/// Only the first interrupt cancels the action and clears its callback, so a later
		/// completion cannot drive the state.
		/// </summary>
		public override void Interrupt (ITurnTarget _who)
		{
			base.Interrupt (_who);
			
			if (interrupted)
				return;
			interrupted = true;
			if (MovingActionController != null)
			{
				MovingActionController.CancelAction();
				MovingActionController.ClearCallback();
			}
		}
		
		/// <summary>
		/// Returns the first fighter of the other side on the straight line to the target. It
		/// applies only when a move-through skill is set, no AI priority point or soft order
		/// exists, and the A* path ends on the target within 3 cells.
		/// </summary>
		private AbstractFighter IsMoveThrough(HexCoord _targetPoint)
		{
			AbstractFighter result = null;
			
			if (moveThroughSkill.actionController == null)
			{
				return null;
			}
			
			if (myOwner.MyAI.HasPriorityPointSelected())
			{
				return null;
			}
			
			bool orderAlreadyExecuted = CombatManager.Instance.SoftOrderSystem.HasOrder(myOwner);
			if (orderAlreadyExecuted)
			{
				return null;
			}
			
			HexPathNode[] path = myOwner.MyGrid.GetAStarPath(myOwner, _targetPoint, Color.blue);
			if (path == null || path.Length < 3) //First item are the own fighter cell and two at the end
			{
				return null;
			}
			HexCoord selectedPointPath = path[path.Length - 1].Location;
			if (_targetPoint != selectedPointPath)
			{
				return null;
			}
			
			if (HexCoord.Distance(myOwner.GetPoint(), selectedPointPath) > 3)
			{
				return null;
			}

			foreach (var item in HexKit.Line(myOwner.GetPoint(), _targetPoint, false))
			{
				GFFGridCell cell = myOwner.MyGrid.GetCell(item);
				result = cell.GetFighterIfAny(!myOwner.IsPlayer);
				if (result != null)
				{
					break;
				}
			}
			
			return result;
		}
	}
	#endregion
	#region AttackingState
	/// <summary>
	/// Resolves one attack sequence: it picks targets, rolls dice into AttackResults, then plays
	/// hits and pushes, dodges, blocks, counters and flees in a fixed order. Each phase waits on
	/// callbacks with a security timer.
	/// </summary>
	[Serializable]
	public class FightingState : CommonFighterState
	{
		public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.MANUAL;
		public ActionController.SerializableAction defaultHitAction;
		public ActionController.SerializableAction dodgeAction;
		
		private AbstractFighter[] enemiesInRange;
		
		private HexCoord selectedPointToAttack;
		
		private bool alreadyAttacking;
		
		private ActionController attackAction;
		private ActionController counterAttackAction;
		
		private int attackCounter;
		private bool pointSelected;
		private float securityTimer;
		
		private bool interrupted;
		/// <summary>
		/// Seconds a wait may last while the owner sits in an idle animation before the sequence
		/// gives up and ends the step or goes idle.
		/// </summary>
		private static readonly float MAX_TIME_WAITING = 2f;
		
		[Space(10)][Header("Animator")]
		public string openToCounter = "openToCounter";
		public string blockAnimatorParameter = "block";
		public string counterAnimatorParameter = "onlyBlock";
		
		public bool AttacksCoroutineRunning{get; private set;}
		
		public AbstractFighter[] EnemiesToAttack{get; private set;}
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			
			enemiesInRange = (AbstractFighter[])_parameters["enemies"];
			attackAction = null;
			counterAttackAction = null;
			pointSelected = false;
			interrupted = false;
			AttacksCoroutineRunning = false;
			EnemiesToAttack = null;
			
			// Highlights the enemies in range. With a single enemy the target is chosen at once;
			// with several, manual mode waits for a click.
			myOwner.MyGrid.StartSelectingEnemies(enemiesInRange);
			
			if (autoMode == CombatManager.AUTO_MODE.MANUAL )
			{
				if (enemiesInRange.Length == 1)
				{
					selectedPointToAttack = enemiesInRange[0].GetPoint();
					pointSelected = true;
				}
				else
				{
					myOwner.MyGrid.OnEnemyCellClicked += HandleOnCellClicked;
				}
			}
			else if (!pointSelected && enemiesInRange.Length == 1)
			{
				selectedPointToAttack = enemiesInRange[0].GetPoint();
				pointSelected = true;
			}
			
			// Pins the fighter on its current spot while attacking.
			myOwner.ToggleSnapToDesiredPosition(true, myOwner.myTransform.position);
			alreadyAttacking = false;
			
			EnterDone();
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
			myOwner.MyGrid.OnEnemyCellClicked -= HandleOnCellClicked;
			// Coroutines keep running when the owner is pushed mid-sequence, so the attack
			// processing can finish; other exits stop them.
			if(_nextState != myOwner.pushedState){
				myOwner.StopAllCoroutines();
			}
		}
		
		/// <summary>
		/// Stops the sequence, clears the block and counter triggers on both action executers, and
		/// cancels their actions before the base interrupt.
		/// </summary>
		public override void Interrupt (ITurnTarget _who)
		{
			interrupted = true;
			myOwner.StopAllCoroutines();
			AttacksCoroutineRunning = false;
			myOwner.FighterMovementRotation.Interrupt();

            //Reset blocks and interrupt attack and counter attack
            if (attackAction != null)
            {
                attackAction.Executer.MyAnimator.ResetTrigger(blockAnimatorParameter);
                attackAction.Executer.MyAnimator.ResetTrigger(openToCounter);

                attackAction.Executer.AnimationNotifier.RemoveAllCallbacks();
                attackAction.CancelAction();
            }

            if (counterAttackAction != null)
            {
                counterAttackAction.Executer.MyAnimator.ResetTrigger(blockAnimatorParameter);
                counterAttackAction.Executer.MyAnimator.ResetTrigger(openToCounter);

                counterAttackAction.Executer.AnimationNotifier.RemoveAllCallbacks();
                counterAttackAction.CancelAction();
            }

			base.Interrupt (_who);
		}
		
		private void HandleOnCellClicked(HexCoord _point)
		{
			selectedPointToAttack = _point;
			pointSelected = true;
		}
		
		public override void Update ()
		{
			base.Update ();
			
			// Once an attack has started, Update does nothing more until the state changes.
			if (alreadyAttacking)
			{
				return;
			}
			
			if (pointSelected && autoMode == CombatManager.AUTO_MODE.MANUAL && !alreadyAttacking)
			{
				int attackRadius = (int)myOwner.GetStatValue(StatType.ATTACK_RADIUS);
				int attackDistance = (int)myOwner.GetStatValue(StatType.ATTACK_DISTANCE);
				int attackRange = (int)myOwner.GetStatValue(StatType.ATTACK_RANGE);
				EnemiesToAttack = GetEnemiesInAttackArea(attackRadius, attackDistance, attackRange, pointSelected, selectedPointToAttack, true);
			}
			else if (autoMode == CombatManager.AUTO_MODE.SEMI_AUTO && Input.GetMouseButtonDown(1) || autoMode == CombatManager.AUTO_MODE.FULL_AUTO)
			{
				if (!alreadyAttacking)
				{
					int attackRadius = (int)myOwner.GetStatValue(StatType.ATTACK_RADIUS);
					int attackDistance = (int)myOwner.GetStatValue(StatType.ATTACK_DISTANCE);
					int attackRange = (int)myOwner.GetStatValue(StatType.ATTACK_RANGE);
					EnemiesToAttack = GetEnemiesInAttackArea(attackRadius, attackDistance, attackRange, pointSelected, selectedPointToAttack, true);
					pointSelected = true;
				}
			}
		}
		
		public AbstractFighter[] GetEnemiesInAttackArea(int _attackRadius, int _attackDistance, int _attackRange, bool _pointSelected, HexCoord _pointToAtack, bool _startAttacking = true)
		{
			// A radius above 3 is capped at 3, and a distance of 0 is treated as 1 so the area
			// never sits on the attacker's own cell.
			if (_attackRadius > 3) //Spin consume 3 attack points
			{
				_attackRadius = 3;
			}
			
			if (_attackDistance == 0) //Attack to own point
			{
				_attackDistance = 1;
			}
			
			AbstractFighter[] enemiesToAttack = null;
			HexCoord _selectedPoint = _pointToAtack;
			
			// Without a chosen point the AI picks the best point among the enemies in range.
			if (!_pointSelected)
			{
				_selectedPoint = myOwner.MyAI.SelectBestPointToAttack(_attackRadius, _attackDistance, _attackRange, enemiesInRange);
			}
			
			enemiesToAttack = myOwner.MyGrid.GetEnemiesInAttackArea(_attackRadius, _attackDistance, _selectedPoint, myOwner);

			string context = null;
			CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			if (_startAttacking)
			{
				// An empty area cancels the attack: attack points are zeroed and the fighter
				// returns to target selection.
				if (enemiesToAttack.Length == 0)
				{
					myOwner.ResetConsumableStatPoints(StatType.ATTACK_POINTS);
					myOwner.ChangeStateSelectingTarget();
				}
				else
				{
					GFFGridCell _cell = myOwner.MyGrid.GetCell(_selectedPoint);
					_cell.Color = Color.red;
					alreadyAttacking = true;
					// The attack starts only after the fighter has turned to the point, and only
					// if it is still fighting and not interrupted by then.
					myOwner.FighterMovementRotation.LookAtPoint(_selectedPoint.Position3D(), false, ()=>
					{
						//Do lookAt and then interrupt
						if (!IsStillFighting() || Interrupted())
							return;
						Attack(enemiesToAttack);
					});
				}
			}
			return enemiesToAttack;
		}
		
		private void Attack(AbstractFighter[] targets)
		{
			AttackResult[] attackResults = new AttackResult[targets.Length];
			string context = null;
			
			CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			
			for (int i = 0; i < targets.Length; i++)
			{
				AbstractFighter _target = targets[i];
				AttackTypes attackType = AttackTypes.NORMAL;
				// A grounded target is treated as hit from behind, like a true back attack.
				if (_target.IsBack(myOwner) || _target.IsGrounded())
				{
					attackType = AttackTypes.BACK;
				}
				int succeses = RollDiceForSucceses(myOwner, _target, attackType);
				AttackResult attackResult = GenerateAttackResult(myOwner, _target, succeses, attackType);
				if (myOwner.OnPreAttack != null)
				{
					attackResult = myOwner.OnPreAttack(attackResult);
				}
				attackResults[i] = attackResult;
			}
			// Results are processed only if the fighter is still in this state after the rolls.
			if (myOwner.Fsm.GetCurrentState() == myOwner.fightingState)
			{
				myOwner.StartCoroutine(ProcessAttacksCoroutine(attackResults, targets[0]));
			}
		}
		
		/// <summary>
		/// Phases run in a fixed order: the hit animation, normal hits and pushes, dodges, blocks,
		/// counters, then blocks, dodges and hits that counters produced, and finally flees. Each
		/// phase waits for its callbacks; an interrupt stops the coroutine between phases.
		/// </summary>
		private IEnumerator ProcessAttacksCoroutine(AttackResult[] _attackResults, AbstractFighter _firstTarget) // Used when multiple attacks are executed
		{
			AttacksCoroutineRunning = true;
			
		    string context = null;
		    CombatManager.Instance.ReplayManager.IncrementTickCount(context);

		    AttackResult firstAttack = _attackResults[0];
		    // Memorable deaths are only checked for a single plain attack, not for counters or
		    // skills.
		    if (_attackResults.Length == 1 && firstAttack.attackType != AttackTypes.COUNTER && firstAttack.attackType != AttackTypes.SKILL)
		    {
		        CombatManager.Instance.CheckMemorableDeath(firstAttack);
		    }
		    
			if (attackAction == null)
			{
				attackAction = ActionController.CreateNewActionController<HitActionController>(defaultHitAction, 0, myOwner, _firstTarget, new Vector3());
			}
			
			if (!attackAction.AlreadyStarted)
			{
				attackAction.StartExecutingAction();
			}
			CombatManager.Instance.ReplayManager.IncrementTickCount(context);

			// The security timer grows only while the owner shows an idle animation, so a long but
			// active animation is not cut short.
			while (attackAction != null && !attackAction.HasFinished() && securityTimer < MAX_TIME_WAITING)
			{
				yield return new WaitForSeconds(Time.deltaTime);
				
				if (myOwner.IsInIdleAnimation())
				{
					securityTimer += Time.deltaTime;
				}
				else
				{
					securityTimer = 0;
				}
			}
			
			if (Interrupted())
			{
				yield break;
			}
			// On timeout the step ends (or the fighter goes idle) but the coroutine carries on
			// processing the results.
			if (!Interrupted() && securityTimer >= MAX_TIME_WAITING)
			{
				if (myOwner.IsMyTurn())
				{
					myOwner.EndStep();
				}
				else
				{
					myOwner.ChangeStateToIdle();
				}
			}
			
			// Attack points
            myOwner.ModifyConsumableStatPoints(StatType.ATTACK_POINTS, -1);
            // After the one attack point spent above, movement drops to 0, so the fighter cannot
            // move again this step.
            myOwner.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
			
			CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			
			securityTimer = 0;
			
			List<AttackResult> processedAttackResult = new List<AttackResult>();
			
			// Before processing
			for (int i = 0; i < _attackResults.Length; i++) 
			{
				AttackResult attackResult = _attackResults[i];
				if (attackResult.attacker.OnAttack != null)
				{
					attackResult = attackResult.attacker.OnAttack(attackResult);
				}
			}

			// Counts are taken before processing; blocks, counters and dodges are the only kinds
			// the first wait loop below counts.
			int expectedPushes = GetNumberOfPushes(_attackResults);
			int expectedBlocks = GetNumberOfBlocks(_attackResults);
			int expectedCounters = GetNumberOfCounters(_attackResults);
			int expectedDodges = GetNumberOfDodges(_attackResults);
			int pushesCounter = 0;
			// Processing (1) - Normal attack and push
			for (int i = 0; i < _attackResults.Length; i++)
			{
				AttackResult attackResult = _attackResults[i];
				
				// Plain hits do their damage now; their pushes complete through the callback.
				if (attackResult.attackType != AttackTypes.COUNTER && attackResult.attackType != AttackTypes.BLOCK && attackResult.attackType != AttackTypes.DODGE)
				{
					ProcessNormalAttackAndPush(attackResult, () => 
					{ 
						pushesCounter++;
						if (!Interrupted() && IsStillFighting())
						{
							CombatManager.Instance.ReplayManager.IncrementTickCount(context);
						}
					});
					processedAttackResult.Add(attackResult);
					
					
				}
			}
			
			int dodgeCounters = 0;
			// Processing (2) - Dodges and do damage
			for (int i = 0; i < _attackResults.Length; i++)
			{
				AttackResult attackResult = _attackResults[i];

				if (attackResult.attackType == AttackTypes.DODGE)
				{
					ProcessDodgeAndDoDamage(attackResult, () =>
					{
						dodgeCounters++;
						
						if (!Interrupted() && IsStillFighting())
						{
							CombatManager.Instance.ReplayManager.IncrementTickCount(context);
						}
					});
					processedAttackResult.Add(attackResult);
				}
			}
			
			int blocksAndCountersCounter = 0;
			// Processing (3) - Blocks & Counters (not show counter)
			for (int i = 0; i < _attackResults.Length; i++)
			{
				AttackResult attackResult = _attackResults[i];
				
				// Anything already handled is skipped; counters are not marked processed here, so
				// the counter phase still sees them.
				if (processedAttackResult.Contains(attackResult))
				{
					continue;
				}
				
				if (attackResult.attackType == AttackTypes.BLOCK || attackResult.attackType == AttackTypes.COUNTER)
				{
					ProcessBlock(attackResult, () => 
					{
						blocksAndCountersCounter++;
						
						if (!Interrupted() && IsStillFighting())
						{
							CombatManager.Instance.ReplayManager.IncrementTickCount(context);
						}
					});
					if (attackResult.attackType == AttackTypes.BLOCK)
					{
						processedAttackResult.Add(attackResult);
					}
				}
			}

			CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			// Waits until every block, counter and dodge callback above has fired, or until the
			// timeout.
			while (blocksAndCountersCounter + dodgeCounters < expectedBlocks + expectedCounters + expectedDodges && securityTimer < MAX_TIME_WAITING)
			{
				yield return new WaitForEndOfFrame();
				
				if (myOwner.IsInIdleAnimation())
				{
					securityTimer += Time.deltaTime;
				}
				else
				{
					securityTimer = 0;
				}
			}

			if (Interrupted())
			{
				yield break;
			}
			
			if (!Interrupted() && securityTimer >= MAX_TIME_WAITING)
			{
				if (myOwner.IsMyTurn())
				{
					myOwner.EndStep();
				}
				else
				{
					myOwner.ChangeStateToIdle();
				}
			}
			securityTimer = 0;

			//Test added because counters can be modified (and so blocks and dodges)
			int countersCount = 0;
			// Recounted from the counter handlers, since OnCounterReceived can turn a counter into
			// a block or dodge.
			expectedBlocks = 0;
			expectedDodges = 0;
			for (int i = 0; i < _attackResults.Length; i++)
			{
				AttackResult attackResult = _attackResults[i];
				if (attackResult.attackType == AttackTypes.COUNTER)
				{
					ProcessCounters(attackResult, () => 
		                {
		                    countersCount += 1;
		                    if (myOwner.OnCounterReceived != null)
		                    {
		                    	AttackTypes previousType = attackResult.attackType;
		                        // The handler's return replaces only this closure's reference; the
		                        // type check compares before and after to spot a change.
		                        attackResult = myOwner.OnCounterReceived(attackResult);
		                        AttackTypes nextType = attackResult.attackType;
		                        if (previousType != nextType)
		                        {
		                        	if (nextType == AttackTypes.BLOCK)
		                        	{
		                        		expectedBlocks+= 1;
		                        	}
		                        	else if (nextType == AttackTypes.DODGE)
		                        	{
		                        		expectedDodges+= 1;
		                        	}
		                        }
		                    }
		                    
		                    if (!Interrupted() && IsStillFighting())
		                    {
		                    	CombatManager.Instance.ReplayManager.IncrementTickCount(context);
		                    }
		                });
				}
			}

			CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			// Waits for every counter action to finish.
			while (countersCount < expectedCounters && securityTimer < MAX_TIME_WAITING)
			{
				yield return new WaitForEndOfFrame();
				
				if (myOwner.IsInIdleAnimation())
				{
					securityTimer += Time.deltaTime;
				}
				else
				{
					securityTimer = 0;
				}
			}
			
			if (Interrupted())
			{
				yield break;
			}

			if (!Interrupted() && securityTimer >= MAX_TIME_WAITING)
			{
				if (myOwner.IsMyTurn())
				{
					myOwner.EndStep();
				}
				else
				{
					myOwner.ChangeStateToIdle();
				}
			}
			
			securityTimer = 0;
			
			//Test added because counters can be modified (and so blocks and dodges)
			expectedPushes = GetNumberOfPushes(_attackResults);
			// Pushes are recounted because counter handlers may have changed the results.
			int blocksAfterCounterCount = 0;
			int dodgesAfterCounterCount = 0;
			
			// Processing counters (4) - Normal attack and push		
			for (int i = 0; i < _attackResults.Length; i++)
			{
				// Unprocessed results are handled by their current type, so counters that stayed
				// counters are played as normal hits with their pushes.
				AttackResult attackResult = _attackResults[i];
				
				if (processedAttackResult.Contains(attackResult))
				{
					continue;
				}
				
				if (attackResult.attackType == AttackTypes.BLOCK)
				{
					ProcessBlock(attackResult, () => 
					{
						blocksAfterCounterCount++;
						
						if (!Interrupted() && IsStillFighting())
						{
							CombatManager.Instance.ReplayManager.IncrementTickCount(context);
						}
					});
				}
				else if (attackResult.attackType == AttackTypes.DODGE)
				{
					ProcessDodgeAndDoDamage(attackResult, () =>
				    {
				        dodgesAfterCounterCount++;
				        
				        if (!Interrupted() && IsStillFighting())
						{
							CombatManager.Instance.ReplayManager.IncrementTickCount(context);
						}
				    });
				}
				else
				{
					ProcessNormalAttackAndPush(attackResult, 
						() => 
						{ 
							pushesCounter++;
							if (!Interrupted() && IsStillFighting())
							{
								CombatManager.Instance.ReplayManager.IncrementTickCount(context);
							}
						});
				}
	
				processedAttackResult.Add(attackResult);
			}
			
			CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			
			// Each wait applies only to kinds with a nonzero expected count.
			while (((expectedPushes > 0 && pushesCounter < expectedPushes) || (expectedDodges > 0 && dodgesAfterCounterCount < expectedDodges) || (expectedBlocks > 0 && blocksAfterCounterCount < expectedBlocks)) && securityTimer < MAX_TIME_WAITING)
			{
				yield return new WaitForEndOfFrame();
				
				if (myOwner.IsInIdleAnimation())
				{
					securityTimer += Time.deltaTime;
				}
				else
				{
					securityTimer = 0;
				}
			}
			
			if (Interrupted())
			{
				yield break;
			}
			
			if (!Interrupted() && securityTimer >= MAX_TIME_WAITING)
			{
				if (myOwner.IsMyTurn())
				{
					myOwner.EndStep();
				}
				else
				{
					myOwner.ChangeStateToIdle();
				}
			}
			securityTimer = 0;
			
			Dictionary<AbstractFighter, AttackResult> fightersMustFlee = new Dictionary<AbstractFighter, AttackResult>();
			int expectedFlees = 0;
			// Collected in reverse with one entry per fighter; when a fighter appears twice, the
			// higher flee value is kept.
			for (int i = _attackResults.Length - 1; i >= 0; i--)
			{
				AttackResult attackResult = _attackResults[i];
				
				if (attackResult.fleePoints > 0)
				{
					if (!fightersMustFlee.ContainsKey(attackResult.attacker))
					{
						fightersMustFlee.Add(attackResult.attacker, attackResult);
						expectedFlees++;
					}
					else if (fightersMustFlee[attackResult.attacker].fleePoints < attackResult.fleePoints)
					{
						fightersMustFlee[attackResult.attacker].fleePoints = attackResult.fleePoints;
					}
				}
			}
			
			// With no flees, or once combat has left its fighting state, the next state is chosen
			// at once.
			if (expectedFlees == 0 || CombatManager.Instance.combatState != CombatManager.Instance.Fsm.GetCurrentState())
			{
				CustomChangeStateAfterAttacking(_attackResults);
			}
			else
			{
				int fleesCounter = 0;
				Dictionary<AbstractFighter, AttackResult>.Enumerator enumerator = fightersMustFlee.GetEnumerator();
				
				AttackResult lastProcessedFlee = null;
				bool waitEnemiesToFlee = true;
				
				enumerator.MoveNext();
				CombatManager.Instance.ReplayManager.IncrementTickCount(context);
				// Flees run one at a time: the next is started only after the previous callback
				// advances the enumerator.
				while (fleesCounter < expectedFlees)
				{
					if (lastProcessedFlee != enumerator.Current.Value)
					{
						lastProcessedFlee = enumerator.Current.Value;
						
						// When the owner itself flees, its flee state drives what comes next, so
						// the state change below is skipped.
						if (enumerator.Current.Key == myOwner)
						{
							waitEnemiesToFlee = false;
						}
						
						ProcessFlees(enumerator.Current.Value,
							() =>
							{
				        		enumerator.MoveNext();
				       			fleesCounter++;
								
								if (!Interrupted() && myOwner.IsMyTurn())
								{
									CombatManager.Instance.ReplayManager.IncrementTickCount(context);
								}
							});
					}
					
					yield return new WaitForEndOfFrame();
				}
				
				if (Interrupted())
				{
					yield break;
				}
				
				if (waitEnemiesToFlee)
				{
					CustomChangeStateAfterAttacking(_attackResults);
				}
			}
			
			AttacksCoroutineRunning = false;
		}
		
		private bool Interrupted()
		{
			return interrupted;
		}
		
		private bool IsStillFighting()
		{
			return myOwner.Fsm.GetCurrentState() == myOwner.fightingState;
		}
		
		/// <summary>
		/// The callback fires on the target's first state change after the push starts. Without a
		/// push it is never called, which matches the push counts that only include pushedCells
		/// above 0.
		/// </summary>
		private void ProcessNormalAttackAndPush(AttackResult _attackResult, Action _pushEndsCallback)
		{
			if(_attackResult.pushedCells > 0)
			{
			    _attackResult.target.ChangeStateToPush(_attackResult);
			    FSM.ChangeStateHandler changeStateHandler = null;
			    changeStateHandler = delegate(FSM.FSMState _oldState, FSM.FSMState _newState) 
			    {
			        _attackResult.target.Fsm.OnStateChange -= changeStateHandler;
			        if (_pushEndsCallback != null)
			        {
			            _pushEndsCallback();
			        }
			    };
			    _attackResult.target.Fsm.OnStateChange += changeStateHandler;
			}
			
		    HIT_ANIMATIONS pushAnimation = myOwner.GetHitAnimation(_attackResult);
		    _attackResult.target.ApplyDamage(_attackResult.attacker, _attackResult.attackType, _attackResult.damage, _attackResult.isCritic, true, pushAnimation);
		}
		
		private void ProcessBlock(AttackResult _attackResult, Action _callbackWhenBlockEnds)
		{
			// Anything other than a block or a counter completes at once.
			if (_attackResult.attackType != AttackTypes.COUNTER && _attackResult.attackType != AttackTypes.BLOCK)
			{
				_callbackWhenBlockEnds.Invoke();
				return;
			}
			
			_attackResult.attacker.Fx.OnHitBlocked(false);
			GFFLabelManager.Instance.ShowDamageLabel(_attackResult.attacker.MyTransform, 0f, _attackResult.attackType, false, DamageTypes.NONE);
			
			// A blocking defender can strip the result target's remaining attack points when the
			// attacker's flag is set.
			if (_attackResult.attacker.resetAttackerAttackPointsWhenBlock)
			{
				_attackResult.target.ResetConsumableStatPoints(StatType.ATTACK_POINTS);
			}
			
			AnimationNotifier animationNotifier = _attackResult.attacker.GetComponent<AnimationNotifier>();
			// A memorable death replaces the block with a full hit.
			bool memorableDeath = CombatManager.Instance.CheckMemorableDeath(_attackResult);
			if (memorableDeath)
			{
				ActionController action = ActionController.CreateNewActionController<ActionController>(defaultHitAction, 0, _attackResult.attacker, _attackResult.target, new Vector3());
				action.StartExecutingAction(() => { ProcessNormalAttackAndPush(_attackResult, null);});
			}
			else
			{
				// A block built through CheckAttackResultTable has modifier 0, so only results
				// that keep a positive modifier open the target to a counter.
				if (_attackResult.damageModifier > 0f)
				{
					_attackResult.target.MyAnimator.SetTrigger(openToCounter);
				}
				if (!_attackResult.attacker.IsGrounded())
				{
				    _attackResult.attacker.FighterMovementRotation.LookAtPoint(_attackResult.target.MyTransform.position, true);
					_attackResult.attacker.MyAnimator.SetInteger(myOwner.animationSelectorParameter, 0);
				}
				else
				{
					_attackResult.attacker.MyAnimator.SetInteger(myOwner.animationSelectorParameter, 1);
				}
				_attackResult.attacker.MyAnimator.SetTrigger(blockAnimatorParameter);
				animationNotifier.RegistreBlockCallback(() => { _callbackWhenBlockEnds.Invoke();});
			}
		}
		
		/// <summary>
		/// A counter runs the hit action with the defender as executer; a block completes at once.
		/// </summary>
		private void ProcessCounters(AttackResult _attackResult, Action _counterEndsCallback)
		{
			if (_attackResult.attackType == AttackTypes.COUNTER)
			{
				counterAttackAction = ActionController.CreateNewActionController<ActionController>(defaultHitAction, 0, _attackResult.attacker, _attackResult.target, new Vector3());
				counterAttackAction.StartExecutingAction( () => { _counterEndsCallback();});
			}
			else if(_attackResult.attackType == AttackTypes.BLOCK)
			{
				_counterEndsCallback();
			}
		}
		
		/// <summary>
		/// Zero flee points complete at once. Otherwise the callback waits until the fleeing
		/// fighter ends a flee move, leaves fleeState for anything but moving, or dies.
		/// </summary>
		private void ProcessFlees(AttackResult _attackResult, Action _fleeEndsCallback)
		{
			if (_attackResult.fleePoints == 0)
			{
				_fleeEndsCallback();
				return;
			}
			
			_attackResult.attacker.ChangeStateToFlee(_attackResult);
			if (_attackResult.attacker != myOwner)
			{
				myOwner.otherFightersDoingActions.Add(_attackResult.attacker);
			}
			FSM.ChangeStateHandler stateCHangeHandler = null;
			stateCHangeHandler = delegate(FSM.FSMState _oldState, FSM.FSMState _newState) 
			{
				if ((_oldState == _attackResult.attacker.movingState && _attackResult.attacker.movingState.IsFlee) || 
				    (_oldState == _attackResult.attacker.fleeState && _newState != _attackResult.attacker.movingState) || _attackResult.attacker.IsDead())
				{
					_attackResult.attacker.Fsm.OnStateChange -= stateCHangeHandler;
					myOwner.otherFightersDoingActions.Remove(_attackResult.attacker);
					_fleeEndsCallback();
				}
			};
			_attackResult.attacker.Fsm.OnStateChange += stateCHangeHandler;
		}
		/// <summary>
		/// Dodges toward the cell in front of the attacker. A dodge that fails still takes the hit
		/// as a NORMAL attack after the dodge animation.
		/// </summary>
		private void ProcessDodgeAndDoDamage(AttackResult _attackResult, Action _dodgeEndsCallback)
		{
			HexCoord targetPoint = GFFGrid.GetHexForwardPoint(_attackResult.attacker.MyTransform, _attackResult.target.GetPoint(), 0f);
			DodgeActionController newDodgeAction = ActionController.CreateNewActionController<DodgeActionController>(_attackResult.target.fightingState.dodgeAction, 0, _attackResult.target, _attackResult.target, targetPoint.Position3D(), null);
			newDodgeAction.StartExecutingAction( () => 
				{
		        	_dodgeEndsCallback();
					if (!newDodgeAction.DodgeValid)
					{
						HIT_ANIMATIONS hitAnimation = myOwner.GetHitAnimation(_attackResult);
						_attackResult.target.ApplyDamage(_attackResult.attacker, AttackTypes.NORMAL, _attackResult.damage, _attackResult.isCritic, true, hitAnimation);
					}
				}
			);
			if (newDodgeAction.DodgeValid)
			{
				GFFLabelManager.Instance.ShowDamageLabel(_attackResult.target.MyTransform, 0, AttackTypes.DODGE, false, DamageTypes.NONE);
			}
		}
		
		private int RollDiceForSucceses(AbstractFighter _attacker, AbstractFighter _attacked, AttackTypes _attackType)
		{
			// Skills count as exactly one success and skip the roll.
			if (_attackType == AttackTypes.SKILL)
			{
				return 1;
			}
			
			int result = 0;
			
			if (Debug.isDebugBuild && myOwner.debugSucceses != null && myOwner.debugSucceses.Length > 0 && _attackType != AttackTypes.SKILL)
			{
				result = myOwner.debugSucceses[attackCounter];
				attackCounter = (int)Mathf.Repeat(attackCounter + 1, myOwner.debugSucceses.Length);
				return result;
			}
			
			float attack = _attacker.GetStatValue(StatType.ATTACK);
			float defenseMultiplierByType = _attacked.GetDefenseMultiplierByType(_attacker.type);
			// Defense counts at half, scaled by the type multiplier; a stunned defender has none,
			// and a back attack scales it by BACK_DEFENSE_MULTIPLIER.
			float defense = _attacked.GetStatValue(StatType.DEFENSE) * defenseMultiplierByType * 0.5f;
			
			if (_attacked.IsConditionActive(DamageTypes.STUN) || _attackType == AttackTypes.SKILL)
			{
				defense = 0;
			}
			else if (_attackType == AttackTypes.BACK)
			{
				float backDefenseMultiplier = _attacked.GetStatValue(StatType.BACK_DEFENSE_MULTIPLIER);
				defense *= backDefenseMultiplier;
			}
			
			// With attack 10 and DEFENSE 10, defense becomes 5 and attackProb 10/15 ≈ 0.667. The
			// weights are then 0.667, 0.444, 0.296, 0.198 and 0.132 for attack and 0.333, 0.222,
			// 0.148, 0.099 and 0.066 for defense.
			float attackProb = attack / (attack + defense);
			
			List<float> combat = new List<float>();
			
			combat.Add(attackProb);
			
			const float BASE_STEEP = 1.5f;
			for (int i = 0; i < 4; i++)
			{
				float val = combat[i] / BASE_STEEP;
				combat.Add(val);
			}
			
			//Defense
			combat.Add(1 - attackProb);

			for (int i = 5; i < 9; i++)
			{
				float val = combat[i] / BASE_STEEP;
				combat.Add(val);
			}

			// Picks an index from the ten weights, using a key of the two fighters' names. Indices
			// 0–4 map to 1–5 successes and 5–9 to −1 to −5.
			int outcomeIndex = DependentRandom.instance.WhatProcked(string.Format("{0}{1}", _attacker.name,_attacked.name), combat.ToArray());
			if (outcomeIndex >= 5)
			{
				result = -outcomeIndex + 4;
			}
			else
			{
				result = outcomeIndex + 1;
			}
			
			if (myOwner.OnSuccesesCalculated != null)
			{
				result = myOwner.OnSuccesesCalculated(result, _attacked);
			}
			
			return result;
		}
		
		public bool RollDiceForCritic(AbstractFighter _attacker, AttackTypes _attackType)
		{
			bool result = false;
			
			// Skills and blocks never crit; otherwise CRITICAL_CHANCES is rolled under a key made
			// from the owner's name.
			if (_attackType == AttackTypes.SKILL || _attackType == AttackTypes.BLOCK)
			{
				return false;
			}
			float chanceToCritic = _attacker.GetStatValue(StatType.CRITICAL_CHANCES);

			if (DependentRandom.instance.IsProcked(string.Format("{0}Critic", myOwner.name), chanceToCritic, false))
			{
				result = true;
			}
			
			return result;
		}
		
		public AttackResult GenerateAttackResult(AbstractFighter _attacker, AbstractFighter _target, int _succeses, AttackTypes _attackType)
		{
			AttackResult result = new AttackResult();

			// Which attack of the step this is: with 3 attack points and 3 left it is 1, and with
			// 2 left it is 2, since the point is spent later in the coroutine.
			result.succesiveAttacksCounter = (int)myOwner.GetStatValue(StatType.ATTACK_POINTS) - myOwner.GetConsumableStatPoints(StatType.ATTACK_POINTS)+1;
			
			// A negative roll swaps the roles: the defender becomes the result's attacker and the
			// original attacker runs CheckDefenseResultTable.
			if (_succeses >= 0)
			{
				result.attackType = _attackType;
				result.attacker = _attacker;
				result.target = _target;
				result.successes = _succeses;
				result.attacker.CheckAttackResultTable(ref result);

			}
			//Defender
			else
			{
				result.successes = _succeses;
				result.attacker = _target;
				result.target = _attacker;
				result.target.CheckDefenseResultTable(ref result);
			}
			
			result.attackerHexpoint = result.attacker.GetPoint();
			result.targetHexPoint = result.target.GetPoint();
			result.isCritic = RollDiceForCritic(result.attacker, result.attackType);
			// Damage is worked out on whoever ends up as the target, after the table has set the
			// type and modifier.
			result.damage = result.target.CalculateDamage(result.attacker, result.attackType, result.isCritic, result.damageModifier);
			
			myOwner.MyCombatStatistics.attacksDone++;
			// A counter also counts an attack for the defender who delivers it.
			if (result.attackType == AttackTypes.COUNTER && result.attacker != myOwner)
			{
				result.attacker.MyCombatStatistics.attacksDone++;
			}
			
			
			return result;
		}
		
		/// <summary>
		/// Only continues while combat is active, it is this fighter's turn and it is alive. After
		/// a single memorable execution the executer may be moved back to its cell before selection
		/// resumes.
		/// </summary>
		private void CustomChangeStateAfterAttacking(AttackResult[] _attackResults)
		{
			if (CombatManager.Instance.Fsm.GetCurrentState() != CombatManager.Instance.combatState)
			{
				return;
			}
			
			if (!myOwner.IsMyTurn())
			{
				return;
			}
		    
			if (myOwner.IsDead())
		    {
		        return;
		    }
		    
			bool oneAttack = _attackResults.Length == 1;
			bool memorableExecution = _attackResults[0].attacker.MemorableDeathExecuter != MEMORABLE_DEATHS.None;
			if (oneAttack && memorableExecution)
			{
				bool needsMovement = MovementNeededBecauseMemorableExecution(_attackResults[0].attacker);

				if (needsMovement)
				{
					HexCoord targetPoint = myOwner.GetPoint();
					_attackResults[0].attacker.ChangeStatusToMoving(targetPoint, true);
				}
				
				if (myOwner != _attackResults[0].attacker)
				{
					myOwner.ChangeStateSelectingTarget();
				}
				
			}
			else
			{
				myOwner.ChangeStateSelectingTarget();
			}
		}
		
		/// <summary>
		/// True when the executer's Hip child has moved onto a different cell than the fighter's
		/// root.
		/// </summary>
		private bool MovementNeededBecauseMemorableExecution(AbstractFighter _attacker)
		{
			Transform fighterHip = _attacker.MyTransform.Find("Hip");
			if (fighterHip == null)
			{
				return false;
			}
			HexCoord cellHipPosition = HexCoord.AtPosition(fighterHip.position);
			HexCoord cellPosition = _attacker.GetPoint();
			if (cellHipPosition != cellPosition)
			{
				return true;
			}
			return false;
		}
		
		private int GetNumberOfFlees(AttackResult[] _attackResults)
		{
			int expectedFlees = 0;
			
			foreach (var attackResult in _attackResults)
			{
				if (attackResult.fleePoints > 0)
				{
					expectedFlees++;
				}
			}
			
			return expectedFlees;
		}
		
		private int GetNumberOfBlocks(AttackResult[] _attackResults)
		{
			int expectedBlocks = 0;
			
			foreach (var attackResult in _attackResults)
			{
				if (attackResult.attackType == AttackTypes.BLOCK)
				{
					expectedBlocks++;
				}
			}
			
			return expectedBlocks;
		}
		
		private int GetNumberOfCounters(AttackResult[] _attackResults)
		{
			int expectedBlocks = 0;
			
			foreach (var attackResult in _attackResults)
			{
				if (attackResult.attackType == AttackTypes.COUNTER)
				{
					expectedBlocks++;
				}
			}
			
			return expectedBlocks;
		}
		
		private int GetNumberOfPushes(AttackResult[] _attackResults)
		{
			int expectedPushes = 0;
			
			foreach (var attackResult in _attackResults)
			{
				if (attackResult.pushedCells > 0)
				{
					expectedPushes++;
				}
			}
			
			return expectedPushes;
		}
		
		private int GetNumberOfDodges(AttackResult[] _attackResults)
		{
			int expectedDodges = 0;
			
			foreach (var attackResult in _attackResults)
			{
				if (attackResult.attackType == AttackTypes.DODGE)
				{
					expectedDodges++;
				}
			}
			
			return expectedDodges;
		}
	}
	#endregion
	#region PushedState
	/// <summary>
	/// Slides a fighter along a push line using pushCurve. It reacts to traps, neutral pieces,
	/// cliffs and walls on the way, can bounce back or carry on past cells it cannot stay on, and
	/// returns to selection or idle at the end.
	/// </summary>
	[Serializable]
	public class PushedState : CommonFighterState
	{
		public const string TARGET_CELL_PARAM = "TargetCell";
		public AttackResult LastAttackResult { get; private set;}
		
		private GFFGridCell targetCell;
		private HexCoord currentPoint;
		private Vector3 targetPosition;
		private Vector3 originalTargetPosition;
		private float pushedTime;
		
		private float pushAngle;
		private const float defaultAngle = 0f;
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			
			LastAttackResult = _parameters["attackResult"] as AttackResult; 
			pushAngle = 0f;
			if (_parameters.ContainsKey("pushAngle"))
			{
				pushAngle = (float)_parameters["pushAngle"];
			}
			pushedTime = 0.0f;
			
			int totalPushedCells = LastAttackResult.pushedCells;
			// A counter delivered from the target's own cell pushes one cell further.
			if (LastAttackResult.targetHexPoint == LastAttackResult.attackerHexpoint && LastAttackResult.attackType == AttackTypes.COUNTER)
			{
				totalPushedCells += 1;
			}
			
			// Turns to face the attacker for the push, but restores the old rotation when the push
			// moves zero cells.
			Quaternion rotationBeforePushedState = myOwner.transform.rotation;
			myOwner.FighterMovementRotation.LookAtPoint(LastAttackResult.attacker.MyTransform.position, true);
			
			if (_parameters.ContainsKey("pushAngle"))
			{
				pushAngle = (float)_parameters["pushAngle"];
			}
			
			HexCoord cellAfterPushed = new HexCoord();
			if (_parameters.ContainsKey(TARGET_CELL_PARAM))
			{
				cellAfterPushed = (HexCoord)_parameters[TARGET_CELL_PARAM];
			}
			else
			{
				cellAfterPushed = myOwner.MyGrid.GetValidTargetPointInStraightOrPerpendicularLine(LastAttackResult.target, LastAttackResult.attacker, LastAttackResult.targetHexPoint, totalPushedCells, pushAngle);
			}
			
		    
			int cellsToPush = HexCoord.Distance(myOwner.GetPoint(), cellAfterPushed);
			if (cellsToPush == 0)
			{
				myOwner.MyTransform.rotation = rotationBeforePushedState;
			}
			
			LastAttackResult.pushedCells = cellsToPush;
			
			targetCell = myOwner.MyGrid.GetCell(cellAfterPushed);
			// The destination is reserved so no other movement claims it; Exit and Bounce release
			// it.
			targetCell.Reserve(myOwner);
			targetPosition = Vector3.zero;
			// A border cell stops the fighter short along its forward axis, by half of
			// SNAP_OFFSET_WHEN_WALL_BORDER.
			if (targetCell.endsJustInTheBorder)
			{
				targetPosition = myOwner.MyGrid.GetPosition(cellAfterPushed) + myOwner.MyTransform.forward * SNAP_OFFSET_WHEN_WALL_BORDER / 2f;
			}
			else
			{
				targetPosition = myOwner.MyGrid.GetPosition(cellAfterPushed);
			}
			originalTargetPosition = myOwner.transform.position;
			currentPoint = myOwner.GetPoint();
			
			myOwner.ToggleSnapToDesiredPosition(false);
			
			myOwner.Fx.TogglePushed(true);
			
			EnterDone();
		}
		
		/// <summary>
		/// Interrupting a push during this fighter's own attack sequence also interrupts that
		/// sequence.
		/// </summary>
		public override void Interrupt (ITurnTarget _who)
		{
			base.Interrupt (_who);
			if (myOwner.IsMyTurn() && myOwner.fightingState.AttacksCoroutineRunning)
			{
				myOwner.fightingState.Interrupt(_who);
			}
		}
		
		public override void Update ()
		{	
			base.Update ();
			pushedTime += Time.deltaTime;
			
			// Position is a lerp from the start of the current segment to its target, driven by
			// curve time; Bounce and each carry-on reset both ends.
			myOwner.MyTransform.position = Vector3.Lerp(originalTargetPosition, targetPosition, myOwner.pushCurve.curve.Evaluate(pushedTime));
			
			HexCoord myPoint = myOwner.GetPoint();
			if (myPoint != currentPoint)
			{
				
				HexCoord before = currentPoint;
				currentPoint = myPoint;
				GFFGridCell point = myOwner.MyGrid.GetCell(currentPoint);
				
				//Avoid push over a trap
				if (point.celltype == GFFGridCell.CellTypes.TRAP_STAY)
				{
					// A trap the fighter can stand on hurts it as it passes; one it cannot access
					// sends it back to the previous cell.
					if (point.IsAccessible(myOwner))
					{
						float damage = point.AssignedTrap.GetDamage();
						myOwner.ApplyTrapDamage(damage, point.AssignedTrap.damageCondition, false);
					}
					else
					{
						Bounce(before);
					}
				}
				else if (point.celltype == GFFGridCell.CellTypes.TRAP_CANT_STAY)
				{
					// A trap cell the fighter cannot stay on hurts it when a trap is assigned and
					// always bounces it.
					if (point.AssignedTrap != null)
					{
						float damage = point.AssignedTrap.GetDamage();
						myOwner.ApplyTrapDamage(damage, point.AssignedTrap.damageCondition, false);
					}
					
					Bounce(before);
				}
				//Avoid push over a neutral map piece
				else if (point.celltype == GFFGridCell.CellTypes.NEUTRAL && !point.IsAccessible(myOwner))
				{
					Bounce(before);
				}
				else if (point.celltype == GFFGridCell.CellTypes.CLIFF)
				{
					// Crossing a cliff deals max life as damage.
					myOwner.ApplyDamage(null, AttackTypes.CLIFF, myOwner.MyLifeModule.maxLife, false, false, HIT_ANIMATIONS.Front);
				}
				GFFGridCell newPoint = myOwner.MyGrid.GetCell(myPoint);
				string context = null;
				CombatManager.Instance.ReplayManager.IncrementTickCount(context);
			}
			
			// Arrival is within 0.1 squared distance, about 0.32 units.
			if ((myOwner.MyTransform.position - targetPosition).sqrMagnitude < 0.1f)
			{
				if (targetCell.celltype == GFFGridCell.CellTypes.NEUTRAL)
				{
					ChangeState();
				}
				else if (targetCell.CanStay || !targetCell.IsAccessible(myOwner))
				{
					ChangeState();
				}
				else
				{
					// The fighter cannot stop here, so the push carries on one cell along the push
					// line, with wall, trap or cliff damage for the cell it just reached.
					HexCoord nextPointInPushLine = GFFGrid.GetHexForwardPoint(myOwner.MyTransform, targetCell.hexCoord, pushAngle);
					
					targetPosition = nextPointInPushLine.Position3D();
					originalTargetPosition = myOwner.transform.position;
					pushedTime = 0;
					if (targetCell.celltype == GFFGridCell.CellTypes.WALL)
					{
						float damage = myOwner.CalculateDamage(LastAttackResult.attacker, AttackTypes.WALL, false, CombatManager.Instance.damagePercentBecauseHitOnWall);
						myOwner.ApplyDamage(null, AttackTypes.WALL, damage, false, true, HIT_ANIMATIONS.Back);
					}
					else if (targetCell.celltype == GFFGridCell.CellTypes.TRAP_CANT_STAY)
					{
						float damage = targetCell.AssignedTrap.GetDamage();
						bool back = pushAngle == 0f; //Is Straight push
						myOwner.ApplyTrapDamage(damage, targetCell.AssignedTrap.damageCondition, back);
					}
					else if (targetCell.celltype == GFFGridCell.CellTypes.CLIFF)
					{
						myOwner.ApplyDamage(null, AttackTypes.CLIFF, myOwner.MyLifeModule.maxLife, false, false, HIT_ANIMATIONS.Front);
					}
					
					// Leaving the grid ends the push; otherwise the reservation moves to the next
					// cell, and the push ends early if that cell cannot hold the fighter.
					if (myOwner.MyGrid.IsInsideGrid(nextPointInPushLine))
					{
						targetCell.CancelReserve(myOwner);
						targetCell = myOwner.MyGrid.GetCell(nextPointInPushLine);
						targetCell.Reserve(myOwner);
						
						if (!targetCell.CanStay || !targetCell.IsAccessible(myOwner))
						{
							ChangeState();
						}
					}
					else
					{
						//Out of the path
						ChangeState();
					}
				}
			}
		}
		
		/// <summary>
		/// Returns to the previous cell, moving the reservation, and restarts the lerp from the
		/// current position.
		/// </summary>
		void Bounce(HexCoord previousPoint)
		{
			targetCell.CancelReserve(myOwner);
			targetCell = myOwner.MyGrid.GetCell(previousPoint);
			targetPosition = targetCell.hexCoord.Position3D();
			targetCell.Reserve(myOwner);

			pushedTime = 0;
			originalTargetPosition = myOwner.transform.position;
		}
		
		/// <summary>
		/// A fighter pushed during its own turn selects again unless its attack sequence is still
		/// running, in which case it waits in idle.
		/// </summary>
		private void ChangeState()
		{
			if (myOwner.IsMyTurn())
			{
				if (!myOwner.fightingState.AttacksCoroutineRunning)
				{
					ChangeState(myOwner.selectingTarget);
				}
				else
				{
					ChangeState(myOwner.idleState);
				}
			}
			else
			{ 
				ChangeState(myOwner.idleState);
		    }
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
			
			// The resting point becomes the centre of the cell the fighter ended on, so the idle
			// snap settles it there.
			myOwner.desiredFixedPosition = myOwner.GetPoint().Position3D();
			targetCell.CancelReserve(myOwner);
			myOwner.Fx.TogglePushed(false);
		}
	}
	#endregion
	#region FleeState
	/// <summary>
	/// Lets a fighter move away using an attack result's flee points, chosen by click or by the AI,
	/// then hands over to MovingState with the flee flag set.
	/// </summary>
	[Serializable]
	public class FleeState : CommonFighterState
	{
		public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.MANUAL;
		
		private AttackResult attackResult;
		private HexCoord selectedPoint;
		private bool pointSelected;
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			
			attackResult = _parameters["attackResult"] as AttackResult;
			pointSelected = false;
			
			int movementCost = 1;
			if (attackResult.fleePoints > 0)
			{
				// Movement is replaced by the flee points, so Cripple halves them as for any
				// refill.
				myOwner.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
				myOwner.ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, attackResult.fleePoints);
				if (autoMode == CombatManager.AUTO_MODE.MANUAL)
				{
					myOwner.MyGrid.StartSelectingCell(myOwner, attackResult.fleePoints, UnityEngine.Color.green * 0.5f, movementCost, false);
					myOwner.MyGrid.OnCellClicked += HandleOnCellClicked;
				}
				else
				{
					int movementPoints = attackResult.fleePoints;
					AbstractFighter enemyTarget = null;
					bool atTargetEnemy = false;
					// When the AI finds no cell, the step ends instead of fleeing.
					if (myOwner.MyAI.GetTargetCell(movementPoints, movementCost, true, false, ref selectedPoint,ref enemyTarget, ref atTargetEnemy))
					{
						pointSelected = true;
						myOwner.SelectedEnemy = enemyTarget;
					}
					else
					{
						myOwner.EndStep();
					}
				}
			}
			
			EnterDone();
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
			
			myOwner.MyGrid.OnCellClicked -= HandleOnCellClicked;
		}
		
		public override void Update ()
		{
			base.Update ();
			
			if (autoMode == CombatManager.AUTO_MODE.MANUAL)
			{
				if (pointSelected)
				{
					ChangeState(myOwner.movingState, new Hashtable{{"selectedPoint", selectedPoint}, {"Flee", true}});
				}
			}
			else
			{
				if ((autoMode == CombatManager.AUTO_MODE.SEMI_AUTO && Input.GetMouseButtonDown(1)) || autoMode == CombatManager.AUTO_MODE.FULL_AUTO)
				{
					if (pointSelected)
					{
						ChangeState(myOwner.movingState, new Hashtable{{"selectedPoint", selectedPoint}, {"Flee", true}});
					}
				}
			}
		}
		
		private void HandleOnCellClicked(HexCoord _point)
		{
			selectedPoint = _point;
			pointSelected = true;
		}
	}
	#endregion
	#region StunnedState
	/// <summary>
	/// Plays stun particles above the fighter and returns to idle once currentStunTime is 0 or
	/// less; the "StunTime" parameter is required.
	/// </summary>
	[Serializable]
	public class StunnedState : CommonFighterState
	{
		public GameObject stunnedParticles;
		
		private float currentStunTime;
		
		private Transform stunParticlesTransform;
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			
			if (stunParticlesTransform == null)
			{
				GameObject stunParticles = UnityEngine.Object.Instantiate(stunnedParticles);
				stunParticlesTransform = stunParticles.GetComponent<Transform>();
			}
			
			stunParticlesTransform.GetComponent<ParticleSystem>().Play();
			
			currentStunTime = (float)_parameters["StunTime"];
			
			EnterDone();
		}
		
		public override void Update ()
		{
			base.Update ();
			
			// Particles follow the fighter 2 units above its position each frame.
			stunParticlesTransform.position = myOwner.MyTransform.position + Vector3.up * 2;
			
			if (currentStunTime <= 0)
			{
				ChangeState(myOwner.idleState);
			}
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
			
			stunParticlesTransform.GetComponent<ParticleSystem>().Stop();
		}
	}


	/// <summary>
	/// Runs a skill's ActionController on this fighter. It leaves when the animation ends, when the
	/// action finishes, when an interruptible skill is hit, or after a 10-second safety limit.
	/// </summary>
	[Serializable]
	public class ExecuteManualAction : CommonFighterState
	{
		private static readonly float MAX_TIME_WAITING_ANIMATION_STARTS = 0.5f;
		private static readonly float SECURITY_TIME_BEFORE_EXIT = 10f;
		
		public ActionController ActionController {get;private set;}
		
		
		private SkillScriptableObject skill;
		private bool interrupted;
		private int skillsStatesTagHash = Animator.StringToHash("SkillsState");
		private float timeWaitingAnimationStarts;
		private Coroutine exitWhenSkillAnimationEndsCoroutine;
		public bool automaticSecurityExit = true;
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			interrupted = false;
			
			timeWaitingAnimationStarts = 0f;
			ActionController = _parameters["action"] as ActionController;
			skill = _parameters["skill"] as SkillScriptableObject;
			bool duplicated = (bool)_parameters["duplicated"];
			
			// Stops every coroutine on the owner, including any attack sequence, before the skill
			// takes over.
			myOwner.StopAllCoroutines();
			
			myOwner.FighterMovementRotation.LookAtPoint(ActionController.Target.MyTransform.position, true);
			ActiveSkillSO activeSkill = skill as ActiveSkillSO;
			if (activeSkill != null)
			{
				if (!duplicated)
				{
					// A duplicated skill is not started again here and is not subscribed for its
					// finish.
					ActionController.StartExecutingAction();
				}
				
				//New interrupt method
				bool actionControllerShouldInterrupt = !activeSkill.interrupt ? ActionController.ShouldInterrupt() : true;
				// Waiting on the animation is used when the action should not interrupt, or when
				// the skill forces waiting; otherwise the action's finish event ends the state.
				if (!actionControllerShouldInterrupt || activeSkill.forceWaitToAnimationEnds)
				{
					exitWhenSkillAnimationEndsCoroutine = myOwner.StartCoroutine(ExitWhenSkillAnimationEnds());
				}
				else 
				{
					if (!duplicated)
					{
						ActionController.OnActionFinishes += ExitWhenActionEnds;
					}
				}
				myOwner.OnAttackReceived += MyOwner_OnAttackReceived;
			}
			
			EnterDone();
		}
		
		private void MyOwner_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
		{
			if (ActionController.CanBeInterrupted())
			{
				ChangeToNextState();
			}
		}
		
		private void ExitWhenActionEnds(ActionController _skillConctroller)
		{
			ChangeToNextState();
		}
		
		/// <summary>
		/// An uninterrupted skill returns to target selection for the same step; an interrupted one
		/// goes idle.
		/// </summary>
		private void ChangeToNextState()
		{
			if (!interrupted)
			{
				myOwner.ChangeStateSelectingTarget();	
			}
			else
			{
				myOwner.ChangeStateToIdle();
			}
		}
		
		private System.Collections.IEnumerator ExitWhenSkillAnimationEnds() {
			
			// Gives the animator up to 0.5 s to enter a state tagged SkillsState, then waits until
			// the fighter is idle or grounded.
			while (myOwner.MyAnimator.GetCurrentAnimatorStateInfo(0).tagHash != skillsStatesTagHash && timeWaitingAnimationStarts < MAX_TIME_WAITING_ANIMATION_STARTS)
			{
				yield return new WaitForEndOfFrame();
				timeWaitingAnimationStarts += Time.deltaTime;
			}
			
			while (!myOwner.IsIdle() && !myOwner.IsGrounded()) {
				yield return new WaitForEndOfFrame();
			}

			// A skill used outside this fighter's turn, or one that was interrupted, goes idle,
			// and only if this state is still current.
			if (!myOwner.IsMyTurn() || interrupted)
			{
				if (fsm.GetCurrentState() == myOwner.executeManualAction)
				{
					myOwner.ChangeStateToIdle();
				}
				yield break;
			}
			
			myOwner.ChangeStateSelectingTarget();
			
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
			// Removing handlers that were never added has no effect, so Exit can unsubscribe
			// unconditionally.
			ActionController.OnActionFinishes -= ExitWhenActionEnds;
			myOwner.OnAttackReceived -= MyOwner_OnAttackReceived;
			if (exitWhenSkillAnimationEndsCoroutine != null)
			{
				myOwner.StopCoroutine(exitWhenSkillAnimationEndsCoroutine);
				exitWhenSkillAnimationEndsCoroutine = null;
			}
		}
		
		public override void Update ()
		{
			base.Update ();
			
			// After 10 seconds in this state the action is cancelled and treated as interrupted.
			if (automaticSecurityExit && fsm.GetTimeInCurrentState() > SECURITY_TIME_BEFORE_EXIT)
			{
				ActionController.CancelAction();
				interrupted = true;
				ChangeToNextState();
			}
		}
		
		public override void Interrupt (ITurnTarget _who)
		{
			base.Interrupt (_who);
			interrupted = true;
		}
	}
	#endregion
	#region GroundedState
	/// <summary>
	/// Keeps a knocked-down fighter on the ground until it is told to stand, either by a step start
	/// on its own side, a queued stand-up, or an immediate skill, and runs queued callbacks once it
	/// has stood up.
	/// </summary>
	[Serializable]
	public class GroundedState : CommonFighterState
	{
		private static readonly string STAND_UP_TRIGGER_NAME= "standUp";
		private static readonly string STAND_UP_STATE_NAME= "StandUp";
		
		private bool interrupted;
		
		public bool GroundHit{get;private set;}
		public bool StandingUp{get;protected set;}
		
		public string hitTriggerName = "hit";
		
		private List<Action> standUpCallbacks = new List<Action>();
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			
			interrupted = false;
			GroundHit = false;
			StandingUp = false;
			myOwner.MyAnimator.SetInteger(myOwner.animationSelectorParameter, 4);
			// Selects the ground idle pose, the same value DoStartStepActionsFinalCall writes for
			// IDLE_ANIMATIONS.Ground.
			myOwner.MyAnimator.SetInteger(myOwner.animationSelectionIdleParamater, 3);
			myOwner.MyAnimator.SetTrigger(hitTriggerName);
			
			
			TurnsManager.OnTurnStepStarts += TurnsManager_OnTurnStepStarts;
			
			AnimationNotifier notifier = myOwner.AnimationNotifier;
			notifier.RegistreHitGroundCallback(HitGroundCallback);
			CombatManager.Instance.SkillsManager.OnSkillApplied += OnSkillApplied;
			standUpCallbacks.Clear();
			
			EnterDone();
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
			
			TurnsManager.OnTurnStepStarts -= TurnsManager_OnTurnStepStarts;
			// This subscription is made by StandUpAndGoToIdle, so it is removed here whether or
			// not a stand-up happened.
			BehaviourStateNotification.onCustomTime -= AnimatorOnCustomTime;
			CombatManager.Instance.SkillsManager.OnSkillApplied -= OnSkillApplied;
			
			StandingUp = false;
			// Entering a skill from the ground cancels the stand-up trigger and selects a standing
			// idle pose.
			if (_nextState == myOwner.executeManualAction)
			{
				ResetIdleAnimation();
				myOwner.MyAnimator.ResetTrigger(STAND_UP_TRIGGER_NAME);
			}
		}
		
		public void StandUpAndGoToIdle(Action _callback = null)
		{
			// Every callback is queued, but only the first call triggers the animation; later
			// calls just wait for the same stand-up.
			standUpCallbacks.Add(_callback);
			if (StandingUp)
			{
				return;
			}
			myOwner.MyAnimator.SetTrigger(STAND_UP_TRIGGER_NAME);
			StandingUp = true;
			BehaviourStateNotification.onCustomTime += AnimatorOnCustomTime;
		}
		
		/// <summary>
		/// Ignores notifications from other animators. Unless interrupted, the fighter goes idle
		/// and runs and clears the queued callbacks.
		/// </summary>
		private void AnimatorOnCustomTime(string _stateName, Animator _animator)
		{
			if (_animator != myOwner.MyAnimator)
			{
				return;
			}
			
			if (_stateName == STAND_UP_STATE_NAME)
			{
				ResetIdleAnimation();
			}
			StandingUp = false;
			
			if (interrupted)
			{
				return;
			}
			myOwner.ChangeStateToIdle();
			foreach (var item in standUpCallbacks)
			{
				item.InvokeSafe();
			}
			standUpCallbacks.Clear();
			ResetIdleAnimation();
		}
		
		public override void Interrupt (ITurnTarget _who)
		{
			base.Interrupt (_who);
			
            // Only an interrupt by this fighter itself cancels the stand-up.
            if (_who == myOwner)
            {
                interrupted = true;
                ResetIdleAnimation();
                myOwner.MyAnimator.ResetTrigger(STAND_UP_TRIGGER_NAME);
            }
			
		}
		
		private void TurnsManager_OnTurnStepStarts (ITurnTarget _target)
		{
			// A step starting for any fighter of the same side makes this one stand up.
			if (_target.IsPlayer == myOwner.IsPlayer)
			{
				StandUpAndGoToIdle();
			}
		}
		
		private void HitGroundCallback()
		{
			GroundHit = true;
		}
		
		private void ResetIdleAnimation()
		{
			int idleAnimationIngoreGround = (int)myOwner.GetIdleAnimation(true);
			myOwner.MyAnimator.SetInteger(myOwner.animationSelectionIdleParamater, idleAnimationIngoreGround);
		}
		
		private void OnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, bool _interrupted, bool _inmediate)
		{
			// An immediate skill executed by this fighter puts it straight back in idle.
			if (_action.Executer == myOwner)
			{
				if(_inmediate)
				{
					ResetIdleAnimation();
					myOwner.ChangeStateToIdle();
				}
			}
		}
	}
	#endregion
	#region DeathState
	/// <summary>
	/// Finishes a fighter: it counts the kill, picks a death animation (front, back, ground,
	/// pushed, cliff, or wall and spikes after sliding into a blocking cell), removes the fighter
	/// from the turn order and disables its collider.
	/// </summary>
	[Serializable]
	public class DeathState : CommonFighterState
	{
		private GFFGridCell wallCell;
		private bool waitingToReachWall;
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			DIE_ANIMATIONS animation = DIE_ANIMATIONS.Front;
			if (_parameters.ContainsKey("who"))
			{
				AbstractFighter who = _parameters["who"] as AbstractFighter;
				if (who != null)
				{
					who.Kills += 1;
				}
			}
			
			bool silently = false;
			if (_parameters.ContainsKey("silently"))
			{
				silently = (bool)_parameters["silently"];
			}

			// Banners stop here, after the kill is counted but before the animation and turn
			// removal.
			if (myOwner.m_isBanner)
				return;
			
			
			AttackTypes attackType = AttackTypes.NORMAL;
			
			if (fsm.GetPreviousState() == myOwner.groundedState)
			{
				animation = DIE_ANIMATIONS.Ground;
			}
			else
			{
				if (_parameters.Contains("attackType"))
				{
					attackType = (AttackTypes)_parameters["attackType"];
					
					if (myOwner.MemorableDeathReceiver == MEMORABLE_DEATHS.None)
					{
						waitingToReachWall = false;
						
						// Uses the pushed cell count recorded by the last push, or 0 if the
						// fighter was never pushed.
						int totalPushedCells = myOwner.pushedState.LastAttackResult == null ? 0 : myOwner.pushedState.LastAttackResult.pushedCells;

						if (fsm.GetPreviousState() == myOwner.pushedState && totalPushedCells > 0)
						{
							animation =  DIE_ANIMATIONS.Pushed;
							HexCoord currentFighterCell = HexCoord.AtPosition(myOwner.transform.position);
							
							Vector2 hexDirection = GFFGrid.GetHexForwardDirection(myOwner.MyTransform.localEulerAngles.y);
							HexCoord fwdDirection = new HexCoord((int)hexDirection.x, (int)hexDirection.y);
							HexCoord backDirection = currentFighterCell - fwdDirection;
							
							HexCoord targetCell = new HexCoord();
							
							
							// Walks from the fighter's cell back along the line behind it, with
							// the current cell first and the cell behind last, stopping at the
							// grid edge.
							List<HexCoord> linkedCellsHexCoord = new List<HexCoord>(HexKit.Line(myOwner.GetPoint(), backDirection, true));
							linkedCellsHexCoord.Insert(0, myOwner.GetPoint());
							linkedCellsHexCoord.Add(backDirection);
							
							for (int i = 0; i < linkedCellsHexCoord.Count; i++)
							{
								HexCoord linkedHexCoord = linkedCellsHexCoord[i];
								if (!myOwner.MyGrid.IsInsideGrid(linkedHexCoord))
								{
									break;
								}

								GFFGridCell linkedCell = myOwner.MyGrid.GetCell(linkedHexCoord);
								// A cliff on the line selects the cliff death and hides floor
								// marks, and the walk continues.
								if (linkedCell.celltype == GFFGridCell.CellTypes.CLIFF)
								{
									animation =  DIE_ANIMATIONS.Cliff;
									
									FloorMarksAndShadows floorMarks = myOwner.GetComponent<FloorMarksAndShadows>();
									if (floorMarks != null)
									{
										floorMarks.Toggle(false);
									}
									continue;
								}
								// The first cell the fighter cannot stay on becomes the wall; the
								// fighter snaps toward it, stopping short on borders and traps,
								// and the die trigger waits for Update.
								if (!linkedCell.CanStay)
								{
									targetCell = linkedCellsHexCoord[i];
									wallCell = linkedCell;
									wallCell.Color = UnityEngine.Color.green;
									waitingToReachWall = true;
									
									Vector3 snapPosition = targetCell.Position3D();
									
									if (linkedCell.AssignedTrap != null)
									{
										linkedCell.AssignedTrap.StopAndHideTrap(false);
									}
									
									if (wallCell.endsJustInTheBorder)
									{
										snapPosition += myOwner.MyTransform.forward * (SNAP_OFFSET_WHEN_WALL_BORDER / 2);
									}
									else if (wallCell.IsATrap())
									{
										snapPosition += myOwner.MyTransform.forward * (SNAP_OFFSET_WHEN_WALL_BORDER / 2);
									}
									
									myOwner.ToggleSnapToDesiredPosition(true, snapPosition);
									break;
								}
							}
						}
						else if (attackType == AttackTypes.BACK)
						{
							animation =  DIE_ANIMATIONS.Back;
						}
					}
				}
				
				EnterDone();
			}
			
			// The die trigger is set here unless the death is silent, waits for a wall, or is
			// memorable.
			if (!silently && !waitingToReachWall && myOwner.MemorableDeathReceiver == MEMORABLE_DEATHS.None)
			{
				SetAnimatorDie(animation);
			}
			
			// Removed from the turn order before the death marker is reset and the collider is
			// disabled.
			CombatManager.Instance.TurnsManager.RemoveTurnTargetAndEndStep(myOwner);
			
			myOwner.MemorableDeathReceiver = MEMORABLE_DEATHS.None;			
			
			myOwner.GetComponent<Collider>().enabled = false;
			myOwner.GetComponent<FighterEquipment>().StopParticles();
			myOwner.Fx.DeadFx(myOwner.gameObject, attackType);
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
		}

		public override void Update ()
		{
			base.Update();
			
			// Within 0.2 units of the wall the fighter plays Wall or Spikes at random. If snapping
			// was switched off before that, it falls back to Front so it does not wait forever.
			if (waitingToReachWall)
			{
				Vector3 currentPos = myOwner.MyTransform.position;
				float distToTarget = Vector3.Distance(currentPos, myOwner.desiredFixedPosition);
				if (distToTarget < 0.2f)
				{
					myOwner.ToggleSnapToDesiredPosition(false);
					int val = CombatRandom.Range(AbstractFighter.seedID, 0, 2, "AbstractFighter::Update");
					DIE_ANIMATIONS dieAnotherAnimation = val == 0 ? DIE_ANIMATIONS.Wall : DIE_ANIMATIONS.Spikes;
					SetAnimatorDie(dieAnotherAnimation);
					waitingToReachWall = false;
				}
				//Special case to avoid waiting forever
				else if (!myOwner.snapToDesiredFixedPosition)
				{
					waitingToReachWall = false;
					SetAnimatorDie(DIE_ANIMATIONS.Front);
				}
			}
		}
		
		private void SetAnimatorDie(DIE_ANIMATIONS _dieAnimation)
		{
			myOwner.MyAnimator.SetInteger(myOwner.animationSelectorDeathParameter, (int)_dieAnimation);
			myOwner.MyAnimator.SetBool("canDie", true);
			myOwner.MyAnimator.SetTrigger("die");
		}
	}
	#endregion
	
	#region SowingResultsState
	/// <summary>
	/// Places the fighter for the end-of-combat pose and plays a win or lose animation from a
	/// random start point, so fighters playing it at once are out of step.
	/// </summary>
	[Serializable]
	public class SowingResultsState : CommonFighterState
	{
		private bool win;
		private Vector3 position;
		private Quaternion rotation;
		
		/// <summary>
		/// Names of animator states for the lose pose; one is chosen at random.
		/// </summary>
		public string[] loseAnimations = new string[]{"IdleWaitingExecutionLooser","IdleStunned"};
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			
			win = (bool)_parameters["win"];
			position = (Vector3)_parameters["position"];
			rotation = (Quaternion)_parameters["rotation"];
			
			myOwner.ToggleSnapToDesiredPosition(false);
			
			if (win)
			{
				WinAnimation();
			}
			else
			{
				LoseAnimation();
			}
			
			myOwner.MyTransform.position = position;
			
			myOwner.myTransform.rotation = rotation;
			// Only yaw is kept from the given rotation, so the fighter stands upright.
			Vector3 eulerAngles = myOwner.myTransform.eulerAngles;
			eulerAngles.x = 0;
			eulerAngles.z = 0;
			myOwner.MyTransform.eulerAngles = eulerAngles;
			
			BlinkController blink = myOwner.gameObject.GetComponent<BlinkController>();
			if (blink != null)
			{
				blink.StartBlinking();
			}
			
			EnterDone();
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
		}
		
		public void WinAnimation()
		{
			myOwner.MyAnimator.Play("Win", -1, CombatRandom.Range(AbstractFighter.seedID, 0f, 1f, "WinAnimation"));
			myOwner.MyAnimator.SetInteger("animationSelectionIdle", (int)AbstractFighter.IDLE_ANIMATIONS.Win);
		}
		
		public void LoseAnimation()
		{
			string animationToPlay = loseAnimations[CombatRandom.Range(AbstractFighter.seedID, 0, loseAnimations.Length, "LoseAnimation1")];
			myOwner.MyAnimator.Play(animationToPlay, -1, CombatRandom.Range(AbstractFighter.seedID, 0f, 1f, "LoseAnimation2"));
		}
	}
	#endregion
	
	#region DissapearingState
	/// <summary>
	/// Removes a fighter from view, either at once or by sinking it below the floor first, then
	/// switches it off and strips its visuals.
	/// </summary>
	[Serializable]
	public class DissapearingState : CommonFighterState
	{
		public const string INMEDIATE_KEY = "inmediate";
		private bool inmediate;
		
		private static readonly float DISSAPEAR_SPEED = 1.5f;
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			
			inmediate = (bool)_parameters[INMEDIATE_KEY];
			
			if (inmediate)
			{
				ToggleOff();
			}
			else
			{
				myOwner.ToggleSnapToDesiredPosition(false);
				moving = true;
			}
			
			EnterDone();
		}
		
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);
		}
		
		private bool moving = true;
		
		public override void Update ()
		{
			base.Update ();
			
			if (moving)
			{
				// Sinks along its local down axis at 1.5 units per second until its world y drops
				// below −1.5.
				myOwner.MyTransform.Translate(Vector3.down * Time.deltaTime * DISSAPEAR_SPEED);
				if (myOwner.myTransform.position.y < -1.5f)
				{
					moving = false;
					ToggleOff();
				}
			}
		}
		
		/// <summary>
		/// Deactivates the object, destroys its direct children, its visual configurator and its
		/// Animator, and disables every MonoBehaviour left on it.
		/// </summary>
		private void ToggleOff()
		{
			myOwner.ToggleSnapToDesiredPosition(false);
			
			myOwner.gameObject.SetActive(false);
			Transform[] allChildren = myOwner.transform.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < allChildren.Length; i++)
			{
				if (allChildren[i] == myOwner.transform)
				{
					continue;
				}
				if (allChildren[i].parent != myOwner.transform)
				{
					continue;
				}
				UnityEngine.Object.Destroy(allChildren[i].gameObject);
			}
			UnityEngine.Object.Destroy(myOwner.GetComponent<FighterVisualAspectConfigurator>());
			UnityEngine.Object.Destroy(myOwner.GetComponent<Animator>());
			
			MonoBehaviour[] allComponents = myOwner.GetComponents<MonoBehaviour>();
			for (int i = 0; i < allComponents.Length; i++)
			{
				allComponents[i].enabled = false;
			}

			allChildren = null;
		}
	}
	#endregion
	
	#region SurrenderState
	/// <summary>
	/// Snapping is switched off and the surrender state is faded in over 0.3 s.
	/// </summary>
	[Serializable]
	public class SurrenderState : CommonFighterState
	{
		public string surrenderAnimationState = "Surrender";
		
		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
			myOwner.ToggleSnapToDesiredPosition(false);
			myOwner.MyAnimator.CrossFade(surrenderAnimationState, 0.3f);
			EnterDone();
		}
	}
	#endregion
	
#endregion
	
}
