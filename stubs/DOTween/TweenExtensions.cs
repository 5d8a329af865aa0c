// Stand-in for DOTween's TweenExtensions (DG.Tweening): controlling and querying one tween. Calls on a null or killed
// tween do nothing, as in the real library.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenExtensions
	{
		/// <summary>Sends the tween to its end and fires OnComplete (not for infinite loops).</summary>
		public static void Complete(this Tween t)
		{
			Complete(t, false);
		}

		/// <summary>withCallbacks: for sequences, also fire the callbacks of the parts skipped over.</summary>
		public static void Complete(this Tween t, bool withCallbacks)
		{
			if (t != null)
			{
				t.DoComplete(withCallbacks);
			}
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active || t.sequenceParent != null)
			{
				return;
			}
			if (complete)
			{
				t.DoComplete(false);
			}
			t.Kill();
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active && t.sequenceParent == null)
			{
				t.isPlaying = false;
			}
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && t.sequenceParent == null && !t.isComplete)
			{
				t.isPlaying = true;
			}
			return t;
		}

		/// <summary>Back to the start (and the delay too when includeDelay) and playing.</summary>
		public static void Restart(this Tween t, bool includeDelay = true)
		{
			if (t != null)
			{
				t.DoRestart(includeDelay);
			}
		}

		public static bool IsActive(this Tween t)
		{
			return t != null && t.active;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active && t.isPlaying && !t.isComplete;
		}

		/// <summary>Length without the delay; with loops when includeLoops (infinite loops: infinity).</summary>
		public static float Duration(this Tween t, bool includeLoops = true)
		{
			if (t == null)
			{
				return 0f;
			}
			return includeLoops ? t.FullDuration : t.duration;
		}

		public static int CompletedLoops(this Tween t)
		{
			return t == null ? 0 : t.completedLoops;
		}

		/// <summary>For coroutines: waits until the tween is complete or killed.</summary>
		public static CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new TweenCompletionWait(t);
		}

		/// <summary>For coroutines: waits until the tween has started (after its delay) or is killed.</summary>
		public static CustomYieldInstruction WaitForStart(this Tween t)
		{
			return new TweenStartWait(t);
		}

		sealed class TweenStartWait : CustomYieldInstruction
		{
			readonly Tween tween;

			internal TweenStartWait(Tween tween)
			{
				this.tween = tween;
			}

			public override bool keepWaiting
			{
				get { return tween != null && tween.active && !tween.playedOnce; }
			}
		}

		sealed class TweenCompletionWait : CustomYieldInstruction
		{
			readonly Tween tween;

			internal TweenCompletionWait(Tween tween)
			{
				this.tween = tween;
			}

			public override bool keepWaiting
			{
				get { return tween != null && tween.active && !tween.isComplete; }
			}
		}
	}
}
