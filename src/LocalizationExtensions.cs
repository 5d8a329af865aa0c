using System;

public static class LocalizationExtensions
{
	/// <summary>
	/// "KEY".Get(a, b) is RebornLocalization.Get("KEY", a, b): the localised text with
	/// [VALUE], [VALUE1]... replaced by the arguments' text.
	/// </summary>
	public static string Get(this string _key, params object[] _values)
	{
		string[] replacements = new string[_values.Length];
		for (int i = 0; i < _values.Length; i++)
		{
			replacements[i] = Convert.ToString(_values[i]);
		}
		return RebornLocalization.Get(_key, replacements);
	}
}
