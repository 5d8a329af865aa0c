/*
 * Throws a hammer straight out to a target point and arcs it back to a return point, each phase
 * driven by its own animation curve. On the way out it checks every newly entered hex, plus points
 * just to each side of it, for a fighter of the side opposite the thrower, and reports each one
 * through the EnemyHit callback. At the turnaround and again at the end it calls PositionReached,
 * the second time with finalPosition true. RotateToIdentity can be called at any time to ease the
 * hammer's local rotation back to identity.
 */
using Zalrinix.Hexagons;
using UnityEngine;

[RequireComponent(typeof(WeaponFXController))]
public class ThrowableHammer : MonoBehaviour {

    public delegate void PositionReached(Vector3 position, bool finalPosition);
    public delegate void EnemyHit(AbstractFighter enemy);

    [SerializeField]
    private AnimationCurve m_hammerReachTargetCurve;
    [SerializeField]
    private AnimationCurve m_hammerReturnCurve;
    [SerializeField]
    private AnimationCurve m_hammerReturnYCurve;

    /// <summary>
    /// Share of the flight time spent on the outward leg; with 1 s and 0.5 the hammer takes 0.5 s
    /// out and 0.5 s back.
    /// </summary>
    [SerializeField]
    private float totalTimeMultiplierForReturn = 0.5f;

    private Vector3 m_targetPosition = Vector3.zero;
    private Transform m_transformToReturn;
    private float m_returnMaxHeight = 5;
    private Vector3 m_originPosition = Vector3.zero;
    private Vector3 m_positionToReturn = Vector3.zero;
    private PositionReached m_positionReachedCallback;
    private EnemyHit m_enemyHitCallback;
    private Quaternion m_finalRotation = Quaternion.identity;
    private Quaternion m_originalRotation = Quaternion.identity;
    private bool m_thrown;
    private bool m_returning;
    private bool m_hasFinished;

    private float m_totalTimeFlying;
    private float m_timeToReachTarget;
    private float m_timeToReturn;
    private float m_timeCounter;
    private bool returning;
    private bool finalRotationCached;
    private GFFGrid m_grid;
    /// <summary>
    /// Throw overwrites this with the thrower's hex, so no check runs until the hammer leaves that
    /// hex.
    /// </summary>
    private HexCoord m_previousCoord = new HexCoord(999, 999);
    private AbstractFighter m_Executer;

    static readonly Vector3 RETURN_VERTICAL_OFFSET = new Vector3(0, 1.5f, 0);

    private const float SIDE_COORD_OFFSET_METERS = 0.2f;
    private const float DEGREES_TO_ROTATE_FOR_RETURN = 450;

    private bool m_rotateToIdentity;

    public void Throw(AbstractFighter executer, Vector3 position, Transform transformToReturn, Vector3 positionToReturn, Quaternion finalRotation, float timeFlying, float returnMaxHeight, PositionReached positionReachedCallback, EnemyHit enemyHitCallback) {
        m_originPosition = transform.position;
        m_targetPosition = position;
        m_transformToReturn = transformToReturn;
        m_positionReachedCallback = positionReachedCallback;
        m_enemyHitCallback = enemyHitCallback;
        m_totalTimeFlying = timeFlying;
        m_returnMaxHeight = returnMaxHeight;
        m_timeToReachTarget = m_totalTimeFlying * totalTimeMultiplierForReturn;
        m_timeToReturn = m_totalTimeFlying - m_timeToReachTarget;
        m_grid = CombatManager.Instance.Grid;
        m_Executer = executer;
        m_previousCoord = m_Executer.GetPoint();
        m_positionToReturn = positionToReturn;
        m_finalRotation = finalRotation;
        m_thrown = true;
    }

    private void Update() {
        if(m_thrown == false) {
            return;
        }

        // Runs before the finished check, so easing back to identity keeps working after the
        // hammer has landed.
        if(m_rotateToIdentity) {
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.identity, Time.deltaTime * 600);
        }

        if(m_hasFinished == true) {
            return;
        }

        float delta = Time.deltaTime;

        m_timeCounter += delta;

        float totalTime = 0;

        if(m_thrown && !m_returning) {
            totalTime = m_timeToReachTarget;
        }

        if(m_thrown && m_returning) {
            totalTime = m_timeToReturn;
        }

        float percentage = m_timeCounter / totalTime;

        // The curves map the elapsed-time fraction to a distance fraction along the leg, which
        // sets the leg's acceleration profile.
        float percentageModified = (!m_returning)
                ? m_hammerReachTargetCurve.Evaluate(percentage)
                : m_hammerReturnCurve.Evaluate(percentage);

        Vector3 newPosition = Vector3.Lerp(m_originPosition, m_targetPosition, percentageModified);

        if(m_returning) {
            // The return leg rises above the straight line by the height curve scaled by
            // returnMaxHeight.
            float yOffset = m_returnMaxHeight * m_hammerReturnYCurve.Evaluate(percentage);
            newPosition.y += yOffset;
        }

        transform.position = newPosition;

        if(!m_returning) {
            HexCoord coord = HexCoord.AtPosition(transform.position);
            if(coord != m_previousCoord) {

                CheckForEnemyHit(coord);

                // Sampling 0.2 m to each side along the hammer's right axis also catches fighters
                // in neighbouring hexes that the head brushes past.
                HexCoord headSide = HexCoord.AtPosition(transform.position - transform.right * SIDE_COORD_OFFSET_METERS);
                if(headSide != coord) {
                    CheckForEnemyHit(headSide);
                }

                HexCoord tailSide = HexCoord.AtPosition(transform.position + transform.right * SIDE_COORD_OFFSET_METERS);
                if(tailSide != coord) {
                    CheckForEnemyHit(tailSide);
                }

                m_previousCoord = coord;
            }

            // The handle points back along the flight direction, then the hammer turns about world
            // up by its angle to the thrower's right.
            transform.up = -(m_targetPosition - m_originPosition).normalized;

            float angle = Vector3.Angle(transform.forward, m_Executer.transform.right);

            transform.Rotate(Vector3.up * angle, Space.World);
        }
        else {
            // Spreads 450 degrees evenly over the return; with 0.5 s to return and a 0.02 s frame,
            // it turns 18 degrees.
            float angle = Time.deltaTime * DEGREES_TO_ROTATE_FOR_RETURN / m_timeToReturn;

            transform.Rotate(-Vector3.forward * angle, Space.World);
        }

        if(percentage >= 1.0f) {
            // At the turnaround the current position becomes the new origin and the timer
            // restarts, so the return leg starts wherever the outward curve ended.
            if(!m_returning) {
                m_returning = true;
                m_timeCounter = 0.0f;
                m_originPosition = transform.position;
                m_originalRotation = transform.rotation;
                m_targetPosition = m_positionToReturn;
            }
            else {
                m_hasFinished = true;
            }

            m_positionReachedCallback(newPosition, m_hasFinished);
        }
    }

    private void CheckForEnemyHit(HexCoord currentCoord) {
        GFFGridCell cell = m_grid.GetCell(currentCoord);

        // Looks in the cell for a fighter of the side opposite the thrower, passing the thrower
        // along.
        AbstractFighter enemy = cell.GetFighterIfAny(!m_Executer.IsPlayer, m_Executer, false);

        if(enemy != null) {
            m_enemyHitCallback(enemy);
        }
    }

    public void RotateToIdentity() {
        m_rotateToIdentity = true;
    }
}
