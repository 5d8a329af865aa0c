using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class MapManagerGenerateChallengeState : FSM.FSMState
{

    private static readonly float MOVE_CAMERA_TIME_TO_NEW_CHALLENGE = 0.8f;

    public MatchDifficulties challengeDificulty = MatchDifficulties.NONE;

    // PREFAB DEL BOTON IN GAME
    public AbstractMissionButton challengeVisualPrefab;
    public GameObject challengeAppearParticles;
    public AudioClip challengeAppearSound;
    public RandomMatchesCollection[] possibleMatchesCollection;

    // -- these variables will be setted in Init
    private MapManager myOwner;
    private GameProgress.CampaignProgress campaignProgress;
    public List<RandomMissionButton> ChallengesButtonsCreated { get; private set; }

    public override void Init()
    {
        base.Init();
        // Runs before the list is recreated below, so buttons from an earlier Init are destroyed
        // rather than leaked.
        DestroyAllChallenges();
        myOwner = owner as MapManager;

        ParticleSystemManager.Instance.CacheParticleSystem(challengeAppearParticles, false);
        campaignProgress = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID);

        ChallengesButtonsCreated = new List<RandomMissionButton>();
        PlaceExistingChallenges(challengeDificulty);
    }

    public override void Enter(System.Collections.Hashtable _parameters)
    {
        base.Enter(_parameters);

        int iCanGenerate = 0;
        switch (challengeDificulty)
        {
            case MatchDifficulties.NORMAL:
                iCanGenerate = CheckCreationConditionsForNormalChallenges();
                if (iCanGenerate > 0)
                {
                    GenerateNormalChallenge(iCanGenerate);
                }
                break;
            case MatchDifficulties.HARD:
                iCanGenerate = CheckCreationConditionsForHardAndEpicChallenges(MatchDifficulties.HARD, true);
                if (iCanGenerate > 0)
                {
                    // Only one challenge is placed per Enter, even when several are pending. The
                    // pending count is decreased only once the progress bar callback runs.
                    GenerateHardOrEpicChallenge(MatchDifficulties.HARD, MapHud.Instance.progressOfNormalCombats, true);
                }
                break;
            case MatchDifficulties.EPIC:
                iCanGenerate = CheckCreationConditionsForHardAndEpicChallenges(MatchDifficulties.EPIC, true);
                if (iCanGenerate > 0)
                {
                    GenerateHardOrEpicChallenge(MatchDifficulties.EPIC, MapHud.Instance.progressOfHardCombats, true);
                }
                break;
        }

        // CHANGE STATE if not generated
        if (iCanGenerate <= 0)
        {
            ChangeState(myOwner.idleState, null);
        }
        // el delayed exit se encarga del cambio de estado
    }

    IEnumerator DelayedExit(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        ChangeState(myOwner.idleState, null);
    }

    public override void Exit(FSM.FSMState _nextState)
    {
        base.Exit(_nextState);
        SaveGameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Creates the UI buttons necesaries to show the random matches in the map already saved in the Game Data
    /// </summary>
    public void PlaceExistingChallenges(MatchDifficulties _difficulty)
    {
        // Loaded matches are checked in order: first for being too old, then against their
        // optional end date. Invalid ones, and ones whose match fails to load, are removed from
        // saved data.
        System.DateTime now = TimeManager.Instance.GetServerTime();
        int currentChallenges = 0;

        foreach (var mapPath in myOwner.paths)
        {
            // if this path is locked there is no challenge to create
            if (!mapPath.isUnlocked)
                break;

            // check path's battlepoints
            foreach (var mapMission in mapPath.randomMissions)
            {
                if (mapMission == null) continue;

                var match = campaignProgress.SearchExistingRandomMatch(mapPath.id, mapMission.transform, _difficulty);
                if (match != null)
                {
                    // check time to outdate and date to exit
                    bool matchIsStillValid = true;
                    if (match.IsTooOld(now))
                    {
                        matchIsStillValid = false;
                    }
                    else if (match.HasEndDate())
                    {
                        matchIsStillValid = !match.HasExpired(now);
                    }

                    // is not outdated instantiate UI
                    if (matchIsStillValid)
                    {
                        bool wasSuccesfullyCreated = CreateChallengeWorldMapButton(match, mapMission, currentChallenges);
                        if (wasSuccesfullyCreated)
                        {
                            currentChallenges++;
                        }
                        else
                        {
                            GameFSM.gameData.RemoveCampaignProgressRandomMatch(MapManager.DEFAULT_CAMPAIGN_ID, match.id);
                        }
                    }
                    // is outdated delete it
                    else
                    {
                        GameFSM.gameData.RemoveCampaignProgressRandomMatch(MapManager.DEFAULT_CAMPAIGN_ID, match.id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// COMMON NORMAL AND HARD METHOD, but each one has your own checkings
    /// 
    /// Checks if normal matches should be genarated
    /// </summary>
    public int CheckCreationConditionsForNormalChallenges()
    {
        int shouldBeGenerated = 0;

        // check if the player has a character
        if (GameFSM.gameData.fighters.Count == 0)
        {
            return shouldBeGenerated;
        }

        // check time between generation
        double hoursFrom = (TimeManager.Instance.GetServerTime() - campaignProgress.generateRandomMatchsDate).TotalHours;
        bool itsTimeToCreateNew = hoursFrom > myOwner.hoursToGenerateRandomMissions;
        if (itsTimeToCreateNew)
        {
            // check if is currently created in the path
            int progressPath = campaignProgress.pathProgress.Count;
            int maxInPath = myOwner.randomMissionCount[progressPath];
            int currentlyCreated = campaignProgress.GetRandomMatchsCount(this.challengeDificulty);
            // This can come out negative when more challenges exist than the cap allows; the
            // caller treats zero or less as nothing to generate.
            shouldBeGenerated = maxInPath - currentlyCreated;
        }

        return shouldBeGenerated;
    }

    /// <summary>
    /// COMMON NORMAL AND HARD METHOD, but each one has your own checkings
    /// 
    /// Checks if a match should be generated
    /// </summary>
    /// <param name="_difficulty">The difficulty of the match to be generated</param>
    /// <param name="_resetChallengesWon">If true reset if necesary the won challenges counter</param>
    public int CheckCreationConditionsForHardAndEpicChallenges(MatchDifficulties _difficulty, bool _resetChallengesWon)
    {
        // Relies on the enum order NONE, NORMAL, HARD, EPIC: HARD unlocks from NORMAL wins and
        // EPIC from HARD wins. Any other difficulty gets int.MaxValue as its target, so it never
        // unlocks.
        MatchDifficulties previousDifficulty = _difficulty - 1;
        // CHECK PREVIOUS CHALLENGES
        int challengesWon = GameFSM.gameData.progress.GetChallengesWon(previousDifficulty);
        int challengesToWin = int.MaxValue;
        if (_difficulty == MatchDifficulties.HARD)
        {
            challengesToWin = myOwner.normalChallengesToUnlockHard;
        }
        else if (_difficulty == MatchDifficulties.EPIC)
        {
            challengesToWin = myOwner.hardChallengesToUnlockEpic;
        }

        // check if there is a pending challenge already created
        int numberOfChallengesToCreate = 0;
        bool creationConditionsAchived = challengesWon >= challengesToWin;
        // With the reset flag, reaching the target consumes the wins and adds one to the stored
        // pending count. With 5 normal wins and a target of 5, the counter drops to 0 and
        // hardChallengesToGenerate goes from 0 to 1.
        if (_resetChallengesWon && creationConditionsAchived)
        {
            GameFSM.gameData.progress.ResetChallengesWon(previousDifficulty);
            GameFSM.gameData.progress.IncreseChallengesToGenerate(_difficulty);
            numberOfChallengesToCreate = GameFSM.gameData.progress.GetChallengesToGenerate(_difficulty);
        }
        else if (!_resetChallengesWon && creationConditionsAchived)
        {
            numberOfChallengesToCreate = 1 +
                                         GameFSM.gameData.progress.GetChallengesToGenerate(_difficulty);
        }
        else
        {
            // otherwise maintain the values
            numberOfChallengesToCreate = GameFSM.gameData.progress.GetChallengesToGenerate(_difficulty);
        }

        return numberOfChallengesToCreate;
    }

    /// <summary>
    /// Picks a random match from the collection for the point's level. If no collection fits,
    /// nothing is saved or shown. A seconds value of zero or less means the challenge has no end
    /// date.
    /// </summary>
    public void CommonGenerateChallenge(RandomMapMission _selectedPoint, int _index, int _secondsToEnd)
    {
        string selectedChallengePath = null;
        RandomMatchesCollection selectedCollection =
            RandomMatchesCollection.SearchRandomMatchesForLevel(_selectedPoint.missionLevel, possibleMatchesCollection, out selectedChallengePath);

        if (selectedCollection != null)
        {
            System.DateTime? endDateTime = null;
            if (_secondsToEnd > 0)
            {
                endDateTime = TimeManager.Instance.GetServerTime();
                endDateTime = endDateTime.Value.AddSeconds(_secondsToEnd);
            }

            // create the random match
            var randomChallenge = selectedCollection.randomMatches[UnityEngine.Random.Range(0, selectedCollection.randomMatches.Length)];
            var userRandomMatchGenerated = MatchsFactory.Instance.GenerateChallengeMatch(randomChallenge, selectedChallengePath, this.challengeDificulty, endDateTime);

            // save the random match
            campaignProgress.SaveNewRandomMatch(userRandomMatchGenerated, _selectedPoint);

            // create the ui game object and  it to the world map
            CreateChallengeWorldMapButton(userRandomMatchGenerated, _selectedPoint, _index);
        }
    }

    public void GenerateNormalChallenge(int _quantity)
    {
        // All challenges created in this batch share the same index, count + 1.
        int missionIndex = campaignProgress.GetRandomMatchsCount(MatchDifficulties.NORMAL);
        for (int creationIndex = 0; creationIndex < _quantity; creationIndex++)
        {
            // Free points are recomputed on every loop pass, because each created button fills its
            // point, assuming ItsFree reflects that. The loop stops early once the map is full.
            List<RandomMapMission> freeSpawnPoints = GetFreeRandomSpawnPoints();
            // IF there is no more space dont try to generate more
            if (freeSpawnPoints.Count == 0)
            {
                break;
            }

            // select a spawn point
            var selectedPoint = freeSpawnPoints[Random.Range(0, freeSpawnPoints.Count)];

            // generate the match
            CommonGenerateChallenge(selectedPoint, missionIndex + 1, 0);
        }

        // update campaign progress
        campaignProgress.generateRandomMatchsDate = TimeManager.Instance.GetServerTime();

        // exit state
        myOwner.StartCoroutine(DelayedExit(0.5f));
    }

    public void GenerateHardOrEpicChallenge(MatchDifficulties _difficulty, ChallengeProgressUI _uiProgressBar, bool _moveCamera)
    {
        // select a spawn point
        int missionIndex = campaignProgress.GetRandomMatchsCount(_difficulty);
        List<RandomMapMission> freeSpawnPoints = GetFreeRandomSpawnPoints();
        if (freeSpawnPoints.Count == 0)
        {
            // With no free point nothing is placed and the pending count is kept; the state still
            // exits through DelayedExit.
            myOwner.StartCoroutine(DelayedExit(0f));
            return;
        }

        var freeSpawnPoint = freeSpawnPoints[Random.Range(0, freeSpawnPoints.Count)];

        // move the camera to the selected challenge
        float timeToMoveCamera = 0;
        if (_moveCamera)
        {
            timeToMoveCamera = MOVE_CAMERA_TIME_TO_NEW_CHALLENGE;
            CameraBehaviour.Instance.GoTo(freeSpawnPoint.transform.position, 0.2f, _smooth: true, _transitionSmooth: timeToMoveCamera);
        }

        // initialice the ui progres bar
        _uiProgressBar.ResetProgress(freeSpawnPoint, timeToMoveCamera, () =>
        {
            // update the challengesToWinNumber
            GameFSM.gameData.progress.DecreaseChallengesToGenerate(_difficulty);
            int secondsToEndTime = _difficulty == MatchDifficulties.HARD
                ? myOwner.secondsToOutdateHardChallenges
                : myOwner.secondsToOutdateEpicChallenges;
            CommonGenerateChallenge(freeSpawnPoint, missionIndex + 1, secondsToEndTime);

            // exit state
            myOwner.StartCoroutine(DelayedExit(0f));
        });
    }

    /// <summary>
    /// Load data from the game data and instance the UIRandomMatchButton
    /// </summary>
    /// <param name="_matchSnapshot"></param>
    /// <param name="_randomMapMission"></param>
    /// <returns></returns>
    private bool CreateChallengeWorldMapButton(RandomMatchSnapshot _matchSnapshot, RandomMapMission _randomMapMission, int _missionIndex, bool _withAnimation = false)
    {
        // Returns false when the snapshot's match cannot be loaded, so the caller can delete the
        // stale snapshot.
        bool result = true;

        // Load match and snapshot
        _randomMapMission.mission = _matchSnapshot.LoadBaseMatch<BaseMatch>();

        // if succesfull process it
        if (_randomMapMission.mission != null)
        {
            // put snapshot to the _randomMapMission class
            _randomMapMission.SetRandomMatchSnapshot(_matchSnapshot, _missionIndex);

            // Create the ui button
            var visualChallenge =
                GameObject.Instantiate<AbstractMissionButton>(this.challengeVisualPrefab);
            visualChallenge.transform.SetParent(_randomMapMission.transform, false);
            visualChallenge.transform.localPosition = Vector3.zero;
            visualChallenge.Setup(_randomMapMission);

            // A prefab that is not a RandomMissionButton is added as null; DestroyAllChallenges
            // skips null entries.
            ChallengesButtonsCreated.Add(visualChallenge as RandomMissionButton);

            // if it has to be animated, animate it
            if (_withAnimation)
            {
                this.AppearAnimation(visualChallenge.gameObject);
            }
        }
        else
        {
            result = false;
        }

        return result;
    }


    public void AppearAnimation(GameObject _visualChallenge)
    {
        _visualChallenge.SetActive(true);

        var sequence = DOTween.Sequence();

        // create a sequence
        float time = 0.5f;
        // From() makes both tweens start at 14 units above and at zero scale, then move to the
        // current position and full size.
        Tween contMove = _visualChallenge.transform.DOMove(_visualChallenge.transform.position + (Vector3.up * 14), time).From().SetEase(Ease.InQuart);
        Tween contScale = _visualChallenge.transform.DOScale(Vector3.zero, time).From().SetEase(Ease.Linear);

        // Do the sequence
        sequence.Append(contMove);
        sequence.Join(contScale);

        sequence.OnComplete(() =>
        {
            // at the end if there is a container instance a particle system of explossion
            ParticleSystemManager.Instance.Emit(this.challengeAppearParticles, _visualChallenge.transform.position, false);
            SoundManager.Instance.Play2DSound(challengeAppearSound, SoundManager.SoundMangerAudiomixers.VOICES);
        });

        sequence.Play();
    }


    public List<RandomMapMission> GetFreeRandomSpawnPoints()
    {
        var result = new List<RandomMapMission>();
        foreach (var mapPath in myOwner.paths)
        {
            // if this path is locked there is no challenge to create
            if (!mapPath.isUnlocked)
                break;

            // check path's battlepoints
            foreach (var mapMission in mapPath.randomMissions)
            {
                // skip null battlepoints, if a battlepoint doesn't have a ui there is no challenge to create
                if (mapMission == null) continue;

                // if is free add it to the list
                if (mapMission.ItsFree())
                {
                    result.Add(mapMission);
                }
            }
        }

        return result;
    }

    private void DestroyAllChallenges()
    {
        if (ChallengesButtonsCreated != null && ChallengesButtonsCreated.Count > 0)
        {
            int length = ChallengesButtonsCreated.Count;
            for (int i = 0; i < length; i++)
            {
                if (ChallengesButtonsCreated[i] != null)
                {
                    GameObject.Destroy(ChallengesButtonsCreated[i].gameObject);
                }
            }
        }
    }
}
