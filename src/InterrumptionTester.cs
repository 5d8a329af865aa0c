/*
 * Test component that interrupts the fighter it sits on from the keyboard. Pressing A damages that
 * fighter with itself as the attacker. Pressing S makes the chosen executer apply one of its
 * active skills to the chosen target through the skills manager.
 */
using UnityEngine;
using DragonBoxSecurity;

public class InterrumptionTester : MonoBehaviour {

    public bool killOnHit;
    /// <summary>
    /// Together with executerSkillIndex, picks the active skill used by the S key; the index must
    /// be in range of the executer's activeSkills.
    /// </summary>
    public AbstractFighter skillExecuter;
    public int executerSkillIndex;
    public AbstractFighter skillTarget;
    public bool checkForErrorsBeforeApply;

    private AbstractFighter fighter;

    void Awake()
    {
        fighter = GetComponent<AbstractFighter>();
    }

    void Update () {

        if (Input.GetKeyDown(KeyCode.A))
        {
            //Interrumpt with attack
            InterruptWithAttack();
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            //Interrumpt with skill
            InterruptWithSkill();
        }

    }

    private void InterruptWithAttack()
    {
        if(!killOnHit)
        {
            // Without killOnHit a fixed 10 damage is dealt; otherwise the damage equals the
            // fighter's current life, so the hit kills it.
            fighter.ApplyDamage(fighter, AttackTypes.NORMAL, 10, false, true, AbstractFighter.HIT_ANIMATIONS.Front);
        } else
        {
            fighter.ApplyDamage(fighter, AttackTypes.NORMAL, fighter.MyLifeModule.GetCurrentLife(), false, true, AbstractFighter.HIT_ANIMATIONS.Front);
        }
    }

    public void InterruptWithSkill()
    {

        ActiveSkillSO activeSkill = skillExecuter.activeSkills[executerSkillIndex];
        // A non-empty string from CanApplySkill holds the reason the skill cannot be applied at
        // the target's position.
        string applyCheck = CombatManager.Instance.SkillsManager.CanApplySkill(activeSkill, skillTarget.transform.position, skillExecuter, skillTarget);

        // The check stops the skill only when checkForErrorsBeforeApply is set; otherwise the
        // skill is applied even if the check failed.
        if(!string.IsNullOrEmpty(applyCheck) && checkForErrorsBeforeApply)
        {
            ErrorMessageManager.Instance.ShowError(applyCheck, true);
            return;
        }

        CombatManager.Instance.SkillsManager.ApplyActiveSkill(activeSkill, skillExecuter, skillTarget, skillTarget.transform.position);
    }
}
