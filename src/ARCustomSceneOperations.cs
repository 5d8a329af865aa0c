/*
 * Base for per-scene AR behaviour: ArFsm calls Initialize from its Awake, then these five hooks
 * from its init, running and exit states.
 */
using UnityEngine;

public abstract class ARCustomSceneOperations : MonoBehaviour
{
    public ArFsm ArFsm { get; private set; }

    public virtual void Initialize(ArFsm _arFsm)
    {
        ArFsm = _arFsm;
    }

    public abstract void CustomArSessionStart();
    public abstract void CustomArSessionStopped();
    public abstract void CustomArRunningStateEnter();
    public abstract void CustomArRunningUpdate();
    public abstract void CustomArRunningStateExit();
}
