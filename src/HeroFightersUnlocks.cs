/*
 * Holds the hero list and per-level level-up data. Heroes are classified by the resource type of
 * the first entry in costToUnlockByResources: LEONIDAS_HERO_TOKEN marks heroes and
 * MINOTAURO_HERO_TOKEN marks creatures. The Has methods build those lists and check each entry's
 * unlock state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeroFightersUnlocks : ScriptableObject
{
    [Serializable]
    public class LevelUpData
    {
        /// <summary>
        /// Package cost and count for one level. The list index is the level that the getters below
        /// receive.
        /// </summary>
        public GFFResourcesCollection[] costPerPackage;
        public int numberOfPackages;
        public float time;
    }

    public List<HeroFigtherSO> heroes = new List<HeroFigtherSO>();
    public List<LevelUpData> levelUpData = new List<LevelUpData>();

    public HeroFigtherSO GetHeroByName(string _name)
    {
        HeroFigtherSO result = null;
        for (int i = 0; i < this.heroes.Count; i++)
        {
            // There is no break, so with duplicate names the last match wins. It returns null when
            // no hero matches.
            if (this.heroes[i].GetName() == _name)
            {
                result = this.heroes[i];
            }
        }
        return result;
    }

    public int GetCurrentLevelTotalPackages(int _level)
    {
        // The level is used directly as a list index, so values outside 0 to Count-1 throw
        // ArgumentOutOfRangeException.
        return this.levelUpData[_level].numberOfPackages;
    }

    public GFFResourcesCollection[] GetCurrentPackageCost(int _level)
    {
        return this.levelUpData[_level].costPerPackage;
    }

    public List<HeroFigtherSO> GetAllHeros()
    {
        List<HeroFigtherSO> list = new List<HeroFigtherSO>();
        for (int i = 0; i < this.heroes.Count; i++)
        {
            // Every hero needs at least one entry in costToUnlockByResources, or indexing [0]
            // throws.
            if (this.heroes[i].costToUnlockByResources[0].type == ResourceTypes.LEONIDAS_HERO_TOKEN)
            {
                list.Add(this.heroes[i]);
            }
        }
        return list;
    }

    public List<HeroFigtherSO> GetAllCriatures()
    {
        List<HeroFigtherSO> list = new List<HeroFigtherSO>();
        for(int i = 0; i < this.heroes.Count; i++)
        {
            if(this.heroes[i].costToUnlockByResources[0].type == ResourceTypes.MINOTAURO_HERO_TOKEN)
            {
                list.Add(this.heroes[i]);
            }
        }

        return list;
    }

    public bool HasAllHeroesUnlocks()
    {
        // An empty hero list gives true, because the loop never finds a locked entry.
        bool result = true;
        List<HeroFigtherSO> list = this.GetAllHeros();
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].isUnlocked())
            {
                result = false;
                break;
            }
        }
        return result;
    }

    public bool HasAllCriaturesUnlocks()
    {
        bool result = true;
        List<HeroFigtherSO> list = this.GetAllCriatures();
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].isUnlocked())
            {
                result = false;
                break;
            }
        }
        return result;
    }

    public bool HasXenaUnlock()
    {
        bool result = false;
        for (int i = 0; i < this.heroes.Count; i++)
        {
            // The first hero priced in XENA_TOKEN decides the result. It is false when no hero
            // uses that token.
            if (this.heroes[i].costToUnlockByResources[0].type == ResourceTypes.XENA_TOKEN)
            {
                result = this.heroes[i].isUnlocked();
                break;
            }
        }
        return result;
    }

    public ResourceTypes[] GetAllHerosResources()
    {
        List<ResourceTypes> list = new List<ResourceTypes>();

        for (int i = 0; i < this.heroes.Count; i++)
        {
            // Skips heroes marked notAvailable and removes duplicates while keeping first-seen
            // order. For example, token types A, B, A give [A, B].
            if (!this.heroes[i].notAvailable && !list.Contains(this.heroes[i].costToUnlockByResources[0].type))
            {
                list.Add(this.heroes[i].costToUnlockByResources[0].type);
            }
        }

        ResourceTypes[] result = new ResourceTypes[list.Count];
        for (int j = 0; j < list.Count; j++)
        {
            result[j] = list[j];
        }
        return result;
    }
}
