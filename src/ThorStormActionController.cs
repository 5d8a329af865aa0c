/*
 * Casts a storm around the executer. After m_invokeDelay, lightning particles and a sound appear
 * at the right-hand anchor; after m_attackDelay, every opposing fighter within the skill's hex
 * area takes skill damage, and a short wait follows before the action ends. Both delays run as
 * independent coroutines started together. If the executer is killed or receives any attack first,
 * the action ends and the pending coroutines are stopped, so neither the particles nor the damage
 * happen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zalrinix.Hexagons;

public class ThorStormActionController : ActionController
{

    [SerializeField] private float m_attackDelay;
    [SerializeField] private float m_invokeDelay;
    [SerializeField] private GameObject m_invokeLightningParticle;
    [SerializeField] private AudioClip m_lightingSound;
    [SerializeField] private AudioClip m_invokeLightingSound;

    private Coroutine delayedDamageCoroutine;
    private Coroutine delayedInvokeCoroutine;
    private Coroutine delayedEndCoroutine;

    [SerializeField] private float m_delayToEndActionAfterDamage = 0.3f;

    public override void StartExecutingAction(System.Action _callback = null)
    {
        base.StartExecutingAction(_callback);

        PlayActionAnim();

        delayedInvokeCoroutine = StartCoroutine(DelayedInvoke());
        delayedDamageCoroutine = StartCoroutine(DelayedDoDamage());

        Executer.MyLifeModule.OnKill += OnExecuterKilled;
        Executer.OnAttackReceived += OnAttackReceived;
    }

    protected override void EndAction()
    {
        // The base ending runs before the unsubscriptions and coroutine stops below.
        base.EndAction();

        Executer.MyLifeModule.OnKill -= OnExecuterKilled;
        Executer.OnAttackReceived -= OnAttackReceived;

        if (delayedDamageCoroutine != null)
        {
            StopCoroutine(delayedDamageCoroutine);
        }

        if(delayedInvokeCoroutine != null)
        {
            StopCoroutine(delayedInvokeCoroutine);
        }
    }

    protected override void Interrupt()
    {
        // An interruption ends the action at once, which also cancels the pending damage and
        // invoke.
        base.Interrupt();
        EndAction();
    }

    private IEnumerator DelayedDoDamage()
    {
        yield return new WaitForSeconds(m_attackDelay);

        int area = GetArea();
        List<AbstractFighter> enemiesInsideArea = GetEnemiesInsideAttackArea(area);
        DoDamage(enemiesInsideArea);

        delayedEndCoroutine = StartCoroutine(DelayedEndCoroutine());
    }

    private IEnumerator DelayedEndCoroutine()
    {
        yield return new WaitForSeconds(m_delayToEndActionAfterDamage);
        EndAction();
    }

    private IEnumerator DelayedInvoke()
    {
        yield return new WaitForSeconds(m_invokeDelay);
        FighterEquipment equipment = Executer.GetComponent<FighterEquipment>();
        Transform weaponAnchor = equipment.GetItemAnchor(SlotType.RightWeapon);
        // Random.Range with int arguments returns 0 to 359, giving the particles a random spin
        // around the vertical axis on top of a rotation facing world right.
        Quaternion stormParticlesRotation = Quaternion.LookRotation(Vector3.right) * Quaternion.AngleAxis((float)Random.Range(0, 360), Vector3.up);
        GameObject stormParticles = Instantiate(m_invokeLightningParticle, weaponAnchor.position, stormParticlesRotation);
        SoundManager.Instance.Play3DSound(m_invokeLightingSound, transform.position, SoundManager.SoundMangerAudiomixers.Fight);
    }

    private int GetArea()
    {
        // Reads the skill from the action context; without fighter data the level stays 0, and the
        // area is truncated to an integer.
        ActiveSkillSO _skill = GetContextEntry<ActiveSkillSO>("Skill");
        int skillLevel = 0;
        if (Executer.HasData())
        {
            skillLevel = Executer.Data.GetSkillLevel(_skill.ID(), false);
        }

        return (int)_skill.GetArea(skillLevel);
    }

    private List<AbstractFighter> GetEnemiesInsideAttackArea(int area)
    {
        AbstractFighter[] enemyFighters = CombatManager.Instance.GetFighters(!Executer.IsPlayer);

        List<AbstractFighter> enemiesInsideArea = new List<AbstractFighter>(enemyFighters.Length);
        for (int i = 0; i < enemyFighters.Length; i++)
        {
            AbstractFighter fighter = enemyFighters[i];
            // Distance is counted in hexes from the executer's cell: area 2 hits enemies at
            // distances 0, 1 and 2.
            int distance = HexCoord.Distance(fighter.GetPoint(), Executer.GetPoint());
            if (distance <= area)
            {
                enemiesInsideArea.Add(fighter);
            }
        }

        return enemiesInsideArea;
    }

    private void DoDamage(List<AbstractFighter> enemies)
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            AbstractFighter enemy = enemies[i];
            // Each enemy's damage comes from its own CalculateDamage with the action value, and it
            // is interrupted only if it can currently be interrupted.
            float skillValue = Action.value;
            float skillDamage = enemy.CalculateDamage(Executer, AttackTypes.SKILL, false, skillValue);
            bool executerCanInterrupt = enemy.CanBeInterrupted();
            enemy.ApplyDamage(Executer, AttackTypes.SKILL, skillDamage, false, executerCanInterrupt, AbstractFighter.HIT_ANIMATIONS.Front);
        }
    }

    private void OnExecuterKilled(GameObject _who)
    {
        EndAction();
    }

    private void OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        // Any attack received, whatever its damage, ends the storm.
        EndAction();
    }
}
