// Stand-in for the Unity engine's Behaviour and MonoBehaviour (UnityEngine): components that can be enabled and
// disabled. A MonoBehaviour gets its lifecycle messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy...) from the frame loop, found by name on the game's class as the engine does, and runs coroutines and
// delayed (Invoke) calls on the frame loop's time.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.m_Awoken && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy)
				{
					if (value)
						mb.CallOnEnable();
					else
						mb.CallOnDisable();
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_OnEnableCalled, m_Started, m_StartQueued;

		#region Lifecycle
		/// <summary>The object became active in the hierarchy (or the component was added to an active one).</summary>
		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				Messages.Send(this, Messages.Of(GetType()).Awake);
			}
			if (m_Enabled && !m_Destroyed && !m_OnEnableCalled && gameObject.activeInHierarchy)
				CallOnEnable();
		}

		internal void CallOnEnable()
		{
			m_OnEnableCalled = true;
			if (!m_Started && !m_StartQueued)
			{
				m_StartQueued = true;
				EngineLoop.s_StartQueue.Add(this);
			}
			Messages.Send(this, Messages.Of(GetType()).OnEnable);
		}

		internal void CallOnDisable()
		{
			if (!m_OnEnableCalled)
				return;
			m_OnEnableCalled = false;
			Messages.Send(this, Messages.Of(GetType()).OnDisable);
		}
		#endregion

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			EngineLoop.s_Coroutines.Add(c);
			c.Resume();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineLoop.s_Coroutines.Where(c => c.m_Owner == this && c.m_Root == routine).ToArray())
				c.Stop();
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_Owner == this)
				routine.Stop();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineLoop.s_Coroutines.Where(c => c.m_Owner == this && c.m_MethodName == methodName).ToArray())
				c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineLoop.s_Coroutines.Where(c => c.m_Owner == this).ToArray())
				c.Stop();
		}
		#endregion

		#region Invoke
		public void Invoke(string methodName, float time) { EngineLoop.s_Invokes.Add(new DelayedCall(this, methodName, time, -1f)); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.s_Invokes.Add(new DelayedCall(this, methodName, time, repeatRate)); }

		public void CancelInvoke(string methodName)
		{
			foreach (DelayedCall d in EngineLoop.s_Invokes.Where(d => d.m_Owner == this && d.m_Method == methodName))
				d.m_Cancelled = true;
		}
		#endregion
	}

	/// <summary>A pending Invoke / InvokeRepeating call.</summary>
	internal sealed class DelayedCall
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly string m_Method;
		internal readonly float m_Rate;
		internal float m_Due;
		internal bool m_Cancelled;

		internal DelayedCall(MonoBehaviour owner, string method, float delay, float rate)
		{
			m_Owner = owner;
			m_Method = method;
			m_Due = Time.time + delay;
			m_Rate = rate;
		}

		/// <summary>Calls the method if due; returns false once the call is finished with.</summary>
		internal bool Run()
		{
			if (m_Cancelled || m_Owner.m_Destroyed)
				return false;
			if (Time.time < m_Due)
				return true;
			MethodInfo m = Messages.Find(m_Owner.GetType(), m_Method);
			if (m == null)
				Debug.LogError("Trying to Invoke method: " + m_Owner.GetType().Name + "." + m_Method + " couldn't be called.");
			else
				Messages.Send(m_Owner, m);
			if (m_Rate <= 0f || m == null)
				return false;
			m_Due += m_Rate;
			return !m_Cancelled;
		}
	}
}
