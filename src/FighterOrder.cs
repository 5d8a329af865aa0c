using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player orders on a fighter: an order to attack an enemy makes it the fighter AI's priority
/// enemy until the order is removed. Every order given is announced through OrderReceived (the
/// replay records it).
/// </summary>
public class FighterOrder : MonoBehaviour
{
	/// <summary>
	/// An order was given: the fighter, the enemy to attack, and whether it arrived while the
	/// fighter was taking its step.
	/// </summary>
	public static event Action<AbstractFighter, AbstractFighter, bool> OrderReceived;

	private AbstractFighter fighter;

	private AbstractFighter Fighter
	{
		get
		{
			if (fighter == null)
			{
				fighter = GetComponent<AbstractFighter>();
			}
			return fighter;
		}
	}

	public void GiveAttackEnemyOrder(AbstractFighter _enemy)
	{
		Fighter.MyAI.SetPriorityEnemy(_enemy, false);

		if (OrderReceived != null)
		{
			OrderReceived(Fighter, _enemy, Fighter.IsMyTurn());
		}
	}

	public void RemoveAttackEnemyOrder(AbstractFighter _enemy, bool _otherOrderAdded)
	{
		Fighter.MyAI.RemoveEnemyPriority(_enemy);
	}

	/// <summary>
	/// Fills one flag per enemy (in CombatManager.GetFighters order): whether it lies within the
	/// fighter's movement points plus attack range.
	/// </summary>
	public void GetRechableEnemiesForOrder(ref List<bool> _enemiesAtReach)
	{
		_enemiesAtReach.Clear();
		int reach = (int)Fighter.GetStatValue(StatType.MOVEMENT_POINTS) + (int)Fighter.GetStatValue(StatType.ATTACK_RANGE);
		foreach (AbstractFighter enemy in CombatManager.Instance.GetFighters(!Fighter.IsPlayer))
		{
			_enemiesAtReach.Add(Zalrinix.Hexagons.HexCoord.Distance(Fighter.GetPoint(), enemy.GetPoint()) <= reach);
		}
	}
}
