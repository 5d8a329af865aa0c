/*
 * Drives a battle camera through a set of serializable states held by an FSM: intro, choose
 * fighters, combat, results, chest and apply skill. The public GoTo methods switch state and pass
 * Hashtable options that the new state's Enter reads; several also return a duration for the
 * caller to wait. Each state grabs its owner in Init, then moves the transform in Update or
 * LateUpdate, with frame-rate-scaled lerps or DOTween tweens, and some add the CameraNoiseAndShake
 * offset on top. In combat the fighters are framed by projecting them to screen space, padding
 * their bounding box, ray-casting its center onto the Floor layer and backing off by a distance
 * that grows with their spread. Turn-step events set the combat target, and dead fighters are
 * tracked so that they leave the frame after a delay.
 */
#pragma warning disable 0219, 0162

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Use to handle all camera functionality during the battle. All changes of state and effects are available here. 
/// </summary>
public class CombatDebugCamera : MonoBehaviour
{

    #region Constant Fields

    /// <summary>
    /// Tag given to the anchor object that parents the camera while a match intro is playing.
    /// </summary>
    public static readonly string INTRO_CAMERA_ANCHOR_NAME = "IntroCameraAnchor";

    /// <summary>
    /// Time after a fighter's death before the camera stops including that fighter.
    /// </summary>
    public const float DEATH_DELAY = 1.5f;

    #endregion

    #region Instance Fields and Properties

    public Vector3 offset;

    public IntroState introState;

    public CombatState combatState;

    public ShowingResultsState showingResultsState;

    public ShowingChestState showingChestState;

    public ChooseFightersState chooseFightersState;

    public ApplySkillState applySkillState;

    /// <summary>
    /// State machine created in Awake; every GoTo method changes state through it.
    /// </summary>
    public FSM Fsm { get; private set; }

    /// <summary>
    /// Fetched from this GameObject in Awake and read each LateUpdate by the choose-fighters and
    /// combat states.
    /// </summary>
    public CameraNoiseAndShake noiseAndShake { get; private set; }

    #endregion

    #region MB LifeCycle

    private void Awake()
    {
        Fsm = FSM.CreateFSM(this);
        Fsm.AddFSMState(new FSM.FSMState[] { introState, combatState, showingResultsState, showingChestState, chooseFightersState, applySkillState });
        noiseAndShake = GetComponent<CameraNoiseAndShake>();
        // The first state pins the camera to its scene position plus noise.
        Fsm.ChangeState(chooseFightersState, null);
    }

    private void Start()
    {
        // Each turn step sets the combat state's target, which is used only when
        // followCurrentStepTarget is set.
        TurnsManager.OnTurnStepStarts += HandleOnTurnStepStarts;
    }

    private void OnDisable()
    {
        TurnsManager.OnTurnStepStarts -= HandleOnTurnStepStarts;
    }

    private void OnDestroy()
    {
        // The dead-fighter records live on the serialized state object, so they are emptied here;
        // combatState is null if it was never assigned.
        if (combatState != null)
        {
            combatState.deadFighters.Clear();
        }
    }

    #endregion

    #region GoTo States - Transitions

    /// <summary>
    /// In the context of the Stage (multiple stages in Story Mode) this starts the match intro. 
    /// </summary>
    public float StartIntro(MatchIntro _intro = null)
    {
        // The Hashtable indexer gives null for a missing key, so a null intro selects the default
        // tween-in instead of an animator intro. The returned time is the configured value, not
        // one measured from the animation.
        Fsm.ChangeState(introState, new Hashtable { { "MatchIntro", _intro } });
        return introState.introTime;
    }

    public float ResetForNewRound()
    {
        // No MatchIntro key is added, so IntroState reads null for it and takes the reset branch,
        // tweening back to the pose saved at Init.
        Fsm.ChangeState(introState, new Hashtable { { "ResetForNewRound", true } });
        return introState.introTimeForNewRound;
    }

    public float GoToShowingResultsState()
    {
        Fsm.ChangeState(showingResultsState, null);
        return showingResultsState.animationTime;
    }

