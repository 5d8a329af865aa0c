/*
 * Moves the target so its renderer's bounds center sits at rotateCenter, sets its z from its
 * on-screen height, then spins it every frame around its bounds center on the world up axis at 30
 * degrees per second.
 */
using UnityEngine;

public class RotateFormBBCenter : MonoBehaviour 
{
    public float desiredSizeOnScreen = .8f;
    public Transform rotateCenter;
    public Transform target;
    public Vector3 initialRotation;

    private Vector3 rotatePosition;

    void Start()
    {

        target.eulerAngles = initialRotation;
        CenterObject(target);
    }

    void Update()
    {
        target.RotateAround(rotatePosition, Vector3.up, 30 * Time.deltaTime);
    }

    public void CenterObject(Transform _target)
    {
        Renderer _rend = _target.GetComponent<Renderer>();
        Vector3  _center = _rend.bounds.center;

        Vector3 localPos = _target.transform.position;
        localPos = localPos - _center;
        _target.transform.position = localPos + rotateCenter.position;

        float _tHeight = Camera.main.WorldToViewportPoint(_rend.bounds.max).y - Camera.main.WorldToViewportPoint(_rend.bounds.min).y;

        float camDist = Vector3.Distance(_rend.bounds.center,Camera.main.transform.position);
        float objSize = _tHeight / desiredSizeOnScreen;
        // Scales the distance by viewport height over the desired fraction, e.g. a height of 0.4
        // with 0.8 desired halves camDist.
        float camToObjCenterDist = camDist * objSize;

        localPos.z = Camera.main.transform.position.z + camToObjCenterDist;
        _target.transform.position = localPos + rotateCenter.position;

        // Read after the final move, so the rotation pivots on the bounds center at the new
        // position.
        rotatePosition = _rend.bounds.center;
    }
}
