/// <summary>
/// What a skill can be aimed at.
/// </summary>
public enum SkillTarget
{
	NONE,
	ENEMY,
	FLOOR,
	MYSELF,
	SELF,
	SOME_ALLY,
	ALLIES
}
