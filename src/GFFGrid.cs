using System;
using System.Collections.Generic;
using UnityEngine;
using Zalrinix.Hexagons;

/// <summary>
/// The hex battle grid. The grid lies on the ground plane with the hex (0, 0) at the world origin,
/// so a cell's world position is its HexCoord position (see HexCoord). Its cells are the
/// GFFGridCell children it holds; a grid with no cell children (one created in code) makes one
/// NORMAL cell for every hex within gridRadius steps of the origin. Cells are gathered on first
/// use.
/// Fighters find cells, paths (A*), reachable cells and attack targets through it, and it turns
/// clicks into OnCellClicked / OnEnemyCellClicked while a selection is running.
/// </summary>
public class GFFGrid : MonoBehaviour
{
	public delegate void CellClickedHandler(HexCoord _point);

	/// <summary>
	/// A cell was clicked: while StartSelectingCell runs, only its cells; otherwise any hex.
	/// </summary>
	public event CellClickedHandler OnCellClicked;

	/// <summary>
	/// A cell holding one of the enemies given to StartSelectingEnemies was clicked.
	/// </summary>
	public event CellClickedHandler OnEnemyCellClicked;

	/// <summary>
	/// Whether cells are drawn (coloured) while selecting and path finding.
	/// </summary>
	public bool showGrid;

	/// <summary>
	/// Radius, in hexes around the origin, of the grid made when it holds no cells.
	/// </summary>
	public int gridRadius = 4;

	/// <summary>
	/// Colour of a cell with nothing to show.
	/// </summary>
	public Color defaultCellColor = new Color(1f, 1f, 1f, 0.2f);

	private List<GFFGridCell> m_listOfCells;
	private Dictionary<HexCoord, GFFGridCell> m_cells;
	private int m_maxDistance;

	private readonly HashSet<HexCoord> m_selectableCells = new HashSet<HexCoord>();
	private bool m_selectingCells;
	private readonly List<AbstractFighter> m_selectableEnemies = new List<AbstractFighter>();

