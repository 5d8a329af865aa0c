/*
 * Single-player event definition loaded as a collection entry, with the same date parsing and time
 * checks as the season event. It adds a chained-match configuration and public and private entry
 * requirements. Stage lookups and snapshot generation read the player's live event record for this
 * id, so the stage chosen depends on the HQ level stored when the player joined. Requirement
 * checks walk a requirement array and stop at the first unmet one, giving a localized message only
 * for HQ level failures.
 */
using UnityEngine;
using Reborn;
using System;
using System.Globalization;
using Newtonsoft.Json;

[System.Serializable]
public class SerializableSinglePlayerEvent : CollectionEntry {
    /// <summary>
    /// Localization key for the HQ level failure message; the required level is passed as its
    /// argument.
    /// </summary>
    public const string PRE_REQUIREMENT_HQ_LEVEL_ERROR = "PRE_REQUIREMENT_HQ_LEVEL_ERROR_KEY";    
    
    [JsonIgnore][TextArea] 
	public string developerNotes;

    //basic configuration
    public string previewDateString;
    public string startDateString;
    public string endDateString;    
    public long previewDate;
    public long expiredDate;
    public string titleKey;
    public string descriptionKey;
    public int fixedSeed;
    public string imgUrl;    
    public string cityButtonPrefabPath;
    public string worldMapPrefabPath;
    public FighterClassRestrictionsSV[] fighterClassRestrictions;
    public string eventSkinColorOverride;
    
    public SerializableChainedMatch chainedMatches;

    public enum BonusType {
        None,
        DoubleXP,
        DougleReward
    }

    public enum PreRequirementsTypes {
        NONE,
        HQ_LEVEL,
        VIP_PLAYER,
        DIVISION,
        TUTORIAL_COMPLETED
    }

    [System.Serializable]
    public class PreRequiremenets {
        public PreRequirementsTypes preRequirementType;
        public int preRequirementValue;
        public string preRequirementText;
    }

    public BonusType[] specialBonuses;
    public PreRequiremenets[] publicPreRequeriemtns;
    public PreRequiremenets[] privatePreRequeriemtns;
     

    /// <summary>
    /// Default MinValue until ConfigureDates succeeds for each one, which makes every time check
    /// true before then.
    /// </summary>
    [JsonIgnore]
    public DateTime PreviewDateTime { get; private set; }
    [JsonIgnore]
    public DateTime StartDateTime { get; private set; }
    [JsonIgnore]
    public DateTime EndDateTime { get; private set; }
    [JsonIgnore]
    public DateTime ExpireDateTime { get; private set; }

    //==============================================================================

    public string GetId() {
		return this.id;
	}

    public bool CanBePreviewed() {
        return (TimeManager.Instance.GetServerTime() >= PreviewDateTime);
    }

    public bool HasStarted() {
		return (TimeManager.Instance.GetServerTime() >= StartDateTime);
	}

	public bool HasFinished() {
        return TimeManager.Instance.GetServerTime() >= EndDateTime;
	}

	public bool HasExpired() {
        return TimeManager.Instance.GetServerTime() >= ExpireDateTime;
	}

    /// <summary>
    /// The live event data for this id is read without a null check, and unlike the methods below,
    /// this one does not test chainedMatches.IsConfigured.
    /// </summary>
    public SerializableChainedMatch.Stage GetStage( int _stageIndex)
    {
        LiveEventData liveEventdata = GameFSM.gameData.GetLiveEventData(this.id);

        SerializableChainedMatch.Stage stageData = chainedMatches.GetStage(_stageIndex, liveEventdata.playerHqLevelWhenJoined);

        return stageData;
    }

    public BaseMatch GetStageBaseMatch(int _stageIndex)
    {
        BaseMatch baseMatch = null;

        // Returns null instead of asking an unconfigured chained match.
        if(!chainedMatches.IsConfigured)
        {
            return baseMatch;
        }

        baseMatch = chainedMatches.GetConfiguredMatch(_stageIndex);

        return baseMatch;
    }

    public MatchSnapshot GenerateStageMatchSnapshot( int _stageIndex, MatchsFactory.GenerationDataForSnapshots _generationData = null)
    {
        if(!chainedMatches.IsConfigured)
        {
            return null;
        }

        LiveEventData liveEventdata = GameFSM.gameData.GetLiveEventData(this.id);

        // The HQ level recorded at join time, not the current one, selects the generated stage;
        // _generationData is passed through unchanged and may be null.
        MatchSnapshot match = chainedMatches.GenerateMatchSnapshot( _stageIndex, liveEventdata.playerHqLevelWhenJoined , _generationData);

        return match;
    }
    

