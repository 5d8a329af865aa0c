using System.Collections.Generic;

namespace DRAVOLIN
{
	/// <summary>
	/// Weighted rolls drawn from the CombatRandom stream named by seedID, so a seeded stream
	/// repeats the same rolls. A dependent roll remembers, per key, how many rolls in a row each
	/// outcome has missed and scales its weight by that count plus one, so an outcome that keeps
	/// missing becomes likelier until it comes up.
	/// </summary>
	public class DependentRandom : Singleton<DependentRandom>
	{
		private static string s_seedID = "DependentRandom";

		/// <summary>Name of the CombatRandom stream the rolls are drawn from. Naming it, as a combat does before it
		/// seeds the stream, starts the misses anew, so the rolls depend on the seed alone and a replay repeats them.</summary>
		public static string seedID
		{
			get { return s_seedID; }
			set
			{
				s_seedID = value;
				s_misses.Clear();
			}
		}

		private static readonly Dictionary<string, int[]> s_misses = new Dictionary<string, int[]>();

		/// <summary>
		/// Returns the index of the outcome rolled from _weights (any non-negative values; they
		/// need not add up to 1). With no weights, or none above zero, returns 0.
		/// </summary>
		public int WhatProcked(string _key, float[] _weights, bool _dependent = true)
		{
			if (_weights == null || _weights.Length == 0)
			{
				return 0;
			}

			int[] misses = GetMisses(_key, _weights.Length);
			float[] weights = new float[_weights.Length];
			float total = 0f;
			for (int i = 0; i < _weights.Length; i++)
			{
				weights[i] = System.Math.Max(0f, _weights[i]);
				if (_dependent)
				{
					weights[i] *= misses[i] + 1;
				}
				total += weights[i];
			}

			int result = 0;
			if (total > 0f)
			{
				float roll = CombatRandom.RandFloat(seedID, _key) * total;
				result = -1;
				float accumulated = 0f;
				for (int i = 0; i < weights.Length; i++)
				{
					accumulated += weights[i];
					if (weights[i] > 0f && roll < accumulated)
					{
						result = i;
						break;
					}
				}
				if (result == -1)
				{
					// A roll of exactly the total falls to the last outcome that can happen.
					for (int i = weights.Length - 1; i >= 0; i--)
					{
						if (weights[i] > 0f)
						{
							result = i;
							break;
						}
					}
				}
			}

			if (_dependent)
			{
				for (int i = 0; i < misses.Length; i++)
				{
					misses[i] = (i == result) ? 0 : misses[i] + 1;
				}
			}
			return result;
		}

		/// <summary>
		/// Rolls an outcome of probability _chance (0 to 1). A dependent roll multiplies the chance
		/// by the number of misses in a row under _key plus one.
		/// </summary>
		public bool IsProcked(string _key, float _chance, bool _dependent = true)
		{
			int[] misses = GetMisses(_key, 1);
			float chance = _dependent ? _chance * (misses[0] + 1) : _chance;
			bool procked = chance > 0f && CombatRandom.RandFloat(seedID, _key) < chance;
			if (_dependent)
			{
				misses[0] = procked ? 0 : misses[0] + 1;
			}
			return procked;
		}

		private int[] GetMisses(string _key, int _count)
		{
			string key = _key ?? string.Empty;
			int[] misses;
			if (!s_misses.TryGetValue(key, out misses) || misses.Length != _count)
			{
				misses = new int[_count];
				s_misses[key] = misses;
			}
			return misses;
		}
	}
}
