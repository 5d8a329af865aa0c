/*
 * Holds at most one order per fighter, and each order either attacks an enemy fighter or moves to
 * a hex position. Taps go through RegisterTapOrder, which picks the player fighter to order. Both
 * the tap and drag paths end in RegisterOrder and then AddOrder, which apply the mode, type and
 * cooldown rules before storing the order. The static events announce an order about to be stored,
 * a stored order and a removed one. OrderData hooks an enemy order to its fighter's OnAttack to
 * count exchanges between the pair, and its RemoveOrder calls back into the system to drop the
 * entry and raise OrderRemoved.
 */
using System;
using System.Collections.Generic;

using Zalrinix.Hexagons;

using UnityEngine;
using UnityEngine.Serialization;

public class SoftOrderSystem : MonoBehaviour
{
    public enum OrderSystemMode
    {
        None,
        Drag,
        Tap,
        DragAndTap
    }

    public enum OrderEndMode
    {
        None,
        UserControlled,
        OrderFulfilled,
        EndOfTurn
    }


    #region members

    /// <summary>
    /// Raised before the dictionary changes, so handlers still see any previous order for the
    /// fighter.
    /// </summary>
    public static event Action<AbstractFighter, OrderData> RegisterNewOrder;

    public static event Action<AbstractFighter, OrderData> NewOrderRegistered;

    /// <summary>
    /// The bool is true when the order is removed because a new order replaces it.
    /// </summary>
    public static event Action<OrderData, bool> OrderRemoved;

    [SerializeField]
    private bool allowPositionOrders = false;

    [SerializeField]
    [FormerlySerializedAs("autoChooseFighterInEnemyTurn")]
    private bool chooseNearestPlayerFighterOnTap = false;

    [SerializeField]
    [FormerlySerializedAs("orderSystemMode")]
    private OrderSystemMode m_orderSystemMode = OrderSystemMode.DragAndTap;

    [SerializeField]
    private OrderEndMode m_orderEndMode;

    /// <summary>
    /// A new order for a fighter that already has one is rejected while this many seconds or fewer
    /// have passed since the stored order was added; with the default of 0, a second order in the
    /// same frame is still rejected.
    /// </summary>
    [SerializeField]
    private float m_timeInSecondsBetweenOrdersInSameFighter = 0f;

    //-------------------------------------------------------------------------------------------------------------------- PRIVATE
    private readonly Dictionary<AbstractFighter, OrderData> m_orders = new Dictionary<AbstractFighter, OrderData>();

	/// <summary>
	/// Set only through ResetOrderCounters; while false, successful orders leave TapOrders and
	/// DragOrders unchanged.
	/// </summary>
	private bool m_increaseCounters;

    #endregion //--------------------------------------------------------------------------------------------------------
    


    #region Unity methods
    void OnDestroy()
    {
        // The events are static, so clearing them here removes every subscriber for all instances,
        // not only those tied to this component.
        RegisterNewOrder = null;
        OrderRemoved = null;
        NewOrderRegistered = null;
    }
    #endregion


    #region public methods
    public int DragOrders { get; private set; }

	public int TapOrders { get; private set; }

    public bool IsEnabled(OrderSystemMode mode)
    {
        // None disables every mode and DragAndTap enables both; asking about DragAndTap itself is
        // true only when that is the exact mode.
        return m_orderSystemMode != OrderSystemMode.None &&
            (m_orderSystemMode == mode  || m_orderSystemMode == OrderSystemMode.DragAndTap);
    }

    public void ChangeMode(OrderSystemMode mode)
    {
        m_orderSystemMode = mode;
    }

    public OrderSystemMode GetMode()
    {
        return m_orderSystemMode;
    }

