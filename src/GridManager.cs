/*
 * Keeps a 2D occupancy grid over a bounds area, where each cell holds the Transform placed there
 * or null, and places objects with a footprint of whole cells onto it. Cells are counted from this
 * transform's position in squareSize steps along world X and Z. PlaceObjectInGrid snaps an object
 * and marks its cells when nothing else overlaps; otherwise it searches the whole grid for the
 * free footprint nearest the object and moves it there. RemoveObjectFromGrid clears only cells
 * still held by that object. CreateGrid must run, on Awake or by an earlier call, before any query
 * touches the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GridManager : MonoBehaviour {
	
	[System.Serializable]
	public class GridSize
	{
		public Vector2 size;
	}
	
	public float squareSize;

	public Bounds bounds;
	
	/// <summary>
	/// Occupancy per cell, indexed [x, z], each holding the occupying Transform or null.
	/// </summary>
	private Transform[,] gridSlots;
	
	private bool initialized = false;

	private void Awake() {
		if(!this.initialized)
		{
			this.CreateGrid();
		}
	}

	/// <summary>
	/// Grid size is bounds divided by squareSize, truncated: bounds 20 by 10 with squareSize 2 give
	/// 10 by 5 cells. Later changes to either value do not resize the grid.
	/// </summary>
	public void CreateGrid() {	
		if(this.initialized)
		{
			return;
		}
		
		this.initialized = true;
		
		int gridSizeX = (int)this.GetGridSize().x;
		int gridSizeY = (int)this.GetGridSize().y;
		
		this.gridSlots = new Transform[gridSizeX, gridSizeY];

		for (int i = 0; i < gridSizeX; i++)
		{
			for (int j = 0; j < gridSizeY; j++)
			{
				this.gridSlots[i, j] = null;
			}
		}
	}
	
	/// <summary>
	/// Returns true when the object was placed where it stands or moved to a free area, and false
	/// when no free area exists, leaving it in place. With _fillSpace false the position is set but
	/// no cells are marked.
	/// </summary>
	public bool PlaceObjectInGrid(Transform _object, Vector2 _size, float _yOffset = 0, bool _fillSpace = true)
	{
		bool doesNotFit = true;
		Transform intersectedObject = this.GetIntersectionObject(_object, _size);
		if (intersectedObject == null)
		{
			this.SnapToGrid(_object, _size, _yOffset);

			if(_fillSpace)
			{
				this.ToggleGridSlot(_object, _size, true);
			}
		}
		else		
		{	
			// A successful search places the object at height 0, so its height is reset to
			// _yOffset afterwards.
			doesNotFit = SearchAndPlaceFreeSpace(_object, _size, _fillSpace);
			if (doesNotFit)
			{
				_object.position = new Vector3(_object.position.x, _yOffset, _object.position.z);
			}
		}
		
		_object.gameObject.SetActive(false);
		_object.gameObject.SetActive(true);
		
		return doesNotFit;
	}
	
	/// <summary>
	/// Clears only cells that still hold this object, using its current position, so it must stand
	/// where it was placed.
	/// </summary>
	public void RemoveObjectFromGrid(Transform _object, Vector2 _size)
	{
		this.ToggleGridSlot(_object, _size, false);
	}
	
	/// <summary>
	/// Aligns to squareSize steps from the world origin, centring odd sizes on a cell and even
	/// sizes on a cell edge; e.g. squareSize 2, x 3.3 and size 3 give 2 + 1 = 3, while size 2 gives
	/// 2.
	/// </summary>
	public void SnapToGrid(Transform _object, Vector2 _size, float _yOffset = 0)
	{
		float x = Mathf.Floor(_object.position.x / this.squareSize) * this.squareSize + this.squareSize / 2 * (_size.x % 2);
		float y = _yOffset;
		float z = Mathf.Floor(_object.position.z / this.squareSize) * this.squareSize + this.squareSize / 2 * (_size.y % 2);

		_object.position = new Vector3(x, y, z);
	}
	
	public bool CheckIntersection(Transform _object, Vector2 _size)
	{
		return (this.GetIntersectionObject(_object, _size) != null);
	}
	
	/// <summary>
	/// Returns the first other occupant under the footprint, or the object itself when the
	/// footprint leaves the grid, so leaving the grid counts as blocked.
	/// </summary>
	private Transform GetIntersectionObject(Transform _object, Vector2 _size)
	{
		List<Transform> intersectedObject = null;
		Vector3 gridPosition = this.FromWorldCoordinatesToGrid(_object.position);

		intersectedObject = this.FindIntersectionObjects(_object, _size, (int)gridPosition.x, (int)gridPosition.z);
	
		if (intersectedObject.Count > 0)
		{
			return intersectedObject[0];
		}
		else
		{
			return null;
		}
	}
	
	public List<Transform> GetIntersectionObjects(Transform _object, Vector2 _size)
	{
		Vector3 gridPosition = this.FromWorldCoordinatesToGrid(_object.position);

		return this.FindIntersectionObjects(_object, _size, (int)gridPosition.x, (int)gridPosition.z, false);
	}
	
	/// <summary>
	/// The footprint covers size cells centred on (x, y): with size 3 at x 5 it spans 4 to 6, with
	/// size 2 it spans 4 to 5. Odd sizes gain one cell through the corrector because half of an odd
	/// size rounds down.
	/// </summary>
	private List<Transform> FindIntersectionObjects(Transform _object, Vector2 _size, int x, int y, bool _stopIfIntersects = true)
	{
		List<Transform> gridSlotList = new List<Transform>();

		int rangeX = Mathf.FloorToInt(_size.x / 2);
		int rangeY = Mathf.FloorToInt(_size.y / 2);
		int rangeCorrectorX = 0;
		int rangeCorrectorY = 0;
		if (_size.x % 2 != 0)
		{
			rangeCorrectorX = 1;
		}
		if (_size.y % 2 != 0)
		{
			rangeCorrectorY = 1;
		}

		int xMin = x - rangeX;
		int xMax = x + rangeX;
		int yMax = y + rangeY;
		int yMin = y - rangeY;

		// added corrector to ranges
		// check for array bounds
		bool isOutside = (xMin < 0 || (xMin - rangeCorrectorX > this.gridSlots.GetLength(0))
						  || xMax < 0 || (xMax + rangeCorrectorX > this.gridSlots.GetLength(0))
						  || yMax < 0 || (yMax + rangeCorrectorY > this.gridSlots.GetLength(1))
						  || (yMin < 0 || yMin - rangeCorrectorY > this.gridSlots.GetLength(1)));

		// When stopping at the first hit, leaving the grid is reported by returning the object
		// itself; otherwise only the clamped in-grid part is scanned.
		if (isOutside)
		{
			if (_stopIfIntersects)
			{
				gridSlotList.Add(_object);
				return gridSlotList;
			}
		}

		// Upper bounds are clamped to Length minus the corrector, so the exclusive loop bound
		// stays valid and still reaches the last row or column.
		xMin = Mathf.Clamp(xMin, 0, this.gridSlots.GetLength(0) - 1);
		xMax = Mathf.Clamp(xMax, 0, this.gridSlots.GetLength(0) - rangeCorrectorX);
		yMax = Mathf.Clamp(yMax, 0, this.gridSlots.GetLength(1) - rangeCorrectorY);
		yMin = Mathf.Clamp(yMin, 0, this.gridSlots.GetLength(1) - 1);
		for (int i = xMin; i < xMax + rangeCorrectorX; i++)
		{
			for (int j = yMin; j < yMax + rangeCorrectorY; j++)
			{
				if (this.gridSlots[i, j] != null && _object != null && this.gridSlots[i, j] != _object)
				{
					Transform objFound = this.gridSlots[i, j];
					if (!gridSlotList.Contains(objFound))
					{
						gridSlotList.Add(objFound);
					}
					
					if(_stopIfIntersects)
					{
						break;
					}
				}
			}

			if(_stopIfIntersects && gridSlotList.Count > 0)
			{
				break;
			}
		}

		return gridSlotList;
	}
	
	/// <summary>
	/// Uses the same centred footprint as FindIntersectionObjects around the object's current cell.
	/// Filling overwrites any occupant, while clearing leaves cells held by other objects.
	/// </summary>
	private void ToggleGridSlot(Transform _object, Vector2 _size, bool _fill)
	{
		int rangeX = Mathf.FloorToInt(_size.x / 2);
		int rangeY = Mathf.FloorToInt(_size.y / 2);
		
		Vector3 newCoord = this.FromWorldCoordinatesToGrid(_object.position);
		
		int xMin = (int)newCoord.x - rangeX;
		int xMax = (int)newCoord.x + rangeX;
		int yMax = (int)newCoord.z + rangeY;
		int yMin = (int)newCoord.z - rangeY;
		
		xMin = Mathf.Clamp(xMin, 0, this.gridSlots.GetLength(0));
		xMax = Mathf.Clamp(xMax, 0, this.gridSlots.GetLength(0));
		yMax = Mathf.Clamp(yMax, 0, this.gridSlots.GetLength(1));
		yMin = Mathf.Clamp(yMin, 0, this.gridSlots.GetLength(1));

		int rangeCorrectorX = 0;
		int rangeCorrectorY = 0;
		if (_size.x % 2 != 0)
		{
			rangeCorrectorX = 1;
		}
		if (_size.y % 2 != 0)
		{
			rangeCorrectorY = 1;
		}
			
		for (int i = xMin; i < xMax + rangeCorrectorX; i++)
		{
			for (int j = yMin; j < yMax + rangeCorrectorY; j++)
			{
				if (_fill)
				{
					this.gridSlots[i, j] = _object;
				}
				else if (!_fill && this.gridSlots[i, j] == _object)
				{
					this.gridSlots[i, j] = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Tries every origin whose footprint fits inside the grid, stores the centre cell of each free
	/// one, then picks the centre nearest the object's current cell; the first candidate is taken
	/// unconditionally because usesOtherSpace is still false. The chosen cell becomes a world
	/// position and the object is placed again through PlaceObjectInGrid, or only snapped when
	/// _fillSpace is false.
	/// </summary>
	private bool SearchAndPlaceFreeSpace(Transform _object, Vector2 _size, bool _fillSpace = true)
	{
		List<Vector2> freeSpaceSearchResult = new List<Vector2>();
		
		Vector2 optimalFreeSpace = new Vector2();
		
		Vector3 objectPosition = this.FromWorldCoordinatesToGrid(_object.position);
		Vector2 objInitialPos = new Vector2(objectPosition.x, objectPosition.z);

		bool usesOtherSpace = false;

		// The bound keeps origin plus size below the length, as the origin-based
		// GetIntersectionObjects requires; with 10 columns and size 3, origins run 0 to 6.
		for (int i = 0; i < this.gridSlots.GetLength(0) - _size.x; i++)
		{
			for (int j = 0; j < this.gridSlots.GetLength(1) - _size.y; j++)
			{
				int yOccupied = 0;
				Transform intersectedObject = this.GetIntersectionObjects(_object, _size, i, j, ref yOccupied);

				if (intersectedObject == null)
				{
					// Stores the footprint's centre cell, e.g. origin (2, 4) with size 3 by 2
					// gives (3, 5).
					freeSpaceSearchResult.Add(new Vector2(i + (int)_size.x / 2, j + (int)_size.y / 2));
				}
				else
				{
					// Skips ahead past the blocking object's depth in Y, so the search does not
					// retest rows it is known to cover. The loop increment supplies the last step.
					j += yOccupied - 1;
				}
			}
		}

		foreach (Vector2 freeSpace in freeSpaceSearchResult)
		{
			if (!usesOtherSpace || Vector2.Distance(objInitialPos, freeSpace) < Vector2.Distance(objInitialPos, optimalFreeSpace))
			{
				optimalFreeSpace = freeSpace;
				usesOtherSpace = true;
			}
		}

		if (usesOtherSpace)
		{
			_object.position = this.FromGridCoordinatesToWorld((int)optimalFreeSpace.x, (int)optimalFreeSpace.y);
			if (_fillSpace)
			{
				PlaceObjectInGrid(_object, _size, 0, true);
			}
			else
			{
				SnapToGrid(_object, _size);
			}
		}
		
		return usesOtherSpace;
	}
	
	/// <summary>
	/// Checks a footprint spanning size cells from origin (x, y), unlike the centred check, and
	/// returns the first other occupant, or the object itself when the footprint reaches past the
	/// grid.
	/// </summary>
	private Transform GetIntersectionObjects(Transform _object, Vector2 _size, int x, int y, ref int yOccupied)
	{
		Transform intersectedObject = null;
		
		int _sizeXInt = (int)_size.x;
		int _sizeYInt = (int)_size.y;

		int xMin = x;
		int yMin = y;
		int xMax = x + _sizeXInt;
		int yMax = y + _sizeYInt;

		bool isOutside = (xMin < 0 || xMin >= this.gridSlots.GetLength(0)
						  || xMax < 0 || xMax >= this.gridSlots.GetLength(0)
						  || yMax < 0 || yMax >= this.gridSlots.GetLength(1)
						  || yMin < 0 || yMin >= this.gridSlots.GetLength(1));

		if (isOutside)
		{
			return _object;
		}

		for (int i = xMin; i < xMax; i++)
		{
			for (int j = yMin; j < yMax; j++)
			{

				if (this.gridSlots[i, j] != null && _object != null && this.gridSlots[i, j] != _object)
				{
					intersectedObject = this.gridSlots[i, j];
					// Only the first hit sets the skip: rows from the origin to that hit plus the
					// blocker's depth, e.g. origin 2, hit at row 4 and depth 3 give 5, so the
					// search resumes at row 7.
					if (yOccupied == 0)
					{
						Vector2 size = GetSize(intersectedObject);
						yOccupied = j - yMin + (int)size.y;
					}

					break;
				}
			}

			if (intersectedObject != null)
			{
				break;
			}
		}

		return intersectedObject;
	}

	abstract protected Vector2 GetSize(Transform t);

	private Vector2 GetGridSize()
	{
		Vector3 boundsSize = this.bounds.size;
		
		float x = (boundsSize.x / this.squareSize);
		float y = (this.bounds.size.z / this.squareSize);

		return new Vector2(x, y);
	}
	
	private Vector3 FromGridCoordinatesToWorld(int x, int y)
	{
		return (this.transform.position + Vector3.right * (x) * this.squareSize + Vector3.forward * (y) * this.squareSize);
	}
	
	/// <summary>
	/// Converts to cell indices relative to this transform, flooring X and Z while Y is only
	/// scaled; e.g. squareSize 2 and offset (5, 0, 3) give (2, 0, 1).
	/// </summary>
	private Vector3 FromWorldCoordinatesToGrid(Vector3 _position)
	{
		Vector3 position = (_position - this.transform.position) / this.squareSize;
		position.x = Mathf.Floor (position.x);
		position.z = Mathf.Floor (position.z);

		return position;
	}

	/// <summary>
	/// Draws grid lines in the editor and, once the grid exists, a red box on each occupied cell;
	/// before CreateGrid runs only the lines are drawn.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		int gridSizeX = (int)this.GetGridSize().x;
		int gridSizeY = (int)this.GetGridSize().y;
		
		Gizmos.color = Color.green;
		
		for (int i = 0; i < gridSizeX; i++)
		{
			for (int j = 0; j < gridSizeY; j++)
			{
				Vector3 start = this.transform.position + Vector3.right * this.squareSize * i;
				Vector3 end = this.transform.position + Vector3.right * this.squareSize * i + Vector3.forward * this.bounds.size.z;
				Gizmos.DrawLine(start, end);

				start = this.transform.position + Vector3.forward * this.squareSize * j;
				end = this.transform.position + Vector3.forward * this.squareSize * j + Vector3.right * this.bounds.size.x;
				Gizmos.DrawLine(start, end);
			}
		}
		
		if (this.gridSlots == null)
		{
			return;
		}
		
		Gizmos.color = new Color(Color.red.r, Color.red.g, Color.red.b, 1f);
		
		for (int i = 0; i < gridSizeX; i++)
		{
			for (int j = 0; j < gridSizeY; j++)
			{
				if (this.gridSlots[i, j] != null)
				{
					Vector3 point = this.FromGridCoordinatesToWorld(i, j);
					Vector3 center = point + Vector3.forward * this.squareSize / 2 + Vector3.right * this.squareSize / 2;
					Gizmos.DrawCube(center,
						new Vector3(this.squareSize * 0.9f, 0.1f, this.squareSize * 0.9f));
				}
			}
		}	
		
	}
}
