/*
 * Turns two-finger touch input each frame into a rotation speed and a 0 to 1 scale factor that
 * other components read. Update clears gesture state when all fingers lift. When either of two
 * touches moves, the move counts as rotation if both fingers travel the same horizontal direction,
 * otherwise as a pinch once the distance change passes a threshold. Toggles block either effect
 * while the state flags still update, and Reset restores the defaults.
 */
using System;
using UnityEngine;
using System.Linq;

public class CameraScaleAndRotateModel : MonoBehaviour
{
    public const int NORMALIZED_FACTOR = 100;
    public const int MAX_PITCH_DISTANCE = 100;
    public const float MIN_PINCH_UMBRAL = 8f;
    public const float MAX_DELTA_POSITION_SQR_MAGNITUDE = 5000f;

    public float      pinchSpeed = 0.1f;

    /// <summary>
    /// Static, so the latest pinch values are shared by every instance.
    /// </summary>
    public static float       pinchDistanceDelta;
    public static float       pinchDistance;
    

    [Range(0, 1)]
    public float      scaleFactorOnInit;

    public bool      IsPinching          { get; private set; }
    public bool      IsRotating          { get; private set; }
    public float     RotationSpeed       { get; private set; }
    public float     ScaleFactor         { get; private set; }

    private bool    twoFingers;

    private bool rotationEnabled = true;
    private bool scaleEnabled = true;

    public void Awake() => ScaleFactor = scaleFactorOnInit;

    void Update()
    {
        // These start at zero each frame, so the deltas computed below are just the negated touch
        // deltas.
        Vector2 touchZeroLastPos    = Vector2.zero, 
                touchOneLastPos     = Vector2.zero;

        // Two touch up
        if (twoFingers && Input.touchCount == 0)
        {
            twoFingers = false;
            IsPinching = false;
            IsRotating = false;
            RotationSpeed = 0f;
        }

        //Two touch events
        if (Input.touchCount == 2)
        {
            twoFingers = true;

            // Getting touches
            var touchZero = Input.GetTouch(0);
            var touchOne = Input.GetTouch(1);

            // Touch moved
            if (touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved)
            {
                // Finding the magnitude of the vector separating touches
                pinchDistance = Vector2.Distance(touchZero.position, touchOne.position);
                float prevDistance = Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);

                // Distance between prev vector and this frame vector 
                pinchDistanceDelta = pinchDistance - prevDistance;
                bool pinchConfirmed = false;

                //Umbral to distinguish pinching from pitching
                if (Mathf.Abs(pinchDistanceDelta) >= MIN_PINCH_UMBRAL)
                {
                    pinchConfirmed = true;
                }

                // Distance modifier
                pinchDistanceDelta *= pinchSpeed;

                // Clamping pinch delta
                if (pinchDistanceDelta > MAX_PITCH_DISTANCE) pinchDistanceDelta = MAX_PITCH_DISTANCE;
                
                // Deltas
                var deltaLastTouchZero = touchZeroLastPos - touchZero.deltaPosition;
                var deltaLastTouchOne = touchOneLastPos - touchOne.deltaPosition;

                

                //Rotation
                if (deltaLastTouchZero.x < 0 && deltaLastTouchOne.x < 0 ||
                    deltaLastTouchZero.x > 0 && deltaLastTouchOne.x > 0   )
                {
                    if(rotationEnabled) RotateModel(touchZero);
                    IsRotating = true;
                    IsPinching = false;
                }
                //Pitching
                else if (pinchConfirmed)
                {
                    // Example: fingers spreading 40 px pass the threshold since 40 is at least 8;
                    // times 0.1 gives 4, and ScaleModel adds 0.04.
                    if(scaleEnabled) ScaleModel(pinchDistanceDelta);
                    IsPinching = true;
                    IsRotating = false;
                    RotationSpeed = 0f;
                }

                touchZeroLastPos = touchZero.deltaPosition;
                touchOneLastPos = touchOne.deltaPosition;
            }
        }
    }

    public void RotateModel(Touch _touch)
    {

        // Example: a delta of (50, 0) gives 2500 / 5000 = 0.5; (100, 0) gives 2 and is clamped to
        // 1; leftward deltas give negatives.
        RotationSpeed = _touch.deltaPosition.sqrMagnitude / MAX_DELTA_POSITION_SQR_MAGNITUDE;
        RotationSpeed *= Mathf.Sign(_touch.deltaPosition.x);
        RotationSpeed = Mathf.Clamp(RotationSpeed, -1f, 1f);
    }

    public void ScaleModel(float _ratio)
    {
        _ratio /= NORMALIZED_FACTOR;
        ScaleFactor += _ratio;
        // Keeps the factor within 0 to 1.
        ScaleFactor = Mathf.Clamp01(ScaleFactor);
    }

    public void ToggleScale(bool _toggle)
    {
        scaleEnabled = _toggle;
    }

    public void ToggleRotation(bool _toggle)
    {
        rotationEnabled = _toggle;
    }

    public void Reset()
    {
        ToggleScale(true);
        ToggleRotation(true);
        ScaleFactor = scaleFactorOnInit;
        RotationSpeed = 0f;
    }
}