    public bool RegisterTapOrder(OrderTargetType orderType, HexCoord targetLocation)
    {
        // Only the Tap and DragAndTap modes accept taps, and a tap only ever makes an enemy order.
        if (m_orderSystemMode != OrderSystemMode.DragAndTap && m_orderSystemMode != OrderSystemMode.Tap)
        {
            return false;
        }

        if (orderType != OrderTargetType.Enemy)
        {
            return false;
        }

        AbstractFighter targetFighter = null;

        ITurnTarget currentTurnTarget = CombatManager.Instance.TurnsManager.StepTarget;

        // During a player fighter's step, that fighter is ordered; if it already holds an order
        // and chooseNearestPlayerFighterOnTap is set, the player fighter nearest the tapped cell
        // takes the order instead. Outside a player step, the nearest fighter is used only with
        // that flag; otherwise no fighter is found and the tap fails.
        if (currentTurnTarget != null && currentTurnTarget.IsPlayer)
        {
            targetFighter = (AbstractFighter)currentTurnTarget;

            bool hasOrder = CombatManager.Instance.SoftOrderSystem.HasOrder(targetFighter);

            if (hasOrder && chooseNearestPlayerFighterOnTap)
            {
                targetFighter = GetClosestPlayerFighter(targetLocation);
            }
        }
        else if (chooseNearestPlayerFighterOnTap)
        {
            targetFighter = GetClosestPlayerFighter(targetLocation);
        }

		bool status = false;

		if (targetFighter != null)
		{
			int stepCount = CombatManager.Instance.TurnsManager.StepCount;

			// The order is stamped with the current step count and counted as a tap order.
			status = RegisterOrder(orderType, targetFighter, targetLocation, stepCount, true);
		}

        return status;
    }

	public bool RegisterOrder(OrderTargetType _orderType, AbstractFighter followOrderFighter, HexCoord _targetLocation, int stepCount, bool tapOrder = false)
	{
        // Unlike the tap path, this accepts any mode other than None.
        if (m_orderSystemMode == OrderSystemMode.None)
        {
            return false;
        }

        if (_orderType == OrderTargetType.Position && !allowPositionOrders)
        {
            return false;
        }

        // No enemy is passed, so AddOrder looks up the enemy at the target cell.
        bool status = AddOrder(_orderType, followOrderFighter, null, _targetLocation, stepCount);

		if (status && m_increaseCounters)
		{
			if (tapOrder)
			{
				TapOrders ++;
			}
			else
			{
				DragOrders ++;
			}
		}

		return status;
	}



	public bool HasOrder(AbstractFighter _fighter, out OrderData _order)
	{
		bool status = false;

        if (m_orders.TryGetValue(_fighter, out _order))
        {
            status = true;
        }

		return status;
	}

	public bool HasOrder(AbstractFighter _fighter)
	{
		return m_orders.ContainsKey(_fighter);
	}

	public bool EnemyHasOrder(AbstractFighter enemy)
	{
		bool found = false;

		foreach (KeyValuePair<AbstractFighter, OrderData> kvp in m_orders)
		{
			if (kvp.Value.OrderType == OrderTargetType.Enemy)
			{
				// The first enemy order aimed at this enemy ends the search; other order types are
				// ignored.
				found = (kvp.Value.Enemy == enemy);

				if (found)
				{
					break;
				}
			}
		}

		return found;
	}

	public OrderData GetOrder(AbstractFighter fighter)
	{
		OrderData fighterOrder = null;
		// Returns null for a fighter without an order.
		m_orders.TryGetValue(fighter, out fighterOrder);

		return fighterOrder;		
	}

	public void RemoveOrder(OrderData _order, bool otherOrderAdded = false)
	{
		// Removes whatever order is stored under the fighter, and OrderRemoved is raised even when
		// no entry was found.
		if (m_orders.ContainsKey(_order.Fighter))
		{
			m_orders.Remove(_order.Fighter);
		}

        if (OrderRemoved != null)
		{
			OrderRemoved(_order, otherOrderAdded);
		}
	}

	public void RemoveAllOrders(AbstractFighter _fighter)
	{
        if (m_orders.ContainsKey(_fighter))
        {
            RemoveAllOrdersNow(_fighter);
        }
	}

	public void RemoveAllOrdersNow(AbstractFighter _fighter)
	{
		OrderData fighterOrder = null;

		if (m_orders.TryGetValue(_fighter, out fighterOrder))
		{
			// Calls the system's RemoveOrder directly, so OrderRemoved is raised with
			// otherOrderAdded false.
			RemoveOrder(fighterOrder);
		}
	}



	public bool PositionOrderEnabled()
	{
		return allowPositionOrders;
	}

	public OrderEndMode GetEndOrderMode()
	{
		return m_orderEndMode;
	}

	public void ResetOrderCounters(bool increaseCounters)
	{
		// Zeroes both counters and sets whether later successful RegisterOrder calls are counted.
		m_increaseCounters = increaseCounters;

		TapOrders = 0;
		DragOrders = 0;
	}

