using System;
using UnityEngine;

/// <summary>
/// Relays animator state notifications: the animator's state behaviours report a state entered
/// and a state reaching its custom time (stand-up and cut-scene marks), with the state's name and
/// the animator.
/// </summary>
public static class BehaviourStateNotification
{
	public static event Action<string, Animator> onStateEnter;

	public static event Action<string, Animator> onCustomTime;

	public static void NotifyStateEnter(string _stateName, Animator _animator)
	{
		if (onStateEnter != null)
		{
			onStateEnter(_stateName, _animator);
		}
	}

	public static void NotifyCustomTime(string _stateName, Animator _animator)
	{
		if (onCustomTime != null)
		{
			onCustomTime(_stateName, _animator);
		}
	}
}
