/// <summary>
/// What a fighter unlocks on levelling up.
/// </summary>
public enum UnlockTypes
{
	NONE,
	ActiveSkill1,
	ActiveSkill2,
	PassiveSkill1,
	PassiveSkill2,
	PassiveSkill3,
	Aura,
	UtilSlot,
	Helmet,
	ArmorPart,
	RankUp,
	Skill_Slots
}
