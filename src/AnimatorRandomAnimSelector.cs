/*
 * StateMachineBehaviour that exposes an inspector count of animations for an Animator state
 * machine.
 */
using UnityEngine;

public class AnimatorRandomAnimSelector : StateMachineBehaviour {
    public int numberOfAnimations;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
    }
}
