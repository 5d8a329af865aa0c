using System;

public static class BravoMaths
{
	/// <summary>
	/// Returns the _n largest values, largest first. Asking for more values than there are
	/// returns them all. The input array is not changed.
	/// </summary>
	public static float[] GetNMaxValues(float[] _values, int _n)
	{
		float[] sorted = Sorted(_values);
		Array.Reverse(sorted);
		return Take(sorted, _n);
	}

	/// <summary>
	/// Returns the _n smallest values, smallest first. Asking for more values than there are
	/// returns them all. The input array is not changed.
	/// </summary>
	public static float[] GetNMinValues(float[] _values, int _n)
	{
		return Take(Sorted(_values), _n);
	}

	private static float[] Sorted(float[] _values)
	{
		float[] sorted = (float[])_values.Clone();
		Array.Sort(sorted);
		return sorted;
	}

	private static float[] Take(float[] _values, int _n)
	{
		int count = Math.Max(0, Math.Min(_n, _values.Length));
		float[] result = new float[count];
		Array.Copy(_values, result, count);
		return result;
	}
}