    /// <summary>
    /// The null assignment satisfies the out rule; MeetConditions sets _error again itself.
    /// </summary>
    public bool MeetPublicPreRequiremenets(out string _error) {
        _error = null;
        return MeetConditions( publicPreRequeriemtns, out _error);
    }

    public bool MeetPrivatePreRequiremenets(out string _error) {
        _error = null;
        return MeetConditions(privatePreRequeriemtns, out _error);
    }

    private bool MeetConditions(PreRequiremenets[] _preRequirements, out string _error) {

        _error = null;
        bool meetPreRequirements = true;
        

        // No requirement array means the event has no conditions and always passes.
        if (_preRequirements == null) {
            return meetPreRequirements;
        }

        for(int i =0;i < _preRequirements.Length;i++) {

            PreRequiremenets preRequiremenets = _preRequirements[i];

            // Example: a requirement value of 5 with a current HQ level of 4 fails, and _error
            // becomes the localized message filled with "5".
            if(preRequiremenets.preRequirementType == PreRequirementsTypes.HQ_LEVEL) {
                int hqLevel = GameFSM.gameData.GetHqLevel();

                if(hqLevel < preRequiremenets.preRequirementValue) {
                    _error = RebornLocalization.Get( PRE_REQUIREMENT_HQ_LEVEL_ERROR, new string[] { preRequiremenets.preRequirementValue.ToString() });
                    meetPreRequirements = false;
                }
            }
            else if(preRequiremenets.preRequirementType == PreRequirementsTypes.TUTORIAL_COMPLETED) {

                bool tutorialCompleted = false;

                // With tutorials disabled globally, every tutorial requirement counts as
                // completed.
                if(GameFSM.Instance.enableTutorial == true){
                    tutorialCompleted = GameFSM.gameData.IsTutorialCompleted(preRequiremenets.preRequirementText);
                }else{
                    tutorialCompleted = true;
                }
                
                

                if(tutorialCompleted == false) {
                    // Tutorial failures return false with a null message, so callers cannot rely
                    // on _error being set.
                    _error = null;
                    meetPreRequirements = false;
                }                
            }


            // Stopping at the first failure keeps _error tied to that requirement; NONE,
            // VIP_PLAYER and DIVISION entries are not checked here and pass.
            if ( meetPreRequirements == false) {
                break;
            }
        }

        return meetPreRequirements;
    }

    /// <summary>
    /// Each string is parsed separately with the invariant culture; the result is true only if all
    /// three parse, and each failure is logged and leaves the old value.
    /// </summary>
    public bool ConfigureDates() {
        DateTime previewDateAux        = DateTime.MinValue;
        DateTime startDateAux           = DateTime.MinValue;
        DateTime endDateAux         = DateTime.MinValue;

        bool parsedPreviewDate = DateTime.TryParse(previewDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out previewDateAux);
        bool parsedStartDate        = DateTime.TryParse(startDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out startDateAux);
        bool parsedEndDate          = DateTime.TryParse(endDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out endDateAux);
        if (!parsedPreviewDate) {
            Debug.LogError(GetType().Name + ".ConfigureDates: Preview date can't be parsed: " + previewDateString);
        } else {
            PreviewDateTime = previewDateAux;
            previewDate = previewDateAux.ToUnixTime();
        }

        if (!parsedStartDate) {
            Debug.LogError(GetType().Name + ".ConfigureDates: Start date can't be parsed: " + startDateString);
        } else {
            StartDateTime        = startDateAux;
        }
        if (!parsedEndDate) {
            Debug.LogError(GetType().Name + ".ConfigureDates: End date can't be parsed: " + endDateString);
        } else {
            EndDateTime            = endDateAux;
            // Expiry is 15 days after the end; expiredDate gets the same instant via ToUnixTime.
            ExpireDateTime      = endDateAux.AddDays(15);
            expiredDate = endDateAux.AddDays(15).ToUnixTime();
        }

        return parsedPreviewDate && parsedStartDate && parsedEndDate;
    }

    //Utils
    public long ToEpoch ( DateTime dateTime) {
        return (long)(dateTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
    }

    public override string ToString() {
        return string.Format("[SerializableSinglePlayerEvent: PreviewDateTime={0}, StartDateTime={1}, EndDateTime={2}, ExpireDateTime={3}] Title: {4} Id: {5}", PreviewDateTime, StartDateTime, EndDateTime, ExpireDateTime, titleKey, id);
    }

    //==============================================================================
}