    public Dictionary<AbstractFighter, OrderData> GetAllOrders()
    {
        // Returns the live dictionary, not a copy, so changes made by a caller alter the stored
        // orders.
        return m_orders;
    }
	#endregion public methods



	#region private methods

	private bool AddOrder(OrderTargetType _orderType, AbstractFighter followOrderFighter, AbstractFighter _enemy, HexCoord _targetLocation, int stepCount)
	{
        // ClearAll removes the fighter's order and reports false, so it is never counted as a new
        // order.
        if (_orderType == OrderTargetType.ClearAll)
		{
			RemoveAllOrdersNow(followOrderFighter);

			return false;
		}

		OrderData fighterOrder = null;

		if (HasOrder(followOrderFighter, out fighterOrder))
		{
            float time = Time.timeSinceLevelLoad;

            // Example: with a 0.5 s gap and a stored order added at 10.0 s, a new order at 10.3 s
            // gives 0.3, which is within the gap, so it is rejected.
            if (time - fighterOrder.TimeStampInSecondsWhenAdded <= m_timeInSecondsBetweenOrdersInSameFighter)
            {
                return false;
            }
        }

		OrderData newOrder = null;

        if (_orderType == OrderTargetType.Enemy)
		{
			if (_enemy == null)
			{
				GFFGrid hexGrid = CombatManager.Instance.Grid;
				// The enemy is whatever fighter the target cell holds, asked for with the opposite
				// of the ordering fighter's IsPlayer flag.
				GFFGridCell cell = hexGrid.GetCell(_targetLocation);

				_enemy = cell.GetFighterIfAny(!followOrderFighter.IsPlayer);
			}

			if (_enemy == null)
			{
				return false;
			}

			// A dead enemy can't be the target of an order.
			if (_enemy.IsDead())
			{
				return false;
			}

			newOrder = new OrderData(this, followOrderFighter, _enemy, stepCount);
		}
		else if (_orderType == OrderTargetType.Position)
		{
			newOrder = new OrderData(this, followOrderFighter, _targetLocation, stepCount);
		}

		if (newOrder != null)
		{
            if (RegisterNewOrder != null)
            {
                RegisterNewOrder(followOrderFighter, newOrder);
            }

			// A new fighter gets a placeholder entry. Otherwise the old order removes itself with
			// otherOrderAdded true, which deletes the key and raises OrderRemoved. In both cases
			// the indexer assignment below then stores the new order.
			if (!m_orders.ContainsKey(followOrderFighter))
			{
				m_orders.Add(followOrderFighter, null);
			}
			else
			{
			    m_orders[followOrderFighter].RemoveOrder(true);
			}

			m_orders[followOrderFighter] = newOrder;

            if (NewOrderRegistered != null)
			{
				NewOrderRegistered(followOrderFighter, newOrder);
			}
		}

		return true;
	}

    private AbstractFighter GetClosestPlayerFighter(HexCoord enemyLocation, bool skipFighterWithOrders = true)
    {
        GFFGrid hexGrid = CombatManager.Instance.Grid;
        GFFGridCell cell = hexGrid.GetCell(enemyLocation);

        AbstractFighter enemy = cell.GetFighterIfAny(false);
        bool enemyHasOtherOrders = EnemyHasOrder(enemy);

        AbstractFighter closestFighter = null;

        // Squared distances are compared; they rank fighters the same as real distances without
        // taking a square root.
        float distance = int.MaxValue;
        Vector3 enemyLocPos = enemyLocation.Position3D();

        AbstractFighter[] playerFighters = CombatManager.Instance.GetFighters(true);

        int checkedFightersWithOrders = 0;

        for (int i = 0; i < playerFighters.Length; i++)
        {
            AbstractFighter fighter = playerFighters[i];
            OrderData fighterOrder = GetOrder(fighter);

            // Fighters whose enemy order already targets the enemy at this cell are skipped and
            // counted.
            if (skipFighterWithOrders && fighterOrder != null && fighterOrder.OrderType == OrderTargetType.Enemy)
            {
                if (fighterOrder.Enemy == enemy)
                {
                    checkedFightersWithOrders++;
                    continue;
                }
            }

            float dist = (enemyLocPos - fighter.transform.position).sqrMagnitude;

            if (dist < distance)
            {
                closestFighter = fighter;
                distance = dist;
            }
        }

        // If every player fighter was skipped, including when there are none, the search runs once
        // more without skipping; with no fighters it returns null.
        if (checkedFightersWithOrders == playerFighters.Length)
        {
            if (skipFighterWithOrders)
            {
                closestFighter = GetClosestPlayerFighter(enemyLocation, false);
            }
        }

        return closestFighter;
    }

