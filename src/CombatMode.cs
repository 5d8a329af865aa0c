/// <summary>
/// Names of the combat modes a campaign mission's mode is compared with.
/// </summary>
public static class CombatMode
{
	/// <summary>
	/// A mission whose enemies' preset holds a boss: a default combat, as the boss's intro and the match factory
	/// read it.
	/// </summary>
	public const MatchMode BOSS = MatchMode.DEFAULT;
}
