using System;
using UnityEngine;

/// <summary>A range set in the inspector, from which a random value is drawn.</summary>
[Serializable]
public class MinMax
{
	public float min;
	public float max;

	/// <summary>Returns a random value between min and max (both included).</summary>
	public float SetWithRandomValue()
	{
		return UnityEngine.Random.Range(min, max);
	}
}
