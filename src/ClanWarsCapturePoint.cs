/*
 * Models one node of the clan-war map graph, holding its configuration (arena, per-tier dead zones
 * and score clamps, neighbours, mirror index, rewards) and its live state (signed score, owner,
 * conquer date, player cooldown). SetupFromParser copies configuration in, and Initialize must
 * then run once the graph can resolve the mirror index, because it builds the two team views from
 * this point and its mirror before deriving Owner from Score. UpdateScore recomputes ownership,
 * raises OnStateChange and makes every neighbour raise its own, so visuals tied to adjacent points
 * redraw. CanCombat combines neighbour ownership, base status, the score clamp and the player
 * cooldown into an attack permission with an error key. A separate trio of fields keeps the user's
 * latest score for display that is consumed once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ClanWarsCapturePoint
{
    /// <summary>
    /// Raised by UpdateScore when the score changes and by ForceRefresh; handlers receive the point
    /// that raised it.
    /// </summary>
    public delegate void OnStateChangeDelegate(ClanWarsCapturePoint _capturePoint);
    public event OnStateChangeDelegate OnStateChange;

    /// <summary>
    /// Error keys written into the ref argument of CanCombat; when several checks fail, the one
    /// applied last is what the caller sees.
    /// </summary>
    private const string CANT_COMBAT_NO_CONNECT                 = "CANT_COMBAT_NO_CONNECT";
    private const string CANT_COMBAT_ERROR_REACH_MAX_POINTS     = "CANT_COMBAT_ERROR_REACH_MAX_POINTS";
    private const string CAN_COMBAT_ERROR_WAIT_UNTIL_COOLDONW   = "CAN_COMBAT_ERROR_WAIT_UNTIL_COOLDONW";

    //Score management static values
    private const float SECONDS_TO_DISCARD_LATEST_SCORE_FEEDBACK = 600f;

    /// <summary>
    /// Position of this point in the graph; it becomes combatIndex in the team options built from
    /// this point.
    /// </summary>
    public int index;
    public ScenarioTrapPreset trapPreset;
    public float multiplier;
    public FighterClassRestrictionsSV[] fighterClassRestrictions;
    [Range(-1f, 1f)]
    public float difficulty;
    /// <summary>
    /// Dead zones and score clamps are per-tier arrays, read at clanWarTier by SetTeamOptions and
    /// at (int)ClanTier by the getters, so each needs an entry for every tier in use.
    /// </summary>
    public int[] deadzone;
    public bool isBase;
    public int[] scoreClamp;
    /// <summary>
    /// Graph indices of adjacent points, used both to allow attacks and to cascade refreshes.
    /// </summary>
    public int[] neighbours;
    /// <summary>
    /// Graph index of the matching point on the other side; Initialize reads it to build the other
    /// team's options.
    /// </summary>
    public int mirror;
    public string arenaName                             = "Battle_Arena_1";
    public RewardCollection reward;
    public int clanFameReward;  

    public CapturePointOwner Owner                      { get; private set; }
    /// <summary>
    /// Signed: positive values count towards my team and negative ones towards the enemy, as
    /// SetOwner reads them.
    /// </summary>
    public int   Score                                  { get; private set; }  
    public DateTime ConqueredDate                       { get; private set; }
    public TeamCapturePointOptions MyTeamOptions        { get; private set; }
    public TeamCapturePointOptions EnemyTeamOptions     { get; private set; }
    /// <summary>
    /// CanCombat refuses attacks while this is later than the server time.
    /// </summary>
    public DateTime PlayerNextAttack                    { get; private set; }
    public List<ClanWarDetails.WarAttackerEntry> AttackersRanking = new List<ClanWarDetails.WarAttackerEntry>();

    private ClanWarsGraph graph;
    private int clanWarTier;


    //Score management fields
    private int userLatestScoreWindow                   = 0;
    /// <summary>
    /// The same score is kept twice so the map and the window can each consume it independently,
    /// both judged by age against latestScoreTimeStamp.
    /// </summary>
    private int userLatestScoreMap                      = 0;
    private DateTime latestScoreTimeStamp               = DateTime.MinValue;


    /// <summary>
    /// Stores the given values and array references without validation; Initialize is still needed
    /// before the options and Owner are usable.
    /// </summary>
    public void SetupFromParser(int _index, string _arenaName, ScenarioTrapPreset _trapPreset, float _multiplier, float _difficulty, int[] _deadZones, bool _isTeamBase, int[] _scoreClamp, int[] _neighbours, int _mirror, RewardCollection _reward, FighterClassRestrictionsSV[] _figherRestrictions, int _fameReward)
    {
        index = _index;
        arenaName = _arenaName;
        trapPreset = _trapPreset;
        multiplier = _multiplier;
        difficulty = _difficulty;
        deadzone = _deadZones;
        isBase = _isTeamBase;
        scoreClamp = _scoreClamp;
        neighbours = _neighbours;
        mirror = _mirror;
        reward = _reward;
        clanFameReward = _fameReward;
        fighterClassRestrictions = _figherRestrictions;
    }

    /// <summary>
    /// Order matters: the tier has to be set before SetTeamOptions indexes the per-tier arrays, and
    /// SetOwner comes last because it reads the dead zones from both option sets.
    /// </summary>
    public void Initialize(ClanWarsGraph _graph, bool _myTeamIsTeam1, int _clanWarTier, int _score, DateTime _conqueredTime, DateTime _playerCooldown, List<ClanWarDetails.WarAttackerEntry> _attackersRanking)
    {
        graph               = _graph;
        clanWarTier         = _clanWarTier;
        Score               = _score;
        ConqueredDate       = _conqueredTime;
        PlayerNextAttack    = _playerCooldown;
        AttackersRanking    = _attackersRanking;

        ClanWarsCapturePoint _mirrorCapturePoint = graph.GetCapturePoint(mirror);

        // For team 1 this point describes my side and the mirror describes the enemy; otherwise
        // the roles swap. The enemy view is always built with isBase false, so only
        // MyTeamOptions.isBase can be true.
        if(_myTeamIsTeam1)
        {
            MyTeamOptions       = SetTeamOptions(this, isBase);
            EnemyTeamOptions    = SetTeamOptions(_mirrorCapturePoint, false);
        }
        else
        {       
            MyTeamOptions       = SetTeamOptions(_mirrorCapturePoint, _mirrorCapturePoint.isBase);
            EnemyTeamOptions    = SetTeamOptions(this, false);
        }
        SetOwner();
    }

    /// <summary>
    /// Builds a snapshot of the given point's settings at this point's tier, not the other point's;
    /// owner is copied as it stands at call time, so for this point during Initialize it is the
    /// value from before SetOwner runs.
    /// </summary>
    public TeamCapturePointOptions SetTeamOptions(ClanWarsCapturePoint _capturePoint, bool _isBase)
    {
        TeamCapturePointOptions _options = new TeamCapturePointOptions(_capturePoint.Owner, 
                                                                    _capturePoint.index, 
                                                                    _capturePoint.multiplier,
                                                                    _capturePoint.difficulty, 
                                                                    _capturePoint.deadzone[clanWarTier],
                                                                    _capturePoint.scoreClamp[clanWarTier],
                                                                    _isBase,
                                                                    _capturePoint.reward,
                                                                    _capturePoint.fighterClassRestrictions,
                                                                    _capturePoint.clanFameReward);

        return _options;
    }

    /// <summary>
    /// An unchanged score returns early, with no event and no neighbour refresh. Neighbours only
    /// re-raise their event through ForceRefresh and do not recompute their own owner.
    /// </summary>
    public void UpdateScore(int _score)
    {   
        if( Score == _score )
            return;

        Score = _score;
        SetOwner();

        if( OnStateChange != null )
            OnStateChange(this);

        for(int i = 0; i < neighbours.Length; i++)
        {
            ClanWarsCapturePoint capt = graph.clanWarsCapturePoints[neighbours[i]];
            capt.ForceRefresh();  
        }
    }

    public void UpdateCooldown(DateTime _nextAttack)
    {
        PlayerNextAttack    = _nextAttack;  
    }

    /// <summary>
    /// Returns 0 for unowned points and for points conquered 10 or more days ago; otherwise elapsed
    /// seconds divided by _sampleTime, scaled by the owning side's multiplier. Example: conquered
    /// 3600 s ago, _sampleTime 60, multiplier 1.5 gives 60 × 1.5 = 90. A _sampleTime of 0 yields
    /// float infinity or NaN rather than an exception.
    /// </summary>
    public float GetScore(float _sampleTime, DateTime _serverTime)
    {
        float toReturn      = 0;

        bool isAlive        = ConqueredDate.AddDays(10d) > _serverTime;

        if (Owner != CapturePointOwner.NONE)
        {
            if (isAlive)
            {
                TimeSpan totalTime = _serverTime - ConqueredDate;
                float _referencePoint = (float)totalTime.TotalSeconds / _sampleTime;

                if (Owner == CapturePointOwner.ENEMY)
                {
                    toReturn = _referencePoint * EnemyTeamOptions.multiplier;
                }
                else
                {
                    toReturn = _referencePoint * MyTeamOptions.multiplier;
                }

            }
        }
        return toReturn;
    }


    /// <summary>
    /// Same check with the error key discarded.
    /// </summary>
    public bool CanCombat()
    {
        string _error   = string.Empty;
        return CanCombatWithErrors(ref _error); 
    }

    public bool CanCombat(ref string _error)
    {
        return CanCombatWithErrors(ref _error); 
    }

    /// <summary>
    /// Starts as not allowed with the no-connection key; a neighbour owned by my team, a base, or a
    /// point already owned by my team allows it. The clamp and cooldown checks run afterwards and
    /// override that, with the cooldown taking precedence. When the result is true, the error key
    /// still reads no-connection, so callers should go by the return value.
    /// </summary>
    private bool CanCombatWithErrors(ref string _error)
    {
        bool _toReturn      = false;
        _error              = CANT_COMBAT_NO_CONNECT;

        for (int i = 0; i < neighbours.Length; ++i)
        {
            ClanWarsCapturePoint _capturePoint = graph.GetCapturePoint(neighbours[i]);
            if(_capturePoint != null)
            {
                if(_capturePoint.Owner == CapturePointOwner.MYTEAM)
                {
                    _toReturn   = true; 
                    break;
                }
            }
        }

        if(MyTeamOptions.isBase || Owner == CapturePointOwner.MYTEAM)
            _toReturn = true;

        // Only exact equality with the clamp blocks the attack.
        if(MyTeamOptions.scoreClamp == Score)
        {
            _error      = CANT_COMBAT_ERROR_REACH_MAX_POINTS;
            _toReturn   = false;
        }

        DateTime _now   = TimeManager.Instance.GetServerTime();

        if(PlayerNextAttack > _now)
        {
            _toReturn   = false;
            _error      = CAN_COMBAT_ERROR_WAIT_UNTIL_COOLDONW;
        }

        return _toReturn;
    }

    public int GetGraphIndex()
    {
        return index;
    }

    public int GetMirroredGraphIndex()
    {
        return mirror;
    }

    public int GetDeadZone(ClanTier _tier)
    {
        return deadzone[(int)_tier];
    }
    
    public int GetScoreClamp(ClanTier _tier)
    {
        return scoreClamp[(int)_tier];
    }

    public float GetScoreMultiplier()
    {
        return multiplier;
    }
    
    public int[] GetNeighbours()
    {
        return neighbours;
    }

    /// <summary>
    /// Classifies the argument, not the difficulty field, against the manager's thresholds, with
    /// each upper bound exclusive. If the thresholds were 0.3 and 0.7, then 0.29 gives NORMAL, 0.3
    /// gives HARD and 0.7 gives EPIC.
    /// </summary>
    public MatchDifficulties GetDifficulty(float _difficulty)
    {   
        MatchDifficulties toReturn      = MatchDifficulties.NONE;

        if (_difficulty < ClanWarsManager.Instance.maxNormalDifficulty)
        {
            toReturn = MatchDifficulties.NORMAL;
        }
        else if (_difficulty < ClanWarsManager.Instance.maxHardDifficulty)
        {
            toReturn = MatchDifficulties.HARD;
        }
        else
        {
            toReturn = MatchDifficulties.EPIC;
        }

        return toReturn;
    }

    /// <summary>
    /// Raises no event, so visuals update only on a later refresh.
    /// </summary>
    public void UpdateConquerDate(DateTime _conquerDate)
    {
        ConqueredDate       = _conquerDate;
    }


    /// <summary>
    /// Raises OnStateChange without changing state; UpdateScore uses it on neighbours.
    /// </summary>
    public void ForceRefresh()
    {
        if( OnStateChange != null )
            OnStateChange(this);
    }


    /// <summary>
    /// Seeds both display slots with the same score and stamps the server time, which starts the
    /// age window that the consume methods check.
    /// </summary>
    public void SetupUserLatestScore(int _score)
    {
        userLatestScoreWindow   = _score;
        userLatestScoreMap      = _score;
        latestScoreTimeStamp    = TimeManager.Instance.GetServerTime();
    }

    /// <summary>
    /// The map slot takes precedence when both flags are set. With both flags false, the map value
    /// is returned without the age check and without consuming it.
    /// </summary>
    public int GetLatestScoreAndConsume(float _ignoreAfterThisTimeInSeconds, bool _consumeFromMap = true, bool _consumeFromWindow = false)
    {
        int _scoreToShow        = 0;

        if(_consumeFromMap)
        {
            _scoreToShow = GetLatestScoreAndConsume(_ignoreAfterThisTimeInSeconds, ref userLatestScoreMap);    
        }
        else if(_consumeFromWindow)
        {
            _scoreToShow = GetLatestScoreAndConsume(_ignoreAfterThisTimeInSeconds, ref userLatestScoreWindow);  
        }
        else
        {
            _scoreToShow = userLatestScoreMap;  
        }
        
        return _scoreToShow;
    }

    /// <summary>
    /// Within the age limit, returns the slot's value and zeroes it, so a second call returns 0.
    /// Past the limit, returns 0 but leaves the slot untouched. Example: stamped 30 s ago with a
    /// limit of 10 returns 0 and keeps the value.
    /// </summary>
    private int GetLatestScoreAndConsume(float _ignoreAfterThisTimeInSeconds, ref int _scoreValue)
    {
        DateTime _now       = TimeManager.Instance.GetServerTime();

        TimeSpan _total     = _now - latestScoreTimeStamp;

        int _toReturn       = 0;

        if(_total.TotalSeconds <= _ignoreAfterThisTimeInSeconds)
        {
            _toReturn       = _scoreValue;
            _scoreValue     = 0;
        }

        return _toReturn;
    }

    /// <summary>
    /// A score of 0 takes the non-positive branch, so with an enemy dead zone of 0 it yields ENEMY.
    /// Example: dead zones of 5 give MYTEAM at 5, NONE at 3 or -4, and ENEMY at -5. Only
    /// MyTeamOptions.owner is kept in sync; EnemyTeamOptions.owner keeps its value from Initialize.
    /// </summary>
    private void SetOwner()
    {
        if(Score > 0)
        {
            if(Score >= MyTeamOptions.deadZone)
            {
                Owner = CapturePointOwner.MYTEAM;
                MyTeamOptions.owner = Owner;
            }
            else
            {
                Owner = CapturePointOwner.NONE;
                MyTeamOptions.owner = Owner;
            }
        }
        else
        {
            if(Score <= (-EnemyTeamOptions.deadZone))
            {
                Owner = CapturePointOwner.ENEMY;
                MyTeamOptions.owner = Owner;
            }
            else
            {
                Owner = CapturePointOwner.NONE;
                MyTeamOptions.owner = Owner;
            }
        }
    }

    /// <summary>
    /// Per-team snapshot of a point's settings, mutable so that SetOwner can update owner in place.
    /// </summary>
    public class TeamCapturePointOptions
    {
        public CapturePointOwner owner;
        public int combatIndex;
        public float multiplier;
        public float difficulty;
        public int deadZone;
        public int scoreClamp;
        public bool isBase;
        public RewardCollection reward;
        public FighterClassRestrictionsSV[] classRestrictions;
        public int clanFameReward;      

        public TeamCapturePointOptions(CapturePointOwner _owner, int _combatIndex, float _multiplier, float _difficulty, int _deadZone, int _scoreClamp, bool _isBase, RewardCollection _reward, FighterClassRestrictionsSV[] _classRestrictions, int _clanFameReward)
        {
            owner           = _owner;
            combatIndex     = _combatIndex;
            multiplier      = _multiplier;
            difficulty      = _difficulty;
            deadZone        = _deadZone;
            scoreClamp      = _scoreClamp;
            isBase          = _isBase;
            reward          = _reward;
            classRestrictions = _classRestrictions;
            clanFameReward  = _clanFameReward;
        }    
    }
}
