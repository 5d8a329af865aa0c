using System;
using UnityEngine;

/// <summary>
/// Animator state notifications: a state behaviour that reports, with its state's name and the
/// animator, each entry into its state and, once per entry, the state reaching its custom time
/// (normalized, 0..1) (stand-up and cut-scene marks).
/// </summary>
public class BehaviourStateNotification : StateMachineBehaviour
{
	public static event Action<string, Animator> onStateEnter;

	public static event Action<string, Animator> onCustomTime;

	public string stateName;

	public float customTime;

	private bool customTimeReported;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		customTimeReported = false;
		if (onStateEnter != null)
		{
			onStateEnter(stateName, animator);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (customTimeReported || stateInfo.normalizedTime < customTime)
		{
			return;
		}
		customTimeReported = true;
		if (onCustomTime != null)
		{
			onCustomTime(stateName, animator);
		}
	}
}
