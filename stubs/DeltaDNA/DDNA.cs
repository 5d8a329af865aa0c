// Stand-in for the DeltaDNA analytics SDK (DeltaDNA): the SDK object lives on its own GameObject kept across scene loads.
// No analytics server is reached: recorded events are dropped, and an engagement request answers on the next frame
// with the campaign an operator set up for its decision point (SetCampaign: its "parameters" and "eventParams"), or, as
// with none, an empty response (no "parameters"), so the game falls back to its defaults. Campaigns are kept for the
// process, as the analytics platform keeps them across the game's sessions; nothing sets one but an operator's (a
// test's) own call.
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
		readonly List<KeyValuePair<string, Action<Dictionary<string, object>>>> pending = new List<KeyValuePair<string, Action<Dictionary<string, object>>>>();

		/// <summary>Stand-in only: an operator's campaign on a decision point, answered to every engagement asking it
		/// (null parameters end it).</summary>
		public static void SetCampaign(string decisionPoint, Dictionary<string, object> parameters, Dictionary<string, object> eventParams)
		{
			if (parameters == null)
			{
				campaigns.Remove(decisionPoint);
				return;
			}
			Dictionary<string, object> response = new Dictionary<string, object> { { "parameters", parameters } };
			if (eventParams != null)
			{
				response["eventParams"] = eventParams;
			}
			campaigns[decisionPoint] = response;
		}

		/// <summary>Accepted and dropped: no analytics server is reached.</summary>
		public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
		{
		}

		/// <summary>Answers on the next frame with the decision point's campaign, or an empty response.</summary>
		public void RequestEngagement(Engagement engagement, Action<Dictionary<string, object>> callback)
		{
			if (callback != null)
			{
				pending.Add(new KeyValuePair<string, Action<Dictionary<string, object>>>(engagement.DecisionPoint, callback));
			}
		}

		void Update()
		{
			if (pending.Count == 0)
			{
				return;
			}
			List<KeyValuePair<string, Action<Dictionary<string, object>>>> due = new List<KeyValuePair<string, Action<Dictionary<string, object>>>>(pending);
			pending.Clear();
			foreach (KeyValuePair<string, Action<Dictionary<string, object>>> request in due)
			{
				Dictionary<string, object> campaign;
				request.Value(campaigns.TryGetValue(request.Key ?? string.Empty, out campaign) ? new Dictionary<string, object>(campaign) : new Dictionary<string, object>());
			}
		}
	}
}
