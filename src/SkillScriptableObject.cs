/*
 * Base data for a skill: localization keys, targeting flags, an icon and one SkillLevel entry per
 * level. The indexer clamps levels above the last one, and the per-level getters read through it.
 * GetLocalizedDescriptionWithValues fills the configured tags in the localized text with the
 * chosen level's action, first damage modifier or first stat modifier, and then fills [COST] and
 * [COLOR].
 */
using UnityEngine;

/// <summary>
/// Contains all the skill related information.
/// - Type of skill.
/// - Targets.
/// - Action with values.
/// - Modifiers with values.
/// </summary>
public class SkillScriptableObject : ScriptableObject
{
	[SerializeField]
	public string nameKey;

	[SerializeField]
	public string descriptionKey;

	public SkillTarget skillTarget;

	public bool showAreaInExecuter;
	public bool canTargetGrounded;
	public Sprite spriteIcon;

	/// <summary>
	/// Written wherever the description contains "[COLOR]".
	/// </summary>
	static readonly string VALUE_COLOR = "#30DD31FF";

	[SerializeField]
	public string localizationActionValueTag = string.Empty;

	[SerializeField]
	public string localizationDamageModifierTimeTag = string.Empty;

	[SerializeField]
	public string localizationDamageModifierValueTag = string.Empty;

	[SerializeField]
	public string localizationStatModifierBaseValueTag = string.Empty;

	[System.Serializable]
	public class SkillLevel
	{
		public int turnsBetweenUses;
		[Tooltip("Max distance to apply skill. Targets outside this distance will not be valid. Skill reach. -1 == Infinite")]
		public float reach = -1;
        public DamageCondition.DamageConditionSerializable[] damageModifiers;
		public FighterStatModifierSO.SerializableFighterStatModifier[] statsModifiers;
		public ActionController.SerializableAction action;
		public int requiredSkillPoints;
	}

	public bool requireSkillUiFeedback;
	public SkillScriptableObject.SkillLevel[] levels;

    [HideInInspector] 
	public SkillTarget secondarySkillTarget = SkillTarget.NONE;

	/// <summary>
	/// Null when no levels exist; a level past the end reads the last entry, and negative levels
	/// are not adjusted. The setter does no clamping.
	/// </summary>
	public SkillScriptableObject.SkillLevel this[int _level]
	{
		get
		{
			if (levels == null || levels.Length == 0)
			{
				return null;
			}

			if (_level >= levels.Length)
			{
				_level = levels.Length - 1;
			}

			return levels[_level];
		}
		set
		{
			levels[_level] = value;
		}
	}

	public float GetArea(int _level = 0)
	{
		// Returns 0 for a missing level and never falls back to the last one, unlike the indexer.
		if (levels == null || levels.Length <= _level)
		{
			return 0;
		}

		return this[_level].reach;
	}

	/// <summary>
	/// These getters have no range check of their own and rely on the indexer's clamp.
	/// </summary>
	public float GetTurnsetweenUses(int _level)
	{
		return this[_level].turnsBetweenUses;
	}

	public ActionController.SerializableAction GetAcion(int _level)
	{
		return this[_level].action;
	}

    public DamageCondition.DamageConditionSerializable[] GetDamageModifiers(int _level = 0)
	{
		return this[_level].damageModifiers;
	}

	public FighterStatModifierSO.SerializableFighterStatModifier[] GetStatsModifiers(int _level)
	{
		return this[_level].statsModifiers;
	}

	public string ID()
	{
		// The ID is the asset's object name.
		return this.name;
	}

	public int GetSkillPoints(int _level)
	{
		if (levels == null || levels.Length <= _level)
		{
			// -1 marks a level that does not exist.
			return -1;
		}

		return this[_level].requiredSkillPoints;
	}