    public float GoToShowingChestState(bool _multiChests)
    {
        // MultiChests selects the multi-chest anchors and adds a field-of-view tween after the
        // move.
        Fsm.ChangeState(showingChestState, new Hashtable { { "MultiChests", _multiChests } });
        return showingChestState.animationTime;
    }

    public void GoToCombat()
    {
        Fsm.ChangeState(combatState, null);
    }

    public void GoToApplySkill()
    {
        Fsm.ChangeState(applySkillState, null);
    }

    #endregion

    #region Event Handlers

    private void HandleOnTurnStepStarts(ITurnTarget _target)
    {
        // The transform is read live in each LateUpdate, so later movement of the target is
        // followed.
        combatState.target = _target.GetGameObject().transform;
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Slant distance from the camera to the y = 0 plane along its pitch, height divided by
    /// cos(pitch): at y 55 and pitch 60°, 55 / 0.5 gives 110.
    /// </summary>
    private float GetForwardDistanceToFloor()
    {
        float distAux;
        Vector3 camPos = transform.position;
        distAux = camPos.y / Mathf.Cos(Mathf.Deg2Rad * transform.rotation.eulerAngles.x);
        return distAux;
    }

    #endregion

    #region States

    /// <summary>
    /// Both tween branches hand over to the choose-fighters state when the rotation tween
    /// completes; the animator branch sets no completion handler.
    /// </summary>
    [System.Serializable]
    public class IntroState : FSM.FSMState
    {
        #region Instance Fields and Properties

        private CombatDebugCamera myOwner;

        private MatchIntro intro;

        /// <summary>
        /// Pose captured at Init and restored by the between-round reset.
        /// </summary>
        private Vector3 originalPosition;

        private Vector3 originalRotation;

        /// <summary>
        /// Start pose for the default intro, 55 units up and pitched 90° to look straight down;
        /// From() tweens begin here and end at the camera's current pose.
        /// </summary>
        public Vector3 initialPosition = new Vector3(0f, 55f, 0f);

        public float introTime = 0.5f;

        public float introTimeForNewRound = 0.5f;

        private Vector3 initialRotation = new Vector3(90f, 0f, 0f);

        /// <summary>
        /// Set on Enter, so Exit undoes the anchor, Animator and noise changes only when an intro
        /// animation was set up.
        /// </summary>
        private bool hasIntro;

        #endregion

        #region Instance Methods

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatDebugCamera;
            originalPosition = myOwner.transform.position;
            originalRotation = myOwner.transform.eulerAngles;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            // A missing key reads as null, so a new-round reset gets hasIntro false.
            intro = _parameters["MatchIntro"] as MatchIntro;
            hasIntro = (intro != null);
            bool resetPosition = false;
            if (_parameters.ContainsKey("ResetForNewRound"))
            {
                resetPosition = (bool)_parameters["ResetForNewRound"];                
            }

            if (resetPosition)
            {
                // Both tweens share introTimeForNewRound and the same ease, so only the rotation
                // tween carries the completion handler.
                DOTween.To(() => { return myOwner.transform.position; }, x => { myOwner.transform.position = x; }, originalPosition, introTimeForNewRound).SetEase(Ease.OutCirc);
                myOwner.transform.DORotate(originalRotation, introTimeForNewRound).SetEase(Ease.OutCirc).OnComplete(() =>
                {
                    ChangeState(myOwner.chooseFightersState, null);
                });
            }
            else if (intro == null)
            {                
                // From() reverses the tween: the camera jumps to initialPosition and eases back to
                // where it stood.
                DOTween.To(() => { return myOwner.transform.position; }, x => { myOwner.transform.position = x; }, initialPosition, introTime).From().SetEase(Ease.OutCirc);
                DOTween.To(() => { return myOwner.transform.eulerAngles; }, x => { myOwner.transform.eulerAngles = x; }, initialRotation, introTime).From().SetEase(Ease.OutCirc).OnComplete(() =>
                {
                    ChangeState(myOwner.chooseFightersState, null);
                });
            }
            else
            {
                Transform cameraAnchor = new GameObject("Camera Intro Anchor").transform;
                if (cameraAnchor != null)
                {
                    // The tag must be defined in the project's tag list, since Unity raises an
                    // error when an undefined tag is assigned.
                    cameraAnchor.tag = INTRO_CAMERA_ANCHOR_NAME;
                    // With worldPositionStays false the camera keeps its local values, so its pose
                    // now counts relative to the anchor, which was created at the origin.
                    myOwner.transform.SetParent(cameraAnchor, false);
                    var animator = Camera.main.gameObject.AddComponent<Animator>();
                    // Noise stays off for the whole intro and is turned back on in Exit.
                    myOwner.GetComponent<CameraNoiseAndShake>().enabled = false;
                    animator.runtimeAnimatorController = intro.cameraController;
                }
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            // Exit undoes the intro set-up only when Enter took the animator branch.
            if (hasIntro)
            {
                myOwner.GetComponent<CameraNoiseAndShake>().enabled = true;
                Destroy(myOwner.GetComponent<Animator>());
                myOwner.transform.parent = null;
                hasIntro = false;
            }
        }

        #endregion
    }

    /// <summary>
    /// Frames the fighters each LateUpdate unless a memorable-death shot is active; movement and
    /// rotation can be switched on separately, and both aim at either the current step target or
    /// the fighters' floor center.
    /// </summary>
    [System.Serializable]
    public class CombatState : FSM.FSMState
    {
        #region Constant Fields

        /// <summary>
        /// Framing distance used when the fighters' spread is zero.
        /// </summary>
        public float minCameraDistance = 25f;

        /// <summary>
        /// Framing distance at the widest spread for a 4:3 screen; minCameraZoom is the one for
        /// 16:9. Aspects in between are interpolated, and those outside the range are clamped.
        /// </summary>
        public float maxCameraZoom = 55f;

        public float minCameraZoom = 37.66f;

        /// <summary>
        /// Limits on the target position: z is not allowed below minZPosition, and x is kept within
        /// ±xRange.
        /// </summary>
        public float minZPosition = -39f;

        public float xRange = 11f;

        /// <summary>
        /// Screen-pixel padding added to the fighters' bounding box. The default 50 extends the box
        /// upward only, which moves the center up by 25 pixels.
        /// </summary>
        public float maxMarginY = 50f;

        public float minMarginX;

        public float maxMarginX;

        public float minMarginY;

        /// <summary>
        /// Whether the camera moves towards the fighters.
        /// </summary>
        public bool move;

        /// <summary>
        /// Whether the camera rotates to face the fighters.
        /// </summary>
        public bool rotate;

        /// <summary>
        /// When true, framing centers on target instead of on all fighters, and LateUpdate does
        /// nothing while target is null.
        /// </summary>
        public bool followCurrentStepTarget;

        public Transform target;

        /// <summary>
        /// Squared screen-space diagonal of the padded box; GetFightersCenter refreshes it before
        /// LateUpdate reads it.
        /// </summary>
        private float maxDistanceBetweenFighters;

        /// <summary>
        /// While set, LateUpdate leaves the transform to MemorableDeathCamera.
        /// </summary>
        private bool memorableDeath;

        /// <summary>
        /// Extra world point added to the framing box through SetPointToIncludeInCamera.
        /// </summary>
        private bool includeExtraPosition;

        private Vector3 extraPositionToIncludeInCamera = Vector3.zero;

        #endregion

        #region Instance Fields and Properties

        private CombatDebugCamera myOwner;

        private Camera myCamera;

        /// <summary>
        /// Divisor for the zoom blend: a squared span of this size or more gives the full
        /// zoomForAspectRation distance.
        /// </summary>
        private const float CAMERA_ZOOM_EMPIRIC_VALUE = 880728f;

        /// <summary>
        /// Captured once at Init; the camera backs off along this direction, so its offset from the
        /// framed point keeps a fixed heading.
        /// </summary>
        private Vector3 initialForward;

        /// <summary>
        /// Holds a distance, not a ratio: first the 0 to 1 position of the aspect between 4:3 and
        /// 16:9, then the distance lerped from maxCameraZoom to minCameraZoom.
        /// </summary>
        private float zoomForAspectRation = 1f;

        /// <summary>
        /// Shake offset applied in the last frame, subtracted before the next lerp.
        /// </summary>
        private Vector3 lastNoiseAndShake = Vector3.zero;

        /// <summary>
        /// Reused buffer of screen points, cleared at the start of each GetFightersCenter call.
        /// </summary>
        private List<Vector2> positionsToIncludeInCamera = new List<Vector2>();

        /// <summary>
        /// One record per fighter seen dead, holding when it was first seen, so that dropping it
        /// from the frame can be delayed.
        /// </summary>
        public List<FighterDeathContainer> deadFighters = new List<FighterDeathContainer>();

        #endregion

        #region Instance Properties and Methods

        public Vector3 InitialPosition { get; private set; }

        public Quaternion InitialRotation { get; private set; }

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatDebugCamera;
            myCamera = myOwner.GetComponent<Camera>();
            InitialPosition = myOwner.transform.position;
            InitialRotation = myOwner.transform.rotation;
            initialForward = myOwner.transform.forward;
            // On a 16:10 screen, InverseLerp(1.33, 1.777, 1.6) ≈ 0.60, and Lerp(55, 37.66, 0.60) ≈
            // 44.5. Screens wider than 16:9 clamp to 37.66.
            zoomForAspectRation = Mathf.InverseLerp(1.33f/*4:3*/, 1.777f/*16:9*/, (float)Screen.width / (float)Screen.height);
            zoomForAspectRation = Mathf.Lerp(maxCameraZoom, minCameraZoom, zoomForAspectRation);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            // The shake record is reset so the first frame subtracts nothing.
            myOwner.noiseAndShake.StopNoise(false);
            lastNoiseAndShake = Vector3.zero;
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            if (!memorableDeath)
            {
                // In follow mode with no target, the camera holds still rather than read a missing
                // position.
                if (target == null && followCurrentStepTarget) return;

                Vector3 targetToLook = Vector3.zero;
                Transform myTransform = myOwner.transform;
                if (move)
                {
                    if (Application.isEditor)
                    {                        
                        // Recomputed each frame only in the Editor, so resizing the Game view
                        // updates the framing; builds keep the value set at Init.
                        zoomForAspectRation = Mathf.InverseLerp(1.33f/*4:3*/, 1.777f/*16:9*/, (float)Screen.width / (float)Screen.height);
                        zoomForAspectRation = Mathf.Lerp(maxCameraZoom, minCameraZoom, zoomForAspectRation);
                    }

                    Vector3 fightersCenter = GetFightersCenter();
                    // A squared span of 440364 gives t = 0.5; with a zoom of 37.66 the distance is
                    // 25 + 0.5 × 12.66 ≈ 31.3.
                    float distanceFromTargetBasedOnFighters = Mathf.Lerp(minCameraDistance, zoomForAspectRation, Mathf.Clamp01(maxDistanceBetweenFighters / CAMERA_ZOOM_EMPIRIC_VALUE));
                    if (followCurrentStepTarget)
                    {
                        targetToLook = target.position - initialForward * distanceFromTargetBasedOnFighters; 
                    }
                    else
                    {
                        targetToLook = fightersCenter - initialForward * distanceFromTargetBasedOnFighters; 
                    }
                    // The position lerp below uses deltaTime as its factor, closing about 1/60 of
                    // the gap per frame at 60 fps.
                    Vector3 noiseAndShake = myOwner.noiseAndShake.GetCurrentNoiseAndShake();
                    // The clamps run before smoothing, so the camera eases toward the clamped
                    // point.
                    targetToLook.z = Mathf.Clamp(targetToLook.z, minZPosition, float.MaxValue);
                    targetToLook.x = Mathf.Clamp(targetToLook.x, -xRange, xRange);

                    // Last frame's shake is removed before the lerp and the current shake added
                    // after it, so shake does not build up in the smoothed position.
                    myTransform.position = Vector3.Lerp(myTransform.position - lastNoiseAndShake, targetToLook, Time.deltaTime * 1f) + noiseAndShake;
                    // Stored so the next frame can remove it before lerping.
                    lastNoiseAndShake = noiseAndShake;
                }

                if (rotate)
                {                   
                    if (followCurrentStepTarget)
                    {
                        // Rotation looks at the target itself, not at the backed-off point used
                        // for the position.
                        targetToLook = target.position;
                    }
                    else
                    {
                        targetToLook = GetFightersCenter();
                    }
                    Quaternion targetRotation = Quaternion.LookRotation(targetToLook - myTransform.position);
                    // Rotation uses the same deltaTime factor, turning about 1/60 of the remaining
                    // angle per frame at 60 fps.
                    myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targetRotation, Time.deltaTime * 1f);
                }
            }
        }

