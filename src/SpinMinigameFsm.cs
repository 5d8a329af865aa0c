/*
 * Runs a touch-driven prize-wheel minigame as a finite state machine owned by this component. Init
 * builds the machine and caches components, and StartMinigame then enters the idle state. Idle
 * turns a horizontal swipe into a signed velocity and asks the spin controller for a target angle.
 * Running converts that velocity into a duration and hands straight over to slowing down, whose
 * coroutine turns the wheel onto the target; end round then finds the piece covering that angle
 * and either records a reward or ends the game. The nested states share the owner's velocity,
 * velocitySing, runningTime and desireAngle fields, so each state reads what the one before it
 * wrote, and a character button press starts the next round or finishes the minigame.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class SpinMinigameFsm : MonoBehaviour
{
    /// <summary>
    /// Created in Init; every ChangeState call in this class assumes Init has already run.
    /// </summary>
    public FSM fsm;

    /// <summary>
    /// The five state instances are serialized fields, so their public settings (sounds, curve,
    /// running times) come from the inspector; Init registers them with fsm.
    /// </summary>
    public SpinMinigameFsmIdleState idleState;
    public SpinMinigameFsmRunningState runningState;
    public SpinMinigameFsmSlowingDownState slowingDown;
    public SpinMinigameFsmEndRoundState endRoundState;
    public SpinMinigameFsmGameOverState gameOverState;

    /// <summary>
    /// Static events, so subscribers hear every instance without holding a reference to it.
    /// </summary>
    public static event Action<SpinPiece> OnRewardCollected;
    public static event Action OnDeadCollected;
    public static event Action<int> OnNewRoundGenerated;
    public static event Action OnGeneratingRound;
    public static event Action OnSpinStartRunning;
    public static event Action OnMiniGameFinished;

    public SpinController spinController;
    public Transform spinTransform;
    /// <summary>
    /// Signed spin speed written by the idle state on release, as topVelocity times the normalized
    /// swipe times velocitySing; the running state turns it into a duration.
    /// </summary>
    public float velocity;
    public List<RewardCollection> rewardsCollected;
    public GameObject colourDecoration;
    public SpinArrowController arrowController;
    /// <summary>
    /// Direction of the spin, 1 or -1, set from the sign of the swipe; the slowing-down coroutine
    /// uses it to choose its rotation formula.
    /// </summary>
    private float velocitySing = 1;

    /// <summary>
    /// Spin duration in seconds, handed from the running state to the slowing-down state, which
    /// rounds it to whole seconds.
    /// </summary>
    private float runningTime = 1f;
    public AudioClip winSound;
    public AudioClip failSound;
    public AudioClip awningSound;
    private AudioSource audioSource;

    private Animation spinAnimation;

    private RewardsRegistry rewardsRegistryCollected;
    /// <summary>
    /// A full-strength swipe maps to this speed, and CalculateSpinTime divides by it, so a velocity
    /// equal to topVelocity gives maxTimeRunning seconds.
    /// </summary>
    private float topVelocity = 1000f;
    /// <summary>
    /// Target wheel angle chosen by the spin controller when a spin starts; the wheel stops on it
    /// and AddPieceReward looks it up among the pieces.
    /// </summary>
    private float desireAngle;

    /// <summary>
    /// Set by Init rather than Awake, so it stays null until Init is called, and cleared again on
    /// destroy.
    /// </summary>
    public static SpinMinigameFsm Instance { get; private set; }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Must run before StartMinigame or any state change, since it creates fsm, registers the
    /// states and caches the Animation and AudioSource components on this GameObject that the
    /// states use.
    /// </summary>
    public void Init()
    {
        Instance = this;
        fsm = FSM.CreateFSM(this);
        fsm.AddFSMState(idleState, runningState, slowingDown, endRoundState, gameOverState);
        // Each session starts with an empty reward list and registry.
        rewardsCollected = new List<RewardCollection>();
        rewardsRegistryCollected = new RewardsRegistry();
        spinAnimation = GetComponent<Animation>();
        audioSource = GetComponent<AudioSource>();
        spinController.Init();
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a button press while the component is disabled does
        // not advance the round.
        SpinCharacterController.OnButtonPressed += HandleCharacterPressButton;
    }

    private void OnDisable()
    {
        SpinCharacterController.OnButtonPressed -= HandleCharacterPressButton;
    }

    public void StartMinigame()
    {
        fsm.ChangeState(idleState);
    }

    /// <summary>
    /// Finds the first piece whose angular range, from finalRadialPos exclusive up to initRadialPos
    /// inclusive, contains desireAngle; a piece spanning 180 to 270 catches a target of 200 but not
    /// 180. A live piece adds its reward, logs the one-based round and plays the win sound; a dead
    /// piece plays the fail sound and ends the game. If no piece matches, nothing is recorded and
    /// the machine stays in its current state.
    /// </summary>
    public void AddPieceReward()
    {
        List<SpinPiece> _pieceList = spinController.GetSpinPieces();

        RewardCollection reward = null;
        float _haldAngle = desireAngle;

        foreach (SpinPiece _piece in _pieceList)
        {
            if (_haldAngle <= _piece.initRadialPos && _haldAngle > _piece.finalRadialPos)
            {
                if (_piece.prize.isDead == false)
                {
                    reward = _piece.rewardCollection;
                    rewardsCollected.Add(reward);
                    EventTracker.Instance.SpinRouletteEvent(spinController.actualRound + 1, reward.rewardType.ToString(), spinController.actualRetrys);
                    SoundManager.Instance.Play2DSound(winSound, SoundManager.SoundMangerAudiomixers.DialogueVolume);

                    OnRewardCollected?.Invoke(_piece);
                }
                else
                {
                    SoundManager.Instance.Play2DSound(failSound, SoundManager.SoundMangerAudiomixers.DialogueVolume);
                    EventTracker.Instance.SpinRouletteEvent(spinController.actualRound + 1, "Dead", spinController.actualRetrys);
                    DeadPieceCollected();
                }
                // Only one piece is credited per spin.
                break;
            }
        }
    }

    public void EndMinigame()
    {
        fsm.ChangeState(gameOverState);
    }

    public void GoToNextRound()
    {
        // Only raises OnGeneratingRound; the round itself advances in NextRoundCoroutine when the
        // character button is pressed.
        OnGeneratingRound?.Invoke();
    }

    private void HandleCharacterPressButton()
    {
        // Started by name, so the coroutine method must keep the name NextRoundCoroutine.
        StartCoroutine("NextRoundCoroutine");
    }
    /// <summary>
    /// Plays the awning clip and waits half its length before switching rounds. If the spin
    /// controller reports the final round after advancing, the wheel is cleared and the machine
    /// goes to game over; otherwise it returns to idle for another swipe.
    /// </summary>
    private IEnumerator NextRoundCoroutine()
    {
        spinAnimation.clip = spinAnimation.GetClip("Deploy_Awning");
        spinAnimation["Deploy_Awning"].speed = 1f;
        spinAnimation.Play();

        SoundManager.Instance.Play2DSound(awningSound, SoundManager.SoundMangerAudiomixers.DialogueVolume);
        yield return new WaitForSeconds(spinAnimation.clip.length / 2);
        colourDecoration.SetActive(false);
        spinController.NextRound();

        if (!spinController.IsFinalRound())
        {
            fsm.ChangeState(idleState);
            // Raised after the state change, with the round index already advanced.
            OnNewRoundGenerated?.Invoke(spinController.actualRound);

        }
        else
        {
            spinController.ClearSpin();
            fsm.ChangeState(gameOverState);
            colourDecoration.gameObject.SetActive(true);
            OnMiniGameFinished?.Invoke();
        }
    }

    /// <summary>
    /// Puts the machine into game over before raising OnDeadCollected, so listeners see the
    /// finished state.
    /// </summary>
    public void DeadPieceCollected()
    {
        fsm.ChangeState(gameOverState);
        OnDeadCollected?.Invoke();
    }

    /// <summary>
    /// Discards everything collected this session: the list is emptied in place and the registry
    /// replaced with a new, empty one.
    /// </summary>
    public void LosePrizes()
    {
        spinAnimation.clip = spinAnimation.GetClip("Spin_Halloween_1_Idle");
        spinAnimation["Deploy_Awning"].speed = 1f;
        spinAnimation.Play();

        if (rewardsCollected != null)
        {
            rewardsCollected.Clear();
        }

        if (rewardsRegistryCollected != null)
        {
            rewardsRegistryCollected = new RewardsRegistry();
        }
    }

    /// <summary>
    /// Rebuilds the registry from rewardsCollected on every call, so it reflects the list at call
    /// time and any registry returned earlier is no longer the stored one.
    /// </summary>
    public RewardsRegistry GetRewardRegistryCollected()
    {
        rewardsRegistryCollected = new RewardsRegistry();
        rewardsRegistryCollected.RegisterFixedRewardsHelper(rewardsCollected.ToArray());
        return rewardsRegistryCollected;
    }

    /// <summary>
    /// Entered when the wheel stops: plays the idle clip, stops the looping spin audio and resolves
    /// the reward at desireAngle, which may in turn switch to game over.
    /// </summary>
    [Serializable]
    public class SpinMinigameFsmEndRoundState : FSM.FSMState
    {
        private SpinMinigameFsm myOwner;

        public SpinMinigameFsmEndRoundState() { }

        public override void Init()
        {
            myOwner = owner as SpinMinigameFsm;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.spinAnimation.clip = myOwner.spinAnimation.GetClip("Spin_Halloween_1_Idle");
            myOwner.spinAnimation.Play();
            myOwner.audioSource.Stop();
            myOwner.AddPieceReward();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }
    }

    /// <summary>
    /// Has no behaviour of its own; this class leaves it by changing to idle from StartMinigame or
    /// NextRoundCoroutine.
    /// </summary>
    [Serializable]
    public class SpinMinigameFsmGameOverState : FSM.FSMState
    {
        public SpinMinigameFsmGameOverState() { }

        public override void Init()
        {
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }
    }

    /// <summary>
    /// Waits for a swipe on the first touch. The last 30 frame-to-frame movements, scaled by
    /// inertiaMultiplier, are kept in a ring buffer; on release their average horizontal component
    /// sets the spin's direction and strength.
    /// </summary>
    [Serializable]
    public class SpinMinigameFsmIdleState : FSM.FSMState
    {
        /// <summary>
        /// Raised once per visit to this state, after InactiveTime seconds in it, whether or not
        /// the player has touched the screen.
        /// </summary>
        public static event Action OnInactiveTimeReached;

        private float InactiveTime = 5f;
        private float Counter;

        /// <summary>
        /// Averaged scaled movement per frame that counts as full strength; larger swipes are
        /// clamped to it.
        /// </summary>
        public static float MAX_SWIPE_DIST = 100f;
        private bool tutorialShown = false;
        private float minDistanceToSpinWheel = 20f;
        private SpinMinigameFsm myOwner;

        private Vector2 touch0Position = Vector3.zero;
        private Vector2 lastTouchPosition = Vector3.zero;

        private Vector2 startPos;
        private float diffTime;

        private Vector2[] vectorsForInertia;
        private int currentIndex;
        private Vector2 traslation;
        private Vector2 inertiaTraslation = Vector3.zero;
        private float inertiaMultiplier = 0.7f;
        private bool isTouching;

        public SpinMinigameFsmIdleState() { }

        public override void Init()
        {
            myOwner = owner as SpinMinigameFsm;
        }

        /// <summary>
        /// Reallocates the inertia buffer and resets the inactivity timer and tutorial flag on
        /// every entry, so each round starts without leftover swipe data.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            startPos = Vector2.zero;
            vectorsForInertia = new Vector2[30];
            Counter = 0f;
            tutorialShown = false;
            base.Enter(_parameters);
        }

        public override void Update()
        {
            base.Update();
            Counter += Time.deltaTime;

            if (Counter > InactiveTime && !tutorialShown)
            {
                tutorialShown = true;
                OnInactiveTimeReached?.Invoke();
            }

            if (Input.touchCount > 0)
            {
                Touch _touch = Input.touches[0];

                switch (_touch.phase)
                {
                    case TouchPhase.Began:
                        startPos = _touch.position;

                        lastTouchPosition = startPos;
                        break;

                    case TouchPhase.Ended:
                        inertiaTraslation = GetInertiaTraslation();

                        float _inertiaForceNormalized = inertiaTraslation.x;

                        // Normalizes the horizontal inertia: an average of 70 gives 0.7, and 150
                        // clamps to 1.
                        float fA = Mathf.Abs(_inertiaForceNormalized) / MAX_SWIPE_DIST;
                        if (fA > 1)
                            fA = 1;

                        // Swipes below minDistanceToSpinWheel / MAX_SWIPE_DIST (0.2 with the
                        // defaults) are ignored and the wheel stays idle; 0.7 passes and gives
                        // velocity 700 with the default topVelocity.
                        if (fA >= (minDistanceToSpinWheel / MAX_SWIPE_DIST))
                        {
                            if (_inertiaForceNormalized < 0)
                            {
                                myOwner.velocitySing = -1f;
                            }
                            else
                            {
                                myOwner.velocitySing = 1f;
                            }

                            myOwner.arrowController.ChangeAnimationDirection(myOwner.velocitySing);
                            myOwner.velocity = myOwner.topVelocity * fA * myOwner.velocitySing;
                            StartRunning();
                        }

                        // Cleared on every release, spun or not, so a weak swipe does not add to
                        // the next one.
                        ClearInertia();
                        break;

                    case TouchPhase.Moved:
                        touch0Position = _touch.position;

                        traslation = touch0Position - lastTouchPosition;

                        // Once 30 moves have been stored, the oldest entry is overwritten, keeping
                        // only the most recent motion.
                        vectorsForInertia[currentIndex] = traslation * inertiaMultiplier;

                        currentIndex = (currentIndex + 1) % vectorsForInertia.Length;

                        lastTouchPosition = touch0Position;

                        break;
                }
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        /// <summary>
        /// The target angle has to be chosen before leaving idle, because the slowing-down state
        /// reads desireAngle on entry.
        /// </summary>
        private void StartRunning()
        {
            myOwner.desireAngle = myOwner.spinController.GenerateAndGetRewardAngle();
            myOwner.fsm.ChangeState(myOwner.runningState);
        }

        /// <summary>
        /// Averages only nonzero entries so unused buffer slots do not dilute the swipe; entries of
        /// 28, 35 and 42 on x average to 35. An average shorter than 0.02 counts as no movement.
        /// </summary>
        protected Vector2 GetInertiaTraslation()
        {
            Vector2 ret = Vector2.zero;
            Vector2 sum = Vector2.zero;
            int count = 0;

            for (int i = 0; i < vectorsForInertia.Length; i++)
            {
                Vector2 v = vectorsForInertia[i];

                if (v != Vector2.zero && v.sqrMagnitude > 0.000001f)
                {
                    sum += v;
                    count++;
                }
            }

            if (count > 0)
            {
                ret = sum / count;

                if (ret.magnitude < 0.02f)
                {
                    ret = Vector2.zero;
                }
            }

            return ret;
        }

        private void ClearInertia()
        {
            currentIndex = 0;

            for (int i = 0; i < vectorsForInertia.Length; i++)
            {
                vectorsForInertia[i] = Vector3.zero;
            }

            inertiaTraslation = Vector3.zero;
        }
    }

    /// <summary>
    /// On entry it starts the shake animation and running sound, computes the spin duration from
    /// velocity and immediately changes to the slowing-down state.
    /// </summary>
    [Serializable]
    public class SpinMinigameFsmRunningState : FSM.FSMState
    {
        private SpinMinigameFsm myOwner;
        private AudioSource audioSource;
        public AudioClip runningSound;

        public float maxTimeRunning = 10f;
        public float minTimeRunning = 3f;

        private float currentRunningTime;

        public SpinMinigameFsmRunningState() { }

        public override void Init()
        {
            myOwner = owner as SpinMinigameFsm;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
           
            myOwner.arrowController.ChangeAnimationSpeed(3f);

            myOwner.spinAnimation.clip = myOwner.spinAnimation.GetClip("Spin_Halloween_1_Shake");
            myOwner.spinAnimation["Spin_Halloween_1_Shake"].speed = 1f;
            myOwner.spinAnimation.Play();

            myOwner.audioSource.clip = runningSound;
            myOwner.audioSource.Play();

            SpinMinigameFsm.OnSpinStartRunning?.Invoke();

            myOwner.runningTime = CalculateSpinTime(myOwner.velocity);
            ChangeState(myOwner.slowingDown);
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        /// <summary>
        /// The time grows linearly with speed and never drops below minTimeRunning: with the
        /// defaults, velocity 700 gives max(3, 7) = 7 seconds, and velocity 200 gives max(3, 2) =
        /// 3.
        /// </summary>
        protected float CalculateSpinTime(float velocity)
        {
            float time = 0f;

            time = Mathf.Max(minTimeRunning, maxTimeRunning * (velocity / myOwner.topVelocity));

            return time;
        }
    }

    /// <summary>
    /// A coroutine turns spinTransform about Y for runningTime seconds, shaped by animationCurve,
    /// and ends on desireAngle before switching to the end-round state.
    /// </summary>
    [Serializable]
    public class SpinMinigameFsmSlowingDownState : FSM.FSMState
    {
        private SpinMinigameFsm myOwner;

        public AudioClip slowingDownSound;
        public AnimationCurve animationCurve;

        private float timeToFinish;
        public float endAngle;

        public SpinMinigameFsmSlowingDownState() { }

        public override void Init()
        {
            myOwner = owner as SpinMinigameFsm;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.audioSource.clip = slowingDownSound;
            myOwner.audioSource.Play();

            endAngle = myOwner.desireAngle;

            // Rounded to whole seconds; the coroutine adds one full revolution per second of
            // duration on top of the offset to the target.
            timeToFinish = Mathf.Round(myOwner.runningTime);
            myOwner.StartCoroutine(SpinWheel(Mathf.Abs(timeToFinish), endAngle));
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        /// <summary>
        /// For a forward spin the total turn is 360 * time + stop - start; time 7, stop 90 and
        /// start 30 give 2580, ending at 2610, which is 90 modulo 360. For a reverse spin the turn
        /// is -(360 * time + 360 - stop - start); the same numbers give -2760, and the final
        /// assignment sets -2790, which is also 90 modulo 360.
        /// </summary>
        private IEnumerator SpinWheel(float _time, float _stopAngle)
        {
            float rotationAngle = 0;
            float timer = 0f;

            float startAngle = myOwner.spinTransform.eulerAngles.y;

            if(myOwner.velocitySing == 1)
            {
                rotationAngle = (360 * _time) + _stopAngle;
                rotationAngle -= startAngle;
            }
            else
            {
                rotationAngle = (360 * _time) + (360 - _stopAngle);
                rotationAngle -= startAngle;
                rotationAngle = -rotationAngle;
            }


            while (timer < _time)
            {

                // animationCurve maps the elapsed fraction of the time to a fraction of the total
                // turn, so its shape sets how the wheel eases out.
                float currentAngle = (rotationAngle * animationCurve.Evaluate(timer / _time)) * myOwner.velocitySing;

                myOwner.spinTransform.localEulerAngles = new Vector3(0, myOwner.velocitySing * (currentAngle + startAngle), 0f);
                timer += Time.deltaTime;

                yield return 0;
            }
            // Sets the exact final angle after the loop, so the wheel rests on the target whatever
            // the curve's last sampled value or the frame timing.
            myOwner.spinTransform.localEulerAngles = new Vector3(0, rotationAngle + startAngle * myOwner.velocitySing, 0f);

            // The end-round state reads desireAngle, so this change happens only once the wheel is
            // in place.
            myOwner.fsm.ChangeState(myOwner.endRoundState);

            yield break;
        }
    }
}
