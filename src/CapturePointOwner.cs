/// <summary>
/// Which side holds a clan war capture point.
/// </summary>
public enum CapturePointOwner
{
	NONE,
	MYTEAM,
	ENEMY
}