        /// <summary>
        /// Projects the included fighters and the optional extra point to screen space and pads
        /// their bounding box with the margins. It then casts a ray through the box's center and
        /// returns where the ray meets the Floor layer. Each call also updates
        /// maxDistanceBetweenFighters and records newly dead fighters.
        /// </summary>
        public Vector3 GetFightersCenter()
        {
            Vector2 center = Vector2.zero;
            positionsToIncludeInCamera.Clear();
            AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
            for (int i = 0; i < fighters.Length; i++)
            {
                bool shouldCameraIgnore = false;
                // A fighter first seen dead gets a record and stays in the frame for this call; it
                // drops out once ShouldCameraIgnore reports that DEATH_DELAY has passed.
                if (fighters[i].IsDead())
                {
                    bool foundDeadFighter = false;
                    for (int j = 0; j < deadFighters.Count; j++)
                    {
                        // Unity's null check skips records whose fighter object was destroyed.
                        if (deadFighters[j].m_fighter != null && deadFighters[j].m_fighter == fighters[i])
                        {
                            foundDeadFighter = true;
                            shouldCameraIgnore = deadFighters[j].ShouldCameraIgnore();
                            break;
                        }
                    }
                    if (!foundDeadFighter)
                    {
                        deadFighters.Add(new FighterDeathContainer(fighters[i]));
                    }
                }

                if (!shouldCameraIgnore)
                {
                    // The conversion to Vector2 drops the screen depth.
                    Vector2 vector2 = myCamera.WorldToScreenPoint(fighters[i].transform.position);
                    positionsToIncludeInCamera.Add(vector2);
                }
            }            

            if (includeExtraPosition)
            {
                Vector2 extraVector2 = myCamera.WorldToScreenPoint(extraPositionToIncludeInCamera);
                positionsToIncludeInCamera.Add(extraVector2);
            }

            // Start at the opposite extremes so the first point sets both min and max.
            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;

            foreach (var position in positionsToIncludeInCamera)
            {
                if (position.x > maxX)
                {                    
                    maxX = position.x;
                }
                if (position.x < minX)
                {                    
                    minX = position.x;
                }
                if (position.y > maxY)  
                {                   
                    maxY = position.y;
                }
                if (position.y < minY)
                {                 
                    minY = position.y;
                }
            }

            // Fighters spanning x 300–700 and y 200–400 with margins 0, 0, 0, 50 give the box
            // (300,200)–(700,450), center (500,325) and squared diagonal 400² + 250² = 222500.
            Vector2 minValue = new Vector2(minX - minMarginX, minY - minMarginY);
            Vector2 maxValue = new Vector2(maxX + maxMarginX, maxY + maxMarginY);
            center = (maxValue + minValue) / 2f;

            maxDistanceBetweenFighters = (maxValue - minValue).sqrMagnitude;

            Ray hitPosition = myCamera.ScreenPointToRay(center);
            RaycastHit hit = new RaycastHit();
            // hit.point is returned whether or not the ray hits; on a miss the default RaycastHit
            // gives Vector3.zero.
            if (!Physics.Raycast(hitPosition, out hit, float.MaxValue, (1 << LayerMask.NameToLayer("Floor")))) return hit.point;

            return hit.point;
        }

