/*
 * Describes one live event as a collection entry, read from JSON through Newtonsoft and edited in
 * the Unity inspector. Authored fields hold text keys, asset paths, the ids of the linked carnival
 * and live matches, extra rewards and two prerequisite lists. The carnival, chained match and live
 * matches objects are kept out of JSON and attached at runtime through the Set methods. SetDates
 * supplies the preview, start and end moments that the time checks compare with server time, and
 * the end date also feeds the event-data id and the fixed seed. MeetConditions checks
 * prerequisites in order and stops at the first failure, while IsValid collects every authoring
 * error into one string.
 */
using System;
using Reborn.City;
using Reborn.Singletons;
using UnityEngine;

[Serializable]
public class SerializableLiveEvent : CollectionEntry
{

    /// <summary>
    /// Localization key for the HQ-level failure message, formatted with the required level.
    /// </summary>
    public const string PRE_REQUIREMENT_HQ_LEVEL_ERROR = "PRE_REQUIREMENT_HQ_LEVEL_ERROR_KEY";

#pragma warning disable CS0414

    /// <summary>
    /// Shown only in the inspector; JsonIgnore keeps it out of the JSON.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [TextArea]
    [SerializeField]
    private String developerNotes;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private LiveMatchesType m_liveMatchesType;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_titleKey;
    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_descKey;
    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_tag;
    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_imageUrl;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_cityPrefabButtonPath;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_rouletteId;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private string m_liveMatchesId;

    /// <summary>
    /// Counter raised by UpdateVersion and serialized with the rest of the entry.
    /// </summary>
    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private int m_version;


    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    private GFFResourcesCollection[] m_extraFixedRewardsAllMatches;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    public PreRequiremenets[] m_publicPreRequeriemtns;

    [Newtonsoft.Json.JsonProperty]
    [SerializeField]
    public PreRequiremenets[] m_privatePreRequeriemtns;

#pragma warning restore CS0414

    #region Editor Visible

    /// <summary>
    /// These three objects are JsonIgnore, so they are never read from the JSON data and are filled
    /// through the matching Set methods.
    /// </summary>
    [Header("Don't fill behind this point. It's autoconfigured")]
    [Newtonsoft.Json.JsonIgnore]
    [SerializeField]
    private SerializableCarnival m_carnival;

    [Newtonsoft.Json.JsonIgnore]
    [SerializeField]
    private SerializableChainedMatch m_chainedMatch;

    [Newtonsoft.Json.JsonIgnore]
    [SerializeField]
    private SerializableLiveMatches m_liveMatches;

    #endregion

    /// <summary>
    /// Not serialized, so these stay at the DateTime default until SetDates runs; until then
    /// CanBePreviewed, HasStarted and HasFinished all return true.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public DateTime PreviewDateTime { get; private set; }
    [Newtonsoft.Json.JsonIgnore]
    public DateTime StartDateTime { get; private set; }
    [Newtonsoft.Json.JsonIgnore]
    public DateTime EndDateTime { get; private set; }


    /// <summary>
    /// Resource types accepted for the all-matches extra rewards; IsValid checks reward types
    /// against this list.
    /// </summary>
    private ResourceTypes[] validAllMatchesResource =
    {
        ResourceTypes.MINOTAURO_HERO_TOKEN,
        ResourceTypes.LEONIDAS_HERO_TOKEN,
        ResourceTypes.XENA_TOKEN,

        ResourceTypes.TICKET_MULTIPLAYER_GOLD,
        ResourceTypes.TICKET_MULTIPLAYER_SILVER,

        ResourceTypes.TOKEN_MULTIPLAYER_GOLD,
        ResourceTypes.TOKEN_MULTIPLAYER_SILVER,
        ResourceTypes.TOKEN_MULTIPLAYER_WOOD,

        ResourceTypes.TOKEN_CHALLENGE_GOLD,
        ResourceTypes.TOKEN_CHALLENGE_SILVER,
        ResourceTypes.TOKEN_CHALLENGE_WOOD,

        ResourceTypes.MINOTAURO_HERO_TOKEN,
        ResourceTypes.FORGESTONE,

        ResourceTypes.HALLOWEEN_REGULAR_KEY,
        ResourceTypes.HALLOWEEN_SPECIAL_KEY,
        ResourceTypes.HALLOWEEN_SPECIAL_TICKET,

        ResourceTypes.CHRISTMAS_REGULAR_KEY,
        ResourceTypes.CHRISTMAS_SPECIAL_KEY,
        ResourceTypes.CHRISTMAS_SPECIAL_TICKET,

        ResourceTypes.VALENTINES_REGULAR_KEY,
        ResourceTypes.VALENTINES_SPECIAL_KEY,
        ResourceTypes.VALENTINES_SPECIAL_TICKET,

        ResourceTypes.SUMMER_REGULAR_KEY,
        ResourceTypes.SUMMER_SPECIAL_KEY,
        ResourceTypes.SUMMER_SPECIAL_TICKET,

        ResourceTypes.WEEKEND_REGULAR_KEY,
        ResourceTypes.WEEKEND_SPECIAL_KEY,
        ResourceTypes.WEEKEND_SPECIAL_TICKET
    };
    public bool CanBePreviewed()
    {
        // All three checks use server time, not device time, and include the boundary moment: at
        // exactly StartDateTime, HasStarted is true.
        return TimeManager.Instance.GetServerTime() >= PreviewDateTime;
    }
    public bool HasStarted()
    {
        return TimeManager.Instance.GetServerTime() >= StartDateTime;
    }

