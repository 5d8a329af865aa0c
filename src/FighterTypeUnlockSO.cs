using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/SO/Fighter Type Unlock", order = 1)]
public class FighterTypeUnlockSO : ScriptableObject
{
    [Serializable]
    public enum UnlockGroup
    {
        /// <summary>
        /// NONE is set to 99 so it stays clear of the real groups. SearchUnlockGroup returns null
        /// for it.
        /// </summary>
        SS_MALE, SS_FEMALE, TH_MALE, TH_FEMALE, TH_DUMB, DW_MALE, DW_FEMALE, SP_MALE, SP_FEMALE, TH_COWARD, NONE = 99
    }

    [Serializable]
    public class UnlockGroupSerializableContent
    {
        public UnlockGroup unlockGroup;
        /// <summary>
        /// Names the group that must be available before this one can be offered for purchase. NONE
        /// means it is never offered.
        /// </summary>
        public UnlockGroup unlockGroupForUnlockByInApp = UnlockGroup.NONE;
        public int hqLevel;
        public Sprite sprite;
        public string pathFullBody;
        public FighterTypes fighterType;
        public bool comingSoon;
        [Range(0, 1)] public float previewLifeStat;
        [Range(0, 1)] public float previewAgility;
        [Range(0, 1)] public float previewOffensive;
        [Range(0, 1)] public float previewDefensive;
        public Sprite bestStatSprite;
        public string bestStatKey;
        public Sprite worstStatSprite;
        public string worstStatKey;
    }

    [Serializable]
    public class SerializableContent
    {
        public string visualPrefab;
        public UnlockGroup unlockGroup;
        public FighterTypes fighterType;
        public Rarity[] rarities;

        /// <summary>
        /// true si °rarities° contiene la rareza pasada por parametro
        /// </summary>
        /// <param name="_rarity"></param>
        /// <returns></returns>
        public bool ContainsRarity(Rarity _rarity)
        {
            bool result = false;

            // Keeps scanning after a match. Null rarities throws.
            for (int i = 0; i < rarities.Length; i++)
            {
                if (_rarity == rarities[i])
                {
                    result = true;
                }
            }

            return result;
        }

        public override string ToString()
        {
            string rari = "[";

            for (int i = 0; i < rarities.Length; i++)
            {
                rari += rarities[i].ToString() + " ";
            }
            rari += "]";
            return string.Format("{0} Type: {1} Rarities: {2}", visualPrefab, fighterType, rari);
        }

    }

    public UnlockGroupSerializableContent[] unlockGroups;
    public SerializableContent[] unlockContent;

