/*
 * Raises one static event with the animator's GameObject whenever an Animator enters a state
 * machine carrying this behaviour, so a listener can tell which object entered.
 */
using UnityEngine;

public class MovementNotifierBehaviour : StateMachineBehaviour
{
    public delegate void OnStateMachineEnterHandler(GameObject _who);

    public static event OnStateMachineEnterHandler  OnStateMachineEnterEvent;

    override public void OnStateMachineEnter( Animator animator, int stateMachinePathHash )
    {
        if ( MovementNotifierBehaviour.OnStateMachineEnterEvent != null )
        {
            MovementNotifierBehaviour.OnStateMachineEnterEvent.Invoke( animator.gameObject );
        }
    }
}
