// Stand-in for DOTween's Sequence (DG.Tweening): a timeline of tweens and callbacks. Its parts are placed at times
// (Append after the rest, Join beside the last one, Insert at a given time) and run in order as the sequence plays.
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		sealed class Part
		{
			internal float start;
			internal int order;
			internal Tween tween;
			internal TweenCallback callback;
			internal bool fired;
		}

		readonly List<Part> parts = new List<Part>();
		bool sorted = true;
		float lastInsertTime;
		float lastTimelinePosition;

		internal Sequence()
		{
		}

		internal void InsertTween(float atPosition, Tween t)
		{
			if (t == null || !t.active || t.sequenceParent != null)
			{
				return;
			}
			t.sequenceParent = this;
			t.autoKill = false;
			t.isPlaying = true;
			float start = atPosition + t.delay;
			t.delay = 0f;
			t.delayComplete = true;
			if (t.loops < 0)
			{
				t.loops = 1;
			}
			// DOTween adds the tween's delay to the insert position before recording it as the
			// last insert time, so a Join after a delayed tween starts where that tween really
			// starts; this stub records the time without the delay.
			lastInsertTime = atPosition;
			AddPart(new Part { start = start, tween = t });
			float end = start + t.duration * t.loops;
			if (end > duration)
			{
				duration = end;
			}
		}

		internal void InsertCallbackAt(float atPosition, TweenCallback callback)
		{
			AddPart(new Part { start = atPosition, callback = callback });
			if (atPosition > duration)
			{
				duration = atPosition;
			}
		}

		internal float Length
		{
			get { return duration; }
		}

		internal float LastInsertTime
		{
			get { return lastInsertTime; }
		}

		/// <summary>
		/// In DOTween a Join lines up with the last tween, callback or interval added, but here
		/// neither this method nor InsertCallbackAt moves LastInsertTime.
		/// </summary>
		internal void AddInterval(float interval)
		{
			duration += interval;
		}

		void AddPart(Part part)
		{
			part.order = parts.Count;
			parts.Add(part);
			sorted = false;
		}

		internal override void Startup()
		{
		}

		internal override void ApplyLoopPosition(float position, bool backwards, bool fireCallbacks)
		{
			if (!sorted)
			{
				parts.Sort((a, b) => a.start != b.start ? a.start.CompareTo(b.start) : a.order.CompareTo(b.order));
				sorted = true;
			}
			float timeline = backwards ? duration - position : position;
			if (duration > 0f && easeType != Ease.Unset && easeType != Ease.Linear)
			{
				timeline = duration * EaseCurve.Evaluate(easeType, timeline / duration);
			}

			if (timeline < lastTimelinePosition)
			{
				// Rewinding: parts go back in reverse order and their callbacks may fire again later.
				for (int i = parts.Count - 1; i >= 0; i--)
				{
					Part part = parts[i];
					if (part.callback != null)
					{
						if (part.start > timeline || timeline <= 0f)
						{
							part.fired = false;
						}
					}
					else if (part.tween.startupDone)
					{
						part.tween.GotoFull(Clamp(timeline - part.start, part.tween.FullDuration), false, false);
						if (part.tween.duration <= 0f && (part.start > timeline || timeline <= 0f))
						{
							// An instant part plays again when the sequence comes back over it.
							part.tween.isComplete = false;
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < parts.Count; i++)
				{
					if (!active)
					{
						return;
					}
					Part part = parts[i];
					if (timeline < part.start)
					{
						continue;
					}
					if (part.callback != null)
					{
						if (!part.fired)
						{
							part.fired = true;
							if (fireCallbacks)
							{
								Fire(part.callback);
							}
						}
					}
					else if (part.tween.active)
					{
						part.tween.EnsureStarted(fireCallbacks);
						part.tween.GotoFull(Clamp(timeline - part.start, part.tween.FullDuration), fireCallbacks, fireCallbacks);
					}
				}
			}
			lastTimelinePosition = timeline;
		}

		static float Clamp(float v, float max)
		{
			if (v < 0f)
			{
				return 0f;
			}
			return v > max ? max : v;
		}

		internal override void OnKilled()
		{
			for (int i = 0; i < parts.Count; i++)
			{
				if (parts[i].tween != null)
				{
					parts[i].tween.Kill();
				}
			}
		}
	}
}
