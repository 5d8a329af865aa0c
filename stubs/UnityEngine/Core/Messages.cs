// Stand-in for the Unity engine's message dispatch (UnityEngine): finds the lifecycle methods (Awake, Start, Update...)
// on a script's class by name, private ones and ones declared in base classes included, and calls them, logging an
// exception the way the engine does instead of letting it stop the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal sealed class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Messages> s_Tables = new Dictionary<Type, Messages>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Found = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;

		internal static Messages Of(Type t)
		{
			Messages m;
			if (!s_Tables.TryGetValue(t, out m))
			{
				m = new Messages
				{
					Awake = Find(t, "Awake", 0),
					OnEnable = Find(t, "OnEnable", 0),
					Start = Find(t, "Start", 0),
					Update = Find(t, "Update", 0),
					LateUpdate = Find(t, "LateUpdate", 0),
					FixedUpdate = Find(t, "FixedUpdate", 0),
					OnGUI = Find(t, "OnGUI", 0),
					OnDisable = Find(t, "OnDisable", 0),
					OnDestroy = Find(t, "OnDestroy", 0),
					OnApplicationQuit = Find(t, "OnApplicationQuit", 0),
				};
				s_Tables[t] = m;
			}
			return m;
		}

		/// <summary>The most derived instance method with that name taking no argument, or one if maxArgs allows (a lifecycle message takes none).</summary>
		internal static MethodInfo Find(Type t, string name, int maxArgs = 1)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(t, name + maxArgs);
			MethodInfo found;
			if (s_Found.TryGetValue(key, out found))
				return found;
			for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(ScriptableObject) && found == null; k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length <= maxArgs && !m.IsGenericMethodDefinition)
					{
						found = m;
						if (m.GetParameters().Length == 0)
							break;
					}
			s_Found[key] = found;
			return found;
		}

		/// <summary>Calls the message if the class has it; an IEnumerator result (Start as a coroutine) is started.</summary>
		internal static void Send(Object target, MethodInfo m)
		{
			if (m != null)
				Call(target, m, null);
		}

		internal static void Call(Object target, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(target, args);
				IEnumerator routine = r as IEnumerator;
				MonoBehaviour mb = target as MonoBehaviour;
				if (routine != null && mb != null)
					mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
		}
	}
}
