/*
 * Holds the serialized perk list and works out which perk data applies at the current clan level.
 * Each lookup goes through GetLevelClan, which reads the live clan level and falls back to the
 * level cached in the game data when the live level is zero. A perk counts as active when its data
 * for that level is non-null, and PerkAction, GetActivePerks and ThisPerkIsActive all build on
 * that test. The instance is found lazily in the scene and kept across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PerksManager : MonoBehaviour
{
    [SerializeField]
    private bool forceClanLevel;

    [SerializeField]
    private int clanLevelForced;

    [SerializeField]
    private Perk[] perks;

    public bool ForceClanLevel
    {
        get => forceClanLevel;

        set => forceClanLevel = value;
    }

    public int ClanLevelForced
    {
        get => clanLevelForced;

        set => clanLevelForced = value;
    }

    private static PerksManager _instance;

    /// <summary>
    /// Caches the first PerksManager found in the scene on first access. It returns null if none
    /// exists.
    /// </summary>
    public static PerksManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PerksManager>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Calls exactly one of the two callbacks: the first gets the perk and its level data when both
    /// exist, and the second runs otherwise.
    /// </summary>
    public void PerkAction(PerkType _perkType, Action<Perk, Perk.Data> _onPerkOk, Action _onPerkNotOk)
    {
        var perk = GetPerk(_perkType);
        var perkData = GetDataPerk(perk);
        if (perk != null && perkData != null)
        {
            _onPerkOk(perk, perkData);
        }
        else
        {
            _onPerkNotOk();
        }
    }

    public List<PerkData> GetActivePerks()
    {
        var activePerks = new List<PerkData>();
        for (var i = 0; i < perks.Length; i++)
        {
            var data = GetDataPerk(perks[i]);
            if (data != null)
            {
                activePerks.Add(new PerkData(perks[i], data));
            }
        }

        return activePerks;
    }

    public Perk[] GetAllPerks()
    {
        return perks;
    }

    /// <summary>
    /// Gives the level's bonus as a percentage, so a bonusValue of 0.15 returns 15. It returns 0
    /// when the perk has no data for the level.
    /// </summary>
    public float GetPerkValueInCurrenteLevel(PerkType perkType)
    {
        var value = 0f;
        var perk = GetPerk(perkType);
        var data = perk.GetDataPerk(GetLevelClan());
        if (data != null)
        {
            value = data.bonusValue * 100;
        }

        return value;
    }

    private Perk GetPerk(PerkType _typePerk)
    {
        for (var i = 0; i < perks.Length; i++)
        {
            var perk = perks[i];
            if (perk.BoosterType == _typePerk)
            {
                return perk;
            }
        }

        return null;
    }

    /// <summary>
    /// Any exception from the level lookup or the perk becomes null, including one caused by a null
    /// perk. Callers read null as an inactive perk.
    /// </summary>
    private Perk.Data GetDataPerk(Perk _perk)
    {
        try
        {
            var level = GetLevelClan();
            return _perk.GetDataPerk(level);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private Perk.Data GetDataPerk(PerkType _typePerk)
    {
        var perk = GetPerk(_typePerk);
        return GetDataPerk(perk);
    }

    /// <summary>
    /// A non-zero live level overwrites the cached copy, so the fallback holds the last level seen.
    /// For example, a live 3 is stored and returned, and a later live 0 returns that stored 3.
    /// </summary>
    public int GetLevelClan()
    {
        var clanLevel = Clan.GetLevel();
        if (clanLevel == 0)
        {
            clanLevel = GameFSM.gameData.clanLevel;
        }
        else
        {
            GameFSM.gameData.clanLevel = clanLevel;
        }

        return clanLevel;
    }

    /// <summary>
    /// Builds the whole active list and scans all of it. A match anywhere, duplicates included,
    /// gives true.
    /// </summary>
    public bool ThisPerkIsActive(PerkType perkType)
    {
        var isActive = false;
        var activePerks = GetActivePerks();
        for (var i = 0; i < activePerks.Count; i++)
        {
            if (activePerks[i].perk.BoosterType == perkType)
            {
                isActive = true;
            }
        }

        return isActive;
    }

    public class PerkData
    {
        public Perk perk;
        public Perk.Data activePerkData;

        public PerkData(Perk _perk, Perk.Data _activePerkData)
        {
            perk = _perk;
            activePerkData = _activePerkData;
        }
    }
}
