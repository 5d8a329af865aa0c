// Stand-in for DOTween's static entry point (DG.Tweening.DOTween): creates generic tweens and sequences and controls
// the playing tweens by target or id.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		internal static TweenerCore<T1, T2, TOptions> Create<T1, T2, TOptions>(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenPlugin<T1, T2> plugin, object target)
			where TOptions : struct
		{
			TweenerCore<T1, T2, TOptions> t = new TweenerCore<T1, T2, TOptions>(getter, setter, endValue, duration, plugin);
			t.target = target;
			TweenManager.Add(t);
			return t;
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Create<float, float, FloatOptions>(getter, setter, endValue, duration, new FloatPlugin(false), null);
		}

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Create<int, int, NoOptions>(getter, setter, endValue, duration, new IntPlugin(), null);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Create<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, new Vector2Plugin(false), null);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Create<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, new Vector3Plugin(Vector3Plugin.AllAxes, false), null);
		}

		/// <summary>Tweens only the alpha of a colour.</summary>
		public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return Create<Color, Color, ColorOptions>(getter, setter, new Color(0f, 0f, 0f, endValue), duration, new ColorPlugin(true), null);
		}

		/// <summary>Shakes a Vector3 in x and y by up to strength, vibrato times a second, ending where it started.</summary>
		public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength, int vibrato, float randomness)
		{
			TweenerCore<Vector3, Vector3, VectorOptions> t = Create<Vector3, Vector3, VectorOptions>(getter, setter, new Vector3(strength, strength, 0f), duration, new ShakePlugin(duration, new Vector3(strength, strength, 0f), vibrato, randomness, false), null);
			t.easeType = Ease.Linear;
			return t;
		}

		public static Sequence Sequence()
		{
			Sequence s = new Sequence();
			s.easeType = Ease.Linear;
			TweenManager.Add(s);
			return s;
		}

		/// <summary>Kills the tweens with this id or target (completing them first when complete is true); returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in TweenManager.Matching(targetOrId))
			{
				if (complete)
				{
					t.DoComplete(false);
				}
				if (t.active)
				{
					t.Kill();
				}
				count++;
			}
			return count;
		}

		public static int KillAll(bool complete = false)
		{
			int count = 0;
			foreach (Tween t in TweenManager.Active())
			{
				if (complete)
				{
					t.DoComplete(false);
				}
				if (t.active)
				{
					t.Kill();
				}
				count++;
			}
			return count;
		}

		/// <summary>Drops every tween without callbacks.</summary>
		public static void Clear(bool destroy = false)
		{
			TweenManager.Clear();
		}

		/// <summary>True when a tween with this id or target is playing.</summary>
		public static bool IsTweening(object targetOrId)
		{
			foreach (Tween t in TweenManager.Matching(targetOrId))
			{
				if (t.isPlaying && !t.isComplete)
				{
					return true;
				}
			}
			return false;
		}

		public static int Pause(object targetOrId)
		{
			int count = 0;
			foreach (Tween t in TweenManager.Matching(targetOrId))
			{
				if (t.isPlaying)
				{
					t.isPlaying = false;
					count++;
				}
			}
			return count;
		}

		public static int Play(object targetOrId)
		{
			int count = 0;
			foreach (Tween t in TweenManager.Matching(targetOrId))
			{
				if (!t.isPlaying && !t.isComplete)
				{
					t.isPlaying = true;
					count++;
				}
			}
			return count;
		}
	}
}
