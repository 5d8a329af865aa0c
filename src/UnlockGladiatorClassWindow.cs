/// <summary>
/// City window announcing a gladiator class the player has just unlocked.
/// </summary>
public class UnlockGladiatorClassWindow : GFFWindow
{
}
