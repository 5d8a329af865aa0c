using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finite state machine component. CreateFSM adds it to the owner's GameObject; AddFSMState
/// registers the owner's states (each gets the owner and this machine, then Init runs) and enters
/// the first one flagged initialState. Update and LateUpdate forward to the current state.
/// </summary>
public class FSM : MonoBehaviour
{
	public delegate void ChangeStateHandler(FSMState _oldState, FSMState _newState);

	/// <summary>
	/// Raised after the new state has entered.
	/// </summary>
	public event ChangeStateHandler OnStateChange;

	private MonoBehaviour owner;
	private List<FSMState> states = new List<FSMState>();
	private FSMState currentState;
	private FSMState previousState;
	private float timeEnteredCurrentState;
	private FSMState entering;

	/// <summary>
	/// Adds a new machine to the owner's GameObject.
	/// </summary>
	public static FSM CreateFSM(MonoBehaviour _owner)
	{
		FSM fsm = _owner.gameObject.AddComponent<FSM>();
		fsm.owner = _owner;
		return fsm;
	}

	/// <summary>
	/// Registers the states in the order given and runs their Init. If one is flagged
	/// initialState, the first flagged state is entered.
	/// </summary>
	public void AddFSMState(params FSMState[] _states)
	{
		foreach (FSMState state in _states)
		{
			state.owner = owner;
			state.fsm = this;
			states.Add(state);
			state.Init();
		}

		foreach (FSMState state in _states)
		{
			if (state.initialState)
			{
				ChangeState(state);
				break;
			}
		}
	}

	/// <summary>
	/// The current state exits (told which state comes next), the new state enters with the
	/// parameters, then OnStateChange is raised. A state asked to enter again while it is entering
	/// is not entered again; an Enter that fails ends its entering too.
	/// </summary>
	public void ChangeState(FSMState _newState, Hashtable _parameters = null)
	{
		FSMState oldState = currentState;

		if (_newState != null && _newState == oldState && _newState == entering)
		{
			return;
		}

		if (oldState != null)
		{
			oldState.Exit(_newState);
		}

		previousState = oldState;
		currentState = _newState;
		timeEnteredCurrentState = Time.time;

		if (_newState != null)
		{
			FSMState outerEntering = entering;
			entering = _newState;
			try
			{
				_newState.Enter(_parameters);
			}
			finally
			{
				entering = outerEntering;
			}
		}

		if (OnStateChange != null)
		{
			OnStateChange(oldState, _newState);
		}
	}

	public FSMState GetCurrentState()
	{
		return currentState;
	}

	public FSMState GetPreviousState()
	{
		return previousState;
	}

	/// <summary>
	/// Seconds of game time since the current state was entered.
	/// </summary>
	public float GetTimeInCurrentState()
	{
		return Time.time - timeEnteredCurrentState;
	}

	public List<FSMState> GetStates()
	{
		return states;
	}

	void Update()
	{
		if (currentState != null)
		{
			currentState.Update();
		}
	}

	void LateUpdate()
	{
		if (currentState != null)
		{
			currentState.LateUpdate();
		}
	}

	/// <summary>
	/// Base of every state. owner is the MonoBehaviour passed to CreateFSM.
	/// </summary>
	[System.Serializable]
	public class FSMState
	{
		/// <summary>
		/// Entered by AddFSMState (and by owners that restart their machine).
		/// </summary>
		public bool initialState;

		[System.NonSerialized]
		public MonoBehaviour owner;

		[System.NonSerialized]
		public FSM fsm;

		public virtual void Init()
		{
		}

		public virtual void Enter(Hashtable _parameters)
		{
		}

		public virtual void Update()
		{
		}

		public virtual void LateUpdate()
		{
		}

		public virtual void Exit(FSMState _nextState)
		{
		}

		public void ChangeState(FSMState _newState, Hashtable _parameters = null)
		{
			fsm.ChangeState(_newState, _parameters);
		}
	}
}
