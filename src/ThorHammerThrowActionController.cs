/*
 * Runs a hammer-throw skill. The fighter's own weapon is hidden and a throwable hammer is parented
 * to the right-hand anchor; the hammer is then thrown at a distant target, while at hex distance 1
 * the default melee hit is used instead. In throw mode the animation's skill-hit callback launches
 * the hammer, each enemy it touches takes skill damage once, and when it lands back in the anchor
 * a short delay ends the action. EndAction restores the weapon, destroys the hammer, drops
 * subscriptions and cancels any unfinished melee hit. It also runs when the executer is killed or
 * the last death state is reached, and only its first call does anything.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Zalrinix.Hexagons;

public class ThorHammerThrowActionController : ActionController
{
    const float RETURN_HEIGHT = 3f; // Hammer height used when firs thrown
    const float RETURN_HEIGHT_WHEN_SHORT_MODE = 0; // Hammer height used when there is no time to throw
    const float REFERENCE_DISTANCE= 16f; // Distance used to calculate the speed of the hammer
    /// <summary>
    /// Normalized time of the current animation state at which the anchor pose is sampled as the
    /// hammer's return point.
    /// </summary>
    const float ANIMATION_PROGRESS_TO_SAMPLE_FINAL_POSITION = 0.7f;
    private static readonly Vector3 ENEMY_POSITION_VERTICAL_OFFSET = new Vector3(0f, 2f, 0f);
    readonly int m_animatorSpeedModifierHash = Animator.StringToHash("skillSpeedMod");

    [SerializeField] private ThrowableHammer m_hammerPrefab;
    [SerializeField] private AudioClip m_throwSound;
    [SerializeField] private AudioClip m_hitSound;
    [SerializeField] private AudioClip m_grabSound;
    [SerializeField] private GameObject m_lightningParticles; // VFX managed with ParticleSystemManager
    /// <summary>
    /// Flying time at which the animator speed modifier is 1; see PlayActionAnim.
    /// </summary>
    [SerializeField] private float m_referenceTimeFlying = 1f;
    [SerializeField] private float m_minTimeFlying = 0.5f; // Min time flying the hammer was going to
    [SerializeField] private float m_maxTimeFlying = 1f; // Max time flying the hammer was going to
    /// <summary>
    /// Health fraction below which a lone enemy gets the bonus AI weight; 0.3 means under 30% life.
    /// </summary>
    [SerializeField] private float m_healthUmbralForAIWhenOneEnemy = 0.3f;
    private ThrowableHammer m_hammerInstance;
    private WeaponFXController m_hammerFXController;
    private GameObject m_fighterOriginalWeapon;
    private Transform m_weaponAnchor;
    private bool canBeInterrupted;
    private bool m_meleeMode;
    // Enemies attacked in this action
    private List<AbstractFighter> m_attackedEnemies = new List<AbstractFighter>();
    private Coroutine delayedEndCoroutine;
    private HitActionController m_meleeAttackAction;
    private float m_flyingTime;

    public override void StartExecutingAction(System.Action _callback = null)
    {
        base.StartExecutingAction(_callback);

        FighterEquipment fighterEquipment = Executer.GetComponent<FighterEquipment>();
        m_weaponAnchor = fighterEquipment.GetItemAnchor(SlotType.RightWeapon);

        ToggleFighterWeapon(false);
        m_hammerInstance = InstantiateAndPlaceHammer(m_hammerPrefab);
        ParticleSystemManager.Instance.CacheParticleSystem(m_lightningParticles);

        HexCoord executerPoint = Executer.GetPoint();
        HexCoord targetPoint = Target.GetPoint();
        // Adjacent hexes switch to melee mode; any other distance throws.
        int distance = HexCoord.Distance(executerPoint, targetPoint);
        if (distance == 1)
        {
            m_meleeMode = true;
        }

        // World distance sets flight time linearly: with min 0.5 and max 1, an 8-unit distance
        // normalizes to 8/16 = 0.5 and gives 0.75 s, and 16 units or more gives 1 s.
        float distanceToTarget = (Executer.transform.position - Target.transform.position).magnitude;
        float normalizedDistance = Mathf.Clamp(distanceToTarget / REFERENCE_DISTANCE, 0f, 1f);
        m_flyingTime = Mathf.Lerp(m_minTimeFlying, m_maxTimeFlying, normalizedDistance);

        PlayActionAnim();

        // Death of the executer or the last death state must end the action so the hammer and the
        // hidden weapon are restored.
        Executer.MyLifeModule.OnKill += OnExecuterKilled;
        CombatManager.Instance.OnLastDeathState += OnLastDeath;
        canBeInterrupted = true;
    }

    protected override void EndAction()
    {
        // Guards against a second call, since the death events, the delayed coroutine and the
        // melee path can all reach here.
        if (hasFinished)
        {
            return;
        }

        // Resets the speed modifier that PlayActionAnim may have changed.
        Executer.MyAnimator.SetFloat(m_animatorSpeedModifierHash, 1f);

        if(delayedEndCoroutine != null)
        {
            StopCoroutine(delayedEndCoroutine);
        }

        ToggleFighterWeapon(true);

        if (m_hammerInstance != null)
        {
            Destroy(m_hammerInstance.gameObject);
        }

        Executer.MyLifeModule.OnKill -= OnExecuterKilled;
        CombatManager.Instance.OnLastDeathState -= OnLastDeath;

        if (m_meleeAttackAction != null && !m_meleeAttackAction.HasFinished())
        {
            m_meleeAttackAction.CancelAction();
        }

        base.EndAction();
    }

    protected override void PlayActionAnim(bool _playDefault = false)
    {
        if(!m_meleeMode)
        {
            // Shorter flights play the animation faster: reference 1 and a flying time of 0.75
            // give a speed of about 1.33.
            float speedModifier = m_referenceTimeFlying / m_flyingTime;
            Executer.MyAnimator.SetFloat(m_animatorSpeedModifierHash, speedModifier);

            AnimationNotifier notifier = Executer.GetComponent<AnimationNotifier>();
            // The hammer leaves the hand on the animation's skill-hit event, not at a fixed time.
            notifier.RegistreSkillHitCallback(ThrowHammer);

            base.PlayActionAnim();
        }
        else if(m_meleeMode)
        {
            // The default hit runs as a child action; when it finishes, OnMeleeHitActionFinished
            // applies the skill damage to the target.
            m_meleeAttackAction = CreateNewActionController<HitActionController>(Executer.fightingState.defaultHitAction,0, Executer, Target, Vector3.zero);
            m_meleeAttackAction.StartExecutingAction(OnMeleeHitActionFinished);
        }
    }

    private void ThrowHammer()
    {
        // Guards against the callback firing after this component has been destroyed.
        if(this == null)
        {
            return;
        }

        m_hammerInstance.transform.parent = null;

        // The hammer arcs 3 units high unless flying time equals the minimum, as at zero
        // normalized distance or when min and max are equal, where it returns flat.
        float returnHeight = m_flyingTime != m_minTimeFlying ? RETURN_HEIGHT : RETURN_HEIGHT_WHEN_SHORT_MODE;

        Vector3 finalPosition = Vector3.zero;
        Quaternion finalRotation = Quaternion.identity;
        GetHammerReturnPositionAndRotation(out finalPosition, out finalRotation);

        // The flight starts from a point 2 units above the target.
        Vector3 initialPosition = Target.transform.position + ENEMY_POSITION_VERTICAL_OFFSET;
        m_hammerInstance.Throw(Executer, initialPosition, m_weaponAnchor,
            finalPosition, finalRotation, m_flyingTime, returnHeight,
           HammerPositionReachedCallback, EnemyHitCallback);

        SoundManager.Instance.Play3DSound(m_throwSound, m_weaponAnchor.transform.position, SoundManager.SoundMangerAudiomixers.Fight);
        m_hammerFXController.ToggleColor(true);
        canBeInterrupted = false;
    }

    private void EnemyHitCallback(AbstractFighter enemy)
    {
        // Enemies raised more than 0.5 units are ignored.
        if(enemy.transform.position.y > 0.5f)
        {
            return;
        }

        // Evita que un enemigo reciba muchos golpes (en el caso de que el martillo le golpee con el margen de tiempo entre cada caída y subida)
        if (m_attackedEnemies.Contains(enemy))
        {
            return;
        }

        m_attackedEnemies.Add(enemy);

        // Damage comes from the enemy's own calculation with the action value, and the hit
        // interrupts only if the enemy can currently be interrupted.
        float skillValue = Action.value;
        float skillDamage = enemy.CalculateDamage(Executer, AttackTypes.SKILL, false, skillValue);
        bool executerCanInterrupt = enemy.CanBeInterrupted();
        enemy.ApplyDamage(Executer, AttackTypes.SKILL, skillDamage, false, executerCanInterrupt, AbstractFighter.HIT_ANIMATIONS.Front);

        SoundManager.Instance.Play3DSound(m_hitSound, m_weaponAnchor.transform.position, SoundManager.SoundMangerAudiomixers.Fight);
        PlayThunderEffect(enemy.transform.position);
    }

    private void OnMeleeHitActionFinished()
    {
        // The melee path applies the skill damage here, so it also passes through the height and
        // single-hit checks.
        EnemyHitCallback(Target);
        delayedEndCoroutine = StartCoroutine(DelayedEndAction());
    }

    // Hammer has reached it's position and needs to land in the executer hands
    private void HammerPositionReachedCallback(Vector3 hammerPosition, bool finalPosition)
    {
        if(this == null)
        {
            return;
        }

        // Intermediate position reports are ignored; only the final one snaps the hammer back into
        // the anchor.
        if (finalPosition)
        {
            m_hammerInstance.transform.position = m_weaponAnchor.transform.position;
            m_hammerInstance.transform.parent = m_weaponAnchor;
            m_hammerInstance.RotateToIdentity();

            SoundManager.Instance.Play3DSound(m_grabSound, m_weaponAnchor.transform.position, SoundManager.SoundMangerAudiomixers.Fight);
            m_hammerFXController.ToggleColor(false);

            // Stored so EndAction can stop it if the action ends earlier by another route.
            delayedEndCoroutine = StartCoroutine(DelayedEndAction());
        }
    }

    private IEnumerator DelayedEndAction()
    {
        yield return new WaitForSeconds(0.35f); // Time to wait to see particles after land
        EndAction();
    }

    private ThrowableHammer InstantiateAndPlaceHammer(ThrowableHammer hammerPrefab)
    {
        ThrowableHammer hammerInstance = Instantiate(hammerPrefab, Executer.MyTransform.position, Quaternion.identity);

        // Needs a child at index 0 under the anchor, the fighter's own weapon, whose renderer is
        // hidden while the hammer is out.
        Renderer weaponRenderer = m_weaponAnchor.GetChild(0).GetComponent<Renderer>();
        if (weaponRenderer != null)
        {
            weaponRenderer.enabled = false;
        }
        hammerInstance.transform.SetParent(m_weaponAnchor, false);
        hammerInstance.transform.localPosition = Vector3.zero;
        hammerInstance.transform.localRotation = Quaternion.identity;

        hammerInstance.GetComponent<Weapon>().Initialize(Executer.AnimationNotifier);

        m_hammerFXController = hammerInstance.GetComponent<WeaponFXController>();

        return hammerInstance;
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        // Counts the target plus every opposing fighter found on the hex line from executer to
        // target, then weights a single target by its health and several with MULTIPLE_TARGETS.
        int value = int.MinValue;

        HexCoord executerHexCoord = _executer.GetPoint();
        HexCoord targetHexCoord= _target.GetPoint();
        List<AbstractFighter> enemiesInLine = new List<AbstractFighter>();
        enemiesInLine.Add(_target);

        IEnumerable<HexCoord> hexCoordsLine = HexKit.Line(executerHexCoord, targetHexCoord);
        GFFGrid _grid = CombatManager.Instance.Grid;
        foreach (HexCoord hexCoord in hexCoordsLine)
        {
            GFFGridCell gridCell = _grid.GetCell(hexCoord);
            AbstractFighter sideEnemy = gridCell.GetFighterIfAny(!_executer.IsPlayer);
            if(sideEnemy != null)
            {
                enemiesInLine.Add(sideEnemy);
            }
        }

        if(enemiesInLine.Count == 1)
        {
            AbstractFighter enemy = enemiesInLine[0];
            // For example, with a threshold of 0.3 a lone enemy at 25% life gets
            // SINGLE_TARGET_BONUS and one at 50% gets SINGLE_TARGET.
            if(enemy.MyLifeModule.GetPercentage() < m_healthUmbralForAIWhenOneEnemy)
            {
                value = (int)HandUseWeigths.SINGLE_TARGET_BONUS;
            }
            else
            {
                value = (int)HandUseWeigths.SINGLE_TARGET;
            }
        }
        else if(enemiesInLine.Count > 1)
        {
            value = (int)HandUseWeigths.MULTIPLE_TARGETS;
        }

        return value;
    }

    private void ToggleFighterWeapon(bool toggle)
    {
        // Also records the anchor's first child as the fighter's original weapon.
        Transform fighterOriginalWeaponTrans = m_weaponAnchor.GetChild(0);
        if (fighterOriginalWeaponTrans != null)
        {
            m_fighterOriginalWeapon = fighterOriginalWeaponTrans.gameObject;

            Renderer weaponRenderer = m_fighterOriginalWeapon.GetComponent<Renderer>();
            if(weaponRenderer != null)
            {
                weaponRenderer.enabled = toggle;
            }
        }
    }

    private void PlayThunderEffect(Vector3 position)
    {
        ParticleSystemManager.Instance.Emit(m_lightningParticles, position);
    }

    private void GetHammerReturnPositionAndRotation(out Vector3 positionToReturn, out Quaternion finalRotation)
    {
        AnimatorStateInfo armorAnimatorState = Executer.MyAnimator.GetCurrentAnimatorStateInfo(0);
        float currentAnimatorTime = armorAnimatorState.normalizedTime;

        // Jumps the current state to 70% and updates the animator with zero delta so the anchor
        // takes that pose, reads it, then restores the saved normalized time the same way.
        Executer.MyAnimator.Play(armorAnimatorState.shortNameHash, 0, ANIMATION_PROGRESS_TO_SAMPLE_FINAL_POSITION);
        Executer.MyAnimator.Update(0f);

        positionToReturn = m_weaponAnchor.position;
        finalRotation = m_weaponAnchor.rotation;

        Executer.MyAnimator.Play(armorAnimatorState.shortNameHash, 0, currentAnimatorTime);
        Executer.MyAnimator.Update(0f);
    }

    private void OnExecuterKilled(GameObject source)
    {
        EndAction();
    }

    private void OnLastDeath(bool _gameOver, bool _surrender, bool _thereAreMoreRounds)
    {
        EndAction();
    }
}
