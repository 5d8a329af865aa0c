// Stand-in for the Unity engine's AsyncOperation and ResourceRequest (UnityEngine): work the frame loop finishes later
// (a scene load, a resource load, a web request). A coroutine can yield it; completed fires when it is done, or at
// once for a handler added afterwards.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> m_Completed;

		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (isDone)
					value(this);
				else
					m_Completed += value;
			}
			remove { m_Completed -= value; }
		}

		/// <summary>Called by the frame loop at the start of each frame until it returns true (finished).</summary>
		internal virtual bool Poll()
		{
			Finish();
			return true;
		}

		internal void Finish()
		{
			progress = 1f;
			isDone = true;
			Action<AsyncOperation> c = m_Completed;
			m_Completed = null;
			if (c != null)
			{
				try { c(this); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset { get { return m_Asset; } }
	}
}
