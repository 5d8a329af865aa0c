using UnityEngine;

/// <summary>
/// Keeps the object facing the same way as the camera, so a world-space button always reads
/// straight on.
/// </summary>
public class Billboard : MonoBehaviour
{
	public Transform cameraTransform;

	private void LateUpdate()
	{
		if (cameraTransform == null)
			return;

		transform.rotation = cameraTransform.rotation;
	}
}