	#endregion private methods



	#region OrderData
    public class OrderData 
    {
        private readonly SoftOrderSystem softOrderSystem;

		public OrderData(SoftOrderSystem _orderSystem, AbstractFighter _fighter, AbstractFighter _enemy, int stepCount)
		{
            softOrderSystem = _orderSystem;

            Fighter = _fighter;
            OrderType = OrderTargetType.Enemy;
			FulfilledCount = 0;
            StepCount = stepCount;
            TimeStampInSecondsWhenAdded = Time.timeSinceLevelLoad;

            Enemy = _enemy;
            // Location stores the enemy's point at creation, but GetLocation reads the enemy's
            // current point for enemy orders.
            Location = Enemy.GetPoint();

            // Only enemy orders subscribe to the fighter's attacks; RemoveOrder unsubscribes
            // before the system drops the entry.
            Fighter.OnAttack += FighterOnAttack;
		}

        public OrderData(SoftOrderSystem _orderSystem, AbstractFighter _fighter, HexCoord _location, int stepCount)
        {
            softOrderSystem = _orderSystem;

            Fighter = _fighter;
            OrderType = OrderTargetType.Position;
            FulfilledCount = 0;
            StepCount = stepCount;
            TimeStampInSecondsWhenAdded = Time.timeSinceLevelLoad;

            Location = _location;
        }

		public AbstractFighter Fighter { get; private set; }

		public OrderTargetType OrderType { get; private set; }

		public AbstractFighter Enemy { get; private set; }

		public int FulfilledCount { get; private set; }

        public int StepCount { get; private set; }

        public float TimeStampInSecondsWhenAdded { get; private set; }

        private HexCoord Location { get; set; }

		public void RemoveOrder(bool orderOrderAdded = false)
		{
            // Both order types end in the system's RemoveOrder, which drops the fighter's entry
            // and raises OrderRemoved.
            if (OrderType == OrderTargetType.Enemy)
			{
				Fighter.OnAttack -= FighterOnAttack;

				softOrderSystem.RemoveOrder(this, orderOrderAdded);
			}
            else if (OrderType == OrderTargetType.Position)
			{
				softOrderSystem.RemoveOrder(this, orderOrderAdded);
			}
		}

		public HexCoord GetLocation()
		{
            // HexCoord.origin is returned for any type other than Enemy or Position.
            HexCoord loc = HexCoord.origin;

            if (OrderType == OrderTargetType.Enemy)
            {
                loc = Enemy.GetPoint();
            }
            else if (OrderType == OrderTargetType.Position)
            {
                loc = Location;
            }

			return loc;
		}

		private void EnemyKilled(AbstractFighter _fighter)
		{
            if (_fighter == Enemy || _fighter == Fighter)
			{
				RemoveOrder(false);
			}
		}

        private AbstractFighter.AttackResult FighterOnAttack(AbstractFighter.AttackResult attackResult)
        {
            if (OrderType != OrderTargetType.Enemy)
            {
                return attackResult;
            }

            // Trap, wall, cliff, damage-condition and skill attacks don't count toward the order;
            // every path hands the result back unchanged, so the attack proceeds as before.
            if (attackResult.attackType == AttackTypes.TRAP
                || attackResult.attackType == AttackTypes.WALL
                || attackResult.attackType == AttackTypes.CLIFF
                || attackResult.attackType == AttackTypes.DAMAGE_CONDITION
                || attackResult.attackType == AttackTypes.SKILL)
            {
                return attackResult;
            }

            // Counts attacks in either direction between the ordered fighter and its enemy.
            if ((attackResult.attacker == Fighter && attackResult.target == Enemy) ||
                (attackResult.attacker == Enemy && attackResult.target == Fighter))
            {
                ++FulfilledCount;
            }

            return attackResult;
		}
	}
	#endregion OrderData
}
