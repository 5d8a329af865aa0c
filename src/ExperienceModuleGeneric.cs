using UnityEngine;

/// <summary>
/// Levels from experience. Levels count from 0; going from level L - 1 to L takes
/// baseExperience * L ^ exponent experience (rounded), up to maxLevel. Subclasses may give other
/// tables.
/// </summary>
public class ExperienceModuleGeneric : MonoBehaviour
{
	public float baseExperience = 100f;

	public float exponent = 1.5f;

	public int maxLevel = 99;

	/// <summary>
	/// Experience needed to go from level _level - 1 to _level (0 for level 0 or below).
	/// </summary>
	public virtual float GetNeededExpToLevelUp(int _level)
	{
		if (_level <= 0)
		{
			return 0f;
		}

		return Mathf.Round(baseExperience * Mathf.Pow(_level, exponent));
	}

	/// <summary>
	/// Total experience at which a level starts.
	/// </summary>
	public virtual float GetLevelTotalExp(int _level)
	{
		float total = 0f;
		int last = Mathf.Min(_level, maxLevel);
		for (int level = 1; level <= last; level++)
		{
			total += GetNeededExpToLevelUp(level);
		}

		return total;
	}

	/// <summary>
	/// The level reached with an amount of experience: from 0, or from 1 with _startAtOne.
	/// </summary>
	public virtual int GetLevel(float _experience, bool _startAtOne = true)
	{
		int level = 0;
		float total = 0f;
		while (level < maxLevel)
		{
			float next = total + GetNeededExpToLevelUp(level + 1);
			if (_experience < next)
			{
				break;
			}

			total = next;
			level++;
		}

		return _startAtOne ? level + 1 : level;
	}

	/// <summary>
	/// Experience gained since the current level started.
	/// </summary>
	public virtual float GetCurrentLevelExp(float _experience)
	{
		return _experience - GetLevelTotalExp(GetLevel(_experience, false));
	}

	/// <summary>
	/// Progress (0..1) from the current level to the next; 1 at the last level.
	/// </summary>
	public virtual float GetLevelProgress(float _experience)
	{
		int level = GetLevel(_experience, false);
		if (level >= maxLevel)
		{
			return 1f;
		}

		float needed = GetNeededExpToLevelUp(level + 1);
		return needed <= 0f ? 1f : Mathf.Clamp01(GetCurrentLevelExp(_experience) / needed);
	}
}
