// Stand-in for the DeltaDNA analytics SDK (DeltaDNA): the SDK object lives on its own GameObject kept across scene loads.
// No analytics server is reached: recorded events are dropped, and an engagement request answers on the next frame
// with an empty response (no "parameters"), so the game falls back to its defaults; only a test's own call
// (DDNA.TestAnswerNextEngagement, a campaign the operators would set up) makes the next request for a decision point
// answer something else.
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
		static readonly Dictionary<string, Dictionary<string, object>> campaigns = new Dictionary<string, Dictionary<string, object>>();
		readonly List<KeyValuePair<Action<Dictionary<string, object>>, Dictionary<string, object>>> pending = new List<KeyValuePair<Action<Dictionary<string, object>>, Dictionary<string, object>>>();

		/// <summary>
		/// For tests only (the game never calls it): the next engagement request for the decision point answers this
		/// response ("parameters", "eventParams"...) instead of an empty one.
		/// </summary>
		public static void TestAnswerNextEngagement(string decisionPoint, Dictionary<string, object> response)
		{
			campaigns[decisionPoint] = response;
		}

		/// <summary>Accepted and dropped: no analytics server is reached.</summary>
		public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
		{
		}

		/// <summary>Answers on the next frame with an empty response (or the one a test set for the decision point).</summary>
		public void RequestEngagement(Engagement engagement, Action<Dictionary<string, object>> callback)
		{
			Dictionary<string, object> response;
			if (campaigns.TryGetValue(engagement.DecisionPoint, out response))
			{
				campaigns.Remove(engagement.DecisionPoint);
			}
			else
			{
				response = new Dictionary<string, object>();
			}
			if (callback != null)
			{
				pending.Add(new KeyValuePair<Action<Dictionary<string, object>>, Dictionary<string, object>>(callback, response));
			}
		}

		void Update()
		{
			if (pending.Count == 0)
			{
				return;
			}
			List<KeyValuePair<Action<Dictionary<string, object>>, Dictionary<string, object>>> due = new List<KeyValuePair<Action<Dictionary<string, object>>, Dictionary<string, object>>>(pending);
			pending.Clear();
			foreach (KeyValuePair<Action<Dictionary<string, object>>, Dictionary<string, object>> answer in due)
			{
				answer.Key(answer.Value);
			}
		}
	}
}