    public bool HasFinished()
    {
        return TimeManager.Instance.GetServerTime() >= EndDateTime;
    }

    public GFFResourcesCollection[] GetExtraResourcestoAllCombats()
    {
        return m_extraFixedRewardsAllMatches;
    }

    public string GetId()
    {
        return id;
    }
    public string GetEventDataID()
    {
        // Combines the id with the end date's string form, so the same event run with a different
        // end date maps to different saved data.
        return string.Format("{0}_{1}", GetId(), EndDateTime.ToString());
    }
    public string GetTag()
    {
        return m_tag;
    }

    public string GetTitleKey()
    {
        return m_titleKey;
    }

    public string GetDescKey()
    {
        return m_descKey;
    }

    public string GetImgUrl()
    {
        return m_imageUrl;
    }

    public string GetCityButtonPath()
    {
        return m_cityPrefabButtonPath;
    }

    public void SetDates(DateTime previewDate, DateTime startDate, DateTime endDate)
    {
        PreviewDateTime = previewDate;
        StartDateTime = startDate;
        EndDateTime = endDate;
    }
    public int GetVersion()
    {
        return m_version;
    }
    public void UpdateVersion()
    {
        m_version++;
    }
    /// <summary>
    /// The cast keeps only the low 32 bits of the tick count, so the seed can be negative; it
    /// depends only on the end date, so every call for the same run gives the same seed.
    /// </summary>
    public int GetFixedSeed()
    {
        return (int)EndDateTime.Ticks;
    }

    #region Carnival

    /// <summary>
    /// Returns the authored roulette id, which is separate from the attached carnival object.
    /// </summary>
    public string GetCarnivalId()
    {
        return m_rouletteId;
    }

    public void SetCarnival(SerializableCarnival carnival)
    {
        m_carnival = carnival;
    }

    public SerializableCarnival GetCarnival()
    {
        return m_carnival;
    }
    public bool ThereIsACanival()
    {
        // An attached carnival with an empty id counts as none.
        return m_carnival != null && !String.IsNullOrEmpty(m_carnival.id);
    }

    public ResourceTypes GetResourceTypeForCarnivalResource(CarnivalResources _seasonResource)
    {
        // Any CarnivalResources value not listed below returns this fallback. The switch reads
        // m_carnival without a null check, so ThereIsACanival must be true first; the key types
        // come from the first entry of each chest's cost list.
        ResourceTypes resourceType = ResourceTypes.HALLOWEEN_SPECIAL_TICKET;

        switch (_seasonResource)
        {
            case CarnivalResources.Ticket:
                resourceType = m_carnival.GetCarnivalSpinCost().type;
                break;
            case CarnivalResources.NormalKey:
                resourceType = m_carnival.GetSmallChestResourcesToBuy()[0].type;
                break;
            case CarnivalResources.SpecialKey:
                resourceType = m_carnival.GetSpecialChestResourcesToBuy()[0].type;
                break;
        }

        return resourceType;
    }

    #endregion

    #region Live Matches
    public string GetLiveMatchesId()
    {
        return m_liveMatchesId;
    }

