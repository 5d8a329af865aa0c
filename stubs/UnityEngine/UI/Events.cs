// Stand-in for the Unity engine's UnityEngine.Events (UnityAction, UnityEvent and their one-argument forms):
// events keep a real list of listeners added from code and call them in order on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Listener list shared by every UnityEvent form.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> m_Listeners = new List<Delegate>();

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
			foreach (Delegate d in Listeners())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
