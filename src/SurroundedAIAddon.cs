using UnityEngine;

/// <summary>
/// This AI module will evaluate the state when _target or the _executer is surrounded by enemies.
/// </summary>
public class SurroundedAIAddon : SkillAIDirectorAddon
{
    public bool target = false;
    public bool allys = false;

    /// <summary>
    /// Returns MIN with no fighter able to attack the reference fighter, NORMAL with one, MAX with
    /// two or more.
    /// </summary>
    public override int EvaluateAddon(AbstractFighter _executer, AbstractFighter _target, Vector3 _position)
    {
        int count = 0;

        AbstractFighter refTarget = target ? _target : _executer;
        // By default counts the executer's opponents; with allys set it counts the executer's own
        // side.
        bool enemySelector = allys ? _executer.IsPlayer : !_executer.IsPlayer;

        var potentialEnemies = CombatManager.Instance.GetFighters(enemySelector);
        foreach (var enemy in potentialEnemies)
        {
            bool canAttack = enemy.CanAttackTo(refTarget);
            if (canAttack)
                count++;
        }

        int mod = MIN;
        if (count == 1)
            mod = NORMAL;
        else if (count >= 2)
            mod = MAX;

        return mod;
    }
}
