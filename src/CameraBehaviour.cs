/*
 * Wraps the RTSCamera component on the same object and exposes it through a static Instance,
 * adding drag and zoom toggles, a tutorial drag lock, go-to moves and a swap to a spin viewpoint.
 * RtsCamera is assigned only in Initialize, so GoTo, GetNormalizedZoom, GetFloorCenteredPosition
 * and FollowOnBorders must not be used before that call. Each frame, Update feeds the inverted
 * zoom progress into DynamicRectCameraBounds when it changes and asks the camera to recache its
 * segments.
 */
using UnityEngine;

public class CameraBehaviour : MonoBehaviour
{
	public Transform spinCameraPositon;
		
	public static CameraBehaviour Instance { get; private set; }

    public bool FollowOnBorders
    {
        get { return RtsCamera.followMouse; }
        set { RtsCamera.followMouse = value; }
    }
	
	public RTSCamera RtsCamera { get; private set; }

	bool tutorialLocked = false;

    private Transform myTransform;
    private Vector3 originalRotation;
    private Vector3 lastPosition;
    private Vector3 lastMousePosition;

    DynamicRectCameraBounds dynamicBounds;
	float oldZoomProgress = 0f;

	void Awake()
    {
		Instance = this;
        Input.simulateMouseWithTouches = true;

        myTransform = transform;
        originalRotation = myTransform.localEulerAngles;

        dynamicBounds = GetComponent<DynamicRectCameraBounds>();

        RTSCamera.OnZoom += HandleOnZoom;
	}

    private void Start()
    {
        HandleOnZoom(RtsCamera);
    }

    void OnDestroy () {
		RTSCamera.OnZoom -= HandleOnZoom;
		Instance = null;
	}

	void Update()
	{
		if (dynamicBounds != null && RtsCamera != null)
		{
			// Inverted so that a zoom progress of 0.25 becomes 0.75 for the bounds. The work below
			// runs only when this value differs from the last frame.
			float curProgress = 1f - RtsCamera.GetNormalizedZoomProgress();

			if (curProgress != oldZoomProgress)
			{
				dynamicBounds.SetProgress(curProgress);
				RtsCamera.UpdateAndCacheSegments();
			}

			oldZoomProgress = curProgress;
		}
	}

	public void Initialize(Vector3 _initialPosition)
	{
		// A zero vector means keep the current position, so the camera cannot be placed exactly at
		// the origin through this call.
		if (_initialPosition != Vector3.zero)
		{
			myTransform.position = _initialPosition;
        }

		RtsCamera = GetComponent<RTSCamera>();
		RtsCamera.Initialize();
	}

	public Vector3 GetFloorCenteredPosition()
	{
		return RtsCamera.GetFloorPosition();
	}
	
	public void TutorialLockDrag(bool _toggle)
	{
		// The lock is cleared first because ToggleDrag ignores calls while locked. Passing true
		// disables drag and then locks it; passing false re-enables drag and unlocks.
		tutorialLocked = false;
		ToggleDrag(!_toggle);
		tutorialLocked = _toggle;
	}
	
	public void ToggleDrag(bool _toggle)
	{
		if (!tutorialLocked && RtsCamera != null)
		{
			// Only movement changes; the current zoom permission is kept, and ToggleZoom mirrors
			// this.
			RtsCamera.ToggleCamera(_toggle, RtsCamera.CanZoom);
		}
	}
	
	public void ToggleZoom(bool _toggle)
	{
		if (RtsCamera != null)
		{
			RtsCamera.ToggleCamera(RtsCamera.CanMove, _toggle);
		}
	}
	
	public void ToggleCamera(bool _toggle)
	{
		ToggleDrag(_toggle);
		ToggleZoom(_toggle);
	}

	public bool ThereWasADrag()
	{
		// While the tutorial lock is on, this reports no drag even if the camera is moving.
		if (tutorialLocked || RtsCamera == null)
		{
			return false;
		}

		return RtsCamera.IsMoving;
	}
	
	public void GoTo(Vector3 _target, float _zoom = 0.5f, bool _smooth = true, float _transitionSmooth = 1f)
	{
        if (!_smooth)
        {
            // A non-smooth move is a transition of zero.
            RtsCamera.GoTo(_target, _zoom, 0.0f);
        }
        else
        {
            RtsCamera.GoTo(_target, _zoom, _transitionSmooth);
        }
    }

	public float GetNormalizedZoom()
	{
		return RtsCamera.GetNormalizedZoomProgress();
	}

	void HandleOnZoom (RTSCamera _camera)
	{
	}

	public void MoveToSpinPosition()
    {
        // Saved even when no spin transform is set, so ResetPosition can return here.
        lastPosition = myTransform.position;

        if (spinCameraPositon != null)
        {
            transform.position = spinCameraPositon.position;
            transform.rotation = (spinCameraPositon.rotation);
        }
    }

    public void ResetPosition()
    {
        // Restores the rotation captured in Awake, not the rotation held before the spin.
        transform.rotation = Quaternion.Euler(originalRotation);
        transform.position = lastPosition;
    }
}
