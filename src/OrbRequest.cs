/*
 * Holds the data for one clan orb request along with its limits. ClanMessage builds these from
 * ORB_REQUEST chat text and compares the message age with ORB_REQUEST_DAYS.
 */
using System;

public class OrbRequest
{
    public OrbManager.OrbColor orbColor = OrbManager.OrbColor.PINK;
    public string playerId;
    public string playerName;
    public string messageId;
    public string customMessage;
    public int totalDonated = 0;
    public int totalRequested = 20;
    public const int MAX_DONATIONS = 5;
    public const int MAX_REQUEST_ORB = 15;
    /// <summary>
    /// 0.4583333 days is 11 hours.
    /// </summary>
    public const float ORB_REQUEST_DAYS = 0.4583333f;
    public DateTime time = DateTime.UtcNow;

    public OrbRequest()
    {

    }

    public OrbRequest(string _playerId, string _playerName, string _customMessage, int _totalDonated, int _totalRequested, DateTime _time)
    {
        this.playerId = _playerId;
        this.playerName = _playerName;
        this.totalDonated = _totalDonated;
        this.totalRequested = _totalRequested;
        this.customMessage = _customMessage;
        this.time = _time;
    }

    /// <summary>
    /// Starts from MAX_DONATIONS (5) and adds 5 times the perk bonus, rounded with
    /// Mathf.RoundToInt, which rounds halves to even. For example, a bonus of 0.5 adds 2 and
    /// returns 7. The bonus counts only if PerkAction calls the first callback before returning;
    /// the second callback leaves the result at 5.
    /// </summary>
    public static int GetCalculatedMaxDonation()
    {
        int maxDonations = MAX_DONATIONS;

        PerksManager.instance.PerkAction(PerkType.MAX_DONATION_ORBS, (Perk perk, Perk.Data perkData) =>
        {
            float valueToAdd = MAX_DONATIONS * perkData.bonusValue;
            maxDonations += UnityEngine.Mathf.RoundToInt(valueToAdd);
        },
        () =>
        {

        });

        return maxDonations;
    }
}
