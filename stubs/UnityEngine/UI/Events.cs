// Stand-in for the Unity engine's UnityEngine.Events (UnityAction, UnityEvent and their one-argument forms):
// events keep the persistent calls a prefab's data wires (as the editor does) and a real list of listeners added from
// code; Invoke calls the persistent ones first, then the listeners, in order. A persistent call, in a prefab's
// fields: "onClick": { "m_PersistentCalls": [ { "target": { "$ref": "Path/To/Object" }, "method": "OnClickX" } ] }.
// The target is a component, or a GameObject whose first component (or itself) with a public method of that name is
// called. The method takes no argument, the event's own argument (a dynamic call), or the call's static argument:
// "objectArgument" (an engine object, as any other reference) or "argument" (an int, float, bool or string).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A call the editor wires: a method of a target object, by name, with its argument.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string method;
		public Object objectArgument;
		public string argument;

		/// <summary>Calls the method on the target (or on the first of its GameObject's components that has it).</summary>
		internal void Invoke(object[] _eventArguments)
		{
			if (target == null || string.IsNullOrEmpty(method))
				return;
			GameObject go = target as GameObject;
			IEnumerable<object> candidates = go != null ? new object[] { go }.Concat(go.GetComponents<Component>()) : new object[] { target };
			foreach (object candidate in candidates)
			{
				foreach (MethodInfo m in candidate.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(x => x.Name == method))
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 0)
					{
						m.Invoke(candidate, null);
						return;
					}
					if (p.Length != 1)
						continue;
					Type type = p[0].ParameterType;
					if (objectArgument != null && type.IsInstanceOfType(objectArgument))
					{
						m.Invoke(candidate, new object[] { objectArgument });
						return;
					}
					if (argument != null && (type.IsPrimitive || type == typeof(string) || type.IsEnum))
					{
						m.Invoke(candidate, new[] { type.IsEnum ? Enum.Parse(type, argument) : Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture) });
						return;
					}
					if (argument == null && objectArgument == null && _eventArguments.Length == 1 && (_eventArguments[0] == null ? !type.IsValueType : type.IsInstanceOfType(_eventArguments[0])))
					{
						m.Invoke(candidate, _eventArguments);
						return;
					}
				}
			}
			Debug.LogError("UnityEvent: no method " + method + " to call on " + target.name);
		}
	}

	/// <summary>Persistent calls and listener list shared by every UnityEvent form.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		private readonly List<Delegate> m_Listeners = new List<Delegate>();

		/// <summary>Calls the persistent calls, as the engine does before the listeners added from code.</summary>
		protected void InvokePersistent(params object[] _arguments)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
				call.Invoke(_arguments);
		}

		protected void AddDelegate(Delegate d)
		{
			if (d != null)
				m_Listeners.Add(d);
		}

		/// <summary>Removes every registration of that method on that target.</summary>
		protected void RemoveDelegate(Delegate d)
		{
			m_Listeners.RemoveAll(l => l.Equals(d));
		}

		/// <summary>Snapshot so listeners may add or remove listeners while being called.</summary>
		protected Delegate[] Listeners()
		{
			return m_Listeners.ToArray();
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
		public void Invoke()
		{
			InvokePersistent();
			foreach (Delegate d in Listeners())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0);
			foreach (Delegate d in Listeners())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
