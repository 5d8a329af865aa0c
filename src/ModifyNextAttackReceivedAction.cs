/*
 * Rewrites attack results that involve the executer, for a number of charges taken from the
 * action's value, changing their type, push, flee points, damage modifier and damage, and in some
 * cases swapping attacker and target. It listens to the executer's own attacks and received
 * counters and to every enemy's attacks, and it re-subscribes to enemies each time a new round is
 * configured. Executer handlers are removed in EndAction, while enemy and round handlers are
 * removed only in RemoveAction. Once the last charge is used, it waits for that attacker to leave
 * its fighting state and then ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static FSM;

public class ModifyNextAttackReceivedAction : ActionController {
    public AttackTypes[] triggerAttackTypes;
    public AttackTypes newAttackType;
    public bool resetPushedCells = true;
    public bool resetFleePoints = true;
    public bool resetDamageModifier;
    public float damageMultiplier = 1f;
    public bool showSkillLabelInNextReceivedAttack;

    /// <summary>
    /// Dodge and block should be consumed only if the received attack is any attack different from these, allowing us to reverse the result.
    /// </summary>
    public bool consumeOnlyWhenValidAttack;

    public bool modifyIfStuned = true;

    public ActiveSkillSO skillToCheckError;

    /// <summary>
    /// Holds the remaining charges. Each modifying call can spend one, and at zero
    /// ModifyNextReceivedAttack does nothing.
    /// </summary>
    private int attacksCounter;

    /// <summary>
    /// Stores the attacker of the call that spent the last charge, watched so the action ends after
    /// that attack finishes.
    /// </summary>
    private AbstractFighter lastChargeAttacker;

	public override void StartExecutingAction(System.Action _callback) {
		base.StartExecutingAction(_callback);

        Executer.OnCounterReceived += HandleExecuterCounterReceived;
        Executer.OnAttack += HandleExecuterAttack;
        CombatManager.Instance.OnNextRoundConfigured += CombatManager_Instance_OnNextRoundConfigured;
        
        SubscribeToEnemiesAttacks(true);

        // Charges are the action's value truncated, so 3.0 gives three modified attacks.
        attacksCounter = (int)Action.value;
        
        ActionController.TryPlayAnimHelper(this, false);
	}

    /// <summary>
    /// Dodge and block are enemies attacks, we need to get notified about them.
    /// </summary>
    private void SubscribeToEnemiesAttacks(bool _subscribe) {
        foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters(!Executer.IsPlayer)) {
            // Removing the handler first keeps a single subscription per enemy when this runs
            // again each round; C# ignores removing a handler that was never added.
            fighter.OnAttack -= HandleEnemyAttack;

            if (_subscribe) {
                fighter.OnAttack += HandleEnemyAttack;
            }
        }
    }

    public override string DoErrorsCheckBeforeApply() {
        string error = null;

        // With no skill to check, the action is always allowed.
        if (skillToCheckError != null) {
            ActionController action = CombatManager.Instance.SkillsManager.GetActiveSkillIfExist(Executer, Target, skillToCheckError);
            if (action != null) {
                string skillName = RebornLocalization.Get(skillToCheckError.nameKey);
                error = RebornLocalization.Get("CANT_USE_SKILL_BECAUSE_OF_OTHER", skillName);
            }
        }

        return error;
    }

    protected override void RemoveAction(bool _manual = false, bool _destroyAuto = true) {
        base.RemoveAction(_manual, _destroyAuto);

        // CombatManager can be null here when removing all actions (all actions on a skill) at the end of combat.
        if (CombatManager.Instance != null) {
            CombatManager.Instance.OnNextRoundConfigured -= CombatManager_Instance_OnNextRoundConfigured;
            SubscribeToEnemiesAttacks(false);
        }
    }

    protected override void EndAction() {
        if (!HasFinished()) {
            Executer.OnCounterReceived -= HandleExecuterCounterReceived;
            Executer.OnAttack -= HandleExecuterAttack;
        }
        base.EndAction();
    }

    /// <summary>
    /// Check if the executer did an counter or block attack, and if the modifier can be used instead.
    /// </summary>
    private AbstractFighter.AttackResult HandleExecuterAttack(AbstractFighter.AttackResult _attackResult) {
        // Only counters and blocks made by the executer pass. The DODGE check can only succeed
        // when newAttackType turned the result into a dodge, and then attacker and target are
        // swapped.
        if (_attackResult.attackType == AttackTypes.COUNTER || _attackResult.attackType == AttackTypes.BLOCK) {
            if (_attackResult.attacker == Executer) {
                bool modified = ModifyNextReceivedAttack(_attackResult);
                if (modified && _attackResult.attackType == AttackTypes.DODGE) {
                    ReverseAttackResult(_attackResult);
                }
            }
        }

        return _attackResult;
    }

    /// <summary>
    /// Check if enemy will dodge or block, and if the modifier can be used instead.
    /// </summary>
    private AbstractFighter.AttackResult HandleEnemyAttack(AbstractFighter.AttackResult _attackResult) {
        // Only attacks that are neither counters nor blocks and that target the executer pass
        // here. The swap happens when newAttackType turned one of them into a block.
        if (_attackResult.attackType != AttackTypes.COUNTER && _attackResult.attackType != AttackTypes.BLOCK) {
            if (_attackResult.target == Executer) {
                bool modified = ModifyNextReceivedAttack(_attackResult);
                if (modified && _attackResult.attackType == AttackTypes.BLOCK) {
                    ReverseAttackResult(_attackResult);
                }
            }
        }

        return _attackResult;
    }

    /// <summary>
    /// Check if the executer will receive an counter, and if the modifier can be used instead.
    /// </summary>
    private AbstractFighter.AttackResult HandleExecuterCounterReceived(AbstractFighter.AttackResult _attackResult) {
        // Unlike the two handlers above, any attack type aimed at the executer passes here.
        if (_attackResult.target == Executer) {
            bool modified = ModifyNextReceivedAttack(_attackResult);
            if (modified && _attackResult.attackType == AttackTypes.BLOCK) {
                ReverseAttackResult(_attackResult);
            }
        }

        return _attackResult;
    }

    /// <summary>
    /// This is needed for those enemies added after the aura action has been started.
    /// </summary>
    private void CombatManager_Instance_OnNextRoundConfigured(bool _gameOver) {
        SubscribeToEnemiesAttacks(true);
    }

    /// <summary>
    /// With this, it's not needed to know who's attacking, blocking and/or countering, can be used by henshin & berserk indistinctly.
    /// </summary>
    private void ReverseAttackResult(AbstractFighter.AttackResult _attackResult) {
        AbstractFighter attacker = _attackResult.attacker;
        // Only attacker and target are exchanged; type, damage and the other fields stay as they
        // are.
        _attackResult.attacker = _attackResult.target;
        _attackResult.target = attacker;
    }

    // Modify the next type of attack.
    public virtual bool ModifyNextReceivedAttack(AbstractFighter.AttackResult _attackResult) {
        // With consumeOnlyWhenValidAttack false, a charge is spent on every call, before the stun
        // and type checks. For example, a value of 2 and one non-matching attack leave 1 charge
        // and return false.
        if (attacksCounter <= 0) return false;
        bool validAttackType = IsValidAttackType(_attackResult.attackType);

        if (!consumeOnlyWhenValidAttack) {
            attacksCounter--;
            Refresh(false);
        }

        // When modifyIfStuned is false, a stunned executer keeps the result unchanged, though a
        // charge may already have been spent.
        if (!modifyIfStuned && Executer.IsConditionActive(DamageTypes.STUN)) {
            return false;
        }

        if (validAttackType) {
            if (consumeOnlyWhenValidAttack) {
                attacksCounter--;
                Refresh(false);
            }

            if (newAttackType != AttackTypes.NONE) {
                _attackResult.attackType = newAttackType;
            }

            if (resetPushedCells) {
                _attackResult.pushedCells = 0;
            }

            if (resetFleePoints) {
                _attackResult.fleePoints = 0;
            }

            if (resetDamageModifier) {
                _attackResult.damageModifier = 0;
            }

            // A damageMultiplier of 0.5 turns 40 damage into 20, and the default 1 leaves damage
            // as it is.
            _attackResult.damage *= damageMultiplier;

            if (showSkillLabelInNextReceivedAttack) {
                SkillScriptableObject skill = this.context["Skill"] as SkillScriptableObject;

                GFFLabelManager.Instance.SetNextImageForLabel(Executer.transform, skill.spriteIcon, GFFLabelManager.NextLabelImageType.DAMAGE);
            }
        }

        // The -= before += keeps a single handler on the attacker if this zero branch runs again.
        if (attacksCounter <= 0) {
            lastChargeAttacker = _attackResult.attacker;
            lastChargeAttacker.Fsm.OnStateChange -= HandleLastChargeAttackerStateChange;
            lastChargeAttacker.Fsm.OnStateChange += HandleLastChargeAttackerStateChange;
        }

        return validAttackType;
    }

    private void HandleLastChargeAttackerStateChange(FSMState _oldState, FSMState _newState) {
        // Ending waits until the attacker leaves fightingState, so the last modified attack runs
        // to its end first.
        if (_oldState == lastChargeAttacker.fightingState) {
            lastChargeAttacker.Fsm.OnStateChange -= HandleLastChargeAttackerStateChange;
            EndAction();
        }
    }

    private bool IsValidAttackType(AttackTypes _attackType) {
        bool result = triggerAttackTypes.Length == 0; // When triggerAttackTypes.Length == 0, the saved AttackTypes no works. Example: Lucky punch.

        // Otherwise the type must match one listed entry.
        foreach (AttackTypes trigerAttackType in triggerAttackTypes) {
            if (trigerAttackType == _attackType) {
                result = true;
                break;
            }
        }

        return result;
    }

    public override string GetReadableEffect(bool _positive) {
        // Shows the remaining charges.
        return attacksCounter.ToString();
    }
    
    public override void MergeWith(ActionController _action) {
		base.MergeWith(_action);

        // A merged cast resets the charges to the action's value rather than adding to them, so 1
        // left and a value of 3 give 3.
        attacksCounter = (int)Action.value;
        ActionController.TryPlayAnimHelper(this, false);

        Refresh(true);
	}

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, UnityEngine.Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger) {
        int weight = 0;
        
        List<ActionController> allActiveSkills = CombatManager.Instance.SkillsManager.GetAllActiveSkills(_target, _activeSkill);

        if (allActiveSkills != null && allActiveSkills.Count > 0) {
            foreach (ActionController action in allActiveSkills) {
                ModifyNextAttackReceivedAction modifyAction = action as ModifyNextAttackReceivedAction;

                // Any active copy on the target with charges left makes the AI skip this skill.
                if(modifyAction.attacksCounter > 0) {
                    weight = int.MinValue;
                    break;
                }
            }
        }

        return weight;
    }
}
