// Stand-in for DOTween's Tween (DG.Tweening): the base of tweens and sequences; holds the timing (delay, duration, loops),
// the callbacks and the play state, and moves its position forward on the frame loop's time, firing the callbacks as it goes.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object id;
		internal object target;
		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease easeType = Ease.Unset;
		internal bool autoKill = true;
		internal bool isIndependentUpdate;
		internal bool isRelative;

		internal TweenCallback onStart;
		internal TweenCallback onUpdate;
		internal TweenCallback onStepComplete;
		internal TweenCallback onComplete;

		/// <summary>False once killed.</summary>
		internal bool active = true;
		internal bool isPlaying = true;
		/// <summary>Start values captured (done lazily, when the tween first plays after its delay).</summary>
		internal bool startupDone;
		/// <summary>OnStart has fired.</summary>
		internal bool playedOnce;
		internal float elapsedDelay;
		internal bool delayComplete;
		/// <summary>Time played since the delay ended, 0..FullDuration.</summary>
		internal float fullPosition;
		internal int completedLoops;
		internal bool isComplete;
		internal Sequence sequenceParent;

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		/// <summary>Captures the start values.</summary>
		internal abstract void Startup();

		/// <summary>Sets the animated value for a position inside one loop (0..duration); backwards for the odd loops of a yoyo.</summary>
		internal abstract void ApplyLoopPosition(float position, bool backwards, bool fireCallbacks);

		internal bool IsBackwardLoop(int loopIndex)
		{
			return loopType == LoopType.Yoyo && loopIndex % 2 == 1;
		}

		/// <summary>One frame of a tween that is not inside a sequence.</summary>
		internal void Advance(float deltaTime)
		{
			if (!active || !isPlaying || isComplete)
			{
				return;
			}
			if (!delayComplete)
			{
				elapsedDelay += deltaTime;
				if (elapsedDelay < delay)
				{
					return;
				}
				deltaTime = elapsedDelay - delay;
				elapsedDelay = delay;
				delayComplete = true;
			}
			EnsureStarted(true);
			if (!active)
			{
				return;
			}
			GotoFull(fullPosition + deltaTime, true, true);
			if (active && isComplete && autoKill)
			{
				Kill();
			}
		}

		internal void EnsureStarted(bool fireCallbacks)
		{
			if (!startupDone)
			{
				startupDone = true;
				Startup();
			}
			if (!playedOnce)
			{
				playedOnce = true;
				if (fireCallbacks)
				{
					Fire(onStart);
				}
			}
		}

		/// <summary>Moves to a position in the whole tween (loops included), firing OnStepComplete/OnComplete/OnUpdate when fireOwn.</summary>
		internal void GotoFull(float target, bool fireOwn, bool fireInternal)
		{
			float full = FullDuration;
			if (target > full)
			{
				target = full;
			}
			if (target < 0f)
			{
				target = 0f;
			}

			if (duration <= 0f)
			{
				if (isComplete)
				{
					return;
				}
				int endLoops = loops < 0 ? 1 : loops;
				ApplyLoopPosition(0f, IsBackwardLoop(endLoops - 1), fireInternal);
				completedLoops = endLoops;
				fullPosition = 0f;
				isComplete = true;
				if (fireOwn)
				{
					Fire(onUpdate);
					Fire(onStepComplete);
					Fire(onComplete);
				}
				return;
			}

			if (target < fullPosition)
			{
				// Going back (a sequence rewinding or playing a yoyo backwards): no callbacks.
				int loop = (int)(target / duration);
				if (loops >= 0 && loop >= loops)
				{
					loop = loops - 1;
				}
				isComplete = false;
				completedLoops = loop;
				fullPosition = target;
				ApplyLoopPosition(target - loop * duration, IsBackwardLoop(loop), false);
				return;
			}

			while (!isComplete)
			{
				float loopEnd = (completedLoops + 1) * duration;
				if (target < loopEnd)
				{
					break;
				}
				ApplyLoopPosition(duration, IsBackwardLoop(completedLoops), fireInternal);
				if (!active)
				{
					return;
				}
				completedLoops++;
				fullPosition = loopEnd;
				bool last = loops >= 0 && completedLoops >= loops;
				if (last)
				{
					isComplete = true;
					if (fireOwn)
					{
						Fire(onUpdate);
						Fire(onStepComplete);
						Fire(onComplete);
					}
					return;
				}
				if (fireOwn)
				{
					Fire(onStepComplete);
				}
				if (!active)
				{
					return;
				}
				// The next loop starts from its own beginning.
				ApplyLoopPosition(0f, IsBackwardLoop(completedLoops), fireInternal);
			}
			if (!isComplete)
			{
				fullPosition = target;
				ApplyLoopPosition(target - completedLoops * duration, IsBackwardLoop(completedLoops), fireInternal);
				if (fireOwn && active)
				{
					Fire(onUpdate);
				}
			}
		}

		internal void DoComplete(bool withCallbacks)
		{
			if (!active || sequenceParent != null || loops < 0 || isComplete)
			{
				return;
			}
			delayComplete = true;
			EnsureStarted(true);
			GotoFull(FullDuration, true, withCallbacks);
			if (active && isComplete && autoKill)
			{
				Kill();
			}
		}

		internal void Kill()
		{
			if (!active)
			{
				return;
			}
			active = false;
			isPlaying = false;
			OnKilled();
		}

		internal virtual void OnKilled()
		{
		}

		internal void DoRestart(bool includeDelay)
		{
			if (!active || sequenceParent != null)
			{
				return;
			}
			if (startupDone)
			{
				GotoFull(0f, false, false);
			}
			isComplete = false;
			completedLoops = 0;
			fullPosition = 0f;
			elapsedDelay = 0f;
			delayComplete = !includeDelay || delay <= 0f;
			isPlaying = true;
		}

		/// <summary>Runs a callback as the real library's safe mode does: an exception in it is logged and does not stop the frame.</summary>
		internal static void Fire(TweenCallback callback)
		{
			if (callback == null)
			{
				return;
			}
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
			}
		}
	}

	public abstract class Tweener : Tween
	{
		/// <summary>Turns the tween into a FROM tween: the target jumps to the given value now and tweens back to where it was.</summary>
		internal abstract void DoFrom();

		/// <summary>SetRelative called on a FROM tween that has not started yet.</summary>
		internal abstract void RefreshFrom();
	}
}
