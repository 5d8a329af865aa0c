using System;

/// <summary>
/// A player's ban as the server reports it: kind, reason, length, start and what is left of it.
/// </summary>
[Serializable]
public class BanInfo
{
	public BanType banType;
	public BanReason banReason;
	public int banMinutes;
	public bool banned;
	public DateTime banStart;
	public TimeSpan remainingTime;
}
