// Stand-in for the DeltaDNA analytics SDK (DeltaDNA): the SDK object lives on its own GameObject kept across scene loads.
// No analytics server is reached: recorded events are dropped, and an engagement request answers on the next frame
// with an empty response (no "parameters"), so the game falls back to its defaults.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
	/// <summary>One component of type T, found in the scene or created on a new GameObject kept across scene loads.</summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						instance = go.AddComponent<T>();
					}
				}
				return instance;
			}
		}
	}

	/// <summary>A request for a decision point's parameters.</summary>
	public class Engagement
	{
		public string DecisionPoint { get; private set; }

		public Engagement(string decisionPoint)
		{
			DecisionPoint = decisionPoint;
		}
	}

	public class DDNA : Singleton<DDNA>
	{
		readonly List<Action<Dictionary<string, object>>> pending = new List<Action<Dictionary<string, object>>>();

		/// <summary>Accepted and dropped: no analytics server is reached.</summary>
		public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
		{
		}

		/// <summary>Answers on the next frame with an empty response.</summary>
		public void RequestEngagement(Engagement engagement, Action<Dictionary<string, object>> callback)
		{
			if (callback != null)
			{
				pending.Add(callback);
			}
		}

		void Update()
		{
			if (pending.Count == 0)
			{
				return;
			}
			List<Action<Dictionary<string, object>>> due = new List<Action<Dictionary<string, object>>>(pending);
			pending.Clear();
			foreach (Action<Dictionary<string, object>> callback in due)
			{
				callback(new Dictionary<string, object>());
			}
		}
	}
}
