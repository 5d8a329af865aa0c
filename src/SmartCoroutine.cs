using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A coroutine that can be killed and that tells when it has ended. It runs on the
/// CoroutineManager, so it does not depend on the object that started it. Sub-coroutines added
/// to it run alongside it, one after another in the order they were added (a fighter's model is
/// loaded before the prefabs merged into it); it ends once its own routine and every
/// sub-coroutine have ended.
/// onEnded is raised once, with true when the coroutine was killed. Killing it kills its
/// sub-coroutines.
/// </summary>
public class SmartCoroutine
{
	public event Action<bool> onEnded;

	private IEnumerator m_routine;
	private List<SmartCoroutine> m_subCoroutines = new List<SmartCoroutine>();
	private UnityEngine.Coroutine m_running;
	private bool m_started;
	private bool m_routineDone;
	private bool m_ended;

	public SmartCoroutine(IEnumerator _routine, bool _start = false)
	{
		m_routine = _routine;
		if (_start)
		{
			Start();
		}
	}

	/// <summary>A routine that does nothing, for a request with nothing to do.</summary>
	public static IEnumerator GetDefaultCoroutine()
	{
		yield break;
	}

	/// <summary>Starts the coroutine; starting one already started, or ended, does nothing.</summary>
	public void Start()
	{
		if (m_started || m_ended)
		{
			return;
		}
		m_started = true;
		m_running = CoroutineManager.Instance.StartCoroutine(Run());
	}

	/// <summary>Stops the coroutine and its sub-coroutines and raises onEnded(true), unless it has already ended.</summary>
	public virtual void Kill()
	{
		if (m_ended)
		{
			return;
		}
		m_ended = true;
		if (m_running != null)
		{
			CoroutineManager.Instance.StopCoroutine(m_running);
			m_running = null;
		}
		foreach (SmartCoroutine sub in m_subCoroutines.ToArray())
		{
			sub.Kill();
		}
		if (onEnded != null)
		{
			onEnded(true);
		}
	}

	/// <summary>Makes _sub part of this coroutine; it starts once the sub-coroutines added before it have ended.</summary>
	public void AddSubCoroutine(SmartCoroutine _sub)
	{
		m_subCoroutines.Add(_sub);
		_sub.onEnded += delegate (bool _killed)
		{
			StartNextSubCoroutine();
			CheckEnded();
		};
		StartNextSubCoroutine();
		CheckEnded();
	}

	/// <summary>Starts the first sub-coroutine that has not ended (starting a running one does nothing).</summary>
	private void StartNextSubCoroutine()
	{
		foreach (SmartCoroutine sub in m_subCoroutines)
		{
			if (!sub.m_ended)
			{
				sub.Start();
				return;
			}
		}
	}

	/// <summary>Runs _routine as a new sub-coroutine of this one and returns it.</summary>
	public SmartCoroutine CreateAndAddSubCoroutine(IEnumerator _routine)
	{
		SmartCoroutine sub = new SmartCoroutine(_routine);
		AddSubCoroutine(sub);
		return sub;
	}

	private IEnumerator Run()
	{
		yield return m_routine;
		m_routineDone = true;
		m_running = null;
		CheckEnded();
	}

	private void CheckEnded()
	{
		if (m_ended || !m_routineDone)
		{
			return;
		}
		foreach (SmartCoroutine sub in m_subCoroutines)
		{
			if (!sub.m_ended)
			{
				return;
			}
		}
		m_ended = true;
		if (onEnded != null)
		{
			onEnded(false);
		}
	}
}
