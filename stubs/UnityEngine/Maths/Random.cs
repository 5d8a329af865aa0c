// Stand-in for the Unity engine's Random (UnityEngine): the engine's shared seeded generator, on
// System.Random. Every draw takes the same number of System.Random calls, so a State is the seed plus
// the number of calls made since, and restoring one replays them. It starts from a fixed seed so that
// runs repeat; InitState reseeds it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			internal int seed;
			internal long draws;
		}

		static int s_Seed;
		static long s_Draws;
		static System.Random s_Random = new System.Random(0);

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_Draws = 0;
			s_Random = new System.Random(seed);
		}

		public static State state
		{
			get
			{
				State s;
				s.seed = s_Seed;
				s.draws = s_Draws;
				return s;
			}
			set
			{
				InitState(value.seed);
				for (long i = 0; i < value.draws; i++) s_Random.Next();
				s_Draws = value.draws;
			}
		}

		// One draw: an integer in [0, int.MaxValue).
		static int Next()
		{
			s_Draws++;
			return s_Random.Next();
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value
		{
			get { return (float)(Next() / (double)(int.MaxValue - 1)); }
		}

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			float t = value;
			return min + (max - min) * t;
		}

		/// <summary>An int in [min, max) (max excluded); min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			long span = (long)max - min;
			long offset = span * Next() / int.MaxValue;
			return (int)(min + offset);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}
	}
}
