/// <summary>
/// One clan member's data. GetNextClanMasterID ranks members by role, fame and power, and keeps
/// their quarantine flag separate. ToString gives a one-line summary of every field.
/// </summary>
public class ClanMember
{
	public const float SLACKING = 3f;

	public const float INACTIVE = 7f;

	public const int CHEAT_POWER = 15000;

	public string id = string.Empty;

	public string name = string.Empty;

	public ClanRole role = ClanRole.None;

	public int fame;

	public int level;

	public int power;

	public int icon;

	public float inactivity;

	public bool online;

	public bool quarantine;

	public ClanMember()
	{
	}

	public ClanMember(string _id, string _name, bool _online, ClanRole _role, int _fame = 0, int _level = 0, int _power = 0, int _icon = 0, float _inactivity = 0f, bool _quarantine = false)
	{
		id = _id;
		name = _name;
		online = _online;
		role = _role;
		fame = _fame;
		level = _level;
		power = _power;
		icon = _icon;
		inactivity = _inactivity;
		quarantine = _quarantine;
	}

	public override string ToString()
	{
		return $"Name: {name}, Role: {role}, Online: {online}, Fame: {fame}, Level: {level}, Power: {power}, Icon: {icon}, ID: {id} Inactive: {inactivity} Quarantine: {quarantine}";
	}
}
