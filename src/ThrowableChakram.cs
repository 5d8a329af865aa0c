/*
 * Flies a chakram through a list of waypoints and then to a return point, one straight leg at a
 * time. Throw splits the total flight time across the legs in proportion to their lengths. Update
 * moves, spins and optionally bows the chakram sideways along each leg, and calls the
 * PositionReached callback at the end of every leg. After the return leg the trail is detached and
 * destroyed after a delay, and Update stops.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ThrowableChakram : MonoBehaviour {

    const float ROTATION_SPEED = 1600.0f;

    [SerializeField]
    private bool m_useLateralOffset = true;
    [SerializeField]
    private float m_maxLateralOffset;
    [SerializeField]
    private AnimationCurve m_lateralOffsetCurve;
    [SerializeField]
    private GameObject m_trail;
    [SerializeField]
    private float m_delayToDestroyTrail = 1.0f;

    /// <summary>
    /// Waypoints in flight order; at least one is needed, since the distance code reads the first
    /// and last entries.
    /// </summary>
    private List<Vector3> m_positions;

    private Vector3 m_positionToReturn = Vector3.zero;
    private float[] m_sectionFlyingTimes;
    private int m_positionsIndex;
    private Vector3 m_originPosition = Vector3.zero;
    private Vector3 m_targetPosition = Vector3.zero;
    private PositionReached m_positionReachedCallback;
    private bool m_thrown;
    private float m_timeFlying = 0.0f;
    private float m_timeCounter = 0.0f;
    private bool m_returning = false;
    private float m_verticalRotation;

    public void Throw(List<Vector3> positions, Vector3 positionToReturn, float timeFlying, PositionReached positionReachedCallback) {
        m_positions = positions;
        m_positionToReturn = positionToReturn;
        m_positionReachedCallback = positionReachedCallback;
        m_timeFlying = timeFlying;
        m_thrown = true;
        // Computed before CalculateNextTarget, while the chakram is still at its launch position,
        // because the first leg is measured from transform.position.
        m_sectionFlyingTimes = CalculateSectionsFlyingTimes(m_timeFlying, m_positions, m_positionToReturn);
        m_positionsIndex = 0;
        CalculateNextTarget(m_positionsIndex);
    }

    private void CalculateNextTarget(int positionIndex) {
        m_originPosition = transform.position;

        // Once the index passes the last waypoint, the return point becomes the target and the
        // next leg is the final one.
        if(m_positionsIndex < m_positions.Count) {
            m_targetPosition = m_positions[positionIndex];
        }
        else {
            m_targetPosition = m_positionToReturn;
            m_returning = true;
        }

        transform.position = m_originPosition;
        m_timeCounter = 0.0f;
    }

    // m_sectionFlyingTimes gives us the flying times for each of the sections of the chakram
    private float[] CalculateSectionsFlyingTimes(float totalFlyingTime, List<Vector3> positions, Vector3 returnPosition) {
        float totalTravelDistance = 0;
        float[] sectionDistances = CalculateFlyingSectionDistances(positions, returnPosition, out totalTravelDistance);

        // One time per leg, covering each waypoint leg plus the return leg. With legs of 2, 6 and
        // 2 units and 1 s in total, the times are 0.2, 0.6 and 0.2 s.
        float[] sectionFlyingTimes = new float[positions.Count + 1];
        for(int i = 0; i < sectionDistances.Length; i++) {
            sectionFlyingTimes[i] = sectionDistances[i] / totalTravelDistance * totalFlyingTime;
        }

        return sectionFlyingTimes;
    }

    public float[] CalculateFlyingSectionDistances(List<Vector3> positions, Vector3 returnPosition, out float totalTravelDistance) {
        // Entry 0 runs from the current position to the first waypoint, the middle entries run
        // between consecutive waypoints, and the last entry runs from the final waypoint to the
        // return point.
        float[] sectionDistances = new float[positions.Count + 1];

        Vector3 playerPosition = transform.position;
        sectionDistances[0] = (playerPosition - positions[0]).magnitude;
        sectionDistances[sectionDistances.Length - 1] = (returnPosition - positions[positions.Count - 1]).magnitude;
        for(int i = 1; i < positions.Count; i++) {
            sectionDistances[i] = (positions[i - 1] - positions[i]).magnitude;
        }

        totalTravelDistance = sectionDistances.Sum();

        return sectionDistances;
    }

    private void Update() {
        if(m_thrown == false) {
            return;
        }

        float delta = Time.deltaTime;

        m_timeCounter += delta;

        float sectionFlyingTime = m_sectionFlyingTimes[m_positionsIndex];

        float percentage = m_timeCounter / sectionFlyingTime;

        // Vector3.Lerp clamps the fraction, so on the leg's last frame the position lands exactly
        // on the target.
        Vector3 forwardPosition = Vector3.Lerp(m_originPosition, m_targetPosition, percentage);
        transform.position = forwardPosition;

        Vector3 direction = (m_targetPosition - m_originPosition).normalized;

        // The first leg flies straight; later legs bow sideways along the horizontal perpendicular
        // of the leg direction, by the curve's value times the maximum offset.
        if(m_useLateralOffset && m_positionsIndex > 0) {
            float offsetValue = m_maxLateralOffset * m_lateralOffsetCurve.Evaluate(percentage);

            Vector3 lateralOffset = Vector3.Cross(direction, Vector3.down);
            transform.position += lateralOffset * offsetValue;
        }

        transform.forward = direction;

        // The spin angle builds up at 1600 degrees per second and is applied about the chakram's
        // up axis after it has been aimed along the leg.
        m_verticalRotation += ROTATION_SPEED * Time.deltaTime;
        transform.rotation *= Quaternion.AngleAxis(m_verticalRotation, Vector3.up);

        if(percentage >= 1.0f) {
            // hitIndex is the leg just finished; for the return leg it equals the waypoint count.
            m_positionReachedCallback(forwardPosition, m_positionsIndex, m_returning);

            if(!m_returning) {
                m_positionsIndex++;
                CalculateNextTarget(m_positionsIndex);
            }
            else {
                m_thrown = false;
                // Unparenting lets the trail outlive the chakram's stop and fade out on its own
                // timer.
                m_trail.transform.parent = null;
                Destroy(m_trail.gameObject, m_delayToDestroyTrail);
            }
        }
    }

    public delegate void PositionReached(Vector3 position, int hitIndex, bool finalPosition);
}
