/*
 * Holds live, server-driven settings: fame and prestige overrides, season timing, a quarantine
 * flag, server-time state and seasonal skin toggles. The fields are public, so other code fills
 * them in. IsSeasonActive compares the TimeManager server time against seasonEnd. ToString builds
 * a two-line debug dump in which quarantine appears as red bold rich text.
 */
using System;
using UnityEngine;

public class LiveData
{
    public int fameOverride = -1;
    public int prestigeOverride = -1;
    public bool seasonsAutomated;
    public bool quarantine;
    public DateTime seasonEnd;
    public DateTime authenticateUTC;
    public bool serverTimeSet;
    public TimeSpan timeAway = new TimeSpan(0);
    public int localizationVersion = -1;
    public int seasonIndex = -1;
    public bool summerSkinEnabled;
    public bool christmasSkinEnabled;
    
    public override string ToString()
    {
        // The server time is printed with a fixed day-first format, and time away is shown as
        // fractional days from TimeSpan.TotalDays.
        return $"[LiveData]: fameOverride: {fameOverride}, prestigeOverride: {prestigeOverride}" +
            $", seasonsAutomated: {seasonsAutomated}, seasonEnd: {seasonEnd}, SeasonIndex: {seasonIndex}, Quarantine: {(!quarantine ? "OK" : "<color=red><b>QUARANTINE!</b></color>")}" +
            $"\nHas Server Time: {serverTimeSet}" +
            $", Server Time: {authenticateUTC.ToString("dd/MM/yyyy HH:mm:ss")}" +
            $", Days Away: {timeAway.TotalDays}" +
            $", Summer Skin Enabled {summerSkinEnabled} " +
            $", Christmas Skin Enabled {christmasSkinEnabled}";
    }

    public DateTime GetSeasonExpirationDate()
    {
        return seasonEnd;
    }

    public bool IsSeasonActive()
    {
        // The season counts as active only while server time is strictly before seasonEnd.
        return TimeManager.Instance.GetServerTime() < seasonEnd;
    }
}
