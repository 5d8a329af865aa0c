/*
 * Drives a city worker through idle, moving and building states on a finite state machine.
 * GoToBuild stores a target building and calls WhatToDo, which picks a destination and enters the
 * moving state. On arrival, the moving state switches to building if a target exists and to idle
 * otherwise. The idle and building states each wait a random time and then call WhatToDo again, so
 * the worker keeps cycling. Animations use Animator triggers when an Animator is present and fall
 * back to legacy Animation cross-fades when it is not.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Guarantees that the GetComponent call in Awake finds a NavMeshAgent.
/// </summary>
[RequireComponent(typeof(UnityEngine.AI.NavMeshAgent))]
public class CityNPC : MonoBehaviour
{
    public bool showGizmos = false;
    public GameObject hammer = null;
    public AudioClip hammerHit = null;
    public GameObject particlesOnConstruction = null;
    //PRIVATES
    private UnityEngine.AI.NavMeshAgent myNavMeshAgent;
    private Animator myAnimator;
    private Animation myAnimation;
    private Building buildingToBuild;
    private Vector3 movementPosition;
    /// <summary>
    /// These clip names are only used on the legacy Animation path, when no Animator is attached.
    /// </summary>
    public string idleAnimName = "Male_Idle";
    public string walkAnimName = "Male_Walk";
    public string buildAnimName = "Male_Build";
    /// <summary>
    /// The first wander target skips NavMesh sampling and is picked within 10 units of the worker.
    /// </summary>
    private bool isFirstTimeWhatToDo = true;
    //STATES
    public IdleState idleState = null;
    public MovingState movingState = null;
    
    public BuildingState buildingState = null;

    public FSM Fsm { get; private set; }

    void Awake()
    {
        myNavMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        myAnimator = GetComponent<Animator>();
        myAnimation = GetComponent<Animation>();
        
        //FINITE STATE MACHINE
        Fsm = FSM.CreateFSM(this); //finite state machine
        Fsm.AddFSMState(new FSM.FSMState[] { idleState, movingState, buildingState });
    }

    // Use this for initialization
    void Start()
    {
        ToggleHammer(false);

        // A FloorMarksAndShadows component is required on the same object; without it this call
        // throws.
        this.GetComponent<FloorMarksAndShadows>().Initialize();
    }

    /// <summary>
    /// Passing null makes the worker wander to random points instead of building.
    /// </summary>
    public void GoToBuild(Building _building)
    {
        buildingToBuild = _building;
        WhatToDo();
    }

    public void ConstructionSound()
    {
        // Feedback only plays while building, and the hammer object supplies the position for both
        // sound and particles.
        if (Fsm.GetCurrentState() == buildingState)
        {
            SoundManager.Instance.Play3DSound(hammerHit, hammer.transform.position, Random.Range(0.8f, 1.2f), SoundManager.SoundMangerAudiomixers.BUILDING);
            ParticleSystemManager.Instance.Emit(particlesOnConstruction, hammer.transform.position, true);
        }
    }

    private void WhatToDo()
    {
        if (buildingToBuild != null)
        {
            GetPoisitionNearBuilding();

            myNavMeshAgent.destination = movementPosition;

            Fsm.ChangeState(movingState);
        }
        else
        {
            // The signed factor up to ±100 only flips direction, so the horizontal offset reaches
            // up to 100 units; y is flattened.
            Vector3 randomDirection = UnityEngine.Random.insideUnitSphere * Random.Range(-100.0f, 100.0f);
            randomDirection.y = 0;
            Vector3 finalPosition = transform.position + randomDirection;
            UnityEngine.AI.NavMeshHit hit = new UnityEngine.AI.NavMeshHit();
            int counter = 0;
            if (!isFirstTimeWhatToDo)
            {
                // Samples the NavMesh within 4 units over all areas. Retries use y 0.5. The
                // counter breaks after 22 sampled points (the first plus 21 retries); in that case
                // hit holds the last failed sample.
                while (!UnityEngine.AI.NavMesh.SamplePosition(finalPosition, out hit, 4, -1))
                {
                    randomDirection = UnityEngine.Random.insideUnitSphere * Random.Range(-100.0f, 100.0f);
                    randomDirection.y = 0.5f;
                    finalPosition = transform.position + randomDirection;
                    if (counter++ > 20)
                    {
                        break;
                    }
                }
                movementPosition = hit.position;
            }
            else
            {
                // First call only: a point within 10 units at height 0, with no NavMesh check.
                movementPosition = transform.position + Random.insideUnitSphere * 10;
                movementPosition.y = 0.0f;
            }

            myNavMeshAgent.destination = movementPosition;
            Fsm.ChangeState(movingState);
            isFirstTimeWhatToDo = false;
        }
    }

    /// <summary>
    /// Places the target on a horizontal circle of radius obstacle radius + 2 around the building.
    /// For example, radius 3 gives a point 5 units from its center. A purely vertical random vector
    /// normalizes to zero and yields the center.
    /// </summary>
    private void GetPoisitionNearBuilding()
    {
        float radious = buildingToBuild.GetObstacleRadious();

        Vector3 randomDirection = Random.insideUnitSphere;
        randomDirection.y = 0.0f;
        randomDirection = randomDirection.normalized * (radious + 2);
        movementPosition = buildingToBuild.transform.position + randomDirection;
    }

    private void ToggleHammer(bool _show)
    {
        hammer.SetActive(_show);
    }


    #region GOTO
    private void GoToIdle()
    {
        if (myAnimator != null)
        {
            // The trigger is only set when the Animator is not already in the Idle state, so it is
            // not re-queued every call.
            if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                myAnimator.SetTrigger("idle");
            }
        }
        else
        {
            myAnimation.CrossFade(idleAnimName);
        }
    }

    private void GoToWalking()
    {
        if (myAnimator != null)
        {
            if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Walking"))
            {
                myAnimator.SetTrigger("walking");
            }
        }
        else
        {
            myAnimation.CrossFade(walkAnimName);
        }
    }

    private void GoToConstructionAction()
    {
        if (myAnimator != null)
        {
            // Unlike idle and walk, this trigger is set without checking the current state.
            myAnimator.SetTrigger("building");
        }
        else
        {
            myAnimation.CrossFade(buildAnimName);
        }
    }
    #endregion

    void OnDrawGizmos()
    {
        if (Application.isPlaying && showGizmos)
        {
            // The first sphere uses the current Gizmos color; only the agent destination is drawn
            // red.
            Gizmos.DrawSphere(movementPosition, 1);

            Gizmos.color = Color.red;
            Gizmos.DrawSphere(myNavMeshAgent.destination, 0.5f);
        }
    }

    #region STATES

    [System.Serializable]
    public class IdleState : FSM.FSMState
    {
        private CityNPC myOwner;
        private float timeToExitIdle;
        public MinMax timeToBeIdle = new MinMax();

        public override void Init()
        {
            base.Init();
            // Caches the owner as CityNPC so the nested state can call its private members.
            myOwner = owner as CityNPC;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.GoToIdle();
            // The exit time is the level time plus a random duration drawn from timeToBeIdle.
            timeToExitIdle = Time.timeSinceLevelLoad + timeToBeIdle.SetWithRandomValue();
        }

        public override void Update()
        {
            base.Update();

            if (Time.timeSinceLevelLoad > timeToExitIdle)
            {
                // WhatToDo switches to the moving state, so this runs once per idle period.
                myOwner.WhatToDo();
            }
        }
    }

    [System.Serializable]
    public class MovingState : FSM.FSMState
    {
        private CityNPC myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CityNPC;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            myOwner.GoToWalking();
        }

        public override void Update()
        {
            base.Update();

            // Arrival means within about 0.32 units (squared distance 0.1). The check includes
            // height, so the destination's y must match the agent's actual height.
            if ((myOwner.transform.position - myOwner.myNavMeshAgent.destination).sqrMagnitude < 0.1)
            {
                if (myOwner.buildingToBuild == null)
                {
                    myOwner.Fsm.ChangeState(myOwner.idleState);
                }
                else
                {
                    // Entering the building state requires buildingToBuild to be non-null, because
                    // its Enter calls LookAt on it.
                    myOwner.Fsm.ChangeState(myOwner.buildingState);
                }
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            // Clears the agent's path so it stops steering when leaving this state.
            myOwner.myNavMeshAgent.ResetPath();
        }
    }

    [System.Serializable]
    public class BuildingState : FSM.FSMState
    {
        private CityNPC myOwner;
        public MinMax timeToChangePosition;
        /// <summary>
        /// Absolute level time at which the worker picks a new spot around the building.
        /// </summary>
        private float choosenTimeToChangePosition;
        private float chosenTimeToChangePosition;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CityNPC;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.ToggleHammer(true);
            myOwner.GoToConstructionAction();
            choosenTimeToChangePosition = Time.timeSinceLevelLoad + timeToChangePosition.SetWithRandomValue();
            myOwner.transform.LookAt(myOwner.buildingToBuild.transform.position);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            myOwner.ToggleHammer(false);
        }

        public override void Update()
        {
            base.Update();

            if (Time.timeSinceLevelLoad > choosenTimeToChangePosition)
            {
                // Because buildingToBuild is unchanged, WhatToDo picks another point around the
                // same building.
                myOwner.WhatToDo();
            }
        }
    }
    #endregion
}