        /// <summary>
        /// Suspends framing and places the camera for a close shot of the blow; framing resumes
        /// when the callback passed to RegistreHitCallback is invoked.
        /// </summary>
        public void MemorableDeathCamera(AbstractFighter _attacker, AbstractFighter _target)
        {
            memorableDeath = true;
            Vector3 targetPosition = (_attacker.MyTransform.position + _target.MyTransform.position) / 2;
            Transform myTransform = myOwner.transform;
            // Attacker at (0,0,0) and target at (4,0,2) give the midpoint (2,0,1), so the camera
            // goes to (2,10,-10) and looks at (2,2,1).
            Vector3 cameraPosition = targetPosition + Vector3.up * 10f + Vector3.forward * -11f;
            myTransform.position = cameraPosition;
            myTransform.LookAt(targetPosition + Vector3.up * 2f);
            _attacker.GetComponent<AnimationNotifier>().RegistreHitCallback(() => { memorableDeath = false; });
        }

        public void SetPointToIncludeInCamera(Vector3 _point, bool _toggle = true)
        {
            // Passing false stops including the point, but the stored point is still overwritten.
            includeExtraPosition = _toggle;
            extraPositionToIncludeInCamera = _point;
        }

        #endregion
    }

    /// <summary>
    /// Holds the camera at the position it had on entry and adds only the current noise and shake
    /// each frame.
    /// </summary>
    [System.Serializable]
    public class ChooseFightersState : FSM.FSMState
    {
        #region Instance Fields and Properties

        private CombatDebugCamera myOwner;
        private Vector3 originalPosition;

        #endregion

        #region Instance Methods

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatDebugCamera;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            // Each frame rebuilds the position from this base, so shake offsets do not build up.
            originalPosition = myOwner.transform.position;
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            Vector3 noiseAndShake = myOwner.noiseAndShake.GetCurrentNoiseAndShake();
            myOwner.transform.position = originalPosition + noiseAndShake;
        }

        #endregion
    }

    /// <summary>
    /// Moves the camera to a tagged position anchor and keeps turning it toward a tagged look-at
    /// anchor; if either anchor is missing, nothing moves.
    /// </summary>
    [System.Serializable]
    public class ShowingResultsState : FSM.FSMState
    {
        #region Constant Fields
        
        public float animationTime = 2;

        /// <summary>
        /// Tags are looked up on Enter, and each must be defined in the project's tag list.
        /// </summary>
        public string cameraPositionAnchorTag = "ShowingResultsPositionAnchor";

        public string cameraLookAtAnchorTag = "ShowingResultsLookAtAnchor";

        #endregion
        #region Instance Fields and Properties

        private CombatDebugCamera myOwner;

        private Transform cameraPosition;

        private Transform cameraLookAt;

        #endregion

        #region Instance Methods

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatDebugCamera;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            var positionAnchorObject = GameObject.FindGameObjectWithTag(cameraPositionAnchorTag);
            var lookAtObject = GameObject.FindGameObjectWithTag(cameraLookAtAnchorTag);
            if (positionAnchorObject != null && lookAtObject != null)
            {
                cameraPosition = positionAnchorObject.transform;
                cameraLookAt = lookAtObject.transform;
                Transform transform = myOwner.transform;
                float animTime = animationTime;
                Sequence mySequence = DOTween.Sequence();
                mySequence.Append(transform.DOMove(cameraPosition.position, animTime));
                mySequence.Play();
                // With zero time, the move and the facing are applied at once, because Update only
                // turns the camera while animationTime is above zero.
                if (animationTime == 0)
                {
                    transform.position = cameraPosition.position;
                    Quaternion targetRotation = Quaternion.LookRotation(cameraLookAt.position - transform.position, Vector3.up);
                    transform.rotation = targetRotation;
                }
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        public override void Update()
        {
            base.Update();
            if (cameraLookAt != null && animationTime > 0)
            {
                Transform transform = myOwner.transform;
                Quaternion targetRotation = Quaternion.LookRotation(cameraLookAt.position - transform.position, Vector3.up);
                // Turns 5 × deltaTime of the way each frame, about 8% at 60 fps.
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 5f);
            }
        }

        #endregion
    }

    /// <summary>
    /// Same pattern as the results state, with separate anchor pairs for one chest or several; the
    /// several-chests case also tweens the field of view.
    /// </summary>
    [System.Serializable]
    public class ShowingChestState : FSM.FSMState
    {
        #region Constant Fields

        public string chestCameraPositionAnchorTag = "ShowingChestCameraPositionAnchor";

        public string chestCameraLookAtAnchorTag = "ShowingChestCameraLookAtAnchor";

        public string multiChestsCameraPositionAnchorTag = "ShowingMultiChestsCameraPositionAnchor";

        public string multiChestsCameraLookAtAnchorTag = "ShowingMultiChestsCameraLookAtAnchor";

        public float animationTime = 2;

        public float fovForMultiChests = 30f;

        #endregion

        #region Instance Fields and Properties

        private CombatDebugCamera myOwner;

        private Transform cameraPosition;

        private Transform lookAtTarget;

        #endregion

        #region Instance Methods

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatDebugCamera;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            GameObject positionAnchorObject = null;
            // A missing or false MultiChests picks the single-chest anchors.
            bool multipleChests = _parameters.ContainsKey("MultiChests") && (bool)_parameters["MultiChests"];
            if (!multipleChests)
            {
                positionAnchorObject = GameObject.FindGameObjectWithTag(chestCameraPositionAnchorTag);
                // The look-at anchor's object must exist, because its transform is read directly;
                // only the position anchor is checked before the move.
                lookAtTarget = GameObject.FindGameObjectWithTag(chestCameraLookAtAnchorTag).transform;
            }
            else
            {
                positionAnchorObject = GameObject.FindGameObjectWithTag(multiChestsCameraPositionAnchorTag);
                lookAtTarget = GameObject.FindGameObjectWithTag(multiChestsCameraLookAtAnchorTag).transform;
            }
            if (positionAnchorObject)
            {
                cameraPosition = positionAnchorObject.transform;
                Transform transform = myOwner.transform;

                Sequence s = DOTween.Sequence();
                s.Append(transform.DOMove(cameraPosition.position, animationTime));
                if (multipleChests)
                {
                    // Append queues this tween after the move, so the multi-chest sequence lasts
                    // twice animationTime; it targets Camera.main.
                    s.Append(Camera.main.DOFieldOfView(fovForMultiChests, animationTime));
                }
                s.Play();
            }
        }

        public override void LateUpdate()
        {
            base.Update();
            if (lookAtTarget != null)
            {
                Transform transform = myOwner.transform;
                Quaternion targetRotation = Quaternion.LookRotation(lookAtTarget.position - transform.position, Vector3.up);
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 5f);
            }
        }

        #endregion
    }

    /// <summary>
    /// Eases the camera back to the pose it had when Init ran.
    /// </summary>
    [System.Serializable]
    public class ApplySkillState : FSM.FSMState
    {
        #region Instance Fields and Properties

        private CombatDebugCamera myOwner;

        private Vector3 initialPosition;

        private Quaternion initialRotation;

        public float smooth = 10;

        #endregion

        #region Instance Methods

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatDebugCamera;
            initialPosition = myOwner.transform.position;
            initialRotation = myOwner.transform.rotation;
        }

        public override void Update()
        {
            base.Update();
            Transform transform = myOwner.transform;
            // The factor is smooth × deltaTime: with smooth 10 at 60 fps each frame closes about a
            // sixth of the gap, and at a factor of 1 or more Lerp clamps and snaps.
            transform.position = Vector3.Lerp(transform.position, initialPosition, Time.deltaTime * smooth);
            transform.rotation = Quaternion.Lerp(transform.rotation, initialRotation, Time.deltaTime * smooth);
        }

        #endregion
    }

    #endregion

    #region FighterDeathContainer

    /// <summary>
    /// Records when a dead fighter was first noticed, in unscaled time, so time-scale changes do
    /// not stretch the delay.
    /// </summary>
    public class FighterDeathContainer
    {
        public AbstractFighter m_fighter;
        public float m_diedAt;

        /// <summary>
        /// Leaves m_fighter null, so ShouldCameraIgnore returns true at once.
        /// </summary>
        public FighterDeathContainer()
        {
            m_diedAt = Time.unscaledTime;
        }

        public FighterDeathContainer(AbstractFighter fighter)
        {
            m_fighter = fighter;
            m_diedAt = Time.unscaledTime;
        }

        public bool ShouldCameraIgnore()
        {
            float timeNow = Time.unscaledTime;
            float duration = timeNow - m_diedAt;

            // A fighter noticed dead at 10.0 s stays in frame until 11.5 s; a fighter whose IsDead
            // is false is not ignored, however old the record.
            return m_fighter == null || (m_fighter.IsDead() && duration >= DEATH_DELAY);
        }
    }
    #endregion
}
