using System;
using UnityEngine;

/// <summary>
/// Receives a fighter's animation events; the death animation's "OnDie" event raises OnDieEvent.
/// </summary>
public class AnimationFXListener : MonoBehaviour
{
	public event Action OnDieEvent;

	public void OnDie()
	{
		if (OnDieEvent != null)
		{
			OnDieEvent();
		}
	}
}