    public LiveMatchesType GetLiveMatchesType()
    {
        return m_liveMatchesType;
    }

    public void SetLiveMatches(SerializableLiveMatches liveMatches)
    {
        m_liveMatches = liveMatches;
    }

    public bool ThereIsLiveMathes()
    {
        // Same rule as for the carnival: an attached object with an empty id counts as missing.
        return (m_liveMatches != null && !String.IsNullOrEmpty(m_liveMatches.id));
    }

    public bool ThereIsLiveMathesAndCanBePlayed()
    {
        // Also requires the chained match and its stages array to exist; an empty stages array
        // still passes here.
        return (ThereIsLiveMathes() && GetChainedMatch() != null && GetChainedMatch().stages != null);
    }

    public SerializableLiveMatches GetLiveMatches()
    {
        return m_liveMatches;
    }

    public SerializableChainedMatch.Stage GetStage(int _stageIndex)
    {
        // Player progress is fetched by the plain id and must exist; the HQ level recorded when
        // the player joined is passed along with the stage index.
        LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(id);
        return m_chainedMatch.GetStage(_stageIndex, liveEventData.playerHqLevelWhenJoined);
    }

    /// <summary>
    /// Use it only for fixed matches
    /// </summary>
    public BaseMatch GetStageBaseMatch(int _stageIndex)
    {
        // Returns null until SetChainedMatch has marked the chained match as configured.
        BaseMatch match = null;
        if (!m_chainedMatch.IsConfigured)
            return match;

        match = m_chainedMatch.GetConfiguredMatch(_stageIndex);

        return match;
    }
    public MatchSnapshot GenerateStageMatchSnapshot(int _stageIndex, MatchsFactory.GenerationDataForSnapshots _generationData = null)
    {
        if (!m_chainedMatch.IsConfigured)
            return null;

        // Needs saved live event data for this id; the join-time HQ level and the optional
        // generation data go to the chained match.
        LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(id);
        MatchSnapshot stage = m_chainedMatch.GenerateMatchSnapshot(_stageIndex, liveEventData.playerHqLevelWhenJoined, _generationData);

        return stage;
    }
    public SerializableChainedMatch GetChainedMatch()
    {
        return m_chainedMatch;
    }

    public void SetChainedMatch(SerializableChainedMatch chainedMatch)
    {
        // Attaching the match also sets IsConfigured, which GetStageBaseMatch and
        // GenerateStageMatchSnapshot require; passing null throws on this line.
        m_chainedMatch = chainedMatch;
        m_chainedMatch.IsConfigured = true;
    }




    #endregion


    #region PreRequiremenets

    private bool MeetConditions(PreRequiremenets[] _preRequirements, out string _error)
    {
        _error = null;
        // A null list means there are no prerequisites, so the conditions count as met with no
        // error.
        bool meet = true;
        if (_preRequirements == null)
            return meet;

        // For example, with HQ level 5 and an HQ_LEVEL entry of 7, the error is the localized
        // message with "7" and the loop stops; later entries are not checked.
        for (int i = 0; i < _preRequirements.Length; i++)
        {
            PreRequiremenets preRequiremenets = _preRequirements[i];

            //HQ LEVEL
            if (preRequiremenets.preRequirementType == PreRequirementsTypes.HQ_LEVEL)
            {
                int playerHqLevel = GameFSM.gameData.GetHqLevel();

                if (playerHqLevel < preRequiremenets.preRequirementValue)
                {
                    _error = RebornLocalization.Get(PRE_REQUIREMENT_HQ_LEVEL_ERROR, preRequiremenets.preRequirementValue.ToString());
                    meet = false;
                }
            }

            //TUTORIAL IS COMPLETED
            else if (preRequiremenets.preRequirementType == PreRequirementsTypes.TUTORIAL_COMPLETED)
            {
                bool tutorialCompleted = false;

                // When tutorials are disabled in GameFSM, a tutorial prerequisite always passes;
                // preRequirementText names the tutorial to check.
                if (GameFSM.Instance.enableTutorial)
                    tutorialCompleted = GameFSM.gameData.IsTutorialCompleted(preRequiremenets.preRequirementText);
                else
                    tutorialCompleted = true;  //Cuando está deshabilitado el tutorial, se tiene que dar por cumplida la condición

                if (!tutorialCompleted)
                {
                    // A tutorial failure returns false with a null error, so callers get no
                    // message text for it.
                    _error = null;
                    meet = false;
                }
            }

            // Entry types other than HQ_LEVEL and TUTORIAL_COMPLETED fall through without changing
            // the result.
            if (!meet)
                break;
        }

        return meet;
    }

