// Stand-in for the Unity engine's coroutine types (UnityEngine): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction, WaitWhile and WaitForSecondsRealtime. A coroutine runs to
// its first yield when started, then the frame loop resumes it: yield null next frame, WaitForSeconds after that much
// scaled time, WaitForEndOfFrame at the end of the frame, a nested IEnumerator (a CustomYieldInstruction is one) runs
// in place, a Coroutine or AsyncOperation when it is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	/// <summary>Waits that much unscaled time, so it ends while the game is paused too.</summary>
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_WaitUntilTime;
		public WaitForSecondsRealtime(float time) { m_WaitUntilTime = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntilTime; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		object m_Wait;
		int m_WaitFrame;
		float m_WaitUntilTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			m_Owner = owner;
			m_Root = root;
			m_MethodName = methodName;
			m_Stack.Push(root);
		}

		internal bool WaitsForEndOfFrame { get { return !m_Done && m_Wait is WaitForEndOfFrame; } }

		internal void Stop()
		{
			m_Done = true;
			m_Stack.Clear();
		}

		/// <summary>Whether the main coroutine pass of this frame may resume it.</summary>
		internal bool Ready()
		{
			if (m_Done || m_Wait is WaitForEndOfFrame || Time.frameCount <= m_WaitFrame)
				return false;
			if (m_Wait is WaitForSeconds)
				return Time.time >= m_WaitUntilTime;
			Coroutine c = m_Wait as Coroutine;
			if (c != null)
				return c.m_Done;
			AsyncOperation op = m_Wait as AsyncOperation;
			if (op != null)
				return op.isDone;
			return true;
		}

		/// <summary>Runs the coroutine to its next yield (through nested enumerators) and records what it waits for.</summary>
		internal void Resume()
		{
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_Done)
					return;
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0)
						m_Done = true;
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null && !(top is CustomYieldInstruction))
				{
					m_Stack.Push(nested);
					continue;
				}
				m_Wait = y;
				m_WaitFrame = Time.frameCount;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null)
					m_WaitUntilTime = Time.time + w.m_Seconds;
				return;
			}
		}
	}
}
