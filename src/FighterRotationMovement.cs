using UnityEngine;

/// <summary>
/// Turns the fighter to face a point, raises the "move" flag for wide turns, and calls back once
/// the turn ends.
/// </summary>
public class FighterRotationMovement : MonoBehaviour {

	[SerializeField] private bool m_isDummy;

	private Animator myAnimator;
	private Vector3 lookAtPoint;

	private const float ROTATION_SPEED = 400f;

	public System.Action onFinishLookAt;

	// Use this for initialization
	void Awake () {
		myAnimator = GetComponent<Animator>();
		this.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {

		// Dummies skip every turn and never call back.
		if (m_isDummy)
			return;

		Vector3 direction = (lookAtPoint - transform.position).normalized;
		//We create a rotation towards the direction target
		Quaternion lookRotation = Quaternion.LookRotation(direction);

		//We apply the rotation towards the player
		transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation, Time.deltaTime * ROTATION_SPEED);
		//and finish if there is no rotation needed any more (5º of tolerance)
		float angle = Vector3.Angle(transform.forward, direction);
		// Finishing disables the component, so Update stops until the next LookAtPoint.
		if (angle < 5f) {
			Finish();
		}
	}

	/// <summary>
	/// Sets the LookAtPoint variable with the target point where the player will be rotated.
	/// </summary>
	public void LookAtPoint(Vector3 _point, bool _inmediate = false, System.Action _turnFinished = null) {

		if (m_isDummy)
			return;

		//Setting up external call to trace when turn movement has finished
		onFinishLookAt = _turnFinished;
		//Setting player to start the rotation
		lookAtPoint = _point;
		this.enabled = true;
		if (_inmediate) {
			RotateInmediately();
		} else {
			Vector3 direction = (lookAtPoint - transform.position).normalized;
			float angle = Vector3.Angle(transform.forward, direction);
			
			// Turns under 35 degrees rotate in place without the "move" flag.
			if (angle > 35f) {
				GetAnimator().SetBool("move", true);
			} 
		}
	}

	/// <summary>
	/// Interrupt this instance's rotation callback, avoiding to call the function attribute on finish.
	/// </summary>
	public void Interrupt() {
            // Rotation continues; only the completion callback is dropped.
            onFinishLookAt = null;
	}

	/// <summary>
	/// Forces the rotation straightly, without checking for the completation or not of the rotation.
	/// </summary>
	public void RotateInmediately() {

		if (m_isDummy)
			return;

		// Only acts once LookAtPoint has enabled the component, so a stale point is not used.
		if (this.enabled == true) {
			transform.LookAt(lookAtPoint);
			Finish();
		}
	}

	/// <summary>
	/// Finish the rotation and sets the boolean to move forward.
	/// </summary>
	private void Finish() {

		if (m_isDummy)
			return;

		this.enabled = false;
		GetAnimator().SetBool("move", false);
		Vector3 direction = (lookAtPoint - transform.position).normalized;
		// The callback runs after snapping, so it sees the final heading.
		FixRotation(direction);
		if (onFinishLookAt != null) {
			onFinishLookAt();
		}
	}

	public void FixRotation(Vector3 _direction) {

		if (m_isDummy)
			return;

		if (_direction != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(_direction);

		float newYRotation = transform.eulerAngles.y;
		// Snaps yaw to the nearest 30 degrees: 47 becomes 60, then 61 after the next step.
		newYRotation = Mathf.Round(newYRotation / 30) * 30;
		//Extra security real tiny turn to adjust the 0.005 angle margins and avoid weird animation blend (Issue only on OTS cameras)
		newYRotation += 1;
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, newYRotation, transform.eulerAngles.z);	
	}

	private Animator GetAnimator() {
		if (myAnimator == null) {
			myAnimator = GetComponent<Animator>();
		}
		return myAnimator;
	}
}
