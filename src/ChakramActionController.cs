/*
 * Runs a thrown-chakram skill: on start it hides the fighter's held weapon, parents a chakram
 * instance to the left-weapon anchor, and fixes a flight path that begins at the attack target and
 * continues through up to m_maxTargetsLimit other fighters within the skill's hex area, nearest to
 * that target first. When the animation's skill-hit event fires, ThrowChakram detaches the
 * chakram, samples where the hand will be later in the animation, and scales the flight duration
 * and the animator speed to the path length. ThrowableChakram reports each reached point back:
 * target points deal damage, and the final point reattaches the chakram and ends the action 0.2
 * seconds later. Interruption is allowed only until the throw, and the executer's death also ends
 * the action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChakramActionController : ActionController
{
    #region PUBLIC_VARIABLES (INSPECTOR)

    [SerializeField]
    private ThrowableChakram m_chakramPrefab;

    [SerializeField]
    private GameObject m_chakramReturnGrabParticles;
    
    [Header("Skill Options")]
    
    [SerializeField]
    private int m_maxTargetsLimit = 10;
    
    [SerializeField]
    private float m_damageReductionAfterFirstHit = 0.75f;
    
    [Header("Time and movement")]
    
    [SerializeField]
    private float m_referenceTimeFlying = 1f;
    
    [SerializeField]
    private float m_minFlyingTime = 0.4f;
    
    [SerializeField]
    private float m_maxFlyingTime = 1f;
    
    [SerializeField]
    private float m_referenceDistanceInMeters = 10;

    [Header("Sounds")]
    
    [SerializeField]
    private AudioClip m_throwSound;
    
    [SerializeField]
    private AudioClip m_hitSound;
    
    [SerializeField]
    private AudioClip m_grabSound;

    [Header("AI")]
    
    [SerializeField]
    private float m_enemyHealthUmbralForAI;

    #endregion

    #region PRIVATE_VARIABLES

    /// <summary>
    /// Normalized time of the current animation state at which the weapon anchor is sampled to get
    /// the chakram's return point.
    /// </summary>
    private const float ANIMATION_PROGRESS_TO_SAMPLE_FINAL_POSITION = 0.65f;
    private static readonly Vector3 ENEMY_POSITION_VERTICAL_OFFSET = new Vector3(0,1.5f,0);
    private static readonly int ANIMATOR_SPEED_MODIFIER_HASH = Animator.StringToHash("skillSpeedMod");
    private ThrowableChakram m_chakramInstance;
    private float m_timeCounter;
    private GameObject m_fighterOriginalWeapon;
    private Transform m_weaponAnchor;
    private List<AbstractFighter> m_enemiesInsideAttackArea;
    private List<Vector3> m_enemiesPositions;
    /// <summary>
    /// True from StartExecutingAction until ThrowChakram; CanBeInterrupted reports it.
    /// </summary>
    private bool m_canBeInterrupted;
    
    #endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// Order matters: m_weaponAnchor is read by ToggleFighterWeapon and InstantiateAndPlaceChakram,
    /// so it is fetched first. The target positions are fixed here, so the chakram flies to the
    /// cells fighters held at start even if they move later.
    /// </summary>
    public override void StartExecutingAction(System.Action _callback = null)
    {
        base.StartExecutingAction(null);
        
        PlayActionAnim(false);

        var equipment = Executer.GetComponent<FighterEquipment>();
        m_weaponAnchor = equipment.GetItemAnchor(SlotType.LeftWeapon);
        ToggleFighterWeapon(false);

        m_chakramInstance = InstantiateAndPlaceChakram(m_chakramPrefab);

        //Register and wait for throw event
        AnimationNotifier animNotifier = Executer.GetComponent<AnimationNotifier>(); //Get notifier component
        // ThrowChakram runs when the animation raises its skill-hit event, so the chakram leaves
        // the hand on that frame.
        animNotifier.RegistreSkillHitCallback(ThrowChakram); //Register Hit calback
        
        int area = GetArea();
        m_enemiesInsideAttackArea = GetEnemiesInsideAttackArea(area);
        m_enemiesPositions = GetChakramTargetPositionsOrderedByDistance(m_enemiesInsideAttackArea);

        Executer.MyLifeModule.OnKill += OnExecuterKilled;
        
        m_canBeInterrupted = true;
        
        // Caches the grab particle system before the Emit call made when the chakram returns.
        ParticleSystemManager.Instance.CacheParticleSystem(m_chakramReturnGrabParticles);
    }

    public override bool CanBeInterrupted()
    {
        return m_canBeInterrupted;
    }

    protected override void EndAction()
    {
        base.EndAction();
        
        // ThrowChakram changes this modifier to fit the flight time; resetting it to 1 returns
        // later animations to normal speed.
        Executer.MyAnimator.SetFloat(ANIMATOR_SPEED_MODIFIER_HASH, 1); //Reset animator speed modifier
        
        ToggleFighterWeapon(true);
        Destroy(m_chakramInstance.gameObject);
        Executer.MyLifeModule.OnKill -= OnExecuterKilled;
    }

    private IEnumerator DelayedEndAction()
    {
        // EndAction, which shows the weapon again and destroys the chakram, runs 0.2 seconds after
        // the catch rather than on the same frame.
        yield return new WaitForSeconds(0.2f);
        EndAction();
    }
    
    /// <summary>
    /// Counts fighters within the skill's hex area of the executer: none gives int.MinValue, more
    /// than two gives 2, and one or two give 2 only if any is below m_enemyHealthUmbralForAI, else
    /// 1. Example: two fighters at 0.6 and 0.15 life with a threshold of 0.2 give 2. Unlike
    /// GetEnemiesInsideAttackArea, the attack target is counted here.
    /// </summary>
    public override int EvaluateWeightForAI(AbstractFighter executer, AbstractFighter target, AbstractFighter triggerTarget, Vector3 position, ActiveSkillSO activeSkill, SkillAIEvaluationTrigger trigger)
    {
        int result = 0;

        var level = (executer.HasData()) ? executer.Data.GetSkillLevel(activeSkill.ID()) : 0;
        var area = activeSkill.GetArea(level);

        bool isAnyEnemyInMinHealthUmbral = false;
        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!executer.IsPlayer, null, false, true);
        var enemiesInRadius = new List<AbstractFighter>(enemies.Length);
        for (int i = 0; i < enemies.Length; i++)
        {
            AbstractFighter enemy = enemies[i];
            int distance = Zalrinix.Hexagons.HexCoord.Distance(enemy.GetPoint(), executer.GetPoint());
            
            if (distance <= area) //If fighter would have been touched
            {
                enemiesInRadius.Add(enemy);

                if (enemy.MyLifeModule.GetPercentage() < m_enemyHealthUmbralForAI)
                {
                    isAnyEnemyInMinHealthUmbral = true;
                }
            }
        }
        
        //Check if we could use the skill
        int numberOfEnemies = enemiesInRadius.Count;
        if (numberOfEnemies == 0)
        {
            result = int.MinValue;
        }
        else if (numberOfEnemies > 2)
        {
            result = 2;
        }
        else if(numberOfEnemies > 0 && numberOfEnemies <= 2)
        {
            result = isAnyEnemyInMinHealthUmbral ? 2 : 1;
        }
        else
        {
            result = 0;
        }

        return result;
    }
    
    #endregion

    #region PRIVATE_METHODS

    private void ThrowChakram()
    {
        // Unity's overloaded equality makes a destroyed controller compare equal to null, so the
        // event does nothing if this component was destroyed before it fired.
        if (this == null)
        {
            return;
        }
        
        //Unparent chakram
        m_chakramInstance.transform.parent = null;

        //Obtain chakram return position and rotation (to calculate flying time)
        Vector3 chakramReturnPosition;
        Quaternion finalChakramReturnRotation;
        // Must run before the flying time is computed, because the return point is the last leg of
        // the path length.
        GetChakramReturnPositionAndRotation(out chakramReturnPosition, out finalChakramReturnRotation);

        //Calculate flying time.
        var flyingTime = CalculateFlyingTime(m_referenceTimeFlying, m_enemiesPositions, chakramReturnPosition);
        // Example: reference time 1 and flying time 0.5 give a modifier of 2, so the animation
        // runs twice as fast to keep pace with the shorter flight.
        float animatorSpeedModifier = m_referenceTimeFlying / flyingTime;
        Executer.MyAnimator.SetFloat(ANIMATOR_SPEED_MODIFIER_HASH, animatorSpeedModifier); //Change animator modifier
        
        //Throw chakram
        m_chakramInstance.Throw(m_enemiesPositions, chakramReturnPosition, flyingTime, ChakramPositionReachedCallback);
        SoundManager.Instance.Play3DSound(m_throwSound, m_weaponAnchor.transform.position);
        // From here the chakram is in flight, so the action reports that it cannot be interrupted.
        m_canBeInterrupted = false;
    }

    /// <summary>
    /// Called by ThrowableChakram for each reached point; positionIndex is used only to choose the
    /// damage multiplier.
    /// </summary>
    private void ChakramPositionReachedCallback(Vector3 chakramPosition, int positionIndex, bool finalPosition)
    {
        if (this == null)
        {
            return;
        }
        
        if (finalPosition) //If final position (return to executer hand), reparent chakram and finish skill execution
        {
            // Snaps to the anchor's current position before reparenting, since the return point
            // was sampled earlier and the hand may be elsewhere now.
            m_chakramInstance.transform.position = m_weaponAnchor.transform.position;
            m_chakramInstance.transform.parent = m_weaponAnchor; //Reparent
            SoundManager.Instance.Play3DSound(m_grabSound, m_weaponAnchor.transform.position);
            ParticleSystemManager.Instance.Emit(m_chakramReturnGrabParticles, chakramPosition);
            StartCoroutine(DelayedEndAction());
            
        }
        else //Apply damage
        {
            // Damage goes to whatever fighter currently stands in the hex cell at the chakram's
            // position, not to the fighter recorded at start; an empty cell deals nothing.
            var cell = CombatManager.Instance.Grid.GetCell(Zalrinix.Hexagons.HexCoord.AtPosition(chakramPosition));
            AbstractFighter enemy = cell.GetFighterIfAny(!Executer.IsPlayer);
            if (enemy != null) //If found, attack
            {
                float decreaseAfterFirstHit = 1;
                // Indices 0 and 1 deal the full Action.value; from index 2 on it is multiplied by
                // m_damageReductionAfterFirstHit, e.g. 20 × 0.75 = 15 before CalculateDamage.
                if (positionIndex > 1)
                {
                    decreaseAfterFirstHit = m_damageReductionAfterFirstHit;
                }

                float result = enemy.CalculateDamage(Executer, AttackTypes.SKILL, false, Action.value * decreaseAfterFirstHit);

                // The victim's CanBeInterrupted result is passed to ApplyDamage as its armor flag.
                bool hasArmor = enemy.CanBeInterrupted();
                
                enemy.ApplyDamage(Executer, 
                    AttackTypes.SKILL, 
                    result, 
                    false,
                    hasArmor, 
                    AbstractFighter.HIT_ANIMATIONS.Front, 
                    DamageTypes.NONE);
                
                SoundManager.Instance.Play3DSound(m_hitSound, m_weaponAnchor.transform.position);
            }
        }
    }
    
    /// <summary>
    /// Reads the skill from the action context under the key "Skill", uses level 0 when the
    /// executer has no data, and truncates the area to whole hex steps.
    /// </summary>
    private int GetArea()
    {
        ActiveSkillSO skill = GetContextEntry<ActiveSkillSO>("Skill");
        var level = 0;
        if (Executer.HasData())
        {
            level = Executer.Data.GetSkillLevel(skill.ID());
        }
        return (int) skill.GetArea(level);
    }
    
    /// <summary>
    /// Collects fighters within the given hex distance of the executer, leaving out the attack
    /// target because the path always adds it separately as its first point.
    /// </summary>
    private List<AbstractFighter> GetEnemiesInsideAttackArea(int area)
    {
        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer, null, false, false);
        var enemiesInRadius = new List<AbstractFighter>(enemies.Length);
        for (int i = 0; i < enemies.Length; i++)
        {
            AbstractFighter enemy = enemies[i];
            
            if (enemy == Target) //If is normal attack target, continue (this is an optimization to avoid doing the same calculations again)
            {
                continue;
            }
            
            int distance = Zalrinix.Hexagons.HexCoord.Distance(enemy.GetPoint(), Executer.GetPoint());

            if (distance <= area) //If will be touched
            {
                enemiesInRadius.Add(enemy);
            }
        }
        return enemiesInRadius;
    }

    /// <summary>
    /// Requires m_weaponAnchor to be set. The chakram keeps its prefab rotation only until the
    /// anchor-relative orientation is applied below.
    /// </summary>
    private ThrowableChakram InstantiateAndPlaceChakram(ThrowableChakram chakramPrefab)
    {
        ThrowableChakram chakram = Instantiate(chakramPrefab, Executer.MyTransform.position, Quaternion.identity);

        //Hide original fighter weapon
        if (m_weaponAnchor.childCount > 0)
        {
            Transform originalWeapon = m_weaponAnchor.GetChild(0);
            if (originalWeapon != null)
            {
                var originalRenderer = originalWeapon.GetComponent<Renderer>();
                if (originalRenderer != null)
                {
                    originalRenderer.enabled = false;
                }
            }
        }

        //Reparent chakram
        chakram.transform.SetParent(m_weaponAnchor, false);

        //Adjust chakram position and rotation
        chakram.transform.localPosition = Vector3.zero;
        chakram.transform.localRotation = Quaternion.identity;
        chakram.transform.forward = -m_weaponAnchor.up; //Set proper rotation so chakram object faces the same as weapon anchor

        return chakram;
    }

    /// <summary>
    /// Only the anchor's first child is treated as the weapon. Because SetParent appends the
    /// chakram as the last child, child 0 stays the original weapon while the chakram is attached,
    /// so EndAction can show it again.
    /// </summary>
    private void ToggleFighterWeapon(bool toggle)
    {
        //Show or hide weapon
        Transform weaponAnchor = null;
        if (m_weaponAnchor.childCount > 0)
        {
            weaponAnchor = m_weaponAnchor.GetChild(0);
        }
        
        if (weaponAnchor != null)
        {
            m_fighterOriginalWeapon = weaponAnchor.gameObject;                
            var renderer = m_fighterOriginalWeapon.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.enabled = toggle;
            }
        }

        Transform specialWeaponAnchor = Executer.Equipment.GetSpecialCharacterItemAnchor();
        if (specialWeaponAnchor != null)
        {
            // The special item anchor is shown or hidden together with the weapon.
            specialWeaponAnchor.gameObject.SetActive(toggle);
        }
    }

    /// <summary>
    /// Positions are cell centres from GetPoint().Position3D() raised by the vertical offset; the
    /// other fighters are sorted by squared world distance from the target, nearest first. The
    /// passed list is sorted and trimmed in place, so m_enemiesInsideAttackArea ends up in this
    /// order and size too.
    /// </summary>
    private List<Vector3> GetChakramTargetPositionsOrderedByDistance(List<AbstractFighter> enemiesInsideAreaExceptTarget)
    {
        var targetPositions = new List<Vector3>(enemiesInsideAreaExceptTarget.Count + 1);
            
        //Calculate first position (normal attack target)
        Vector3 position = Target.GetPoint().Position3D() + ENEMY_POSITION_VERTICAL_OFFSET;
        targetPositions.Add(position); //(Make Y offset so the chakram displacement is towards the middle of the 
        //enemies instead of using models pivot -> feet can make the chakram deviate a lot and reduce precission). 
            
        enemiesInsideAreaExceptTarget.Sort((x, y) => //Order the enemies relative to original attack target
        {
            var positionX = x.transform.position - Target.transform.position;
            var distanceTargetX = positionX.sqrMagnitude;
            var positionY = y.transform.position - Target.transform.position;
            var distanceTargetY = positionY.sqrMagnitude;
            return (int) (distanceTargetX - distanceTargetY);
        });
            
        //Adapt list so it can only have a maximum of m_maxTargetsLimit enemies (0 Based)
        if (enemiesInsideAreaExceptTarget.Count > m_maxTargetsLimit)
        {
            // Example: 14 candidates with a limit of 10 removes the 4 farthest (indices 10 to 13),
            // leaving 11 positions counting the target.
            enemiesInsideAreaExceptTarget.RemoveRange(m_maxTargetsLimit,
                enemiesInsideAreaExceptTarget.Count - m_maxTargetsLimit);
        }
                    
        //Calculate following positions
        for (int i = 0; i < enemiesInsideAreaExceptTarget.Count; i++)
        {
            position = enemiesInsideAreaExceptTarget[i].GetPoint().Position3D() + ENEMY_POSITION_VERTICAL_OFFSET;
            targetPositions.Add(position);
        }

        return targetPositions;
    }

    /// <summary>
    /// The path length comes from the chakram's own section-distance calculation through every
    /// target position to the return point. Example with reference time 1 and distance 10: 15 m
    /// gives 1.5, clamped to 1; 5 m gives 0.5; 2 m gives 0.2, clamped to 0.4.
    /// </summary>
    private float CalculateFlyingTime(float originalFlyingTime, List<Vector3> enemiesPositions, Vector3 finalPosition)
    {
        float totalDistance = 0;
        m_chakramInstance.CalculateFlyingSectionDistances(enemiesPositions, finalPosition, out totalDistance);

        float newTime = (totalDistance * originalFlyingTime) / m_referenceDistanceInMeters;
        newTime = Mathf.Clamp(newTime, m_minFlyingTime, m_maxFlyingTime);

        return newTime;
    }

    private void GetChakramReturnPositionAndRotation(out Vector3 positionToReturn, out Quaternion finalRotation)
    {
        //Get current state for both weapon time and animation time cache
        var currentAnimatorInfo = Executer.MyAnimator.GetCurrentAnimatorStateInfo(0);

        //Cache animation state normalizedTime for later restaration
        float cachedAnimationTime = currentAnimatorInfo.normalizedTime;
        
        //Update animator to chakram grab position to calculate final position
        Executer.MyAnimator.Play(currentAnimatorInfo.shortNameHash, 0, ANIMATION_PROGRESS_TO_SAMPLE_FINAL_POSITION);
        // Update(0) applies the new pose without advancing time, so the anchor transform reflects
        // the sampled frame.
        Executer.MyAnimator.Update(0);
        
        //Save chakram position
        positionToReturn = m_weaponAnchor.position;
        finalRotation = m_weaponAnchor.rotation;
        
        //Reset animator back to its original time
        Executer.MyAnimator.Play(currentAnimatorInfo.shortNameHash, 0, cachedAnimationTime);
        // Replaying at the cached normalizedTime and updating again puts the fighter back in its
        // current pose before anything renders.
        Executer.MyAnimator.Update(0);
    }

    #endregion
    
    #region CALLBACKS

    /// <summary>
    /// Ends the action immediately if the executer dies mid-skill, restoring the weapon and
    /// destroying the chakram.
    /// </summary>
    private void OnExecuterKilled(GameObject source)
    {
        EndAction();
    }

    #endregion
}
