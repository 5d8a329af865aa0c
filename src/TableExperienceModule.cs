/// <summary>
/// Levels from a table: neededExperience[L - 1] is the experience from level L - 1 to L; levels
/// past the table use the generic curve.
/// </summary>
public class TableExperienceModule : ExperienceModuleGeneric
{
	public float[] neededExperience = new float[0];

	public override float GetNeededExpToLevelUp(int _level)
	{
		if (_level > 0 && _level <= neededExperience.Length)
		{
			return neededExperience[_level - 1];
		}

		return base.GetNeededExpToLevelUp(_level);
	}
}
