// Stand-in for the Unity engine's ScriptableObject and StateMachineBehaviour (UnityEngine): data objects that live
// outside any GameObject. CreateInstance runs Awake and OnEnable as the engine does; FindObjectsOfType finds live ones.
// An Animator calls its state behaviours' callbacks (Animator.cs says when).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Cloner.New(type);
			so.m_Name = "";
			if (type.Assembly != typeof(Object).Assembly)
				Cloner.InitSerializedFields(so);
			EngineLoop.s_Assets.Add(so);
			Messages.Send(so, Messages.Of(type).Awake);
			Messages.Send(so, Messages.Of(type).OnEnable);
			return so;
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