	/// <summary>
	/// Every cell of the grid.
	/// </summary>
	public List<GFFGridCell> listOfCells
	{
		get
		{
			EnsureCells();
			return m_listOfCells;
		}
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			HexCoord point = GetMouseGridPoint();
			RaiseClick(point);
		}
	}

	#region CELLS
	//--------------------------------------------------------------------
	private void EnsureCells()
	{
		if (m_cells != null)
		{
			return;
		}

		m_cells = new Dictionary<HexCoord, GFFGridCell>();
		m_listOfCells = new List<GFFGridCell>(GetComponentsInChildren<GFFGridCell>(true));

		if (m_listOfCells.Count == 0)
		{
			foreach (HexCoord hex in HexKit.WithinRange(HexCoord.origin, gridRadius))
			{
				m_listOfCells.Add(CreateCell(hex));
			}
		}

		m_maxDistance = 0;
		foreach (GFFGridCell cell in m_listOfCells)
		{
			HexCoord hex = HexCoord.AtPosition(cell.transform.position);
			cell.SetHexCoord(hex);
			m_cells[hex] = cell;
			m_maxDistance = Mathf.Max(m_maxDistance, HexCoord.Distance(hex, HexCoord.origin));
			cell.Initialize(showGrid);
		}
	}

	private GFFGridCell CreateCell(HexCoord _hex)
	{
		GameObject cellObject = new GameObject("Cell " + _hex.q + "," + _hex.r);
		cellObject.transform.SetParent(transform, false);
		cellObject.transform.position = _hex.Position3D();

		GameObject spriteObject = new GameObject("Sprite");
		spriteObject.transform.SetParent(cellObject.transform, false);
		SpriteRenderer sprite = spriteObject.AddComponent<SpriteRenderer>();
		sprite.color = defaultCellColor;
		sprite.enabled = showGrid;

		GameObject textObject = new GameObject("Text");
		textObject.transform.SetParent(cellObject.transform, false);

		GFFGridCell cell = cellObject.AddComponent<GFFGridCell>();
		cell.spriteRenderer = sprite;
		cell.cellText = textObject.AddComponent<TextMesh>();
		cell.celltype = GFFGridCell.CellTypes.NORMAL;
		cell.obstacleColor = Color.red;
		cell.cantStayColor = Color.black;
		return cell;
	}

	/// <summary>
	/// The cell at a hex, or null outside the grid.
	/// </summary>
	public GFFGridCell GetCell(HexCoord _point)
	{
		EnsureCells();
		GFFGridCell cell;
		m_cells.TryGetValue(_point, out cell);
		return cell;
	}

	/// <summary>
	/// The cell at a path node's hex, or null outside the grid.
	/// </summary>
	public GFFGridCell GetCell(HexPathNode _node)
	{
		return GetCell(_node.Location);
	}

	/// <summary>
	/// The cell under a transform, or null outside the grid.
	/// </summary>
	public GFFGridCell GetCell(Transform _transform)
	{
		return GetCell(HexCoord.AtPosition(_transform.position));
	}

	public bool IsInsideGrid(HexCoord _point)
	{
		EnsureCells();
		return m_cells.ContainsKey(_point);
	}

	/// <summary>
	/// The hex under a world position.
	/// </summary>
	public HexCoord GetPoint(Vector3 _position)
	{
		return HexCoord.AtPosition(_position);
	}

	/// <summary>
	/// World position of a hex's centre, on the ground.
	/// </summary>
	public Vector3 GetPosition(HexCoord _point)
	{
		return _point.Position3D();
	}

	/// <summary>
	/// Moves a transform to the centre of the hex it stands on, keeping its height.
	/// </summary>
	public void Snap(Transform _transform)
	{
		Vector3 position = GetPosition(GetPoint(_transform.position));
		position.y = _transform.position.y;
		_transform.position = position;
	}

	/// <summary>
	/// Largest number of steps from the origin to a cell.
	/// </summary>
	public float GetMaxDistance()
	{
		EnsureCells();
		return m_maxDistance;
	}

	/// <summary>
	/// The hex under the mouse, on the ground plane seen by the main camera (the origin without a
	/// camera).
	/// </summary>
	public HexCoord GetMouseGridPoint()
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return HexCoord.origin;
		}

		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		Plane ground = new Plane(Vector3.up, Vector3.zero);
		float enter;
		if (!ground.Raycast(ray, out enter))
		{
			return HexCoord.origin;
		}

		return HexCoord.AtPosition(ray.GetPoint(enter));
	}

	/// <summary>
	/// Clears per-round state: reservations, selections and colours.
	/// </summary>
	public void ResetForNewRound()
	{
		foreach (GFFGridCell cell in listOfCells)
		{
			AbstractFighter holder = cell.WhoHasReserved();
			if (holder != null)
			{
				cell.CancelReserve(holder);
			}
		}

		ClearColor();
	}
	//--------------------------------------------------------------------
	#endregion

	#region DRAWING
	//--------------------------------------------------------------------
	/// <summary>
	/// Shows or hides the cells.
	/// </summary>
	public void ToggleGrid(bool _show)
	{
		showGrid = _show;
		foreach (GFFGridCell cell in listOfCells)
		{
			SpriteRenderer sprite = cell.GetComponentInChildren<SpriteRenderer>();
			if (sprite != null)
			{
				sprite.enabled = _show;
			}
		}

		ClearColor();
	}

	/// <summary>
	/// Ends the running cell and enemy selections, and gives every cell its resting colour and
	/// empties its text.
	/// </summary>
	public void ClearColor()
	{
		StopSelecting();
		if (!showGrid)
		{
			return;
		}

		foreach (GFFGridCell cell in listOfCells)
		{
			cell.Color = defaultCellColor;
			if (cell.cellText != null)
			{
				cell.cellText.text = string.Empty;
			}
		}
	}

	private void Paint(HexCoord _point, Color _color)
	{
		if (!showGrid || _color == Color.clear)
		{
			return;
		}

		GFFGridCell cell = GetCell(_point);
		if (cell != null)
		{
			cell.Color = _color;
		}
	}
	//--------------------------------------------------------------------
	#endregion

	#region SELECTION
	//--------------------------------------------------------------------
	/// <summary>
	/// Starts a cell selection: the cells the fighter can reach with its movement points (see
	/// GetCellCost; a step can be taken while any point is left, so the last one may overspend),
	/// painted with the colour. The fighter's own cell is not among them. With _ignoreFighters,
	/// cells holding fighters can be selected and crossed. Returns the reachable cells, each with
	/// its path cost.
	/// </summary>
	public HexPathNode[] StartSelectingCell(AbstractFighter _fighter, int _movementPoints, Color _color, int _nearEnemyMovementCost, bool _ignoreFighters)
	{
		HexCoord start = _fighter.GetPoint();
		List<AbstractFighter> enemies = GetLivingEnemies(_fighter.IsPlayer);

		List<HexPathNode> reachable = new List<HexPathNode>();
		Dictionary<HexCoord, int> bestCost = new Dictionary<HexCoord, int>();
		HexBRPQ open = new HexBRPQ();

		HexBRPQNode startNode = new HexBRPQNode(start, 0, 0, null);
		open.Enqueue(startNode);
		bestCost[start] = 0;

		while (open.Count > 0)
		{
			HexBRPQNode current = open.Dequeue();
			if (current.PathCost > bestCost[current.Location])
			{
				continue;
			}

			if (current.Location != start)
			{
				reachable.Add(current);
			}

			if (current.PathCost >= _movementPoints)
			{
				continue;
			}

			for (int direction = 0; direction < 6; direction++)
			{
				HexCoord next = current.Location.Neighbor(direction);
				float stepCost = CellCost(_ignoreFighters, _nearEnemyMovementCost, next, _fighter, int.MaxValue, enemies);
				if (stepCost <= 0f)
				{
					continue;
				}

				int nextCost = current.PathCost + (int)stepCost;
				int known;
				if (bestCost.TryGetValue(next, out known) && known <= nextCost)
				{
					continue;
				}

				bestCost[next] = nextCost;
				HexBRPQNode node = new HexBRPQNode(next, nextCost, HexCoord.NormalizeDirection(direction + 3), current);
				node.Priority = nextCost;
				open.Enqueue(node);
			}
		}

		m_selectingCells = true;
		m_selectableCells.Clear();
		foreach (HexPathNode node in reachable)
		{
			m_selectableCells.Add(node.Location);
			Paint(node.Location, _color);
		}

		return reachable.ToArray();
	}

	/// <summary>
	/// Starts an enemy selection: a click on one of these fighters' cells raises
	/// OnEnemyCellClicked.
	/// </summary>
	public void StartSelectingEnemies(AbstractFighter[] _enemies)
	{
		m_selectableEnemies.Clear();
		if (_enemies == null)
		{
			return;
		}

		foreach (AbstractFighter enemy in _enemies)
		{
			if (enemy == null)
			{
				continue;
			}

			m_selectableEnemies.Add(enemy);
			Paint(enemy.GetPoint(), Color.red);
		}
	}

	private void StopSelecting()
	{
		m_selectingCells = false;
		m_selectableCells.Clear();
		m_selectableEnemies.Clear();
	}

	private void RaiseClick(HexCoord _point)
	{
		foreach (AbstractFighter enemy in m_selectableEnemies)
		{
			if (enemy != null && enemy.GetPoint() == _point)
			{
				if (OnEnemyCellClicked != null)
				{
					OnEnemyCellClicked(_point);
				}
				return;
			}
		}

		if (m_selectingCells && !m_selectableCells.Contains(_point))
		{
			return;
		}

		if (OnCellClicked != null)
		{
			OnCellClicked(_point);
		}
	}
	//--------------------------------------------------------------------
	#endregion

	#region PATHS
	//--------------------------------------------------------------------
	/// <summary>
	/// Cost of stepping from _from onto _to for a fighter of the given side: 0 when the hex cannot
	/// be entered (outside, a cell nobody can stay on, or a cell held or reserved by another
	/// fighter unless _ignoreFighters), _nearEnemyMovementCost when the hex touches a living enemy,
	/// 1 otherwise; never more than _maxCost.
	/// </summary>
	public float GetCellCost(bool _ignoreFighters, bool _isPlayer, int _nearEnemyMovementCost, HexPathNode _from, HexCoord _to, AbstractFighter _fighter, int _maxCost)
	{
		return CellCost(_ignoreFighters, _nearEnemyMovementCost, _to, _fighter, _maxCost, GetLivingEnemies(_isPlayer));
	}

	private float CellCost(bool _ignoreFighters, int _nearEnemyMovementCost, HexCoord _to, AbstractFighter _fighter, int _maxCost, List<AbstractFighter> _enemies)
	{
		GFFGridCell cell = GetCell(_to);
		if (cell == null || !cell.CanStay)
		{
			return 0f;
		}

		if (!_ignoreFighters && !cell.IsAccessible(_fighter))
		{
			return 0f;
		}

		float cost = cell.Cost();
		if (_nearEnemyMovementCost > cost)
		{
			foreach (AbstractFighter enemy in _enemies)
			{
				if (HexCoord.Distance(enemy.GetPoint(), _to) == 1)
				{
					cost = _nearEnemyMovementCost;
					break;
				}
			}
		}

		return Mathf.Min(cost, _maxCost);
	}

	/// <summary>
	/// A* path from the fighter's cell to the target. When the target cannot be reached the path
	/// leads to the reachable cell nearest to it. See the longer overload.
	/// </summary>
	public HexPathNode[] GetAStarPath(AbstractFighter _fighter, HexCoord _target, Color _color, int _nearEnemyMovementCost = 1, int group_id = 0)
	{
		return GetAStarPath(_fighter, _fighter.GetPoint(), _target, _fighter.IsPlayer, _color, _nearEnemyMovementCost);
	}

	/// <summary>
	/// A* path from _start to _target for a fighter of the given side, priced with GetCellCost.
	/// The path begins with _start. Cells held by allies or enemies are crossed only with the
	/// matching flag; with _targetCanBeOccupied the target may hold a fighter. With _partialPath,
	/// an unreachable target gives the path to the reachable cell nearest to it; without, null.
	/// The path's cells are painted with the colour.
	/// </summary>
	public HexPathNode[] GetAStarPath(AbstractFighter _fighter, HexCoord _start, HexCoord _target, bool _isPlayer, Color _color, int _nearEnemyMovementCost = 1,
		bool _passThroughAllies = false, bool _passThroughEnemies = false, bool _partialPath = true, bool _targetCanBeOccupied = false)
	{
		List<AbstractFighter> enemies = GetLivingEnemies(_isPlayer);

		HexPathNode[] path;
		HexKit.Path(out path, _start, _target, (HexPathNode _node, HexCoord _to) =>
		{
			GFFGridCell cell = GetCell(_to);
			if (cell == null || !cell.CanStay)
			{
				return 0;
			}

			bool ignoreFighters = _to == _target && _targetCanBeOccupied;
			if (!ignoreFighters && !cell.IsAccessible(_fighter))
			{
				bool allyHere = cell.OccupiedBy(_isPlayer, _fighter);
				bool enemyHere = cell.OccupiedBy(!_isPlayer, _fighter);
				bool reservedOnly = !allyHere && !enemyHere;
				if (reservedOnly || (allyHere && !_passThroughAllies) || (enemyHere && !_passThroughEnemies))
				{
					return 0;
				}
			}

			return (uint)Mathf.Max(1f, CellCost(true, _nearEnemyMovementCost, _to, _fighter, int.MaxValue, enemies));
		}, _partialPath);

		if (path != null)
		{
			foreach (HexPathNode node in path)
			{
				Paint(node.Location, _color);
			}
		}

		return path;
	}
	//--------------------------------------------------------------------
	#endregion

	#region TARGETS
	//--------------------------------------------------------------------
	/// <summary>
	/// Fighters not of side _isPlayer within _range steps of the fighter (the fighter itself left
	/// out).
	/// </summary>
	public AbstractFighter[] InAttackRange(AbstractFighter _fighter, int _range, bool _isPlayer, bool _includeBanners = false)
	{
		return InAttackRange(_fighter.GetPoint(), _range, _isPlayer, _includeBanners, _fighter);
	}

	/// <summary>
	/// Fighters not of side _isPlayer within _range steps of a hex.
	/// </summary>
	public AbstractFighter[] InAttackRange(HexCoord _point, int _range, bool _isPlayer, bool _includeBanners = false)
	{
		return InAttackRange(_point, _range, _isPlayer, _includeBanners, null);
	}

	private AbstractFighter[] InAttackRange(HexCoord _point, int _range, bool _isPlayer, bool _includeBanners, AbstractFighter _exclude)
	{
		List<AbstractFighter> result = new List<AbstractFighter>();
		foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters(!_isPlayer, _exclude, false, _includeBanners))
		{
			if (fighter != null && !fighter.IsDead() && HexCoord.Distance(_point, fighter.GetPoint()) <= _range)
			{
				result.Add(fighter);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Whether the target lies within _range steps of the executer (no search, just distance).
	/// </summary>
	public bool CheapInAttackRange(AbstractFighter _executer, AbstractFighter _target, int _range, bool _targetIsPlayer)
	{
		return HexCoord.Distance(_executer.GetPoint(), _target.GetPoint()) <= _range;
	}

	/// <summary>
	/// The enemies (banners included) hit by the fighter attacking a hex. The struck cells are the
	/// hex itself, the straight line from the fighter through it up to _attackDistance steps, and,
	/// for a radius above 1, the cells within _attackRadius - 1 steps of the hex that are also
	/// within _attackDistance steps of the fighter (radius 2 sweeps the hex and its two sides,
	/// radius 3 spins round the fighter).
	/// </summary>
	public AbstractFighter[] GetEnemiesInAttackArea(int _attackRadius, int _attackDistance, HexCoord _point, AbstractFighter _fighter)
	{
		HexCoord origin = _fighter.GetPoint();
		int distance = Mathf.Max(1, _attackDistance);

		HashSet<HexCoord> area = new HashSet<HexCoord>();
		area.Add(_point);

		int direction = origin.NeighborIndex(_point);
		if (direction >= 0)
		{
			for (int step = 1; step <= distance; step++)
			{
				area.Add(origin + HexCoord.NeighborVector(direction) * step);
			}
		}

		if (_attackRadius > 1)
		{
			foreach (HexCoord hex in HexKit.WithinRange(_point, _attackRadius - 1))
			{
				int fromOrigin = HexCoord.Distance(origin, hex);
				if (fromOrigin > 0 && fromOrigin <= distance)
				{
					area.Add(hex);
				}
			}
		}

		area.Remove(origin);

		List<AbstractFighter> result = new List<AbstractFighter>();
		foreach (AbstractFighter enemy in CombatManager.Instance.GetFighters(!_fighter.IsPlayer, null, false, true))
		{
			if (enemy != null && !enemy.IsDead() && area.Contains(enemy.GetPoint()) && !result.Contains(enemy))
			{
				result.Add(enemy);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// The nearest living enemy of the fighter, or null.
	/// </summary>
	public AbstractFighter GetNearestEnemy(AbstractFighter _fighter)
	{
		return GetNearestEnemy(_fighter, CombatManager.Instance.GetFighters(!_fighter.IsPlayer));
	}

	/// <summary>
	/// The living fighter of the list nearest to the fighter (the first of equals), or null.
	/// </summary>
	public AbstractFighter GetNearestEnemy(AbstractFighter _fighter, AbstractFighter[] _enemies)
	{
		return GetNearestFighter(_fighter.GetPoint(), _enemies);
	}

	/// <summary>
	/// The living fighter of the list nearest to a hex (the first of equals), or null.
	/// </summary>
	public AbstractFighter GetNearestFighter(HexCoord _point, AbstractFighter[] _fighters)
	{
		AbstractFighter nearest = null;
		int nearestDistance = int.MaxValue;
		if (_fighters == null)
		{
			return null;
		}

		foreach (AbstractFighter fighter in _fighters)
		{
			if (fighter == null || fighter.IsDead())
			{
				continue;
			}

			int distance = HexCoord.Distance(_point, fighter.GetPoint());
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = fighter;
			}
		}

		return nearest;
	}

	/// <summary>
	/// Where a target hit by the attacker ends when pushed _cells steps from _targetPoint along
	/// the attacker's facing turned by _angle degrees. The push stops before a hex outside the
	/// grid, a wall or a cell held by another fighter, and stops on a trap or cliff (the push
	/// then deals with it). Returns _targetPoint when it cannot move.
	/// </summary>
	public HexCoord GetValidTargetPointInStraightOrPerpendicularLine(AbstractFighter _target, AbstractFighter _attacker, HexCoord _targetPoint, int _cells, float _angle)
	{
		Vector2 direction = GetHexForwardDirection(_attacker.MyTransform.eulerAngles.y, _angle);
		HexCoord step = new HexCoord((int)direction.x, (int)direction.y);

		HexCoord result = _targetPoint;
		for (int i = 0; i < _cells; i++)
		{
			HexCoord next = result + step;
			GFFGridCell cell = GetCell(next);
			if (cell == null || cell.celltype == GFFGridCell.CellTypes.WALL || !cell.IsAccessible(_target))
			{
				break;
			}

			result = next;
			if (!cell.CanStay || cell.IsATrap())
			{
				break;
			}
		}

		return result;
	}

	private List<AbstractFighter> GetLivingEnemies(bool _isPlayer)
	{
		List<AbstractFighter> enemies = new List<AbstractFighter>();
		if (CombatManager.Instance == null)
		{
			return enemies;
		}

		foreach (AbstractFighter enemy in CombatManager.Instance.GetFighters(!_isPlayer))
		{
			if (enemy != null && !enemy.IsDead())
			{
				enemies.Add(enemy);
			}
		}

		return enemies;
	}
	//--------------------------------------------------------------------
	#endregion

	#region DIRECTIONS
	//--------------------------------------------------------------------
	/// <summary>
	/// The neighbour offset (q, r) nearest to the facing of a yaw (degrees about Y, 0 along +Z)
	/// turned by _angle degrees.
	/// </summary>
	public static Vector2 GetHexForwardDirection(float _yAngle, float _angle = 0f)
	{
		HexCoord offset = HexCoord.NeighborVector(GetDirectionIndex(_yAngle + _angle));
		return new Vector2(offset.q, offset.r);
	}

	/// <summary>
	/// The hex _distance steps from _point along the transform's facing turned by _angle degrees.
	/// </summary>
	public static HexCoord GetHexForwardPoint(Transform _transform, HexCoord _point, float _angle, float _distance = 1f)
	{
		return GetHexForwardPoint(_transform.eulerAngles.y, _point, _angle, _distance);
	}

	/// <summary>
	/// The hex _distance steps from _point along a yaw turned by _angle degrees.
	/// </summary>
	public static HexCoord GetHexForwardPoint(float _yAngle, HexCoord _point, float _angle, float _distance = 1f)
	{
		return _point + HexCoord.NeighborVector(GetDirectionIndex(_yAngle + _angle)) * Mathf.RoundToInt(_distance);
	}

	/// <summary>
	/// Index of the neighbour direction nearest to a yaw. A yaw turns clockwise from +Z seen from
	/// above, neighbour i lies at 30 + 60 * i degrees counterclockwise from +X: yaw 0 is
	/// neighbour 1.
	/// </summary>
	private static int GetDirectionIndex(float _yaw)
	{
		float mathAngle = 90f - _yaw;
		int index = Mathf.RoundToInt((mathAngle - 30f) / 60f);
		return HexCoord.NormalizeDirection(index);
	}
	//--------------------------------------------------------------------
	#endregion
}
