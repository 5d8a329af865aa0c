/*
 * Decides when the two SkillsAIEvaluator instances, one for the attacking side and one for the
 * defending side, get to pick and apply a skill. TurnsManager step events and per-fighter events
 * (pre-attack, kill, movement start and end) are turned into SkillAIEvaluationTrigger values and
 * sent to RunSkillsEvaluation. RunSkillsEvaluation throttles them with per-trigger tick
 * countdowns, kept separately for the player and enemy sides, plus one shared cooldown counter. A
 * Timer per side counts down on each step start and fires a Timer trigger when it reaches zero.
 * Wait lengths shrink as a side's average health drops. Initialize must run before turn events
 * arrive, and StopAllAndReset removes the fighter subscriptions it adds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillsAIDirector : MonoBehaviour
{
    /// <summary>
    /// Seed id for the director's own draws: the coin flip between evaluators and the per-trigger
    /// countdown lengths. Each Timer draws under its own seed id below.
    /// </summary>
    public static readonly string AI_DIRECTOR_SEED_ID = "SkillAIDirector";
    public static readonly string SEED_ID_ATTACKER_TIMER = "SkillsDirectorAttackerTimer";
    public static readonly string SEED_ID_DEFENDER_TIMER = "SkillsDirectorDefenderTimer";


    public SkillsAIEvaluator attackerEvaluator;
    public SkillsAIEvaluator defenderEvaluator;

    /// <summary>
    /// One countdown per evaluator. Each is decremented on every turn step start and fires a
    /// Timer-trigger evaluation once it reaches zero or less.
    /// </summary>
    public Timer attackerTimer;
    public Timer defenderTimer;

    /// <summary>
    /// Shared by both evaluators and every trigger. It is decremented on each RunSkillsEvaluation
    /// call and set to ticksBetweenEvaluations after a success. With the default 2, the next call
    /// is blocked (2→1) and the one after passes (1→0). ForceAllSkillEvaluations sets it to -1.
    /// </summary>
    private int ticksBetweenEvaluationsCounter = 0;
    /// <summary>
    /// Bounds for a trigger's countdown before the health multiplier is applied. At full health a
    /// new countdown is drawn between 2 and 8; at a multiplier of 0.25 it is drawn between
    /// floor(0.5)=0 and floor(2)=2.
    /// </summary>
    public int minTicksForTriggers = 2;
    public int maxTicksForTriggers = 8;
    public int ticksBetweenEvaluations = 2;

    /// <summary>
    /// Remaining calls per trigger before that trigger may evaluate. The Player dictionary serves
    /// the evaluator whose IsPlayer is true, and the Enemy one serves the other. Entries are
    /// created on first use.
    /// </summary>
    private Dictionary<SkillAIEvaluationTrigger, int> triggersEvaluationTicksPlayer = new Dictionary<SkillAIEvaluationTrigger, int>();
    private Dictionary<SkillAIEvaluationTrigger, int> triggersEvaluationTicksEnemy = new Dictionary<SkillAIEvaluationTrigger, int>();


    /// <summary>
    /// Decides which evaluator is flagged IsPlayer, and which fighter set gets the Ally_ handlers
    /// versus the Enemy_ handlers.
    /// </summary>
    private bool playerIsAttacker;

    /// <summary>
    /// Timers start at half their configured length: with the default 10/10 the first countdown is
    /// floor(0.5*10)=5.
    /// </summary>
    private static readonly float INITIAL_TIMER_MULTIPLIER = 0.5f;

    /// <summary>
    /// Must run before TurnsManager raises step events, because the handlers and
    /// RunSkillsEvaluation rely on the evaluators, timers and playerIsAttacker set here.
    /// </summary>
    public void Initialize(BaseMatch _baseMatch, CombatManager _combatManager, float _skillsAIDifficultyForAttacker, float _skillsAIDifficultyForDefender,
        bool _playerIsAttacker)
    {
        playerIsAttacker = _playerIsAttacker;
        // Exactly one evaluator is flagged IsPlayer: the attacker evaluator when the player
        // attacks, otherwise the defender evaluator.
        if (playerIsAttacker)
        {
            attackerEvaluator.Initialize(_skillsAIDifficultyForAttacker, true);
            defenderEvaluator.Initialize(_skillsAIDifficultyForDefender, false);
        }
        else
        {
            attackerEvaluator.Initialize(_skillsAIDifficultyForAttacker, false);
            defenderEvaluator.Initialize(_skillsAIDifficultyForDefender, true);
        }

        attackerTimer.Initialize(SEED_ID_ATTACKER_TIMER);
        defenderTimer.Initialize(SEED_ID_DEFENDER_TIMER);

        //Signin callbacks for pre attack and movement ended
        var allies = _combatManager.GetFighters(playerIsAttacker);
        // StopAllAndReset removes these same four handlers from the same two fighter sets, so any
        // event added here must also be removed there. Calling Initialize twice without
        // StopAllAndReset in between subscribes each handler twice.
        foreach (var ally in allies)
        {
            ally.OnPreAttack += Ally_OnPreAttack;
            ally.MyLifeModule.OnKill += Ally_MyLifeModule_OnKill;
            ally.OnMovementEnded += Ally_MovementEnded;
            ally.MovementStarted += Ally_MovementStarted;
        }

        var enemies = _combatManager.GetFighters(!playerIsAttacker);
        foreach (var enemy in enemies)
        {
            enemy.OnPreAttack += Enemy_OnPreAttack;
            enemy.MyLifeModule.OnKill += Enemy_MyLifeModule_OnKill;
            enemy.OnMovementEnded += Enemy_MovementEnded;
            enemy.MovementStarted += Enemy_MovementStarted;
        }

        // Resetting to 0 lets the very first RunSkillsEvaluation pass the shared cooldown, since
        // that call decrements it to -1.
        ticksBetweenEvaluationsCounter = 0;
    }

    /// <summary>
    /// TurnsManager's events are static, so pairing this with the removal in OnDisable keeps a
    /// disabled or destroyed director from being called.
    /// </summary>
    private void OnEnable()
    {
        TurnsManager.OnTurnStepStarts += TurnsManager_OnTurnStepStarts;
        TurnsManager.OnTurnStepEnds += TurnsManager_OnTurnStepEnds;
    }

    private void OnDisable()
    {
        TurnsManager.OnTurnStepStarts -= TurnsManager_OnTurnStepStarts;
        TurnsManager.OnTurnStepEnds -= TurnsManager_OnTurnStepEnds;
    }

    private void FixedUpdate()
    {
    }

    /// <summary>
    /// The step belongs to the attacking side when the target's IsPlayer matches playerIsAttacker,
    /// and that side's evaluator receives the step trigger.
    /// </summary>
    private void TurnsManager_OnTurnStepStarts(ITurnTarget _target)
    {
        if (!this.enabled)
            return;

        if ((_target.IsPlayer && playerIsAttacker) || (!_target.IsPlayer && !playerIsAttacker))
            StartCoroutine(Delayed_TurnsManager_OnTurnStepStarts(attackerEvaluator));
        else
            StartCoroutine(Delayed_TurnsManager_OnTurnStepStarts(defenderEvaluator));
    }

    /// <summary>
    /// Waits for the end of the current frame before evaluating. The timer check runs only here,
    /// once per step start, and always before the OnStepStart trigger.
    /// </summary>
    IEnumerator Delayed_TurnsManager_OnTurnStepStarts(SkillsAIEvaluator _skillAIEvaluator)
    {
        yield return new WaitForEndOfFrame();

        TimerSkillsEvaluation();

        RunSkillsEvaluation(_skillAIEvaluator, SkillAIEvaluationTrigger.OnStepStart);
    }

    private void TurnsManager_OnTurnStepEnds(ITurnTarget _target)
    {
        if (!this.enabled)
            return;

        if ((_target.IsPlayer && playerIsAttacker) || (!_target.IsPlayer && !playerIsAttacker))
            StartCoroutine(Delayed_TurnsManager_OnTurnStepEnds(attackerEvaluator));
        else
            StartCoroutine(Delayed_TurnsManager_OnTurnStepEnds(defenderEvaluator));
    }

    /// <summary>
    /// Step ends feed only the OnStepEnd trigger; the timers are not advanced here.
    /// </summary>
    IEnumerator Delayed_TurnsManager_OnTurnStepEnds(SkillsAIEvaluator _skillAIEvaluator)
    {
        yield return new WaitForEndOfFrame();

        RunSkillsEvaluation(_skillAIEvaluator, SkillAIEvaluationTrigger.OnStepEnd);
    }

    /// <summary>
    /// Raised before an attack by a fighter from the Ally_ set. A normal attack lets the defender
    /// evaluator respond with OnEnemyPreAttack, and a counter lets the attacker evaluator respond.
    /// The attack result is returned unchanged.
    /// </summary>
    private AbstractFighter.AttackResult Ally_OnPreAttack(AbstractFighter.AttackResult _attackResult)
    {
        if (_attackResult.attackType != AttackTypes.COUNTER)
            RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnEnemyPreAttack, _attackResult.target);
        else
            RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnEnemyPreAttack, _attackResult.target);

        return _attackResult;
    }

    /// <summary>
    /// Mirror of Ally_OnPreAttack for the opposite fighter set: normal attacks go to the attacker
    /// evaluator and counters go to the defender evaluator.
    /// </summary>
    private AbstractFighter.AttackResult Enemy_OnPreAttack(AbstractFighter.AttackResult _attackResult)
    {
        if (_attackResult.attackType != AttackTypes.COUNTER)
            RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnEnemyPreAttack, _attackResult.target);
        else
            RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnEnemyPreAttack, _attackResult.target);

        return _attackResult;
    }

    /// <summary>
    /// Forces an evaluation on whichever evaluator is flagged IsPlayer, paired with the player tick
    /// dictionary and that evaluator's own timer.
    /// </summary>
    private void Ally_MyLifeModule_OnKill(GameObject _who)
    {
        if (attackerEvaluator.IsPlayer)
            ForceAllSkillEvaluations(attackerEvaluator, triggersEvaluationTicksPlayer, attackerTimer);
        else
            ForceAllSkillEvaluations(defenderEvaluator, triggersEvaluationTicksPlayer, defenderTimer);
    }

    /// <summary>
    /// Forces an evaluation on the evaluator not flagged IsPlayer, paired with the enemy tick
    /// dictionary and that evaluator's own timer.
    /// </summary>
    private void Enemy_MyLifeModule_OnKill(GameObject _who)
    {
        if (attackerEvaluator.IsPlayer)
            ForceAllSkillEvaluations(defenderEvaluator, triggersEvaluationTicksEnemy, defenderTimer);
        else
            ForceAllSkillEvaluations(attackerEvaluator, triggersEvaluationTicksEnemy, attackerTimer);
    }

    /// <summary>
    /// Both evaluators may react to any fighter finishing a move, each advancing its own
    /// OnMovementEnd countdown. Both calls also decrement the shared cooldown, so if the first call
    /// succeeds, the second is blocked (2→1).
    /// </summary>
    private void Ally_MovementEnded(bool _canAttackToEnemies, AbstractFighter _who)
    {
        RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnMovementEnd, _who);
        RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnMovementEnd, _who);
    }

    private void Enemy_MovementEnded(bool _canAttackToEnemies, AbstractFighter _who)
    {
        RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnMovementEnd, _who);
        RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnMovementEnd, _who);
    }

    /// <summary>
    /// The IsPlayer evaluator sees this as OnAllyMovementStarted and the other evaluator sees it as
    /// OnEnemyMovementStarted.
    /// </summary>
    private void Ally_MovementStarted(ActionController movementAction)
    {
        if (attackerEvaluator.IsPlayer)
        {
            RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnAllyMovementStarted, movementAction.Executer);
            RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnEnemyMovementStarted, movementAction.Executer);
        }
        else
        {
            RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnEnemyMovementStarted, movementAction.Executer);
            RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnAllyMovementStarted, movementAction.Executer);
        }
    }

    /// <summary>
    /// Reverse of Ally_MovementStarted: the IsPlayer evaluator gets OnEnemyMovementStarted and the
    /// other gets OnAllyMovementStarted.
    /// </summary>
    private void Enemy_MovementStarted(ActionController movementAction)
    {
        if (attackerEvaluator.IsPlayer)
        {
            RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnEnemyMovementStarted, movementAction.Executer);
            RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnAllyMovementStarted, movementAction.Executer);
        }
        else
        {
            RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnAllyMovementStarted, movementAction.Executer);
            RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnEnemyMovementStarted, movementAction.Executer);
        }
    }

    /// <summary>
    /// Stops both evaluators and clears all trigger countdowns, so later evaluations redraw them.
    /// It also cancels pending end-of-frame coroutines, then unsubscribes the fighter handlers
    /// using the same side selection as Initialize. TurnsManager subscriptions stay in place until
    /// OnDisable.
    /// </summary>
    public void StopAllAndReset()
    {
        attackerEvaluator.Stop();
        defenderEvaluator.Stop();
        triggersEvaluationTicksEnemy.Clear();
        triggersEvaluationTicksPlayer.Clear();
        StopAllCoroutines();
        //Signout callbacks for pre attack, kill and movement

        var allies = CombatManager.Instance.GetFighters(playerIsAttacker, null, _ignoreConditions: true);
        foreach (var ally in allies)
        {
            ally.OnPreAttack -= Ally_OnPreAttack;
            ally.MyLifeModule.OnKill -= Ally_MyLifeModule_OnKill;
            ally.OnMovementEnded -= Ally_MovementEnded;
            ally.MovementStarted -= Ally_MovementStarted;
        }

        var enemies = CombatManager.Instance.GetFighters(!playerIsAttacker, null, _ignoreConditions: true);
        foreach (var enemy in enemies)
        {
            enemy.OnPreAttack -= Enemy_OnPreAttack;
            enemy.MyLifeModule.OnKill -= Enemy_MyLifeModule_OnKill;
            enemy.OnMovementEnded -= Enemy_MovementEnded;
            enemy.MovementStarted -= Enemy_MovementStarted;
        }
    }

    /// <summary>
    /// Serializable so its lengths can be set in the Inspector. Counter holds the steps left before
    /// a Timer-trigger evaluation.
    /// </summary>
    [System.Serializable]
    public class Timer
    {
        public int timerLengthMin = 10;
        public int timerLengthMax = 10;
        [Tooltip("When the team health is low(0) the thinking time will be multiplied by this value")]
        public float timerModifierForMinHealth = 0.25f;

        private string seedId;
        public int Counter { get; private set; }

        public void Initialize(string _seedId)
        {
            seedId = _seedId;
            Reset(INITIAL_TIMER_MULTIPLIER);
        }

        /// <summary>
        /// Draws a new countdown between the configured lengths scaled by _multiplier and floored.
        /// With 10/10 and a multiplier of 0.25, both bounds are floor(2.5)=2.
        /// </summary>
        public void Reset(float _multiplier)
        {
            int min = Mathf.FloorToInt(_multiplier * timerLengthMin);
            int max = Mathf.FloorToInt(_multiplier * timerLengthMax);
            Counter = CombatRandom.Range(seedId, min, max, "Reset");
        }

        /// <summary>
        /// ForceAllSkillEvaluations calls this with 0, so the timer fires on the next step start.
        /// </summary>
        public void Force(int _newCounterValue)
        {
            Counter = _newCounterValue;
        }

        public void DecreaseCounter(int _delta)
        {
            Counter -= _delta;
        }

        /// <summary>
        /// True once Counter reaches zero or below. Counter is reset only after a successful
        /// evaluation, so it keeps going negative while evaluations fail.
        /// </summary>
        public bool Evaluate()
        {
            return Counter <= 0f;
        }
    }

    /// <summary>
    /// Used when both timers are due on the same step: one draw picks which side evaluates, and
    /// only results 0 and 1 act. The multiplier is read before the evaluation, so it reflects
    /// health before any skill lands. Only the chosen side's timer is reset, and only on success;
    /// the other side stays due on the next step.
    /// </summary>
    public void RandomEvaluationBetweenPlayerAndEnemy(SkillAIEvaluationTrigger _trigger)
    {
        int randomIndex = CombatRandom.Range(AI_DIRECTOR_SEED_ID, 0, 2, "[CombatRandom.Range(seedID]");
        if (randomIndex == 0)
        {
            float multiplierForTimerReset = GetTicksMultiplierBasedOnGameProgress(playerIsAttacker);
            bool evaluationResult = RunSkillsEvaluation(attackerEvaluator, _trigger);
            if (evaluationResult)
            {
                attackerTimer.Reset(multiplierForTimerReset);
            }
        }
        else if (randomIndex == 1)
        {
            float multiplierForTimerReset = GetTicksMultiplierBasedOnGameProgress(!playerIsAttacker);
            bool evaluationResult = RunSkillsEvaluation(defenderEvaluator, _trigger);
            if (evaluationResult)
            {
                defenderTimer.Reset(multiplierForTimerReset);
            }
        }
    }

    /// <summary>
    /// Runs once per step start. Each timer ticks down by 1 only while its evaluator is initialized
    /// and enabled, so a stopped evaluator's timer holds its value. When both timers are due, one
    /// side is picked at random; otherwise the single due side evaluates. A failed or skipped
    /// evaluation leaves the timer due, so it retries on every following step start.
    /// </summary>
    void TimerSkillsEvaluation()
    {
        if (attackerEvaluator.Initialized && attackerEvaluator.enabled)
            attackerTimer.DecreaseCounter(1);

        if (defenderEvaluator.Initialized && defenderEvaluator.enabled)
            defenderTimer.DecreaseCounter(1);

        bool attackerShouldEvaluate = attackerTimer.Evaluate();
        bool defenderShouldEvaluate = defenderTimer.Evaluate();
        if (attackerShouldEvaluate && defenderShouldEvaluate != false)
        {
            RandomEvaluationBetweenPlayerAndEnemy(SkillAIEvaluationTrigger.Timer);
        }
        else if (attackerShouldEvaluate && !defenderShouldEvaluate)
        {
            bool evaluationResult = RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.Timer);
            float multiplierForTimerReset = GetTicksMultiplierBasedOnGameProgress(playerIsAttacker);
            if (evaluationResult)
            {
                attackerTimer.Reset(multiplierForTimerReset);
            }
        }
        else if (!attackerShouldEvaluate)
        {
            if (defenderShouldEvaluate)
            {
                bool evaluationResult = RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.Timer);
                float multiplierForTimerReset = GetTicksMultiplierBasedOnGameProgress(!playerIsAttacker);
                if (evaluationResult)
                {
                    defenderTimer.Reset(multiplierForTimerReset);
                }
            }
        }


    }

    /// <summary>
    /// Gate for every regular evaluation; it returns true only when the evaluator applied a skill.
    /// Timer triggers skip the per-trigger countdown, while other triggers pass once their side's
    /// countdown reaches 0 or below. The shared cooldown is decremented and the replay tick count
    /// advanced on every call, including blocked ones.
    /// </summary>
    bool RunSkillsEvaluation(SkillsAIEvaluator _skillAiEvaluator, SkillAIEvaluationTrigger _trigger, AbstractFighter _triggerTarget = null)
    {
        bool evaluationResult = false;

        bool shouldEvaluate;
        if (_trigger == SkillAIEvaluationTrigger.Timer)
            shouldEvaluate = true;
        else
        {
            // Example: a first OnStepEnd draws 5 through SetTicksForNextEvaluation and stores 4,
            // so it is skipped. The fifth such call reaches 0 and evaluates.
            var ticksForNextEvaluation = DecreaseTicks(_trigger, _skillAiEvaluator.IsPlayer);
            shouldEvaluate = ticksForNextEvaluation <= 0;
        }

        ticksBetweenEvaluationsCounter--;

        //Register event for the replay
        string payload = null;
        CombatManager.Instance.ReplayManager.IncrementTickCount(payload);

        if (_skillAiEvaluator.Initialized && shouldEvaluate && ticksBetweenEvaluationsCounter <= 0)
        {
            evaluationResult = _skillAiEvaluator.SkillsEvaluation(_trigger, _triggerTarget);

            // After a success, the shared cooldown restarts and non-timer triggers draw a fresh
            // countdown. After a failure the trigger's countdown stays at 0 or below, so its next
            // call evaluates again.
            if (evaluationResult)
            {
                ticksBetweenEvaluationsCounter = ticksBetweenEvaluations;

                if (_trigger != SkillAIEvaluationTrigger.Timer)
                    SetTicksForNextEvaluation(_trigger, _skillAiEvaluator.IsPlayer);
            }
        }

        return evaluationResult;
    }

    /// <summary>
    /// Triggered by a kill. It makes the timer due and opens the shared cooldown, then walks every
    /// trigger value in declaration order, calling the evaluator directly without any countdown or
    /// cooldown check. Each visited trigger's countdown is set to -1, so its next regular call
    /// evaluates. The walk stops at the first trigger that applies a skill, leaving later triggers'
    /// countdowns untouched.
    /// </summary>
    void ForceAllSkillEvaluations(SkillsAIEvaluator _evaluator, Dictionary<SkillAIEvaluationTrigger, int> _triggersToClear, Timer _timerToReset)
    {
        _timerToReset.Force(0);
        ticksBetweenEvaluationsCounter = -1;

        System.Array triggerEnum = System.Enum.GetValues(typeof(SkillAIEvaluationTrigger));
        for (int i = 0; i < triggerEnum.Length; i++)
        {
            SkillAIEvaluationTrigger currentTrigger = (SkillAIEvaluationTrigger)triggerEnum.GetValue(i);
            _triggersToClear[currentTrigger] = -1;
            bool evaluationResult = _evaluator.SkillsEvaluation(currentTrigger);
            if (evaluationResult)
                break;
        }
    }

    /// <summary>
    /// Returns the trigger's countdown after subtracting one. If the trigger has no entry yet, a
    /// fresh value is drawn first.
    /// </summary>
    public int DecreaseTicks(SkillAIEvaluationTrigger _trigger, bool _isPlayer)
    {
        int currentValue = GetTicksForNextEvaluation(_trigger, _isPlayer);
        var currentDictionary = !_isPlayer ? triggersEvaluationTicksEnemy : triggersEvaluationTicksPlayer;
        currentDictionary[_trigger] = currentValue - 1;
        return currentDictionary[_trigger];
    }

    /// <summary>
    /// Reads the stored countdown, or creates one through SetTicksForNextEvaluation when it is
    /// missing; the int.MaxValue start is always replaced.
    /// </summary>
    int GetTicksForNextEvaluation(SkillAIEvaluationTrigger _trigger, bool _isPlayer)
    {
        int result = int.MaxValue;

        var currentDictionary = !_isPlayer ? triggersEvaluationTicksEnemy : triggersEvaluationTicksPlayer;

        if (currentDictionary.ContainsKey(_trigger))
            result = currentDictionary[_trigger];
        else
            result = SetTicksForNextEvaluation(_trigger, _isPlayer);

        return result;
    }

    /// <summary>
    /// Draws a new countdown for the trigger on one side, scaled by that side's health multiplier.
    /// At 0.5 the range is floor(1)=1 to floor(4)=4. The int.MaxValue placeholder is overwritten
    /// below.
    /// </summary>
    public int SetTicksForNextEvaluation(SkillAIEvaluationTrigger _trigger, bool _isPlayer)
    {
        var currentDictionary = !_isPlayer ? triggersEvaluationTicksEnemy : triggersEvaluationTicksPlayer;
        if (!currentDictionary.ContainsKey(_trigger))
            currentDictionary.Add(_trigger, int.MaxValue);

        float multiplier = GetTicksMultiplierBasedOnGameProgress(_isPlayer);

        int minTicks = Mathf.FloorToInt(minTicksForTriggers * multiplier);
        int maxTicks = Mathf.FloorToInt(maxTicksForTriggers * multiplier);
        int nextDate = CombatRandom.Range(AI_DIRECTOR_SEED_ID, minTicks, maxTicks);

        currentDictionary[_trigger] = nextDate;

        return currentDictionary[_trigger];
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so a caller that modifies it changes the
    /// director's countdowns.
    /// </summary>
    public Dictionary<SkillAIEvaluationTrigger, int> GetTriggerDates(bool _isPlayer)
    {
        return !_isPlayer ? triggersEvaluationTicksEnemy : triggersEvaluationTicksPlayer;
    }

    /// <summary>
    /// Returns a multiplier for the waiting ticks based on the average health of the team: the lower the health, the lower the multiplier.
    /// </summary>
    /// <param name="_isPlayer"></param>
    /// <returns></returns>
    private float GetTicksMultiplierBasedOnGameProgress(bool _isPlayer)
    {
        // Averages each fighter's life percentage; the bands assume a 0–1 scale. Fighters at 0.8
        // and 0.4 average 0.6, giving 0.75; 0.3 gives 0.5, 0.1 gives 0.25, and anything above 0.75
        // gives 1. An exact 0.5 falls in the 0.75 band. With no fighters, 0/0 yields NaN, every
        // comparison fails, and the result stays 1.
        var members = CombatManager.Instance.GetFighters(_isPlayer);
        float percentageAverage = 0;

        for (int i = 0; i < members.Length; i++)
        {
            percentageAverage += members[i].MyLifeModule.GetPercentage();
        }

        percentageAverage /= members.Length;

        float timerMultiplier = 1;

        if (percentageAverage >= 0.5f && percentageAverage <= 0.75f)
            timerMultiplier = 0.75f;
        else if (percentageAverage > 0.25f && percentageAverage <= 0.5f)
            timerMultiplier = 0.5f;
        else if (percentageAverage <= 0.25f)
            timerMultiplier = 0.25f;

        return timerMultiplier;
    }
}
