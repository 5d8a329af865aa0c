/*
 * Records a fight as player inputs keyed by tick plus periodic state snapshots, then plays those
 * inputs back into a later run of the fight and checks that run against the snapshots. While
 * recording, combat events become ReplayActions: auto-mode changes, battle exits, player skills
 * and player orders. IncrementTickCount adds a verification mark every ticksToSaveVerificationInfo
 * ticks, and StopRecording hands the data to the MatchResult. While playing, each
 * IncrementTickCount checks any mark at the current tick and then applies the actions stored for
 * the next one. Both modes share one tickCount and one ReplayMatchInfo, and StartRecording refuses
 * to begin while a replay is playing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Zalrinix.Hexagons;
using Wooga.UnityFramework;

public class ReplayManager : MonoBehaviour
{
    /// <summary>
    /// When set, StopRecording also writes the finished result to a file under the project data
    /// folder, but only when running in the editor.
    /// </summary>
    public bool debugSaveReplay = false;
    //ticks on which a pause on the fight is to be generated independently to the user current setting
    //as it may provoke a different lenght on the combat on the live mode
    public int[] ticksToAutomaticallyPauseTheGame;

    public bool debug = true;

    /// <summary>
    /// True between StartReplay and StopReplay; while true, IncrementTickCount drives playback
    /// instead of recording.
    /// </summary>
    public bool IsPlaying { get; private set; }

    bool isRecording = false;
    
    /// <summary>
    /// Follows the combat's auto mode, whether the change was recorded or replayed; player skills
    /// applied while it is true are not recorded.
    /// </summary>
    bool auto;

    /// <summary>
    /// Reset to 0 by StartRecording and StartReplay and raised by IncrementTickCount; every action
    /// and verification mark is keyed against it.
    /// </summary>
    int tickCount = 0;

    //Replay data
    ReplayMatchInfo replayMatchInfo;

    ///Replay verification///
    public int ticksToSaveVerificationInfo = 120;
    /// <summary>
    /// Set when any verification mark fails during playback and reset by StartReplay; StopReplay
    /// reads it to choose which analytics event to send.
    /// </summary>
    bool replayInvalidDetected = false;
    //---
    
    private void Awake()
    {
        // Both debug flags keep their inspector values only when the developer menu is enabled or
        // the build is a debug build; otherwise they are cleared.
        if(!DeveloperMenu.DeveloperMenuEnabled && !Debug.isDebugBuild)
        {
            debug = false;
            debugSaveReplay = false;
        }
    }


	void OnDestroy()
	{
	}

    /// <summary>
    /// In playback, an action stored under tick 6 is applied in the call that raises tickCount to
    /// 5, right after tick 5's mark is checked. An action under tick 1 is applied by StartReplay
    /// itself. In recording, with ticksToSaveVerificationInfo at 120, marks are added at ticks 120,
    /// 240 and so on; the value is used as a divisor, so it must be above zero.
    /// </summary>
    public void IncrementTickCount(string _context = null)
    {
			if (IsPlaying)
			{
				tickCount++;

				IsReplayValid(tickCount);

				int next = tickCount + 1;
				if (DoesThisFrameHasAction(next))
				{
					ReplayActions(next);
				}
			}
			else if (!IsPlaying && isRecording)
			{
				tickCount++;
					
				if (tickCount % ticksToSaveVerificationInfo == 0)
				{
					replayMatchInfo.RegisterNewVerificationMark(tickCount, CombatManager.Instance);
				}
			}
    }

    /// <summary>
    /// Ignored while a replay is playing. Starts a fresh ReplayMatchInfo and hooks combat and order
    /// events. Orders already held by the soft order system are recorded at once as uninterrupted
    /// orders, so they land under tick 1 and are reapplied by StartReplay.
    /// </summary>
    public void StartRecording(CombatManager combatManager)
    {
        if(IsPlaying)
        {
            return;
        }

        isRecording = true;
        
        tickCount = 0;

        combatManager.OnAutoModeModified += OnAutoModeModifiedHandler;
        combatManager.OnExit += OnExitHandler;
        combatManager.SkillsManager.OnSkillApplied += OnSkillAppliedHandler;

        FighterOrder.OrderReceived += FighterOrderOnFighterOrderReceived;

        replayMatchInfo = new ReplayMatchInfo();

        var orders = combatManager.SoftOrderSystem.GetAllOrders();

        foreach (var orderTarget in orders)
        {
			FighterOrderOnFighterOrderReceived(orderTarget.Value.Fighter, orderTarget.Value.Enemy, false);
        }
    }

    /// <summary>
    /// Ignored unless recording. Unhooks the handlers through CombatManager.Instance, so that must
    /// be the same manager passed to StartRecording. The final mark goes under tickCount + 1, the
    /// same tick StopReplay checks at the end of playback.
    /// </summary>
    public void StopRecording(MatchResult _result)
    {
        if(!isRecording)
        {
            return;
        }

        isRecording = false;

        CombatManager.Instance.OnAutoModeModified -= OnAutoModeModifiedHandler;
        CombatManager.Instance.OnExit -= OnExitHandler;
        CombatManager.Instance.SkillsManager.OnSkillApplied -= OnSkillAppliedHandler;
        
        FighterOrder.OrderReceived -= FighterOrderOnFighterOrderReceived;
        
        ////Save final verification mark///
        replayMatchInfo.RegisterNewVerificationMark(tickCount + 1, CombatManager.Instance);

        _result.SetReplayInfo(replayMatchInfo);
        
        // Nothing is written outside the editor, even with debugSaveReplay set.
        if(debugSaveReplay && UnityEngine.Application.isEditor)
        {
            SaveReplayForDebug(_result);
        }
    }

    /// <summary>
    /// Resets the tick and the failure flag, then applies tick 1 at once. IncrementTickCount looks
    /// one tick past its new count, starting at 2, so it never reaches tick 1.
    /// </summary>
    public void StartReplay(ReplayMatchInfo _replayMatchInfo)
    {
        replayMatchInfo = _replayMatchInfo;
        IsPlaying = true;
        tickCount = 0;

        replayInvalidDetected = false;

		int next = tickCount + 1;
		if (DoesThisFrameHasAction(next))
		{
			ReplayActions(next);
		}
    }

    /// <summary>
    /// Ignored unless playing. IsPlaying is cleared before the final check at tickCount + 1, so if
    /// that check fails and calls StopReplay again, the nested call returns at the guard and the
    /// result is not reported twice. OnReplayFinished is raised whether the replay failed or
    /// completed.
    /// </summary>
    public void StopReplay()
    {
        if(!IsPlaying)
        {
            return;
        }

        IsPlaying = false;
		
		//---
		////Check if the replay is still valid at the end of the replay///
		IsReplayValid(tickCount + 1);
        
        if(replayInvalidDetected)
        {
        	EventTracker.Instance.ReplayFailedEvent(CombatManager.Instance.ReplayMatchResult, CombatManager.Instance.GetCombatLengthInSeconds(), CombatManager.Instance.Stats.autoModeUsed, CombatManager.Instance.Stats.speedModeUsed);
        }
        else
        {
        	EventTracker.Instance.ReplayCompletedEvent(CombatManager.Instance.ReplayMatchResult, CombatManager.Instance.GetCombatLengthInSeconds());
        }


        if(OnReplayFinished != null)
        {
            OnReplayFinished();
        }
    }

    bool DoesThisFrameHasAction(int _tick)
    {
        return replayMatchInfo.replayActionsDictionary.ContainsKey(_tick);
    }

    bool DoesThisFrameHasAVerificationMark(int _tick)
    {
        return replayMatchInfo.replayVerificationsMarks.ContainsKey(_tick);
    }

    /// <summary>
    /// Applies every action stored under the tick in the order they were added; a tick with no
    /// actions does nothing.
    /// </summary>
    void ReplayActions(int _tick)
    {
        List<ReplayMatchInfo.ReplayAction> actions;

        bool hasActions = replayMatchInfo.replayActionsDictionary.TryGetValue(_tick, out actions);
        if(!hasActions)
        {
            return;
        }

        foreach(ReplayMatchInfo.ReplayAction action in actions)
        {
            ReplayAction(_tick, action);
        }
    }

    /// <summary>
    /// Dispatches on actionType; NONE and any value not listed do nothing.
    /// </summary>
    void ReplayAction(int _tick, ReplayMatchInfo.ReplayAction replayAction)
    {
        switch(replayAction.actionType)
        {
            case ActionTypes.SKILL:
            ReplaySkillAction(replayAction);

            break;

            case ActionTypes.SURRENDER:
            ReplaySurrenderAction();

            break;

            // Both auto types share one branch; the type itself carries the new state.
            case ActionTypes.AUTO_OFF:
            case ActionTypes.AUTO_ON:
            ReplayAutoAction(replayAction.actionType == ActionTypes.AUTO_ON);

            break;
            
            case ActionTypes.ORDER:
				ReplayOrder(replayAction);
				
				break;
				
				case ActionTypes.NONE:
				ReplayNoneAction();
				
				break;
        }
    }
    
    /// <summary>
    /// Only ticks that carry a mark are checked. On a mismatch it flags the replay, raises
    /// OnReplayVerificationFailed and then stops playback, so listeners hear of the failure before
    /// OnReplayFinished.
    /// </summary>
    void IsReplayValid(int _tick)
    {
        if(DoesThisFrameHasAVerificationMark(_tick))
        {
            bool isValid = replayMatchInfo.IsReplayValid(CombatManager.Instance, _tick);

            if(!isValid)
            {
                replayInvalidDetected = true;
               
                if(OnReplayVerificationFailed != null)
                {
                    OnReplayVerificationFailed();
                }
               
                StopReplay();
            }
        }
    }

    /// <summary>
    /// Reads back the parameters written by OnSkillAppliedHandler; a missing key throws
    /// KeyNotFoundException, unlike an unreadable number. Recorded fighter positions and rotations
    /// are restored before the skill is applied, so it runs from the layout it had when recorded.
    /// </summary>
    void ReplaySkillAction(ReplayMatchInfo.ReplayAction _replayAction)
    {
        string skillID = _replayAction.parameters["skillID"];
        string executerID = _replayAction.parameters["executerID"];
        string targetID = _replayAction.parameters["targetID"];

        float x = 0f;
        float y = 0f;
        float z = 0f;

        // Failed parses leave 0, so a missing or unreadable coordinate becomes 0 rather than an
        // error. Values are written and read with the invariant culture, so any device reads them
        // alike.
        float.TryParse(_replayAction.parameters["positionX"], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x);
        float.TryParse(_replayAction.parameters["positionY"], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out y);
        float.TryParse(_replayAction.parameters["positionZ"], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out z);

        Vector3 position = new Vector3(x, y, z);

        var skill = (ActiveSkillSO)FighterManager.Instance.LoadSkill(skillID, false);

        // SearchFighter returns null when neither a fighter id nor a GameObject name matches.
        var fighterExecuter = SearchFighter(executerID);
        var fighterTarget = SearchFighter(targetID);

        if(_replayAction.HasSyncData())
        {
            ApplySyncDataToFighters(CombatManager.Instance, _replayAction);
        }

        CombatManager.Instance.SkillsManager.ApplyActiveSkill(skill, fighterExecuter, fighterTarget, position, false);
    }

    void ReplaySurrenderAction()
    {
        CombatManager.Instance.Surrender();
    }

    /// <summary>
    /// Keeps auto in step with the mode that was just toggled.
    /// </summary>
    void ReplayAutoAction(bool _auto)
    {
        auto = _auto;
        CombatManager.Instance.ToggleAutoMode(auto);
    }
    
    void ReplayNoneAction()
    {
    }
    
	/// <summary>
	/// Registers the order again against the target's current map point, stamped with the current
	/// TurnsManager step count rather than a recorded one.
	/// </summary>
	void ReplayOrder(ReplayMatchInfo.ReplayAction _replayAction)
    {
        string executerID = _replayAction.parameters["executerID"];
        string targetID = _replayAction.parameters["targetID"];
        
        AbstractFighter fighterExecuter = SearchFighter(executerID);
        AbstractFighter fighterTarget = SearchFighter(targetID);
        
        int stepCount = CombatManager.Instance.TurnsManager.StepCount;
        
        CombatManager.Instance.SoftOrderSystem.RegisterOrder(OrderTargetType.Enemy, fighterExecuter, fighterTarget.GetPoint(), stepCount, false);
    }

    /// <summary>
    /// Stored under tickCount + 1, so playback applies the toggle when tickCount reaches the value
    /// it had at record time.
    /// </summary>
    void OnAutoModeModifiedHandler(bool _auto)
    {
        var action = new ReplayManager.ReplayMatchInfo.ReplayAction();
        action.actionType = (_auto) ? ReplayManager.ActionTypes.AUTO_ON : ReplayManager.ActionTypes.AUTO_OFF;

        replayMatchInfo.AddNewAction(tickCount + 1, action, CombatManager.Instance);

        auto = _auto;
    }

    void OnExitHandler(CombatManager.EXIT_REASON _exitReason)
    {
		// Only a surrender during battle is recorded; other exit reasons leave no action.
		if(_exitReason == CombatManager.EXIT_REASON.SURRENDER_DURING_BATTLE)
        {
            Surrender();
        }
    }

    /// <summary>
    /// Stores a SURRENDER action under tickCount + 1, so playback calls CombatManager.Surrender
    /// when tickCount reaches its record-time value.
    /// </summary>
    public void Surrender()
    {
        ReplayManager.ReplayMatchInfo.ReplayAction action = new ReplayMatchInfo.ReplayAction();
        action.actionType = ActionTypes.SURRENDER;

        replayMatchInfo.AddNewAction(tickCount + 1, action, CombatManager.Instance);
    }

    /// <summary>
    /// Records only skills executed by the player's fighters, and only while auto is off. Besides
    /// IDs and an invariant-culture target position, it stores a snapshot of every fighter's
    /// position and rotation. At tickCount 40, an interrupted skill goes under 39 and is replayed
    /// when the count reaches 38, an immediate one goes under 41 and is replayed at 40, and any
    /// other goes under 40.
    /// </summary>
    void OnSkillAppliedHandler(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, bool _interrupted, bool _inmediate)
    {
        if(!_action.Executer.IsPlayer || auto)
        {
            return;
        }

        ReplayManager.ReplayMatchInfo.ReplayAction action = new ReplayMatchInfo.ReplayAction();
        action.actionType = ActionTypes.SKILL;
        action.parameters.Add("skillID", _skill.ID());
        action.parameters.Add("executerID", GetFighterId(_action.Executer));
        action.parameters.Add("targetID", GetFighterId(_action.Target));
        action.parameters.Add("positionX", _action.TargetPosition.x.ToString(CultureInfo.InvariantCulture));
        action.parameters.Add("positionY", _action.TargetPosition.y.ToString(CultureInfo.InvariantCulture));
        action.parameters.Add("positionZ", _action.TargetPosition.z.ToString(CultureInfo.InvariantCulture));
        GenerateSyncDataForAction(CombatManager.Instance, action);

        int tickRecord = tickCount;

        // If a skill is both interrupted and immediate, interrupted wins.
        if(_interrupted)
        {
            tickRecord -= 1;
        }
        else if(_inmediate)
        {
            tickRecord += 1;
        }

        replayMatchInfo.AddNewAction(tickRecord, action, CombatManager.Instance);
    }
    
	/// <summary>
	/// Ignores fighters that are not the player's. At tickCount 10 an order is stored under 11, or
	/// under 9 when interrupted. StartRecording also calls this directly for orders that already
	/// exist.
	/// </summary>
	void FighterOrderOnFighterOrderReceived(AbstractFighter fighter, AbstractFighter enemy, bool interrupted)
    {
        if (!fighter.IsPlayer)
            return;    

        ReplayMatchInfo.ReplayAction action = new ReplayMatchInfo.ReplayAction();
        action.actionType = ActionTypes.ORDER;
        action.parameters.Add("executerID", GetFighterId(fighter));
        action.parameters.Add("targetID", GetFighterId(enemy));
        
        int tickRecord = tickCount;
		
		if(interrupted)
		{
			tickRecord -= 1;
		}
		else
		{
			tickRecord += 1;
		}

        replayMatchInfo.AddNewAction(tickRecord, action, CombatManager.Instance);
    }
    
    /// <summary>
    /// Captures world position and Euler rotation of each fighter on both sides, keyed by
    /// GetFighterId; two fighters on one side with the same ID throw, since Dictionary.Add rejects
    /// duplicate keys.
    /// </summary>
    void GenerateSyncDataForAction(CombatManager _combatManager, ReplayMatchInfo.ReplayAction _action)
    {
        AbstractFighter[] attackers = _combatManager.GetFighters(true);
        AbstractFighter[] defenders = _combatManager.GetFighters(false);
        AbstractFighter fighter;

        for(int i = 0; i < attackers.Length; i++)
        {
            fighter = attackers[i];

            string fighterID = GetFighterId(fighter);
            _action.attackerPositions.Add(fighterID, fighter.transform.position);
            _action.attackerRotations.Add(fighterID, fighter.transform.rotation.eulerAngles);
        }

        for(int i = 0; i < defenders.Length; i++)
        {
            fighter = defenders[i];

            string fighterID = GetFighterId(fighter);
            _action.defenderPositions.Add(fighterID, fighter.transform.position);
            _action.defenderRotations.Add(fighterID, fighter.transform.rotation.eulerAngles);
        }
    }

    /// <summary>
    /// Uses PlayerIsAttacker to choose which live list is matched against the recorded attacker
    /// data.
    /// </summary>
    void ApplySyncDataToFighters(CombatManager _combatManager, ReplayMatchInfo.ReplayAction _action)
    {
        bool playerIsAttacker = _combatManager.PlayerIsAttacker();

        AbstractFighter[] attackers = _combatManager.GetFighters(playerIsAttacker);
        AbstractFighter[] defenders = _combatManager.GetFighters(!playerIsAttacker);

        SyncFighters(attackers, _action.attackerPositions, _action.attackerRotations);
        SyncFighters(defenders, _action.defenderPositions, _action.defenderRotations);
    }

    /// <summary>
    /// Moves and rotates only fighters that have a recorded position and leaves the rest untouched.
    /// A rotation is looked up for each recorded position, which holds because
    /// GenerateSyncDataForAction adds both together.
    /// </summary>
    void SyncFighters(AbstractFighter[] _fighters, Dictionary<string, Vector3> _positions, Dictionary<string, Vector3> _rotations)
    {
        foreach(AbstractFighter fighter in _fighters)
        {
            string fighterID = GetFighterId(fighter);
            bool dataForFigher = _positions.ContainsKey(fighterID);

            if(dataForFigher)
            {
                fighter.transform.position = _positions[fighterID];
                fighter.transform.rotation = Quaternion.Euler(_rotations[fighterID]);
            }
        }
    }

    public int GetCurrentTick()
    {
        return tickCount;
    }

    /// <summary>
    /// Uses the data id when the fighter has data, otherwise the GameObject name; SearchFighter
    /// tries both forms, so an ID recorded either way resolves again.
    /// </summary>
    static string GetFighterId(AbstractFighter _fighter)
    {
        return (_fighter.HasData()) ? _fighter.Data.id : _fighter.name;
    }

    /// <summary>
    /// When GetFighter finds nothing, it scans all fighters for a matching GameObject name; the
    /// result is null if none matches.
    /// </summary>
    AbstractFighter SearchFighter(string _id)
    {
        AbstractFighter fighter = CombatManager.Instance.GetFighter(_id, false);

        if(fighter == null)
        {
            AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
            foreach(AbstractFighter iFighter in fighters)
            {
                if(iFighter.name.Equals(_id))
                {
                    fighter = iFighter;
                    break;
                }
            }
        }

        return fighter;
    }

    /// <summary>
    /// Builds a path directly under Application.dataPath, defaulting to "Debug Replay File.json"
    /// when the name is null or empty.
    /// </summary>
    public static string GetPathForDebugReplayFile(string _fileName = null)
    {
		string fileName = (!String.IsNullOrEmpty(_fileName)) ? _fileName : "Debug Replay File.json";
		string path = UnityEngine.Application.dataPath + "/" + fileName;
		
		return path;
    }

    /// <summary>
    /// Overwrites any file already at that path with the serialized result.
    /// </summary>
    public void SaveReplayForDebug(MatchResult _result, string _fileName = null)
    {
		string path = GetPathForDebugReplayFile (_fileName);

        using(StreamWriter outputFile = new StreamWriter(path, false))
        {
			string replayData = GFFSerializator<MatchResult>.Serialize (_result, null);

            outputFile.WriteLine(replayData);
		}
    }


    /// <summary>
    /// Holds the recording: lists of actions keyed by tick and state snapshots keyed by tick.
    /// </summary>
    [Serializable]
    public class ReplayMatchInfo
    {
        public Dictionary<int, List<ReplayAction>> replayActionsDictionary = new Dictionary<int, List<ReplayAction>>();
        public Dictionary<int, ReplayVerificationInfo> replayVerificationsMarks = new Dictionary<int, ReplayVerificationInfo>();

    #region NEW METHODS
		/// <summary>
		/// Creates the tick's list on first use, so several actions on one tick keep their
		/// insertion order.
		/// </summary>
		public void AddNewAction(int tick, ReplayAction _replayAction, CombatManager _combatManager)
		{
			if (!replayActionsDictionary.ContainsKey(tick))
			{
				replayActionsDictionary.Add(tick, new List<ReplayAction>());
			}

			replayActionsDictionary[tick].Add(_replayAction);
		}
		
		/// <summary>
		/// Keeps the first snapshot for a tick; a later call for the same tick is ignored rather
		/// than overwriting it.
		/// </summary>
		public void RegisterNewVerificationMark(int tick, CombatManager _combatManager)
		{
			if(!replayVerificationsMarks.ContainsKey(tick))
			{
                replayVerificationsMarks.Add(tick, this.GenerateReplayVerificationInfo(_combatManager));
			}
		}
    #endregion

        /// <summary>
        /// True only when at least one action is stored; verification marks alone do not count.
        /// </summary>
        public bool ThereIsReplay()
        {
            return replayActionsDictionary != null && replayActionsDictionary.Count > 0;
        }

    #region REPLAY VERIFICATION SYSTEM
        /// <summary>
        /// Requires a mark at _tick, since the indexer throws otherwise; the manager checks
        /// DoesThisFrameHasAVerificationMark first. The &amp;= loop compares every live fighter
        /// rather than stopping at the first mismatch. Fighters in the mark that GetFighters no
        /// longer returns are not checked.
        /// </summary>
        public bool IsReplayValid(CombatManager _combatManager, int _tick)
        {
            ReplayVerificationInfo currentVerificationMarkInfo = replayVerificationsMarks[_tick];

            bool attackerIsPlayer = _combatManager.PlayerIsAttacker();

            AbstractFighter[] attackers = CombatManager.Instance.GetFighters(attackerIsPlayer);
            AbstractFighter[] defenders = CombatManager.Instance.GetFighters(!attackerIsPlayer);
            
            bool isReplayValid = true;

            foreach(AbstractFighter fighter in attackers)
            {
                isReplayValid &= currentVerificationMarkInfo.CheckFighterVerification(fighter, true, _tick);
            }

            foreach(AbstractFighter fighter in defenders)
            {
                isReplayValid &= currentVerificationMarkInfo.CheckFighterVerification(fighter, false, _tick);
            }

            return isReplayValid;
        }

        /// <summary>
        /// Snapshots the map point and floored life of every fighter on both sides.
        /// </summary>
        public ReplayVerificationInfo GenerateReplayVerificationInfo(CombatManager _combatManager)
        {
            ReplayVerificationInfo currentVerificationInfo = new ReplayVerificationInfo();

            AbstractFighter[] attackers = _combatManager.GetFighters(true);
            AbstractFighter[] defenders = _combatManager.GetFighters(false);

            foreach(AbstractFighter fighter in attackers)
            {
                currentVerificationInfo.RecordFighter(fighter, true);
            }

            foreach(AbstractFighter fighter in defenders)
            {
                currentVerificationInfo.RecordFighter(fighter, false);
            }

            return currentVerificationInfo;
        }
    #endregion

        [Serializable]
        public class ReplayAction
        {
            public ActionTypes actionType;
            public Dictionary<string, string> parameters = new Dictionary<string, string>();
            /// <summary>
            /// Filled only for skill actions by GenerateSyncDataForAction; other actions leave
            /// these empty, which HasSyncData reports.
            /// </summary>
            public Dictionary<string, Vector3> attackerPositions = new Dictionary<string, Vector3>();
            public Dictionary<string, Vector3> defenderPositions = new Dictionary<string, Vector3>();
            public Dictionary<string, Vector3> attackerRotations = new Dictionary<string, Vector3>();
            public Dictionary<string, Vector3> defenderRotations = new Dictionary<string, Vector3>();

            public bool HasSyncData()
            {
                return attackerPositions.Count > 0 || defenderPositions.Count > 0;
            }
        }

        [Serializable]
        public class ReplayVerificationInfo
        {
            /// <summary>
            /// Map point positions, not world transforms, recorded per fighter ID and kept apart
            /// for each side.
            /// </summary>
            public Dictionary<string, Vector2> attackersFinalPosition = new Dictionary<string, Vector2>();
            public Dictionary<string, Vector2> defendersFinalPosition = new Dictionary<string, Vector2>();
            public Dictionary<string, float> attackersFinalLife = new Dictionary<string, float>();
            public Dictionary<string, float> defendersFinalLife = new Dictionary<string, float>();

            /// <summary>
            /// Life is floored to a whole number before it is stored, and a repeated fighter ID on
            /// one side throws from Dictionary.Add.
            /// </summary>
            public void RecordFighter(AbstractFighter _fighter, bool _attacker)
            {
                string fighterId = GetFighterId(_fighter);

                Dictionary<string, Vector2> dictionaryPosition = (_attacker) ? attackersFinalPosition : defendersFinalPosition;
                Dictionary<string, float> dictionaryLifes = (_attacker) ? attackersFinalLife : defendersFinalLife;

                dictionaryPosition.Add(fighterId, _fighter.GetPoint().Position());
                dictionaryLifes.Add(fighterId, Mathf.FloorToInt(_fighter.MyLifeModule.currentLife));
            }

            /// <summary>
            /// Fails when the fighter has no entry on that side. Otherwise both map point and
            /// floored life must match: a recorded life of 57.9 is stored as 57, so a current 57.2
            /// passes but 56.9 fails.
            /// </summary>
            public bool CheckFighterVerification(AbstractFighter _fighter, bool _attacker, int _tick)
            {
                string fighterId = GetFighterId(_fighter);

                Dictionary<string, Vector2> dictionaryPosition = (_attacker) ? attackersFinalPosition : defendersFinalPosition;
                Dictionary<string, float> dictionaryLifes = (_attacker) ? attackersFinalLife : defendersFinalLife;

                if(!dictionaryPosition.ContainsKey(fighterId))
                {
                    return false;
                }

                Vector2 recordedFighterPosition = dictionaryPosition[fighterId];
                Vector2 currentFighterPosition = _fighter.GetPoint().Position();

                float recordedFighterLife = dictionaryLifes[fighterId];
                float currentFighterLife = Mathf.FloorToInt(_fighter.MyLifeModule.currentLife);

                bool comparisonPosition = currentFighterPosition == recordedFighterPosition;
                bool comparisonLife = currentFighterLife == recordedFighterLife;

                return comparisonPosition && comparisonLife;
            }
        }
    }

    //replay actions
    public enum ActionTypes
    {
        NONE = 0,
        AUTO_OFF,   // 1
        AUTO_ON,    // 2
        SURRENDER,  // 3
        SKILL,      // 4
        ORDER       // 5
    }

    //---

    public event Action OnReplayFinished;
    //replay verification///
    public event Action OnReplayVerificationFailed;
    //---
}
