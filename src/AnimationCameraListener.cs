using System;
using UnityEngine;

/// <summary>
/// Receives a camera animation's events; the "ChangeFov" event raises OnChangeFovEvent with the
/// new field of view.
/// </summary>
public class AnimationCameraListener : MonoBehaviour
{
	public event Action<float> OnChangeFovEvent;

	public void ChangeFov(float _newFov)
	{
		if (OnChangeFovEvent != null)
		{
			OnChangeFovEvent(_newFov);
		}
	}
}
