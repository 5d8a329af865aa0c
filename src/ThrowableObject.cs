/*
 * Homes a projectile on a fighter, moving at 30 units per second toward a point 2 units above it
 * while keeping it aimed and rolled 90 degrees. Throw and every hex change along the way increment
 * the replay manager's tick count. On arrival the OnCollision event fires, the projectile hides,
 * its particles stop and it is destroyed a second later.
 */
using UnityEngine;
using Zalrinix.Hexagons;
public class ThrowableObject : MonoBehaviour
{

    public bool IsThrowed { get; private set; }
    AbstractFighter target;

    public delegate void CollisionHanlder(AbstractFighter _target);
    public event CollisionHanlder OnCollision;

    HexCoord currentPoint;
    Vector3 offsetToAvoidIndeterministicBehaviour;

    public void Throw(AbstractFighter _who, AbstractFighter _target)
    {
        target = _target;
        Vector3 tPos = target.MyTransform.position + Vector3.up * 2;
        transform.LookAt(tPos);
        transform.rotation *= Quaternion.AngleAxis(90, Vector3.forward);
        GetComponentInChildren<ParticleSystem>().Play();
        IsThrowed = true;
        string nullString = null;
        CombatManager.Instance.ReplayManager.IncrementTickCount(nullString);

        Vector3 direction = (target.GetPoint().Position3D() - _who.GetPoint().Position3D()).normalized;
        // The hex lookup samples a point 0.1 units to the side of the thrower-to-target line
        // rather than a point on it.
        offsetToAvoidIndeterministicBehaviour = Vector3.Cross(direction, Vector3.up) * 0.1f;
        currentPoint = HexCoord.AtPosition(transform.position + offsetToAvoidIndeterministicBehaviour);

    }

    void Update()
    {
        if (target != null)
        {
            Vector3 tPos = target.MyTransform.position + Vector3.up * 2;
            // The target point is recomputed each frame, so the projectile follows a moving
            // target.
            transform.position = Vector3.MoveTowards(transform.position, tPos, Time.deltaTime * 30);
            transform.LookAt(tPos);
            transform.rotation *= Quaternion.AngleAxis(90, Vector3.forward);
            HexCoord p = HexCoord.AtPosition (transform.position + offsetToAvoidIndeterministicBehaviour);

            // Arrival means being within about 0.32 units, a squared distance under 0.1.
            if ((tPos - transform.position).sqrMagnitude < 0.1f)
                HasArrive();
            else if (currentPoint != p) 
            {
                string nullString = null;
                CombatManager.Instance.ReplayManager.IncrementTickCount(nullString);
                currentPoint = p;
            }

        }

    }
    void HasArrive()
    {
        if (target != null && OnCollision != null)
        {
            OnCollision(target);
        }

        GetComponentInChildren<Renderer>().enabled = false;
        GetComponentInChildren<ParticleSystem>().Stop();
        Destroy(gameObject, 1);
        // Disabling the component stops Update during the one-second wait before destruction.
        this.enabled = false;
    }


}
