using UnityEngine;
using AdvancedInspector;

/// <summary>
/// Blends head and upper body toward the selected target through the Animator look-at pass, only
/// while the base layer is in Movement, IdleNormal or Dodge.
/// </summary>
public class FighterIK : MonoBehaviour {

	//Manualy modify the IK transition
	[Inspect] public AnimationCurve ikVerticalOffset;

	public Vector4 weights = new Vector4(0.5f, 1, 1, 0.55f);	//The weights of each body zone to be rotated on the IK pass. Lower body's weight It's always 0.
	private float currentWeight;								//Blends the IK pass on and off (should be clamped between 0 and 1)
	private float weightTarget = 1f;							//The range of weight to reach clamping the currentWeight between 0 and 1
	private Transform selectedTarget;							//Reference to the current transform to look at
	private Vector3 lookAtPosition;								//The position to look at
	private Vector3 currentLookAtPosition;						//The current position to look at, where the LookAtPosition It's lerping to interpolate the values
	private const float LOOKAT_SPEED = 40f;						//The velocity with what the currentLookAtPosition goes moving towards lookAtPosition

	private Animator myAnimator;								//The animator attached to this instance

	private int movementHash = Animator.StringToHash("Movement"); //Movement state hash
	private int idleNormalHash = Animator.StringToHash("IdleNormal");
	private int dodgeHash = Animator.StringToHash("Dodge");

	// Use this for initialization
	void Start () {
		myAnimator = GetComponent<Animator>();
		// Starts disabled; SetTarget is what turns it on.
		this.enabled = false;
	}

	void OnEnable () {
		// Seeds the smoothed point 5 units ahead so the first frames do not swing from the origin.
		currentLookAtPosition = transform.position + transform.forward * 5f;
	}

	/// <summary>
	/// It's called to allow inverse kinematics to be applied to the character.
	/// </summary>
	void OnAnimatorIK (int layerIndex) {

		if (CombatManager.Instance == null || myAnimator == null) return;

		// Set the target weight to 0 if the current state is not MOVEMENT, IDLE NORMAL or DODGE
		if (myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != movementHash && myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != idleNormalHash && myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != dodgeHash) {
			weightTarget = 0f;
		} else weightTarget = 1f;

		//Smoothly move and set the weight and the IK target
		currentLookAtPosition = Vector3.MoveTowards(currentLookAtPosition, lookAtPosition, Time.deltaTime * LOOKAT_SPEED);
	
		// Exponential ease, not linear: at 60 fps each frame closes about 13% of the gap, so the
		// weight never exactly reaches 0 or 1.
		currentWeight = Mathf.Lerp(currentWeight, weightTarget, Time.deltaTime * 8f);

		// Below 0.01 no look-at weight or position is set this frame.
		if (currentWeight >= .01f) //Ignore the fringes of the blend
		{
			// Unnormalized, so the dot grows with distance: a point 3 units ahead gives 3, one 2
			// units behind gives -2.
			float dot = Vector3.Dot(transform.forward, currentLookAtPosition - transform.position);	//We figure out the angle to look at with this dot
			// Maps -1.5..0.1 to 0..1, clamped; anything at least 0.1 ahead gets full weight,
			// anything 1.5 or more behind gets none.
			float dotWeight = Mathf.InverseLerp(-1.5f, .1f, dot);	//Interpolate that angle to match up on a curve according to certain 'weights' (not related to body zones)
			// Same as squaring the value, e.g. 0.5 becomes 0.25, softening the weight for points
			// near the side.
			dotWeight *= Mathf.Lerp(0,1,dotWeight);					//We add a little extra dramatization to the rotating motion lerping over the previous interpolation

			//Decide a new lookAtPosition height to take into account if there is a selected target
			if (selectedTarget != null)
			{
				//Target of the IK is aimed at the selected target
				lookAtPosition = selectedTarget.position;
			}
			else
			{
				// Same default as OnEnable, so without a target the head settles straight ahead.
				lookAtPosition = transform.position + transform.forward * 5f;
			}

			//Multiply the currentWeight with the calculated dotWeight and inject the weight values to the IK setter
			myAnimator.SetLookAtWeight (currentWeight * dotWeight, weights.x, weights.y, weights.z, weights.w);

			//Setting the height of the look at position
			float heightVector = (currentLookAtPosition - transform.position).sqrMagnitude; 	//Adjust this using the square magnitude of the vector
			// The curve is sampled at squared distance over 180; a point 6 units away samples at
			// 0.2, and the result is scaled by 10 units.
			float lookAtHeight = ikVerticalOffset.Evaluate(heightVector / 180) * 10;	//Modify the height using the animationCurve
			myAnimator.SetLookAtPosition(currentLookAtPosition + new Vector3(0, lookAtHeight, 0));
		}
	}

	/// <summary>
	/// This function is to quickly enable or disable the inverse kinematics of the character through a script.
	/// </summary>
	public void ToggleIK (bool _option) {
		if (_option) {
			weightTarget = 1f;
		} else {
			weightTarget = 0f;
		}
	}

	public void SetTarget (Transform _target, bool _overrideCurrentLookAtPosition = false) {
		this.enabled = true;

		// Tests the previous target, before the assignment below replaces it.
		if (selectedTarget == null) {
			ToggleIK(false);
		} else {
			currentLookAtPosition = selectedTarget.gameObject.transform.position;
			ToggleIK(true);
		}
		selectedTarget = _target;
	}
}
