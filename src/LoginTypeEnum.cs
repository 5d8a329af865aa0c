/// <summary>
/// How the player signed in.
/// </summary>
public enum LoginTypeEnum
{
	None,
	UserPass,
	Facebook
}