    public FighterTypeUnlockSO.SerializableContent SearchFighterUnlock(string _visualPrefab)
    {
        FighterTypeUnlockSO.SerializableContent result = null;
        // Returns the first match, or null if nothing matches.
        for (int i = 0; i < this.unlockContent.Length; i++)
        {
            if (this.unlockContent[i].visualPrefab == _visualPrefab)
            {
                result = this.unlockContent[i];
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Retorna una lista con los tipos de fighters que hay desbloqueados para ese nivel de hq.
    /// </summary>
    /// <param name="_hqLevel"></param>
    /// <returns></returns>
    public List<FighterTypes> GetFighterTypesAtHqLevel(int _hqLevel, bool ignoreComingSoonFighters = false)
    {
        List<FighterTypes> result = new List<FighterTypes>();

        for (int i = 0; i < unlockContent.Length; i++)
        {
            // A group missing from unlockGroups yields int.MaxValue, so it never unlocks by level.
            int requeridHqLevel = RequiredHqLevel(unlockContent[i].unlockGroup);
            // IsComingSoon throws for a group missing from unlockGroups, or for NONE, but only
            // when ignoreComingSoonFighters is true.
            bool isComingSoonFighter = ignoreComingSoonFighters && IsComingSoon(unlockContent[i].unlockGroup);

            if (!isComingSoonFighter)
            {
                // A purchased group counts as unlocked at any HQ level.
                if (requeridHqLevel <= _hqLevel || IsUnlockByInApp(unlockContent[i].unlockGroup))
                {
                    // Several prefabs can share a type, so each type is added only once.
                    if (!result.Contains(unlockContent[i].fighterType))
                    {
                        result.Add(unlockContent[i].fighterType);
                    }
                }
            }
        }

        return result;
    }

    public int GetFirstHqLevelForFighterType(FighterTypes _type)
    {
        // Stays int.MaxValue when no entry has this type.
        int result = int.MaxValue;

        for (int i = 0; i < unlockContent.Length; i++)
        {
            if (unlockContent[i].fighterType == _type)
            {
                int requiredHqLevel = RequiredHqLevel(unlockContent[i].unlockGroup);
                result = Mathf.Min(requiredHqLevel, result);
            }
        }

        return result;
    }

    /// <summary>
    /// Retorna una lista de las clases que contienen el nombre de parametro
    /// </summary>
    /// <param name="_unlockGroup"></param>
    /// <returns></returns>
    public List<SerializableContent> GetUnlockedFighters(UnlockGroup _unlockGroup)
    {
        List<SerializableContent> result = new List<SerializableContent>();      

        for (int i = 0; i < unlockContent.Length; i++)
        {
            bool equalUnlockGroup = this.unlockContent[i].unlockGroup == _unlockGroup;

            if (equalUnlockGroup)
            {
                result.Add(unlockContent[i]);
            }
        }

        return result;
    }

    /// <param name="_hqLevel"></param>
    /// <param name="_fighterType">If, FighterTypes.ALL return all the classes</param>
    /// <param name="_rarity"> If, Rarity.NONE, return all the rarities</param>
    /// <param name="_unlockGroupType"> If, UnlockGroup.NONE, return all unlocked groups </param>
    /// <param name="_exist"> If true, the were fighters of _rarity in this hq level</param>
    /// <returns> List of clases meet with the criteria</returns>
    public List<SerializableContent> GetUnlockedFighters(int _hqLevel, FighterTypes _fighterType, Rarity _rarity, UnlockGroup _unlockGroupType, out bool _exist)
    {
        List<SerializableContent> result = new List<SerializableContent>();

        _exist = false;

        for (int i = 0; i < unlockContent.Length; i++)
        {                      
            int requiredHqLevel = RequiredHqLevel(unlockContent[i].unlockGroup);
            bool isUnlockLevel = requiredHqLevel <= _hqLevel;
            // Each filter matches everything when given its wildcard: Rarity.NONE,
            // FighterTypes.ALL or UnlockGroup.NONE.
            bool matchRarity = _rarity != Rarity.NONE ? unlockContent[i].ContainsRarity(_rarity) : true;
            bool matchUnlockGroup = _unlockGroupType == unlockContent[i].unlockGroup || _unlockGroupType == UnlockGroup.NONE;
            bool matchFighterType = _fighterType != FighterTypes.ALL ? unlockContent[i].fighterType == _fighterType : true;
            bool isNotComingSoon = true;

            UnlockGroupSerializableContent unlockGroup = SearchUnlockGroup(unlockContent[i].unlockGroup);
            // An entry with no configured group counts as not coming soon.
            if (unlockGroup != null)
            {
                isNotComingSoon = !unlockGroup.comingSoon;
            }

            if (isUnlockLevel || IsUnlockByInApp(unlockContent[i].unlockGroup))
            {
                if (matchRarity)
                {
                    if (matchFighterType)
                    {
                        if (matchUnlockGroup)
                        {
                            if (isNotComingSoon)
                            {
                                result.Add(unlockContent[i]);
                            }
                        }
                    }
                }
            }
        }

        _exist = result.Count > 0;

        return result;
    }

    /// <summary>
    /// Retorna el sprite para ese unlock group
    /// </summary> 
    public Sprite GetSpriteFullBody(UnlockGroupSerializableContent _UnlockGroup)
    {
        Sprite sprite = Resources.Load<Sprite>(_UnlockGroup.pathFullBody);
        if (sprite == null)
        {

        }
        return sprite;
    }

    public UnlockGroupSerializableContent[] GetUnlocksGroups()
    {
        return this.unlockGroups;
    }

    /// <summary>
    /// Retorna los fightersunlock games group, segun el hqlevel,(si el hq es mayor o igual al requerido)
    /// </summary>
    /// <param name="_hqLevel"></param>
    /// <returns></returns>
    public UnlockGroupSerializableContent[] GetUnlocksGroups(int _hqLevel)
    {
        List<UnlockGroupSerializableContent> list = new List<UnlockGroupSerializableContent>();

        for (int i = 0; i < this.unlockGroups.Length; i++)
        {
            UnlockGroupSerializableContent myContent = this.unlockGroups[i];
            // Includes groups unlocked by purchase even when the HQ level is below the group's
            // level.
            if (_hqLevel >= myContent.hqLevel || GameFSM.gameData.IsFighterUnlocked(myContent.unlockGroup))
            {
                list.Add(myContent);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Retorna la lista de unlockgroups segun el hqlevel
    /// </summary>
    /// <param name="_hqLevel"></param>
    /// <param name="list"></param>
    /// <returns></returns>
    public List<UnlockGroup> GetUnlocksGroups(int _hqLevel, bool list)
    {
        List<UnlockGroup> toReturn = new List<UnlockGroup>();
        for (int i = 0; i < this.unlockGroups.Length; i++)
        {
            UnlockGroupSerializableContent myContent = this.unlockGroups[i];
            if (_hqLevel >= myContent.hqLevel || GameFSM.gameData.IsFighterUnlocked(myContent.unlockGroup))
            {
                toReturn.Add(myContent.unlockGroup);
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Retorna el nivel de hq que se necesita antes de desbloquear el unlockgroup al que pertenece
    /// </summary>
    /// <param name="_unlockGroup"></param>
    /// <returns></returns>
    public int RequiredHqLevel(UnlockGroup _unlockGroup)
    {
        // int.MaxValue for NONE or an unknown group, so "required <= level" is never true for it.
        int result = int.MaxValue;

        UnlockGroupSerializableContent myGroup = SearchUnlockGroup(_unlockGroup);

        if (myGroup != null)
        {
            result = myGroup.hqLevel;
        }
        return result;
    }

    /// <summary>
    /// Return true if the unlock group provided is unlock by in app
    /// </summary>
    /// <param name="_unlockGroup"></param>
    /// <returns></returns>
    public bool IsUnlockByInApp(UnlockGroup _unlockGroup)
    {
        bool result = false;

        UnlockGroupSerializableContent myGroup = SearchUnlockGroup(_unlockGroup);

        if (myGroup != null)
        {
            // Checks the saved unlock state, which holds both purchased and level-based
            // registrations.
            result = GameFSM.gameData.IsFighterUnlocked(myGroup.unlockGroup);
        }

        return result;
    }

    public bool IsComingSoon(UnlockGroup _unlockGroup)
    {
        // Throws NullReferenceException when the group is NONE or not configured.
        UnlockGroupSerializableContent myGroup = SearchUnlockGroup(_unlockGroup);

        return myGroup.comingSoon;
    }

    /// <summary>
    /// Retorna el UnlockGroupSerializableContent al que pertenece el UnlockGroup dado
    /// </summary>
    /// <param name="_unlockGroup"></param>
    /// <returns></returns>
    public UnlockGroupSerializableContent SearchUnlockGroup(UnlockGroup _unlockGroup)
    {
        UnlockGroupSerializableContent result = null;

        if (_unlockGroup == UnlockGroup.NONE)
        {
            return result;
        }

        for (int i = 0; i < this.unlockGroups.Length; i++)
        {
            if (this.unlockGroups[i].unlockGroup == _unlockGroup)
            {
                result = this.unlockGroups[i];
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Desbloquea un Grupo para poder tenerlo disponible ante los cambios de ciudad y entrenamiento
    /// </summary>
    /// <param name="_unlockGroup"></param>
    public void UnlockByInApp(UnlockGroup _unlockGroup)
    {
        // Throws if the group is not configured. Both registrations are made, so purchase checks
        // and general unlock checks both see it.
        UnlockGroupSerializableContent myGroup = SearchUnlockGroup(_unlockGroup);

        GameFSM.gameData.RegisterNewFighterUnlockedByInApp(myGroup.unlockGroup);

        GameFSM.gameData.RegisterNewFighterUnlocked(myGroup.unlockGroup);
    }

    /// <summary>
    /// Devuelve el unlockGroup que se debe desbloquear por InApp, en caso de que no haya ninguno, ya este comprado o ninguno que se pueda desbloquear por InApp devuelve null
    /// </summary>
    /// <returns></returns>
    public UnlockGroupSerializableContent SearchNextGroupToBeUnlockeByInApp(int hqLevel)
    {
        UnlockGroupSerializableContent searchedGroup = null;

        int minHqLevel = int.MaxValue;

        for (int i = 0; i < this.unlockGroups.Length; i++)
        {
            UnlockGroupSerializableContent myGroup = this.unlockGroups[i];

            if (GameFSM.gameData.IsFighterUnlocked(myGroup.unlockGroup))
            {
                continue;
            }

            UnlockGroupSerializableContent requiredGroup = this.SearchUnlockGroup(myGroup.unlockGroupForUnlockByInApp);

            if (requiredGroup == null)
            {
                continue;
            }

            int groupRequiredHqLevel = RequiredHqLevel(myGroup.unlockGroup);

            int requiredGroupRequiredHqLevel = RequiredHqLevel(requiredGroup.unlockGroup);
            bool requiredGroupUnlocked = IsUnlockByInApp(requiredGroup.unlockGroup);

            // The prerequisite counts as met if its HQ level is reached or it is already unlocked.
            bool falseForUnlockableByTeam = requiredGroupRequiredHqLevel <= hqLevel ? true : requiredGroupUnlocked;

            if (falseForUnlockableByTeam && groupRequiredHqLevel < minHqLevel)
            {
                minHqLevel = groupRequiredHqLevel;
                searchedGroup = myGroup;
            }
        }

        return searchedGroup;
    }

    /// <summary>
    /// Devuelve un unlockGroup que se puede desbloquear por InApp de forma aleatoria, en caso de que no haya ninguno, ya este comprado o ninguno que se pueda desbloquear por InApp devuelve null
    /// </summary>
    /// <returns></returns>
    public UnlockGroupSerializableContent RandomGroupToBeUnlockeByInApp(int hqLevel, int seed)
    {
        List<UnlockGroupSerializableContent> groups = new List<UnlockGroupSerializableContent>();

        int minHqLevel = int.MaxValue;

        for (int i = 0; i < this.unlockGroups.Length; i++)
        {
            UnlockGroupSerializableContent myGroup = this.unlockGroups[i];

            if (GameFSM.gameData.IsFighterUnlocked(myGroup.unlockGroup))
            {
                continue;
            }

            UnlockGroupSerializableContent requiredGroup = this.SearchUnlockGroup(myGroup.unlockGroupForUnlockByInApp);

            if (requiredGroup == null)
            {
                continue;
            }

            // This compares the prerequisite group's HQ level, not the candidate's own level.
            int groupRequiredHqLevel = RequiredHqLevel(requiredGroup.unlockGroup);
            bool requiredGroupUnlocked = IsUnlockByInApp(requiredGroup.unlockGroup);

            bool falseForUnlockableByTeam = groupRequiredHqLevel <= hqLevel ? true : requiredGroupUnlocked;
            if (falseForUnlockableByTeam && groupRequiredHqLevel < minHqLevel)
            {
                minHqLevel = groupRequiredHqLevel;
                groups.Add(myGroup);
            }
        }

        UnlockGroupSerializableContent selectedGroup = null;
        if(groups.Count>0)
        {
            // Saves and restores Unity's global random state, so the same seed always picks the
            // same group without disturbing other random calls.
            UnityEngine.Random.State originalState = UnityEngine.Random.state;
            UnityEngine.Random.InitState(seed);
            int index = UnityEngine.Random.Range(0, groups.Count);

            selectedGroup = groups[index];
            UnityEngine.Random.state = originalState;
        }

        return selectedGroup;
    }
}