	/// <summary>
	/// Returns the localized description of the skill and replace the markups with the real values.
	/// </summary>
	/// <param name="_level">The skill level to retrieve the values from</param>
	/// <returns></returns>
	public string GetLocalizedDescriptionWithValues(int _level)
	{
		// The level is clamped into 0..Length-1 before use.
		if (_level <= -1)
		{
			_level = 0;
		}

		if (_level > levels.Length - 1)
		{
			_level = levels.Length - 1;
		}

		// Get localized descritpion
		string description = RebornLocalization.GetRaw(descriptionKey);

		// A missing localization is returned as it is, with nothing replaced.
		if(string.IsNullOrEmpty(description))
		{
			return description;
		}

		SkillScriptableObject.SkillLevel skillLevel = levels[_level];

		if (!string.IsNullOrEmpty(localizationActionValueTag))
		{
			string cleanTag = string.Empty;
			string tagToCheck = localizationActionValueTag;

			// A tag containing "%" is shown as a percentage. With "-", 1 minus the value is shown
			// and the text searched is the tag without the "-", so 0.75 gives "25%". With "+", the
			// value minus 1 is shown, so 1.2 gives "20%".
			if (tagToCheck.Contains("%"))
			{
				if (tagToCheck.Contains("-"))
				{
					tagToCheck = tagToCheck.Replace("-", string.Empty);
					cleanTag = FormatFloats(1 - skillLevel.action.value);
				} else if (tagToCheck.Contains("+"))
				{
					tagToCheck = tagToCheck.Replace("+", string.Empty);
					cleanTag = FormatFloats(skillLevel.action.value - 1);
				}
				else
				{
					cleanTag = FormatFloats(skillLevel.action.value);
				}
			}
			else
			{
				// Without "%" the raw value is inserted as it stands.
				cleanTag = skillLevel.action.value.ToString();
			}

			description = description.Replace(tagToCheck, cleanTag);
		}

		if(!string.IsNullOrEmpty(localizationDamageModifierTimeTag))
		{
			// Only the first damage modifier supplies the duration.
			description = description.Replace(localizationDamageModifierTimeTag, skillLevel.damageModifiers[0].GetTime().ToString());
		}

		if (!string.IsNullOrEmpty(localizationDamageModifierValueTag))
		{
			string cleanTag = string.Empty;
			string tagToCheck = localizationDamageModifierValueTag;

			if (tagToCheck.Contains("%"))
			{
				if (tagToCheck.Contains("-"))
				{
					tagToCheck = tagToCheck.Replace("-", string.Empty);
					cleanTag = FormatFloats(1 - skillLevel.damageModifiers[0].GetValue());
				}
				else if (tagToCheck.Contains("+"))
				{
					tagToCheck = tagToCheck.Replace("+", string.Empty);
					cleanTag = FormatFloats(skillLevel.damageModifiers[0].GetValue() - 1);
				}
				else
				{
					cleanTag = FormatFloats(skillLevel.damageModifiers[0].GetValue());
				}
			}
			else
			{
				cleanTag = skillLevel.damageModifiers[0].GetValue().ToString();
			}

			description = description.Replace(tagToCheck, cleanTag);
		}

		// Same tag rules as the action tag, applied to the base value of the first stat modifier.
		if (!string.IsNullOrEmpty(localizationStatModifierBaseValueTag))
		{
			string cleanTag = string.Empty;
			string tagToCheck = localizationStatModifierBaseValueTag;

			if (tagToCheck.Contains("%"))
			{
				if (tagToCheck.Contains("-"))
				{
					cleanTag = FormatFloats(1 - skillLevel.statsModifiers[0].baseValue);
					tagToCheck = tagToCheck.Replace("-", string.Empty);
				}
				else if (tagToCheck.Contains("+"))
				{
					cleanTag = FormatFloats(skillLevel.statsModifiers[0].baseValue - 1);
					tagToCheck = tagToCheck.Replace("+", string.Empty);
				}
				else
				{
					cleanTag = FormatFloats(skillLevel.statsModifiers[0].baseValue);
				}
			}
			else
			{
				cleanTag = skillLevel.statsModifiers[0].baseValue.ToString();
			}

			description = description.Replace(tagToCheck, cleanTag);
		}

		// These two markers are replaced on every call, whatever tags are configured.
		description = description.Replace("[COST]", skillLevel.requiredSkillPoints.ToString());
		description = description.Replace("[COLOR]", VALUE_COLOR);

		return description;
	}

	string FormatFloats(float _value)
	{
		// Scales by 100 and rounds to a whole number, so 0.333 gives "33%".
		return (Mathf.Round(_value * 100)).ToString() + "%";
	}

	public bool IsActive()
	{
		// True only when this asset is an ActiveSkillSO or a subclass of it.
		return (this as ActiveSkillSO) != null;
	}
}
