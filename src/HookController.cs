/*
 * Moves a thrown hook and draws its chain for HookActionController. After Throw, Update runs a
 * timed sequence: it travels along a curve to the target point and raises GrabPositionReached,
 * waits, raises OnPull, and travels back to the hand anchor before raising ReturnPositionReached.
 * When a target anchor is attached, the hook follows that anchor instead. Each time the hook
 * enters a new hex, and at pull and return, the replay manager's tick count is incremented.
 */
using Zalrinix.Hexagons;
using System;
using UnityEngine;

public class HookController : MonoBehaviour
{
    /// <summary>
    /// During the return, the trip is cut short once the hook is within this many world units of
    /// the hand anchor.
    /// </summary>
    private const float DISTANCE_UMBRAL_TO_END_RETURN = 5.5f;

    public LineRenderer hookChain;
    public LineRenderer hookChainShadowCaster;

    public event Action OnPull;
    public event Action GrabPositionReached;
    public event Action ReturnPositionReached;

    [SerializeField]
    private float grabTravelTime = 1;
    [SerializeField]
    private AnimationCurve grabTravelCurve;
    [SerializeField]
    private float waitingForPullTime = 1;
    [SerializeField]
    private float returnTravelTime = 1;
    [SerializeField]
    private AnimationCurve returnTravelCurve;

    private float timeCounter;
    private Vector3 travelDirection = Vector3.zero;
    private Vector3 originPosition = Vector3.zero;
    private Vector3 targetPosition = Vector3.zero;
    private bool grabPositionReached;
    private bool waitingForPull;
    private bool grabbing;
    private Transform hookHandAnchor;
    private Transform hookOtherHandAnchor;
    private Transform targetAttachAnchor;

    /// <summary>
    /// A sideways nudge added before every hex lookup; for a throw of 10 units along x it is
    /// (0,0,1).
    /// </summary>
    private Vector3 offsetToAvoidIndeterministicBehaviour;

    /// <summary>
    /// The hex the hook was last seen in, used to count hex changes.
    /// </summary>
    private HexCoord currentPoint;
    
    /// <summary>
    /// Must be called before the first Update, since Update reads hookOtherHandAnchor on every
    /// frame; calling Update here redraws the chain at once.
    /// </summary>
    public void PlaceInHand(Transform _handAnchor, Transform _otherHandAnchor)
    {
        hookHandAnchor = _handAnchor;
        hookOtherHandAnchor = _otherHandAnchor;
        transform.SetParent(_handAnchor);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        grabbing = false;
        Update();
    }

    /// <summary>
    /// Starts the throw from the current world position: the hook is unparented, its up axis is set
    /// opposite the travel direction, and it is then spun 90 degrees about its own up axis.
    /// </summary>
    public void Throw(Vector3 _targetPosition)
    {
        timeCounter = 0;
        grabPositionReached = false;
        originPosition = transform.position;
        targetPosition = _targetPosition;
        transform.SetParent(null);

        travelDirection = _targetPosition - originPosition;
        transform.up = -1*travelDirection;
        transform.Rotate(Vector3.up * 90);
        grabbing = true;

        offsetToAvoidIndeterministicBehaviour = Vector3.Cross(travelDirection, Vector3.up) * 0.1f;

        currentPoint = HexCoord.AtPosition(transform.position + offsetToAvoidIndeterministicBehaviour);
        Update();
    }

    public void AttachToTarget(Transform _target)
    {
        targetAttachAnchor = _target;
    }

    public void DettachFromCurrentTarget()
    {
        targetAttachAnchor = null;
    }

    private void Update()
    {
        // The chain is drawn every frame, including while the hook rests in the hand.
        hookChain.SetPosition(0, hookOtherHandAnchor.transform.position);
        hookChain.SetPosition(1, transform.position);
        hookChainShadowCaster.SetPosition(0, hookOtherHandAnchor.transform.position);
        hookChainShadowCaster.SetPosition(1, transform.position);

        if (grabbing)
        {
            HexCoord point = HexCoord.AtPosition(transform.position + offsetToAvoidIndeterministicBehaviour);
            if (currentPoint != point)
            {
                CombatManager.Instance.ReplayManager.IncrementTickCount(null);
                currentPoint = point;
            }

            // Phase one: the curve maps elapsed time to progress; with a travel time of 1 and 0.5
            // seconds elapsed, the curve is sampled at 0.5.
            if (!grabPositionReached && timeCounter < grabTravelTime)
            {
                float curveTime = grabTravelCurve.Evaluate(timeCounter / grabTravelTime);
                transform.position = Vector3.Lerp(originPosition, targetPosition, curveTime);
                timeCounter += Time.deltaTime;
            }
            else if (!grabPositionReached && timeCounter >= grabTravelTime)
            {
                timeCounter = 0;
                grabPositionReached = true;
                waitingForPull = true;
                transform.position = targetPosition;

                GrabPositionReached?.Invoke();
            }
            else if (grabPositionReached && waitingForPull && timeCounter < waitingForPullTime)
            {
                timeCounter += Time.deltaTime;
            }
            else if (grabPositionReached && waitingForPull && timeCounter >= waitingForPullTime)
            {
                timeCounter = 0;
                waitingForPull = false;

                CombatManager.Instance.ReplayManager.IncrementTickCount(null);
                OnPull?.Invoke();
            }
            else if (grabPositionReached && !waitingForPull && timeCounter < returnTravelTime)
            {
                float dist = Vector3.Distance(transform.position, hookHandAnchor.transform.position);
                if (dist < DISTANCE_UMBRAL_TO_END_RETURN)
                {
                    // Forcing the timer to the full return time makes the next frame take the
                    // final branch.
                    timeCounter = returnTravelTime;
                }
                else
                {
                    float curveTime = returnTravelCurve.Evaluate(timeCounter / returnTravelTime);
                    transform.position = Vector3.Lerp(targetPosition, hookHandAnchor.transform.position, curveTime);
                }

                timeCounter += Time.deltaTime;
            }
            else if (grabPositionReached && !waitingForPull && timeCounter >= returnTravelTime)
            {
                timeCounter = 0;
                transform.position = hookHandAnchor.transform.position;

                CombatManager.Instance.ReplayManager.IncrementTickCount(null);
                ReturnPositionReached?.Invoke();
                grabbing = false;
            }

            // Runs after the phase logic, so an attached hook rides with the target's anchor and
            // overrides any interpolated position.
            if (targetAttachAnchor != null)
            {
                transform.position = targetAttachAnchor.transform.position;
            }
        }
    }


}
