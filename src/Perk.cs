/*
 * Clan perk asset holding a list of level entries, each with an unlock level and a bonus fraction
 * between 0 and 1. GetDataPerk picks the entry that a clan level qualifies for. The description
 * methods fill the localized text's [VALUE] and [COLOR] placeholders from a chosen entry.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "Perks/Perk", fileName = "Perk")]
public class Perk : ScriptableObject
{

    [System.Serializable]
    public class Data
    {
        public int availableAtLevel;
        [Range(0.0f, 1.0f)]
        public float bonusValue;
    }
    
    [SerializeField] private PerkType boosterType;
    [SerializeField] private Data[]   levels;
    [SerializeField] private Sprite   icon;
    [SerializeField] private string   nameKey;
    [SerializeField] private string   descKey;

    public Data[] Levels => levels;

    public PerkType BoosterType
    {
        get => boosterType;
        set => boosterType = value;
    }

    /// <summary>
    /// Treats the argument as 0-based and scans from the last entry, returning the first one whose
    /// unlock level is at most clanLevel + 1. Unlock levels 1, 3, 5 with clanLevel 3 give the
    /// level-3 entry; null comes back when no entry qualifies.
    /// </summary>
    public Data GetDataPerk(int _clanLevel)
    {
        var userLevel = _clanLevel + 1;
        for (int i = levels.Length-1; i >=0; i--)
        {
            if (levels[i].availableAtLevel <= userLevel)
            {
                return levels[i];
            }
        }

        return null;
    }

    public Sprite GetPerkIcon()
    {
        return icon;
    }

    public string GetPerkName()
    {
        return RebornLocalization.Get(nameKey);
    }

    public string GetPerkDesc(int clanLevel, int maxValue, bool active = true)
    {
        // Scales maxValue by the entry's fraction and rounds: maxValue 200 with a bonus of 0.15
        // gives 30. clanLevel indexes levels directly.
        var value = maxValue * levels[clanLevel].bonusValue;
        var valueInt = Mathf.RoundToInt(value);
        var localizatedDesc = RebornLocalization.GetAndReplace(descKey, "[VALUE]", string.Format("{0}", valueInt));
        localizatedDesc = SetActiveColor(active, localizatedDesc);
        return localizatedDesc;
    }

    public string GetPerkDesc(int clanLevel, bool active = true)
    {
        // Shows the fraction as a percentage, so 0.25 becomes "25%".
        var localizatedDesc = RebornLocalization.GetAndReplace(descKey, "[VALUE]", string.Format("{0}%",(levels[clanLevel].bonusValue*100).ToString()));
        localizatedDesc = SetActiveColor(active, localizatedDesc);
        return localizatedDesc;
    }

    private static string SetActiveColor(bool active, string localizatedDesc)
    {
        if (active)
        {
            localizatedDesc = localizatedDesc.Replace("[COLOR]", "#9754FFFF");
        }
        else
        {
            localizatedDesc = localizatedDesc.Replace("[COLOR]", "#9E9E9EFF");
        }

        return localizatedDesc;
    }

    public bool isActive(int perkLevel, int clanLevel)
    {
        return levels[perkLevel].availableAtLevel <= clanLevel;
    }

    public int GetPerkUnlockLevel(int level)
    {
        return levels[level].availableAtLevel;
    }
}
