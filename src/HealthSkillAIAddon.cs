/*
 * Rates a target by its life share, returning MIN, NORMAL or MAX against the high and low
 * thresholds.
 */
using UnityEngine;

public class HealthSkillAIAddon : SkillAIDirectorAddon
{
	public bool lessIsBetter;
	[Range(0f, 1f)]
	public float high = 0.85f;
	[Range(0f, 1f)]
	public float low = 0.2f;
	public override int EvaluateAddon(AbstractFighter _executer, AbstractFighter _target, Vector3 _position)
	{
		int ret = NORMAL;
		float percentage = _target.MyLifeModule.GetPercentage();
		// With high at 0.85, a life of 0.9 gives MAX, or MIN if lessIsBetter is set.
		if (percentage >= high)
		{
			ret = lessIsBetter ? MIN : MAX;
		}
		else if (percentage <= low)
		{
			ret = lessIsBetter ? MAX : MIN;
		}

		return ret;
	}
}
