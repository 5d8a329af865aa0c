/*
 * Chooses and applies at most one active skill for one side of the combat whenever the director
 * asks. SkillsEvaluation filters that side's fighters and asks EvaluateSkill about every skill
 * registered for the trigger. It keeps only the top-weighted candidates and tries them in random
 * order until SkillsManager applies one. EvaluateSkill checks skill points, builds targets from
 * the skill's target type, resolves a position, drops what CanApplySkill refuses, and scores the
 * rest. Initialize must run first: it binds the side's skill-point manager and seed id, and a
 * difficulty of 0 leaves the evaluator uninitialized and disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillsAIEvaluator : MonoBehaviour
{
    public static readonly string SEED_ID_FOR_ATTACKER = "SkillsAIEvaluatorAttacker";
    public static readonly string SEED_ID_FOR_DEFENDER = "SkillsAIEvaluatorDefender";

    /// <summary>
    /// Amount added to the normalizing cap for each positive weight contribution in EvaluateSkill.
    /// </summary>
    private static float MAX_EVALUATION_WEIGHT = 2f;

    public bool Initialized { get; private set; }
    public bool IsPlayer { get; private set; }

    public bool debugLog;
    public bool logInCombatLoggerToo;

    /// <summary>
    /// Each evaluation rolls 0..1 and proceeds only if the roll does not exceed this value. A value
    /// of 0 also leaves the evaluator uninitialized.
    /// </summary>
    [Range(0, 1f)]
    public float difficulty = 1;

    private SkillsManager skillsManager;
    private SkillPointsManager skillPointsManager;

    private string seedID;

    /// <summary>
    /// Reads SkillsManager and the side's SkillPointsManager from CombatManager.Instance, so that
    /// instance must already be set up. The player-side evaluator draws under SEED_ID_FOR_ATTACKER
    /// and the other under SEED_ID_FOR_DEFENDER, whichever side attacks.
    /// </summary>
    public void Initialize(float _difficulty, bool _isPlayer)
    {
        skillsManager = CombatManager.Instance.SkillsManager;
        IsPlayer = _isPlayer;
        difficulty = _difficulty;

        seedID = IsPlayer == false ? SEED_ID_FOR_DEFENDER : SEED_ID_FOR_ATTACKER;

        if (IsPlayer)
            skillPointsManager = CombatManager.Instance.skillPointsManagerPlayer;
        else
            skillPointsManager = CombatManager.Instance.skillPointsManagerEnemy;

        // With difficulty 0, Initialized stays false and the component is disabled. Every
        // SkillsEvaluation then returns false, and the director stops ticking this evaluator's
        // timer.
        Initialized = difficulty != 0 ? true : false;

        this.enabled = Initialized;

        //Force false if we are in to prevent disbrand when we are executing this from the editor(to enable this script to work)
        debugLog = (DeveloperMenu.DeveloperMenuEnabled || UnityEngine.Application.isEditor) && debugLog;
        logInCombatLoggerToo = debugLog && logInCombatLoggerToo;
    }

    public bool IsEnabled()
    {
        return this.enabled && Initialized;
    }

    /// <summary>
    /// Only disables the component. Initialized stays true, so a later Resume re-enables it without
    /// reinitializing and keeps the earlier difficulty.
    /// </summary>
    public void Stop()
    {
        this.enabled = false;
    }

    /// <summary>
    /// Reinitializes with _newDifficulty only when the evaluator was never initialized. If that
    /// difficulty is 0, Initialize disables it again.
    /// </summary>
    public void Resume(float _newDifficulty)
    {
        this.enabled = true;
        if (!Initialized)
            Initialize(_newDifficulty, IsPlayer);
    }

    /// <summary>
    /// One concrete way to use a skill: caster, target, position, cost and normalized weight.
    /// </summary>
    class SkillApplyInfo
    {
        public ActiveSkillSO activeSkill;
        public AbstractFighter executer;
        public AbstractFighter target;
        public Vector3 position;
        public int cost;

        public float weight;

        public override string ToString()
        {
            return $"[SkillApplyInfo] {activeSkill.name} Executer:{executer.name} Target:{target.name} Cost:{cost} Weight:{weight}";
        }
    }

    /// <summary>
    /// Returns true only if a skill was actually applied. Candidates come only from living,
    /// non-casting, unstunned fighters on this evaluator's side, and only from skills registered
    /// for _trigger. _triggerTarget is passed through to scoring and floor positioning.
    /// </summary>
    public bool SkillsEvaluation(SkillAIEvaluationTrigger _trigger, AbstractFighter _triggerTarget = null)
    {
        bool result = false;

        if (!Initialized)
        {
            Log($"Skills evaluatior NO INITIALIZED: {this.name} - {_trigger} ", false);
            return result;
        }

        if (!this.enabled)
        {
            Log($"Skills evaluatior NOT ENABLED: {this.name} - {_trigger} ", false);
            return result;
        }
        else
        {
            Log($"******** Skills evaluation STARTED: {_trigger} - {this.name} Available Skill Points: {skillPointsManager.SkillPoints} Trigger Target: {_triggerTarget} ********", true);
        }

        // At difficulty 1 no roll within 0..1 causes a skip; at 0.4, a roll of 0.7 does.
        float skipDifficultyCheckWeight = CombatRandom.Range(seedID, 0, 1f, $"SkillsEvaluation: {_trigger} IsPlayer: {IsPlayer}");
        if (difficulty < skipDifficultyCheckWeight)
        {
            Log($"Skills evaluation skip due to difficulty: {difficulty} >= {skipDifficultyCheckWeight}", false);
            return result;
        }

        List<SkillApplyInfo> candidates = new List<SkillApplyInfo>();

        var allFighters = CombatManager.Instance.GetFighters(IsPlayer);

        foreach (var executer in allFighters)
        {
            //Ignore the dead ones
            if (executer.IsDead())
                continue;

            //Ignore the ones already executing some skill
            if (executer.IsExecutingASkill())
            {
                Log($"[IGNORE] Fighter {executer.name} is already executing a skill", false);
                continue;
            }

            if (executer.IsConditionActive(DamageTypes.STUN))
            {
                Log($"[IGNORE] Fighter {executer.name} because is stuned", false);
                continue;
            }

            foreach (var skill in executer.activeSkills)
            {
                if (!skill.ContainsAIEvaluationTrigger(_trigger))
                    continue;

                int cost = skillsManager.GetSkillFinalCost(executer, skill);

                var skillCandidates = EvaluateSkill(executer, _triggerTarget, skill, cost, _trigger);
                candidates.AddRange(skillCandidates);
            }
        }

        if (candidates.Count > 0)
        {
            // EvaluateSkill also returns lower-weighted entries, so only candidates tied at the
            // highest weight across all fighters and skills are kept.
            float maxWeight = float.MinValue;

            foreach (var candidate in candidates)
            {
                if (candidate.weight > maxWeight)
                    maxWeight = candidate.weight;
            }

            //Remove the lower weights
            for (int i = 0; i < candidates.Count; i++)
            {
                var candidate = candidates[i];
                if (candidate.weight < maxWeight)
                {
                    Log($"[REMOVE CANDIDATE] {candidate.ToString()} Removed because its weight is lower than Max Weight: {maxWeight}", false);
                    // Decrementing i after RemoveAt re-checks the element that shifted into slot
                    // i.
                    candidates.RemoveAt(i);
                    i--;
                }
            }

            //Secondary check final candidates
            for (int i = 0; i < candidates.Count; i++)
            {
                Log($"[FINAL CANDIDATE] {candidates[i].ToString()}", true);
            }

            // Tries survivors in random order. A candidate that ApplyActiveSkill refuses is
            // dropped and another is drawn, until one applies or none remain. Each attempt uses
            // one draw from this evaluator's seed.
            while (!result && candidates.Count > 0)
            {
                //Get a random apply from the candidates
                int randomIndex = CombatRandom.Range(seedID, 0, candidates.Count, "[SkillsEvaluation]");
                SkillApplyInfo identifiedCandidate = candidates[randomIndex];

                result = skillsManager.ApplyActiveSkill(identifiedCandidate.activeSkill, identifiedCandidate.executer, identifiedCandidate.target, identifiedCandidate.position);
                Log($"[APPLY SKILL] Index: {randomIndex} Succeded?: {result} - {identifiedCandidate}", result);
                if (!result)
                    candidates.RemoveAt(randomIndex);
            }
        }
        else
        {
            Log($"No skills to apply", false);
        }

        Log($"******** Skills evaluation ENDED: {_trigger} - {this.name} ********", true);
        Log($"-----------------------------------------------------", true);

        return result;
    }

    /// <summary>
    /// Evaluates the skill against every possible target and returns the candidates that can be applied
    /// </summary>
    /// <param name="_activeSkill"></param>
    /// <returns></returns>
    List<SkillApplyInfo> EvaluateSkill(AbstractFighter _executer, AbstractFighter _triggerTarget, ActiveSkillSO _activeSkill, int _cost, SkillAIEvaluationTrigger _trigger)
    {
        var candidates = new List<SkillApplyInfo>();

        if (_cost > skillPointsManager.SkillPoints)
        {
            Log($"[NOT ENOUGH POINTS] Skill {_activeSkill} ignored due to cost {_cost} > {skillPointsManager.SkillPoints}", false);
            return candidates;
        }

        AbstractFighter[] fightersToApply = null;
        switch (_activeSkill.skillTarget)
        {
            case SkillTarget.MYSELF:
                {
                    fightersToApply = new AbstractFighter[] { _executer };
                }
                break;
            case SkillTarget.SOME_ALLY:
                {
                    fightersToApply = CombatManager.Instance.GetFighters(_executer.IsPlayer);
                }
                break;
            case SkillTarget.ENEMY:
                {
                    fightersToApply = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
                }
                break;
            case SkillTarget.FLOOR:
                {
                    if (_activeSkill.secondarySkillTarget == SkillTarget.ENEMY)
                        fightersToApply = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
                    else
                        fightersToApply = new AbstractFighter[] { _executer }; //When the skill isn't fighter dependant we send the fighter has target
                }
                break;
        }

        float maxCandidateWeight = float.MinValue;

        // Fighters without Data evaluate the level-0 action. A skill with no action for that level
        // yields no candidates.
        int skillLvl = _executer.HasData() ? _executer.Data.GetSkillLevel(_activeSkill.ID()) : 0;
        var action = _activeSkill.GetAcion(skillLvl);
        if (action == null)
            return candidates;

        for (int i = 0; i < fightersToApply.Length; i++)
        {
            var target = fightersToApply[i];
            if (target == null || target.IsDead())
                continue;

            Vector3 position = Vector3.zero;
            string floorSkillError = null;

            //Determine the correct position
            switch (_activeSkill.skillTarget)
            {
                case SkillTarget.MYSELF:
                    {
                        position = _executer.transform.position;
                    }
                    break;
                case SkillTarget.SOME_ALLY:
                    {
                        position = target.transform.position;
                    }
                    break;
                case SkillTarget.ENEMY:
                    {
                        position = target.transform.position;
                    }
                    break;
                case SkillTarget.FLOOR:
                    {
                        // A non-empty error from the controller replaces the CanApplySkill check
                        // below. If no controller loads, the position stays Vector3.zero.
                        var actionController = action.LoadAction();
                        if (actionController != null)
                            position = actionController.GetAISkillPositionForFloorSkills(_executer, _triggerTarget, _activeSkill, _trigger, out floorSkillError);
                    }
                    break;
            }

            string cantSkillError;
            if (string.IsNullOrEmpty(floorSkillError))
                cantSkillError = skillsManager.CanApplySkill(_activeSkill, position, _executer, target);
            else
                cantSkillError = floorSkillError;

            if (!string.IsNullOrEmpty(cantSkillError))
            {
                Log($"[APPLY ERROR] Skill {_activeSkill.name} can't be applied due to an error: {cantSkillError}, Executer:{_executer} Target:{target} Position:{position}", false);
                continue;
            }

            float currentWeight = 0f;
            float weightMaxPossibleCap = 0f;

            if (action != null)
            {
                var actionController = action.LoadAction();
                if (actionController != null)
                {
                    float weightEvaluation = actionController.EvaluateWeightForAI(_executer, target, _triggerTarget, position, _activeSkill, _trigger);

                    currentWeight += weightEvaluation;
                    if (weightEvaluation > 0)
                        weightMaxPossibleCap += MAX_EVALUATION_WEIGHT;
                }
            }

            // Only the action controller's own weight is checked here. Addons below can still pull
            // the total under zero without rejecting the target.
            if (currentWeight < 0f)
            {
                Log($"[NEGATIVE WEIGHT] Skill {_activeSkill.name} can't be applied to: {target} because it return a negative value", false);
                continue;
            }

            Log($"[WEIGHT] Skill {_activeSkill.name} custom weight: {currentWeight}", true);

            foreach (var skillAddon in _activeSkill.skillAiDirectorsAddons)
            {
                float weight = skillAddon.EvaluateAddon(_executer, target, position);
                currentWeight += weight;

                Log($"[WEIGHT] Skill {_activeSkill.name} addon {skillAddon.name} weight: {weight}", true);

                if (weight > 0)
                    weightMaxPossibleCap += MAX_EVALUATION_WEIGHT;
            }

            // Each positive contribution adds 2 to the cap. Action 1.5 with addons 1 and 0 gives
            // 2.5 / 4 = 0.625. When nothing was positive the cap is 0 and the raw sum is kept.
            currentWeight = weightMaxPossibleCap > 0 ? currentWeight / weightMaxPossibleCap : currentWeight;

            // A target is added only if it ties or beats the best so far for this skill. Weights
            // 0.3, 0.5 and 0.4 add the first two and skip the third, and SkillsEvaluation later
            // removes the 0.3 entry.
            if (currentWeight >= maxCandidateWeight)
            {
                maxCandidateWeight = currentWeight;
                SkillApplyInfo info = new SkillApplyInfo();
                info.activeSkill = _activeSkill;
                info.executer = _executer;
                info.target = target;
                info.position = position;
                info.cost = _cost;
                info.weight = currentWeight;

                // For floor skills aimed at enemies, the stored position becomes the target's
                // position, replacing the one CanApplySkill checked.
                if (_activeSkill.skillTarget == SkillTarget.FLOOR &&
                    _activeSkill.secondarySkillTarget == SkillTarget.ENEMY)
                {
                    info.position = target.transform.position;
                }

                candidates.Add(info);

                Log($"[CANDIDATE] {info.ToString()} Max Weight:{maxCandidateWeight}", true);
            }
            else
            {
                Log($"[SKIP] Skill {_activeSkill.name} weight: {currentWeight} needed weight: {maxCandidateWeight}", false);
            }
        }

        return candidates;
    }

    /// <summary>
    /// Wraps the message in green or red rich-text tags, and sends it to CombatLogger only when
    /// logInCombatLoggerToo is set.
    /// </summary>
    public void Log(string _log, bool _positive)
    {
        if (!debugLog)
            return;

        if (_positive)
            _log = $"<color=green>{_log}</color>";
        else
            _log = $"<color=red>{_log}</color>";

        if (logInCombatLoggerToo)
            CombatLogger.Instance.Log(_log);
    }
}
