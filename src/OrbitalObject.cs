using UnityEngine;

/// <summary>
/// This script rotates an object around an axis when an ongoing touch is being punctually recorded.
/// </summary>
public class OrbitalObject : MonoBehaviour
{

	public float rotationSpeed = 60f; /// Increase to rotate faster
	public float lerpSpeed = 1f; /// Decrease by times two each rotatins we want to make
	public bool reverseAxis = true;
	public bool autoRotation; /// true -> object will spin without touch recording

	/// <summary>
	/// Drag speed is applied only from the fourth frame of a press, so a short tap does not jerk
	/// the object.
	/// </summary>
	private const int FRAMES_TO_RECORD = 3;

	private enum ObjectRotatePivot
	{
		PIVOT,
		BOUNDS,
		CENTER_OF_MASS
	};

	/// <summary>
	/// Once friction brings the absolute speed under this, rotation stops and the script disables
	/// itself on the next frame.
	/// </summary>
	private float minSpeedAllowed = .01f;

	private int holdTimer;

	private Vector2 touchAxis = Vector2.zero; /// Data returned from drag event
	private float currentSpeed;

	private bool canRotate;
	private bool isTouching;

	private ObjectRotatePivot rotateCenter;
	private Animator myAnimator;

	/// <summary>
	/// Reference to a DragButton that will be used as a reference of where the user is 
	/// touching the screen controlling this object's rotation.
	/// </summary>
	private DragButton _btn;
	private Vector3 cachedCenter;
	/// <summary>
	/// Moves both event subscriptions from the old button to the new one; null only unsubscribes.
	/// </summary>
	public DragButton Btn
	{
		set
		{
			if(_btn!=null)
			{
				_btn.OnPointerPressEvent -= OnPress;
				_btn.OnDragEvent -= OnDrag;
			}
			_btn = value;
			if(_btn!=null)
			{
				_btn.OnPointerPressEvent += OnPress;
				_btn.OnDragEvent += OnDrag;
			}
		}
	}

	void OnDestroy()
	{
		// Unsubscribes so the button no longer calls into a destroyed object.
		Btn = null;
	}

	void Update()
	{
		/// If can't rotate and auto-spin is disabled, rotation input and timer stop.
		if (!canRotate && !autoRotation)
		{
			touchAxis = Vector2.zero;
			enabled = false;
			return;
		}

		/// If auto rotation is enabled, set speed to 1 in order to rotate at normal speed.
		if (!canRotate)
			currentSpeed = 1;

		/// If we are touching, record the input of each frame from the touch axis, and count the frames we have recorded.
		if (isTouching)
		{
			holdTimer++;

			/// Once enough frames have passed, start rotating at the speed according to the slope angle of the finger.
			if (CanRecord())
				currentSpeed = reverseAxis ? touchAxis.x : -touchAxis.x;
		}

		/// If we were touching but stopped, we lerp the speed to 0 to give a friction-like effect.
		/// If the speed dued by lerping is reaches a cero-ish state, we stop the rotation and set friction to 0.
		else if (!CanRecord() && canRotate)
		{
			// The decay depends on frame time: at 60 fps with lerpSpeed 1, speed drops about 1.7%
			// per frame.
			currentSpeed = Mathf.Lerp(currentSpeed, 0, Time.deltaTime * lerpSpeed);

			/// Set the bool and resolve the return.
			canRotate = Mathf.Abs(currentSpeed) > minSpeedAllowed;
		}

		/// Rotate around the y-axis the previously calculated degrees from the speed.
		transform.RotateAround(cachedCenter, Vector3.down, currentSpeed * rotationSpeed * Time.deltaTime);

		/// We need to render a final value of cero because the drag event doesn't have an event for the last frame of a drag
		/// so this value would be a constant value.
		touchAxis = Vector2.zero;
	}

	/// <summary>
	/// The body moves with the animation, so the center of mass is refreshed here instead of cached
	/// once.
	/// </summary>
	void OnAnimatorIK()
	{
		if(rotateCenter == ObjectRotatePivot.CENTER_OF_MASS)
			cachedCenter = myAnimator.bodyPosition;
	}

	/// <summary>
	/// Recieve event from the dragButton component that follows the user's touch.
	/// </summary>
	private void OnPress(GameObject _source, bool _isPressing)
	{
		/// Wake up the script when the user begins it's drag.
		enabled = true;

		// Releasing keeps canRotate set, so the last speed decays through friction instead of
		// stopping at once.
		isTouching = _isPressing;
		if(isTouching)
		{
			canRotate = true;
		}
		else
		{
			holdTimer = 0;
		}
	}

	/// <summary>
	/// Recieve event from he dragButton component that follows the user's touch.
	/// </summary>
	private void OnDrag(GameObject _source, Vector2 _delta)
	{
		// A drag delta of 10 becomes 0.5, which at rotationSpeed 60 turns 30 degrees per second.
		touchAxis = _delta * .05f; // Convert deltaX into a number from -.5 to .5 approx
	}

	private bool CanRecord()
	{
		return holdTimer > FRAMES_TO_RECORD;
	}

	/// <summary>
	/// Rotate around the pivot of the object.
	/// </summary>
	public void ToggleRotateAroundPivot() 
	{
		rotateCenter = ObjectRotatePivot.PIVOT;
		CacheCenter();
	}

	/// <summary>
	/// Rotate around the bounds of the object.
	/// </summary>
	public void ToggleRotateAroundCenter() 
	{
		rotateCenter = ObjectRotatePivot.BOUNDS;
		CacheCenter();
	}

	/// <summary>
	/// Rotate around the center of mass of an object with a mecanim animator.
	/// If the object isn't a mechanim's humanoids object, rotate around the pivot of the object.
	/// </summary>
	public void ToggleRotateArroundCenterOfMass() 
	{
		myAnimator = GetComponent<Animator>();
		// Defaults to the pivot so objects without a humanoid animator still get a center.
		rotateCenter = ObjectRotatePivot.PIVOT;

		if(myAnimator != null && myAnimator.isHuman)
		{
			rotateCenter = ObjectRotatePivot.CENTER_OF_MASS;
		}

		CacheCenter();
	}

	private void CacheCenter()
	{
		switch(rotateCenter)
		{
		case ObjectRotatePivot.PIVOT:
			cachedCenter = transform.position;
			break;

		case ObjectRotatePivot.BOUNDS:
			cachedCenter = Vector3.zero;

			// Bounds start at the transform position with zero size, so that point is always
			// inside; particle renderers are left out.
			Bounds bounds = new Bounds(transform.position, Vector3.zero);
			foreach (Renderer _rend in this.gameObject.GetComponentsInChildren<Renderer>()) 
			{
				if(_rend.GetType() != typeof(ParticleSystemRenderer))
				{
					bounds.Encapsulate(_rend.bounds);
				}
			}
		
			cachedCenter = bounds.center;
			break;

		case ObjectRotatePivot.CENTER_OF_MASS:
			// Starts at the transform position until OnAnimatorIK supplies the body position.
			cachedCenter = transform.position;
			break;
		}
	}
}
