// Stand-in for DOTween's tween manager and its updater component (DG.Tweening.Core): keeps the playing tweens and moves them
// each frame. The frame loop drives them through a MonoBehaviour on a "[DOTween]" GameObject kept across scene loads (as
// the real library does): its Update advances every tween by Time.deltaTime (Time.unscaledDeltaTime for SetUpdate(true)).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	internal static class TweenManager
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent updater;

		internal static void Add(Tween t)
		{
			EnsureUpdater();
			tweens.Add(t);
		}

		static void EnsureUpdater()
		{
			if (updater != null)
			{
				return;
			}
			GameObject go = new GameObject("[DOTween]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			updater = go.AddComponent<DOTweenComponent>();
		}

		/// <summary>The tweens that are not inside a sequence and not killed.</summary>
		internal static List<Tween> Active()
		{
			List<Tween> result = new List<Tween>(tweens.Count);
			for (int i = 0; i < tweens.Count; i++)
			{
				Tween t = tweens[i];
				if (t.active && t.sequenceParent == null)
				{
					result.Add(t);
				}
			}
			return result;
		}

		internal static List<Tween> Matching(object targetOrId)
		{
			List<Tween> result = new List<Tween>();
			if (targetOrId == null)
			{
				return result;
			}
			foreach (Tween t in Active())
			{
				if ((t.id != null && t.id.Equals(targetOrId)) || (t.target != null && t.target.Equals(targetOrId)))
				{
					result.Add(t);
				}
			}
			return result;
		}

		internal static void Update(float deltaTime, float unscaledDeltaTime)
		{
			foreach (Tween t in Active())
			{
				if (!t.active || t.sequenceParent != null)
				{
					continue;
				}
				UnityEngine.Object targetObject = t.target as UnityEngine.Object;
				if (t.target != null && targetObject == null && t.target is UnityEngine.Object)
				{
					// The target was destroyed: the tween goes silently, as in the real library's safe mode.
					t.Kill();
					continue;
				}
				try
				{
					t.Advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
				}
				catch (Exception e)
				{
					Debug.LogWarning("DOTween: a tween stopped after an error in its target: " + e.Message);
					t.Kill();
				}
			}
			tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
		}

		internal static void Clear()
		{
			foreach (Tween t in tweens)
			{
				t.active = false;
				t.isPlaying = false;
			}
			tweens.Clear();
		}
	}

	/// <summary>The component whose Update runs the tweens each frame.</summary>
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
		}

		void OnDestroy()
		{
			// Destroyed only when everything is torn down (the updater is kept across scene loads): the tweens go with it.
			TweenManager.Clear();
		}
	}
}
