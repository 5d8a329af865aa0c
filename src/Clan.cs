/*
 * Holds one clan's data plus static state for the player's own clan, and wraps online-manager
 * calls to join, leave, kick, promote, demote and fetch clans. Assigning Current finds the
 * player's ClanMember by user id, pushes the banner and clan name into game data and the city, and
 * sets HasClan. GetMyClan is the shown path that assigns Current. LeaveClan relies on
 * CurrentMember: a clan master hands mastery to the member chosen by GetNextClanMasterID, or drops
 * the clan when none is found. Level figures are derived from xp through the shared clan
 * experience module.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class Clan
{
	public const string CLAN_MAX_MEMBERS_REACHED_ERROR = "_CLAN_MAX_MEMBERS_REACHED_ERROR";

	public const string CLAN_MAX_MEMBERSHIP_ERROR = "_CLAN_MAX_MEMBERSHIP_ERROR";

	public const string CLAN_DOES_NOT_EXIST_ERROR = "_CLAN_DOES_NOT_EXIST_ERROR";

	public const int MAX_MEMBERS = 50;

	public const int ENDGAME_FAME = 100000;

	public const int HOURS_TO_REQUEST = 10;

	public string teamId = string.Empty;

	public string teamName = string.Empty;

	public string ownerId = string.Empty;

	public string ownerName = string.Empty;

	public List<ClanMember> members = new List<ClanMember>();

	public string bannerBase64 = string.Empty;

	public string description = string.Empty;

	public string language = string.Empty;

	public int minFame;

	public int totalFame;

	public bool isOpen = true;

	public int totalPower;

	public int totalPrestige;

	/// <summary>
	/// The parameterless constructor leaves this at -1, while the full constructor defaults it to
	/// 0.
	/// </summary>
	public int leaderboardRank = -1;

	public bool joinRequestPending;

	public ClanWarState clanWarState;

	public int xp;

	public int level;

	public float activity;

	public float longitude;

	public int matchmakingPower;

	public int weightedPower;

	public int clanBattlesWins;

	public int clanWarFame;

	/// <summary>
	/// Sent as the "since" value by GetMyClan while the player has a clan.
	/// </summary>
	public long lastEvent;

	public bool quarantine;

	public DateTime nextWar;

	/// <summary>
	/// These four statics are written only through the Current and RequestRunning setters, so
	/// CurrentMember and HasClan stay in step with Current.
	/// </summary>
	private static Clan current;

	private static ClanMember currentMember;

	private static bool requestRunning;

	private static bool hasClan;

	public static Clan Current
	{
		get
		{
			return current;
		}
		set
		{
			current = value;
			if (current != null)
			{
				// The player's own entry is found by comparing member ids with the saved user id;
				// the first match is kept.
				string userId = GameFSM.userSaveGame.user.GetUserId(false);
				for (int i = 0; i < current.members.Count; i++)
				{
					if (current.members[i].id == userId)
					{
						currentMember = current.members[i];
						break;
					}
				}
				// The city banner is updated only when a CityManager instance exists, but game
				// data is updated either way.
				if (CityManager.Instance != null)
				{
					CityManager.Instance.SetBannerBase64(current.bannerBase64);
				}
				GameFSM.gameData.bannerBase64 = current.bannerBase64;
				GameFSM.gameData.clanName = current.teamName;
			}
			else
			{
				currentMember = null;
				if (CityManager.Instance != null)
				{
					CityManager.Instance.SetBannerBase64(string.Empty);
				}
				GameFSM.gameData.bannerBase64 = string.Empty;
				GameFSM.gameData.clanName = string.Empty;
			}
			hasClan = !(current == null);
		}
	}

	public static ClanMember CurrentMember => currentMember;

	public static bool RequestRunning
	{
		get
		{
			return requestRunning;
		}
		set
		{
			requestRunning = value;
		}
	}

	public static bool HasClan => hasClan;

	/// <summary>
	/// True from exactly 100000 total fame upward, so 99999 is false and 100000 is true.
	/// </summary>
	public bool IsEndgameClan => totalFame >= ENDGAME_FAME;

	public Clan()
	{
	}

	public Clan(string _teamId, string _teamName = "", string _ownerId = "", string _ownerName = "", string _bannerBase64 = "", string _description = "", string _language = "", int _minFame = 0, bool _isOpen = true, int _totalFame = 0, int _totalPower = 0, int _leaderboardRank = 0, int _totalPrestige = 0, ClanWarState _clanWarState = ClanWarState.None, int _xp = 0, int _level = 0, float _activity = 0f, float _longitude = 0f, int _matchmakingPower = 0, int _weightedPower = 0, int _clanBattlesWins = 0, int _clanWarFame = 0)
	{
		teamId = _teamId;
		teamName = _teamName;
		ownerId = _ownerId;
		ownerName = _ownerName;
		bannerBase64 = _bannerBase64;
		description = _description;
		// An empty or null language falls back to "EN".
		language = ((!string.IsNullOrEmpty(_language)) ? _language : "EN");
		minFame = _minFame;
		isOpen = _isOpen;
		totalFame = _totalFame;
		totalPower = _totalPower;
		totalPrestige = _totalPrestige;
		leaderboardRank = _leaderboardRank;
		clanWarState = _clanWarState;
		xp = _xp;
		level = _level;
		activity = _activity;
		longitude = _longitude;
		matchmakingPower = _matchmakingPower;
		weightedPower = _weightedPower;
		clanBattlesWins = _clanBattlesWins;
		clanWarFame = _clanWarFame;
		// Level is recomputed from xp here, so the _level argument is overwritten.
		Refresh();
	}

	/// <summary>
	/// Returns the id of the non-master member with the largest ClanRole value, then highest fame,
	/// then highest power. Ties on all three keep the earlier member, because only strictly greater
	/// values replace the pick. Returns null when the clan has one member or none.
	/// </summary>
	public static string GetNextClanMasterID(Clan clan)
	{
		int count = clan.members.Count;
		string result = null;
		if (count > 1)
		{
			ClanRole bestRole = ClanRole.None;
			int bestFame = -1;
			int bestPower = -1;
			// Stays false when no member holds the ClanMaster role.
			bool masterQuarantine = false;
			ClanMember clanMember = null;
			for (int i = 0; i < count; i++)
			{
				clanMember = clan.members[i];
				if (clanMember.role == ClanRole.ClanMaster)
				{
					masterQuarantine = clanMember.quarantine;
					break;
				}
			}
			for (int j = 0; j < 3; j++)
			{
				for (int k = 0; k < count; k++)
				{
					clanMember = clan.members[k];
					// Fame only decides between equal roles, and power only between equal role
					// and fame.
					if (clanMember.role != ClanRole.ClanMaster && clanMember.quarantine == masterQuarantine)
					{
						if (clanMember.role > bestRole)
						{
							bestRole = clanMember.role;
							bestFame = clanMember.fame;
							bestPower = clanMember.power;
							result = clanMember.id;
						}
						else if (clanMember.role == bestRole && clanMember.fame > bestFame)
						{
							bestFame = clanMember.fame;
							bestPower = clanMember.power;
							result = clanMember.id;
						}
						else if (clanMember.role == bestRole && clanMember.fame == bestFame && clanMember.power > bestPower)
						{
							bestPower = clanMember.power;
							result = clanMember.id;
						}
					}
				}
			}
			// When no candidate shares the master's quarantine flag, any non-master member is
			// accepted. The best values are still at their starting values here, because none were
			// set in the first pass.
			if (string.IsNullOrEmpty(result))
			{
				for (int l = 0; l < 3; l++)
				{
					for (int m = 0; m < count; m++)
					{
						clanMember = clan.members[m];
						if (clanMember.role != ClanRole.ClanMaster)
						{
							if (clanMember.role > bestRole)
							{
								bestRole = clanMember.role;
								bestFame = clanMember.fame;
								bestPower = clanMember.power;
								result = clanMember.id;
							}
							else if (clanMember.role == bestRole && clanMember.fame > bestFame)
							{
								bestFame = clanMember.fame;
								bestPower = clanMember.power;
								result = clanMember.id;
							}
							else if (clanMember.role == bestRole && clanMember.fame == bestFame && clanMember.power > bestPower)
							{
								bestPower = clanMember.power;
								result = clanMember.id;
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Finds the level for _xp and returns the experience the module needs for the next level. The
	/// float is truncated toward zero, so 1234.9 becomes 1234.
	/// </summary>
	public static int GetNextLevelExp(int _xp)
	{
		int level = CalculateLevel(_xp);
		float neededExpToLevelUp = ((ExperienceModuleGeneric)GameFSM.Instance.prefabs.clanExperienceModule).GetNeededExpToLevelUp(level + 1);
		return (int)neededExpToLevelUp;
	}

	public static int GetCurrentLevelExp(int _xp)
	{
		float currentLevelExp = ((ExperienceModuleGeneric)GameFSM.Instance.prefabs.clanExperienceModule).GetCurrentLevelExp(_xp);
		return (int)currentLevelExp;
	}

	public static int CalculateLevel(int _xp)
	{
		return ((ExperienceModuleGeneric)GameFSM.Instance.prefabs.clanExperienceModule).GetLevel(_xp, false);
	}

	public static float PercentageOfExpOfLevel(int _xp)
	{
		return ((ExperienceModuleGeneric)GameFSM.Instance.prefabs.clanExperienceModule).GetLevelProgress(_xp);
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("[Clan] ");
		stringBuilder.Append(teamName);
		stringBuilder.Append(" -- ");
		stringBuilder.Append(teamId);
		stringBuilder.Append("\nMembers (");
		stringBuilder.Append(members.Count.ToString());
		stringBuilder.Append(" / ");
		// Written as the literal 50, which equals MAX_MEMBERS.
		stringBuilder.Append(50.ToString());
		stringBuilder.Append(")");
		int count = members.Count;
		if (count > 0)
		{
			stringBuilder.Append("\n----------------");
			for (int i = 0; i < count; i++)
			{
				stringBuilder.Append("\n");
				stringBuilder.Append(members[i].ToString());
			}
			stringBuilder.Append("\n----------------");
		}
		stringBuilder.Append("\nTotal Rank: ");
		stringBuilder.Append(totalFame);
		stringBuilder.Append("\nTotal Power: ");
		stringBuilder.Append(totalPower);
		stringBuilder.Append("\nTotal Prestige: ");
		stringBuilder.Append(totalPrestige);
		stringBuilder.Append("\nMin. Rank: ");
		stringBuilder.Append(minFame);
		stringBuilder.Append("\nIs Open: ");
		stringBuilder.Append(isOpen);
		stringBuilder.Append("\nLanguage: ");
		stringBuilder.Append(language);
		stringBuilder.Append("\nBanner: ");
		stringBuilder.Append(bannerBase64);
		stringBuilder.Append("\nDesciption: ");
		stringBuilder.Append(description);
		stringBuilder.Append("\nOwner: ");
		stringBuilder.Append(ownerId);
		stringBuilder.Append("\nClan War State: ");
		stringBuilder.Append(clanWarState.ToString());
		stringBuilder.Append("\nXP: ");
		stringBuilder.Append(xp.ToString());
		stringBuilder.Append("\nLevel: ");
		stringBuilder.Append(level.ToString());
		stringBuilder.Append("\nActivity: ");
		stringBuilder.Append(activity.ToString("N1"));
		stringBuilder.Append("\nLongitude: ");
		stringBuilder.Append(longitude.ToString("N1"));
		stringBuilder.Append("\nMatchmaking Power: ");
		stringBuilder.Append(matchmakingPower.ToString());
		stringBuilder.Append("\nWeighted Power: ");
		stringBuilder.Append(weightedPower.ToString());
		stringBuilder.Append("\nClan War Fame: ");
		stringBuilder.Append(clanWarFame.ToString());
		stringBuilder.Append("\nNext War: ");
		// The date is written day first, for example 05/03/2024 18:30:00.
		stringBuilder.Append(nextWar.ToString("dd/MM/yyyy HH:mm:ss"));
		stringBuilder.Append("\nQuarantine: ");
		stringBuilder.Append(quarantine.ToString());
		stringBuilder.Append("\n");
		return stringBuilder.ToString();
	}

	public static void JoinClan(Clan _clanData, Action<bool, string> _callback)
	{
		// The server error text is mapped to one of the three error keys. Checks run in order, so
		// the first match wins. An empty key is passed on success or when no pattern matches.
		// _errors must be non-null, since Contains is called on it.
		GFFOnlineManager.Instance.JoinClan(_clanData.teamId, delegate(bool _success, string _errors)
		{
			string empty = string.Empty;
			if (_errors.Contains("MAX_MEMBERS_REACHED"))
			{
				empty = "_CLAN_MAX_MEMBERS_REACHED_ERROR";
			}
			else if (_errors.Contains("MAX_MEMBERSHIP_REACHED"))
			{
				empty = "_CLAN_MAX_MEMBERSHIP_ERROR";
			}
			else if (_errors.Contains("INVALID"))
			{
				empty = "_CLAN_DOES_NOT_EXIST_ERROR";
			}
			_callback(_success, empty);
		});
	}

	/// <summary>
	/// Nothing is sent and the callback is never called without a current clan and member. On
	/// failure the callback is also never called, so callers waiting on it get no answer.
	/// </summary>
	public static void LeaveClan(Action<bool> _callback)
	{
		if (Current != null && CurrentMember != null)
		{
			if (CurrentMember.role == ClanRole.ClanMaster)
			{
				// A clan master cannot simply leave: mastery moves to the chosen successor first.
				// The clan is dropped when GetNextClanMasterID returns null or empty, for example
				// when the master is the only member.
				string nextClanMasterID = GetNextClanMasterID(Current);
				if (!string.IsNullOrEmpty(nextClanMasterID))
				{
					GFFOnlineManager.Instance.MigrateClanMaster(Current.teamId, nextClanMasterID, true, delegate(bool success)
					{
						if (success)
						{
							_callback(success);
						}
					});
				}
				else
				{
					GFFOnlineManager.Instance.DropClan(Current.teamId, delegate(bool success)
					{
						if (success)
						{
							_callback(success);
						}
					});
				}
			}
			else
			{
				GFFOnlineManager.Instance.LeaveClan(Current.teamId, delegate(bool success)
				{
					if (success)
					{
						_callback(success);
					}
				});
			}
		}
	}

	public static void KickClanMember(ClanMember _memberData, Action<bool> _callback)
	{
		// Requires Current to be set; the callback receives the raw success flag.
		GFFOnlineManager.Instance.KickPlayerFromClan(Current.teamId, _memberData.id, delegate(bool success)
		{
			_callback(success);
		});
	}

	public static void PromoteClanMember(ClanMember _memberData, Action<bool> _callback)
	{
		ClanRole newRole = ClanRole.None;
		// Only a ClanMaster can promote, and always to General; for any other role no request is
		// sent and the callback is not called.
		switch (CurrentMember.role)
		{
		case ClanRole.ClanMaster:
			newRole = ClanRole.General;
			break;
		}
		if (newRole != ClanRole.None)
		{
			GFFOnlineManager.Instance.SetClanRole(Current.teamId, _memberData.id, newRole, delegate(bool success)
			{
				_callback(success);
			});
		}
	}

	public static void DemoteClanMember(ClanMember _memberData, Action<bool> _callback)
	{
		// Demotion always sets the role to None, whatever the caller's or target's current role.
		ClanRole newRole = ClanRole.None;
		GFFOnlineManager.Instance.SetClanRole(Current.teamId, _memberData.id, newRole, delegate(bool success)
		{
			_callback(success);
		});
	}

	public static void GetMyClan(Action<bool> _callback)
	{
		// Passes 0 without a clan, otherwise the stored lastEvent. Current is replaced only on
		// success. A successful result carrying a null clan clears the clan through the setter.
		long since = (!HasClan) ? 0 : Current.lastEvent;
		GFFOnlineManager.Instance.GetMyClan(since, delegate(Clan clan, bool success)
		{
			if (success)
			{
				Current = clan;
			}
			_callback(success);
		});
	}

	public static void GetClanByID(string _teamId, Action<List<Clan>, bool> _callback)
	{
		GFFOnlineManager.Instance.FindClanById(_teamId, _callback);
	}

	public static int GetLevel()
	{
		// Reads the stored level rather than recomputing it from xp.
		if (!HasClan)
		{
			return 0;
		}
		return current.level;
	}

	public void Refresh()
	{
		level = CalculateLevel(xp);
	}
}
