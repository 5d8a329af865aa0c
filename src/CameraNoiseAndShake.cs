/*
 * Produces a camera offset that combines a slow wandering noise with a timed shake, recomputed in
 * each Update and read back through GetCurrentNoiseAndShake. The noise moves at a curve-scaled
 * constant speed toward random points inside ±positionNoise. The shake eases toward random points
 * inside the amplitude passed to Shake until its timer runs low, and is then pulled back to zero.
 * ChangeNoiseOptions and StopNoise change the noise fields either directly or through DOTween
 * tweens, while Shake only sets values that later Updates consume.
 */
using System;
using VALVAVEL.Utils;
using DG.Tweening;
using UnityEngine;

public class CameraNoiseAndShake : MonoBehaviour
{
    public float noisePositionSpeed = .3f;
    private float noisePostionSpeedModifier = 1;
    public Vector3 positionNoise;
    private Vector3 currentPositionNoise;
    private Vector3 targetNoise;
    public AnimationCurve noisePositionCurve;
    private Vector3 noiseAndShakePosition;
    private Vector3 currentShakePosition;
    private float shakeSpeed;
    private float shakeTime;
    public bool useLocalSpace;
    private Vector3 originalTargetShake;
    private Vector3 targetShakePosition;

    [Header("Debug")]
    public float timeShakeTest = 1;
    public float forceTestShake = 50;
    public Vector3 shakePositionTest = Vector3.one;

    private void Update()
    {
        if (shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            if (shakeTime < 0.075f)
            {
                // In the last 0.075 s the rate becomes the inverse of the remaining time, so the
                // pull to zero speeds up as the timer runs out. For example, 0.05 s left gives a
                // factor of deltaTime × 20. The 0.01 floor caps the rate at 100 once the timer
                // reaches or passes zero.
                shakeSpeed = 1f / Mathf.Max(0.01f, shakeTime);
                targetShakePosition = Vector2.zero;
            }
            else
            {
                // A new random target is drawn only when the offset is within about 0.03 units of
                // the current target (squared distance below 0.001).
                if ((targetShakePosition - currentShakePosition).sqrMagnitude < 0.001f)
                {
                    targetShakePosition = UpdateCurrentTargetShake();
                    if (useLocalSpace)
                    {
                        // TransformVector applies this object's rotation and scale, turning
                        // local-space amplitudes into world-space directions.
                        targetShakePosition = transform.TransformVector(targetShakePosition);
                    }
                }
            }

        }

        // Each frame this covers a deltaTime × shakeSpeed share of the remaining gap, and the
        // offset snaps once that product reaches 1. It keeps running after the timer ends, so any
        // leftover offset settles at zero.
        currentShakePosition = Vector3.Lerp(currentShakePosition, targetShakePosition, Time.deltaTime * shakeSpeed);

        //Shake Position is the target's position. We move the current to the target.
        //If the curent reaches the target, we continue the animation until its over

        if ((targetNoise - currentPositionNoise).sqrMagnitude < 0.001f)
        {
            targetNoise.x = UnityEngine.Random.Range(-positionNoise.x, positionNoise.x);
            targetNoise.y = UnityEngine.Random.Range(-positionNoise.y, positionNoise.y);
            targetNoise.z = UnityEngine.Random.Range(-positionNoise.z, positionNoise.z);
            if (useLocalSpace)
            {
                targetNoise = transform.TransformVector(targetNoise);
            }
        }

        // The dot of the two unit directions lies in -1..1, and is 0 when either vector is zero.
        // It is the input to noisePositionCurve, whose output scales the noise speed.
        float evaluateSpeed = Vector3.Dot(targetNoise.normalized, currentPositionNoise.normalized);
        noisePostionSpeedModifier = noisePositionCurve.Evaluate(evaluateSpeed);
        // MoveTowards advances at a constant rate and never overshoots the target.
        currentPositionNoise = Vector3.MoveTowards(currentPositionNoise, targetNoise, Time.deltaTime * (noisePositionSpeed * noisePostionSpeedModifier));
        // The sum is stored so that GetCurrentNoiseAndShake returns the value from the latest
        // Update.
        noiseAndShakePosition = currentPositionNoise + currentShakePosition;

        if (Input.GetMouseButtonDown(1) && Application.isEditor)
        {
            Shake(timeShakeTest, forceTestShake, shakePositionTest);
        }
    }

    private Vector3 UpdateCurrentTargetShake()
    {
        Vector3 targetMovement = Vector3.zero;

        targetMovement.x = UnityEngine.Random.Range(-originalTargetShake.x, originalTargetShake.x);
        targetMovement.y = UnityEngine.Random.Range(-originalTargetShake.y, originalTargetShake.y);
        targetMovement.z = UnityEngine.Random.Range(-originalTargetShake.z, originalTargetShake.z);

        return targetMovement;
    }

    public Vector3 GetCurrentNoiseAndShake()
    {
        return noiseAndShakePosition;
    }

    public void ChangeNoiseOptions(float _newSpeed, Vector3 _noiseOffset, bool _smoothChange)
    {
        if (_smoothChange)
        {
            // Both values are tweened over 5 seconds, and the current target keeps its old range
            // until it is reached.
            DOTween.To(() => noisePositionSpeed, x => noisePositionSpeed = x, _newSpeed, 5f);
            DOTween.To(() => positionNoise, x => positionNoise = x, _noiseOffset, 5f);
        }
        else
        {
            positionNoise = _noiseOffset;
            noisePositionSpeed = _newSpeed;
        }
    }

    public void StopNoise(bool _smooth)
    {
        if (_smooth)
        {
            // The offset, amplitude and target are all tweened to zero over 0.2 s.
            DOTween.To(() => currentPositionNoise, x => currentPositionNoise = x, Vector3.zero, 0.2f);
            DOTween.To(() => positionNoise, x => positionNoise = x, Vector3.zero, 0.2f);
            DOTween.To(() => targetNoise, x => targetNoise = x, Vector3.zero, 0.2f);
        }
        else
        {
            currentPositionNoise = Vector3.zero;
            positionNoise = Vector3.zero;
            targetNoise = Vector3.zero;
        }
    }

    public void Shake(float _time, float _force, Vector3 _movement)
    {
        // _force becomes the Lerp rate. The new amplitude is used only when the next target is
        // drawn.
        shakeSpeed = _force;
        originalTargetShake = _movement;
        shakeTime = _time;
    }
}
