using System;
using UnityEngine;

/// <summary>
/// Animator state notifications: a state entered and a state reaching its custom time (stand-up
/// and cut-scene marks), with the state's name and the animator. Nothing in this code raises
/// them (the animator's state behaviours that would report them are not here).
/// </summary>
public static class BehaviourStateNotification
{
	public static event Action<string, Animator> onStateEnter;

	public static event Action<string, Animator> onCustomTime;
}
