// Stand-in for DOTween's TweenerCore<T1,T2,TPlugOptions> (DG.Tweening.Core): a tween that drives one value through a getter
// and a setter, from a start value (read when it starts, or given by From) to an end value.
using DG.Tweening.Plugins;

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		public T2 startValue;
		public T2 endValue;
		public DOGetter<T1> getter;
		public DOSetter<T1> setter;

		internal TweenPlugin<T1, T2> plugin;
		internal bool isFrom;
		/// <summary>The value a FROM tween was given (before any relative offset).</summary>
		internal T2 fromGiven;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenPlugin<T1, T2> plugin)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.plugin = plugin;
		}

		internal override void Startup()
		{
			if (isFrom)
			{
				return;
			}
			startValue = plugin.FromCurrent(getter());
			if (isRelative)
			{
				endValue = plugin.Add(startValue, endValue);
			}
			plugin.OnStartup(startValue, endValue);
		}

		internal override void ApplyLoopPosition(float position, bool backwards, bool fireCallbacks)
		{
			float progress = duration > 0f ? position / duration : 1f;
			if (backwards)
			{
				progress = 1f - progress;
			}
			setter(plugin.Evaluate(getter, startValue, endValue, EaseCurve.Evaluate(easeType, progress)));
		}

		internal override void DoFrom()
		{
			if (isFrom || startupDone)
			{
				return;
			}
			fromGiven = endValue;
			endValue = plugin.FromCurrent(getter());
			isFrom = true;
			startupDone = true;
			RefreshFrom();
		}

		internal override void RefreshFrom()
		{
			if (!isFrom || playedOnce)
			{
				return;
			}
			startValue = isRelative ? plugin.Add(endValue, fromGiven) : fromGiven;
			plugin.OnStartup(startValue, endValue);
			setter(plugin.Evaluate(getter, startValue, endValue, 0f));
		}
	}
}
