/*
 * Component added to a fighter that applies an area passive skill to fighters within the skill's
 * hex range. Initialize picks the target side and range, runs a full check if combat is already
 * initialized, and subscribes to OnFighterAdded. After that, Update checks every frame but only
 * does work when the fighter whose turn step it is has moved. A newly added fighter forces a full
 * scan.
 */
using Zalrinix.Hexagons;
using UnityEngine;

public class PassiveAreaActionHelper : MonoBehaviour
{
    private AbstractFighter Executer;
    private PassiveSkillSO Skill;
    private AreaBoostAction Action;
    private int level;
    private bool skillApplyToAllies;
    private float skillArea = -1f;
    private SkillsManager skillsManager;        

    /// <summary>
    /// Last position seen for the current step target, shared across whichever fighter that is.
    /// </summary>
    private HexCoord cachedPosition = new HexCoord(999, 999);

    int m_skillLevel;

    public static void CreatePassiveAreaActionHelper(AbstractFighter _executer, PassiveSkillSO _skill)
    {
        // Uses the executer's stored skill level when it has data, otherwise level 0.
        int skillLevel = (_executer.HasData())? _executer.Data.GetSkillLevel(_skill.ID()) : 0;
        CreatePassiveAreaActionHelper(_executer,_skill, skillLevel);
    }

    public static void CreatePassiveAreaActionHelper(AbstractFighter _executer, PassiveSkillSO _skill, int skillLevel)
    {
        var helper = _executer.gameObject.AddComponent<PassiveAreaActionHelper>();

        helper.Executer = _executer;
        helper.Skill = _skill;
        helper.Initialize(skillLevel);
    }

    private void Initialize(int level)
    {
        SkillTarget skillTarget = Skill.skillTarget;

        // Any other target kind makes the skill apply to enemies.
        if (skillTarget == SkillTarget.ALLIES || skillTarget == SkillTarget.SOME_ALLY)
        {
            skillApplyToAllies = true;
        }

        m_skillLevel = level;

        skillArea = Skill.GetArea(m_skillLevel);
        skillsManager = CombatManager.Instance.SkillsManager;

        if (CombatManager.Instance.Initialized)
        {
            Check(true);
        }

        CombatManager.Instance.OnFighterAdded += CombatManager_Instance_OnFighterAdded;
    }

    private void OnDestroy()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnFighterAdded -= CombatManager_Instance_OnFighterAdded;
        }
    }

    private void CombatManager_Instance_OnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        Check(true);
    }

    private void Update()
    {
        Check(false);
    }

    private void Check(bool _force)
    {
        AbstractFighter currentFighter = (AbstractFighter)CombatManager.Instance.TurnsManager.StepTarget;
        if (currentFighter == null)
        {
            currentFighter = Executer; //If not our movement, at least, we should know our own position.
        }

        if (currentFighter != null)
        {
            // Unforced checks skip frames in which the current fighter stands on the cached point.
            if (!_force && currentFighter.GetPoint() == cachedPosition)
            {
                return;
            }

            cachedPosition = currentFighter.GetPoint();

            if (_force || currentFighter == Executer)
            {
                //Current fighter is the one with the skill, we know everyone is unmarked by us and we need to check all positions are correct.
                bool applyToPlayer = Executer.IsPlayer == skillApplyToAllies;
                var targets = CombatManager.Instance.GetFighters(applyToPlayer);
                foreach (var fighter in targets)
                {
                    int distance = HexCoord.Distance(Executer.GetPoint(), fighter.GetPoint());

                    // Range is inclusive: area 2 covers fighters up to two hexes away.
                    if (distance <= skillArea)
                    {
                        skillsManager.ApplyPassiveSkill(Skill, Executer, m_skillLevel, fighter);
                        // Applies to every fighter in range.
                    }
                }

            }
            else
            {
                // When another fighter moves, only that fighter is tested against the executer's
                // range.
                int distance = HexCoord.Distance(Executer.GetPoint(), currentFighter.GetPoint());

                if (distance <= skillArea)
                {
                    skillsManager.ApplyPassiveSkill(Skill, Executer, m_skillLevel, currentFighter);
                }
            }
        }
    }
}
