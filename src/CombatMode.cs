/// <summary>
/// Names of the combat modes a campaign mission's mode is compared with.
/// </summary>
public static class CombatMode
{
	/// <summary>
	/// A mission whose enemies' preset holds a boss.
	/// </summary>
	public const MatchMode BOSS = MatchMode.BOSS;
}
