/*
 * Each frame, x comes from the main camera and y stays this object's own height. Z is computed
 * from the main camera's pitch and z plus an offset fixed at Start.
 */
using UnityEngine;

/// <summary>
/// Follows Camera.main, moving along with it while keeping its own height.
/// </summary>
public class IsometricCamera : MonoBehaviour
{	
	private Transform targetTransform;

	private Transform myTransform;

	private float originalZ3DCameraValue;

	#region MB LifeCycle

	private void Start ()
	{
		targetTransform = Camera.main.transform;
		myTransform = transform;
		// The offset is half the main camera's starting z with the sign flipped: a start z of -40
		// gives 20, and at a pitch of 30° that start z then yields sin 30° × (-40) + 20 = 0.
		originalZ3DCameraValue = -1 * targetTransform.position.z * 0.5f;
	}
	
	private void Update ()
	{
		Vector3 newPosition = targetTransform.position;
		Vector3 targetEulars = targetTransform.eulerAngles;
		newPosition.z = Mathf.Sin(targetEulars.x * Mathf.Deg2Rad) * targetTransform.position.z + originalZ3DCameraValue;
		newPosition.y = myTransform.position.y;
		myTransform.position = newPosition;
	}

	#endregion

}
