/*
 * Drives a four-part eyelid blink on a repeating random timer. Initialize stores each eyelid's
 * starting local rotation and puts all four in the open pose. A chain of coroutines then runs:
 * WaitForClose waits a random time and sets closed target angles, Blink steps the angles once per
 * frame until the upper lid arrives, and WaitForOpen holds the eyes shut before reopening. Blink
 * only writes target rotations, and LateUpdate copies them onto the transforms. Initialize must
 * run before StartBlinking, because Blink builds every rotation from the stored originals.
 */
using UnityEngine;
using System.Collections;

public class BlinkController : MonoBehaviour {
	public Transform upEyelidLeft;
	public Transform upEyelidRight;
	public Transform downEyelidLeft;
	public Transform downEyelidRight;
	public float closedAngleUp = 45f;
	public float closedAngleDown = 8f;
	public float openAngleUp = 10f;
	public float openAngleDown = 2f;
	/// <summary>
	/// Seconds the eyes stay shut before WaitForOpen sets the open targets again.
	/// </summary>
	public float timeEyesClosed;
	/// <summary>
	/// Degrees per second passed to Mathf.MoveTowards for both lids.
	/// </summary>
	public float eyelidSpeed = 40f;
	public bool setStartPositionInThumbnails;
	public bool testBlink;

	/// <summary>
	/// WaitForClose draws a fresh pause from this range through SetWithRandomValue before each
	/// blink.
	/// </summary>
	[Tooltip("Reference Values: MIN 0.5 MAX 3")]
	public MinMax timeWithoutBlink;

	/// <summary>
	/// Each angle is applied as a turn about local up on top of these stored poses.
	/// </summary>
	private Quaternion originalRotationUp_L;
	private Quaternion originalRotationUp_R;
	private Quaternion originalRotationDown_L;
	private Quaternion originalRotationDown_R;

	private Quaternion targetRotationUp_L;
	private Quaternion targetRotationUp_R;
	private Quaternion targetRotationDown_L;
	private Quaternion targetRotationDown_R;

	private float currentAngleUp;
	private float currentAngleDown;

	private float targetAngleUp;
	private float targetAngleDown;

	private bool isInitialized;
	private bool doBlink;

	void Awake()
	{
		// Only in the editor with testBlink set does the component initialize and start blinking
		// by itself.
		if (Application.isEditor && testBlink)
		{
			Initialize();
		}
	}

	public void Initialize()
	{
		// Store original Rotation.
		originalRotationUp_L = upEyelidLeft.localRotation;
		originalRotationUp_R = upEyelidRight.localRotation;
		originalRotationDown_L = downEyelidLeft.localRotation;
		originalRotationDown_R = downEyelidRight.localRotation;

		// Apply open position.
		upEyelidLeft.localRotation = originalRotationUp_L * Quaternion.AngleAxis(openAngleUp, Vector3.up);
		upEyelidRight.localRotation = originalRotationUp_R * Quaternion.AngleAxis(openAngleUp, Vector3.up);
		downEyelidLeft.localRotation = originalRotationDown_L * Quaternion.AngleAxis(openAngleDown, Vector3.up);
		downEyelidRight.localRotation = originalRotationDown_R * Quaternion.AngleAxis(openAngleDown, Vector3.up);

		// Set target rotation to be updated while blinking.
		targetRotationUp_L = upEyelidLeft.localRotation;
		targetRotationUp_R = upEyelidRight.localRotation;
		targetRotationDown_L = downEyelidLeft.localRotation;
		targetRotationDown_R = downEyelidRight.localRotation;

		currentAngleUp = openAngleUp;
		currentAngleDown = openAngleDown;

		isInitialized = true;
		
		if(Application.isEditor && testBlink)
		{
			StartBlinking();
		}
	}

	public void StartBlinking()
	{
		// Coroutines cannot start on an inactive object, but doBlink is still set so OnEnable
		// begins the cycle later.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(WaitForClose());
		}
		doBlink = true;
	}

	public void StopBlinking()
	{
		StopAllCoroutines();
		doBlink = false;
	}

	void LateUpdate()
	{
		// Not initialized early return.
		if ( isInitialized == false )
		{
			return;
		}

		// Apply the updated rotation angles.
		upEyelidLeft.localRotation = targetRotationUp_L;
		upEyelidRight.localRotation = targetRotationUp_R;
		downEyelidLeft.localRotation = targetRotationDown_L;
		downEyelidRight.localRotation = targetRotationDown_R;
	}

	IEnumerator Blink()
	{
		// Each Blink call advances one step and then starts a new Blink, rather than looping
		// inside one coroutine.
		yield return new WaitForEndOfFrame();

		// At eyelidSpeed 40 and 60 fps, each step is about 0.67 degrees, so the upper lid needs
		// about 53 frames to go from 10 to 45.
		currentAngleUp = Mathf.MoveTowards(currentAngleUp, targetAngleUp, Time.deltaTime * eyelidSpeed);
		currentAngleDown = Mathf.MoveTowards(currentAngleDown, targetAngleDown, Time.deltaTime * eyelidSpeed);

		targetRotationUp_L = originalRotationUp_L * Quaternion.AngleAxis(currentAngleUp, Vector3.up);
		targetRotationUp_R = originalRotationUp_R * Quaternion.AngleAxis(currentAngleUp, Vector3.up);
		targetRotationDown_L = originalRotationDown_L * Quaternion.AngleAxis(currentAngleDown, Vector3.up);
		targetRotationDown_R = originalRotationDown_R * Quaternion.AngleAxis(currentAngleDown, Vector3.up);

		// Only the upper angle decides the phase, and MoveTowards lands exactly on its target.
		if (Mathf.Approximately(currentAngleUp, closedAngleUp))
		{
			StartCoroutine(WaitForOpen());
		}
		else if (Mathf.Approximately(currentAngleUp, openAngleUp))
		{
			StartCoroutine(WaitForClose());
		}
		else
		{
			StartCoroutine(Blink());
		}
	}

	IEnumerator WaitForOpen()
	{
		yield return new WaitForSeconds(timeEyesClosed);
		targetAngleUp = openAngleUp;
		targetAngleDown = openAngleDown;
		StartCoroutine(Blink());
	}

	IEnumerator WaitForClose()
	{
		float randomTime = timeWithoutBlink.SetWithRandomValue();
		yield return new WaitForSeconds(randomTime);
		targetAngleUp = closedAngleUp;
		targetAngleDown = closedAngleDown;
		StartCoroutine(Blink());
	}

	void OnEnable()
	{
		if (doBlink)
		{
			// Unity stops coroutines on disable, so the cycle restarts with a fresh wait from the
			// current angles.
			StopAllCoroutines();
			StartCoroutine(WaitForClose());
		}
	}
}