    /// <summary>
    /// The public and private lists follow the same rules; only the array checked differs.
    /// </summary>
    public bool MeetPublicPreRequiremenets(out string _error)
    {
        _error = null;
        bool meet = MeetConditions(m_publicPreRequeriemtns, out _error);

        return meet;
    }

    public bool MeetPrivatePreRequiremenets(out string _error)
    {
        _error = null;
        bool meet = MeetConditions(m_privatePreRequeriemtns, out _error);

        return meet;
    }

    [Serializable]
    public class PreRequiremenets
    {
        /// <summary>
        /// preRequirementValue is read only for HQ_LEVEL, and preRequirementText only for
        /// TUTORIAL_COMPLETED.
        /// </summary>
        public PreRequirementsTypes preRequirementType;
        public int preRequirementValue;
        public string preRequirementText;
    }

    public enum PreRequirementsTypes
    {
        NONE,
        HQ_LEVEL,
        VIP_PLAYER,
        DIVISION,
        TUTORIAL_COMPLETED
    }

    #endregion

    #region Code Valitation
    /// <summary>
    /// Appends a description for each failed check to error, keeping the caller's existing text,
    /// and returns false if any check failed.
    /// </summary>
    public bool IsValid(ref string error)
    {
        bool result = true;
        bool hasTitleKey = !string.IsNullOrEmpty(m_titleKey);
        bool hasDescKey = !string.IsNullOrEmpty(m_descKey);
        bool hasCityButtonPath = false;
        bool extraRewardsQuantityGreaterThanZero = true;
        bool extraRewardsTypeIsIncludeInTheGame = false;

        // An empty path means no city button is needed and counts as valid; otherwise the prefab
        // must load from Resources.
        if (string.IsNullOrEmpty(m_cityPrefabButtonPath))
        {
            hasCityButtonPath = true;
        }
        else
        {
            LoadOne<GameObject>(m_cityPrefabButtonPath, out hasCityButtonPath);
        }

        // With no extra rewards, both reward checks pass; otherwise every reward needs a quantity
        // above zero, and the reward types are checked against validAllMatchesResource.
        if (m_extraFixedRewardsAllMatches.Length > 0)
        {
            for (int i = 0; i < m_extraFixedRewardsAllMatches.Length; i++)
            {
                if (m_extraFixedRewardsAllMatches[i].quantity <= 0)
                {
                    extraRewardsQuantityGreaterThanZero = false;
                    break;
                }
            }

            for (int i = 0; i < m_extraFixedRewardsAllMatches.Length; i++)
            {
                for (int j = 0; j < validAllMatchesResource.Length; j++)
                {
                    if (m_extraFixedRewardsAllMatches[i].type == validAllMatchesResource[j])
                    {
                        extraRewardsTypeIsIncludeInTheGame = true;
                        break;
                    }
                }
            }
        }
        else
            extraRewardsTypeIsIncludeInTheGame = true;


        if (!hasTitleKey)
        {
            error += " The Title key is empty ";
        }

        if (!hasDescKey)
        {
            error += " The Desc key is empty ";
        }

        if (!hasCityButtonPath)
        {
            error += " The city button prefab doesn't exist ";
        }

        if (!extraRewardsQuantityGreaterThanZero)
        {
            error += " The extra reward for all matches has quantity 0 ";
        }

        if (!extraRewardsTypeIsIncludeInTheGame)
        {
            error += " The extra reward for all matches type is not include in the game ";
        }

        if (!hasCityButtonPath || !hasDescKey || !extraRewardsQuantityGreaterThanZero || !hasTitleKey || !extraRewardsTypeIsIncludeInTheGame)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Loads an asset from Resources and reports through success whether it was found.
    /// </summary>
    private T LoadOne<T>(string _path, out bool success) where T : UnityEngine.Object
    {
        success = true;
        T t = Resources.Load<T>(_path);
        if (t == null)
        {
            success = false;
        }
        return t;
    }

    #endregion
}
