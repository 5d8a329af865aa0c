/*
 * Draws a coloured sprite mark that stretches from where a target stood when Initialize ran to
 * where it is now, growing each frame while the fighter is being pushed. Growth stops once the
 * fighter's state machine leaves its pushed or end-step state, and the mark keeps its last length.
 */
using UnityEngine;

public class PushMarks : MonoBehaviour
{
    private Transform       target;
    private AbstractFighter fighter;

    private bool            moving;

    private Vector3         originalPosition;

    void    Update()
    {
        if ( moving )
        {
            var dist    = ( target.position - originalPosition ).magnitude;

            // The x scale equals the straight-line distance moved, e.g. 2.5 units from the start
            // gives a scale of 2.5.
            transform.localScale = new Vector3( dist, transform.localScale.y, transform.localScale.z );
        }
    }

    public void     Initialize( Transform _target, AbstractFighter _fighter, Color _color )
    {
        target              = _target;

        fighter             = _fighter;

        moving              = true;

        transform.position  = _target.position + Vector3.up * 0.01f;
        transform.right     = -_target.forward;
        transform.rotation  *= Quaternion.AngleAxis( 90f, Vector3.right );

        transform.localScale  = new Vector3( 0f, transform.localScale.y, transform.localScale.z );

        originalPosition    = target.position;

        GetComponent<SpriteRenderer>().color = _color;

        fighter.Fsm.OnStateChange += HandleOnStateChange;
    }

    void    OnDisable()
    {
        if ( fighter != null)
        {
            fighter.Fsm.OnStateChange -= HandleOnStateChange;
        }
    }

    void HandleOnStateChange( FSM.FSMState _oldState, FSM.FSMState _newState )
    {
        if ( _oldState == fighter.pushedState || _oldState == fighter.endStepState )
        {
            moving  = false;
        }
    }
}
