// Stand-in for the public MarkovNameGenerator script (MarkovNameGenerator): a Markov-chain name generator trained on the
// sample names it is given. Each NextName is a new name: at least minLength letters, not one of the samples and not
// given before by this generator (when the samples allow one).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MarkovNameGenerator
{
	const char End = '\0';
	const int MaxAttempts = 500;
	const int MaxLength = 24;

	readonly int order;
	readonly int minLength;
	readonly List<string> samples = new List<string>();
	readonly HashSet<string> sampleSet = new HashSet<string>();
	readonly HashSet<string> used = new HashSet<string>();
	readonly Dictionary<string, List<char>> chains = new Dictionary<string, List<char>>();

	/// <summary>order: letters looked back on (at least 1); minLength: shortest name given (at least 1).</summary>
	public MarkovNameGenerator(IEnumerable<string> sampleNames, int order, int minLength)
	{
		this.order = order < 1 ? 1 : order;
		this.minLength = minLength < 1 ? 1 : minLength;
		foreach (string name in sampleNames)
		{
			if (string.IsNullOrEmpty(name))
			{
				continue;
			}
			string word = name.Trim().ToLowerInvariant();
			if (word.Length < this.order)
			{
				continue;
			}
			samples.Add(word);
			sampleSet.Add(word);
			for (int i = 0; i + this.order <= word.Length; i++)
			{
				string key = word.Substring(i, this.order);
				char next = i + this.order < word.Length ? word[i + this.order] : End;
				List<char> nexts;
				if (!chains.TryGetValue(key, out nexts))
				{
					nexts = new List<char>();
					chains[key] = nexts;
				}
				nexts.Add(next);
			}
		}
	}

	/// <summary>A new name built from the chain.</summary>
	public string NextName
	{
		get
		{
			if (samples.Count == 0)
			{
				return string.Empty;
			}
			string fallback = null;
			for (int attempt = 0; attempt < MaxAttempts; attempt++)
			{
				string candidate = Build();
				if (candidate.Length < minLength)
				{
					continue;
				}
				if (!sampleSet.Contains(candidate) && !used.Contains(candidate))
				{
					used.Add(candidate);
					return Capitalise(candidate);
				}
				if (fallback == null)
				{
					fallback = candidate;
				}
			}
			// The samples allow no new name of that length: a known one is given rather than none.
			return Capitalise(fallback ?? samples[Random.Range(0, samples.Count)]);
		}
	}

	string Build()
	{
		string start = samples[Random.Range(0, samples.Count)];
		StringBuilder name = new StringBuilder(start.Substring(0, order));
		while (name.Length < MaxLength)
		{
			List<char> nexts;
			if (!chains.TryGetValue(name.ToString(name.Length - order, order), out nexts))
			{
				break;
			}
			char next = nexts[Random.Range(0, nexts.Count)];
			if (next == End)
			{
				break;
			}
			name.Append(next);
		}
		return name.ToString().Trim();
	}

	static string Capitalise(string name)
	{
		char[] letters = name.ToCharArray();
		bool wordStart = true;
		for (int i = 0; i < letters.Length; i++)
		{
			if (wordStart)
			{
				letters[i] = char.ToUpperInvariant(letters[i]);
			}
			wordStart = letters[i] == ' ';
		}
		return new string(letters);
	}
}
