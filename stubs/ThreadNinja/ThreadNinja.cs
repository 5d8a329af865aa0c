// Stand-in for Thread Ninja (CielaSpike): StartCoroutineAsync. The real plug-in runs the coroutine on a worker thread;
// here it runs as an ordinary coroutine on the frame loop, so runs repeat exactly.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
	public static class ThreadNinjaMonoBehaviourExtensions
	{
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			return behaviour.StartCoroutine(routine);
		}
	}
}
