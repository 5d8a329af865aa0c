// Stand-in for DOTween's TweenSettingsExtensions (DG.Tweening): the chained settings, callbacks and sequence building.
// Like the real library, each call on a null or killed tween does nothing and hands the tween back.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active)
			{
				t.easeType = ease;
			}
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && t.active && t.sequenceParent == null)
			{
				t.delay = delay;
				t.delayComplete = delay <= 0f;
			}
			return t;
		}

		/// <summary>Loops the tween; -1 loops forever.</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (t != null && t.active && t.sequenceParent == null)
			{
				t.loops = loops == 0 ? 1 : loops;
			}
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t != null && t.active && t.sequenceParent == null)
			{
				t.loops = loops == 0 ? 1 : loops;
				t.loopType = loopType;
			}
			return t;
		}

		/// <summary>true: the tween runs on unscaled time, so it moves while Time.timeScale is 0.</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t != null && t.active)
			{
				t.isIndependentUpdate = isIndependentUpdate;
			}
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			if (t != null && t.active)
			{
				t.id = id;
			}
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
		{
			if (t != null && t.active)
			{
				t.autoKill = autoKillOnCompletion;
			}
			return t;
		}

		/// <summary>The end value (or a FROM tween's start value) is taken as an offset from the value at the start.</summary>
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			if (t != null && t.active && !t.playedOnce)
			{
				t.isRelative = isRelative;
				Tweener tweener = t as Tweener;
				if (tweener != null)
				{
					tweener.RefreshFrom();
				}
			}
			return t;
		}

		/// <summary>Makes a FROM tween: the target jumps to the given value now and tweens back to its current value.</summary>
		public static T From<T>(this T t) where T : Tweener
		{
			if (t != null && t.active)
			{
				t.DoFrom();
			}
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onStart = action;
			}
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onUpdate = action;
			}
			return t;
		}

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onStepComplete = action;
			}
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onComplete = action;
			}
			return t;
		}

		/// <summary>Adds a tween at the end of the sequence.</summary>
		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s != null && s.active)
			{
				s.InsertTween(s.Length, t);
			}
			return s;
		}

		/// <summary>Adds a tween at the time the last added tween starts.</summary>
		public static Sequence Join(this Sequence s, Tween t)
		{
			if (s != null && s.active)
			{
				s.InsertTween(s.LastInsertTime, t);
			}
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			if (s != null && s.active)
			{
				s.InsertTween(atPosition, t);
			}
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			if (s != null && s.active)
			{
				s.AddInterval(interval);
			}
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null && s.active && callback != null)
			{
				s.InsertCallbackAt(s.Length, callback);
			}
			return s;
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			if (s != null && s.active && callback != null)
			{
				s.InsertCallbackAt(atPosition, callback);
			}
			return s;
		}
	}
}
