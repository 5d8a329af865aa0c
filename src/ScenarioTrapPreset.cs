/*
 * Loads a list of trap configurations into the scene and stores the safe cells of one arena.
 * LoadPreset instantiates each trap prefab from Resources and snaps it to the grid. In play mode
 * it also registers the trap on its grid cell and nudges traps that end on a wall border. It can
 * merge the meshes of combinable traps into one renderer. IsSafeCell and GetSafeCells read
 * safeCellList: the first tests one position, the second draws distinct random cells that are
 * clear of occupied positions.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using System;

/// <summary>
/// Scriptable object que guarda informacion de trampas a cargar en un escenario especifico
/// </summary>
public class ScenarioTrapPreset : ScriptableObject
{
    [Tooltip("It's used in the Games Of Glory screen. It's not necesarry that haave the same number as the prese")]
    public string trapPresetNumber = string.Empty;
    public List<TrapConfig> scenarioTraps = new List<TrapConfig>();
	[Tooltip("A list of cells that can be use to save positioning a fighter in the arena")]
	public List<TrapSafeCell> safeCellList;

	/// <summary>
	/// IsSafeCell compares this against a true distance. GetSafeCells compares it against a squared
	/// distance, so the radius there is about 0.707 units.
	/// </summary>
	private const float  SECURITY_RANGE = 0.5f;

    [Serializable]
    public class TrapConfig
    {
        /// <summary>
        /// Resource name of the prefab, loaded as "Traps/" plus this string; it also becomes the
        /// name of the spawned object.
        /// </summary>
        public string trap;
        public Vector3 position;
        /// <summary>
        /// These three values are copied unchanged onto the spawned TrapController by LoadPreset.
        /// </summary>
        public int timeOn = 15;
        public int timeOff = 10;
        public int startDelay;

        /// <summary>
        /// When false, the trap keeps the rotation of its prefab.
        /// </summary>
        public bool useRotation = false;
        public Quaternion rotation;
    }

	[Serializable]
	public class TrapSafeCell
	{
		public Vector3 position;
		[Range(0, 360f)]
		public float rotationY;

		public Quaternion GetRotation()
		{
			// The right-hand factor applies first: a fixed 90 degree turn about up, then rotationY
			// about the down axis. So rotationY 0 yields a plain 90 degree yaw.
			return Quaternion.AngleAxis(rotationY,Vector3.down) * Quaternion.AngleAxis(90,Vector3.up);
		}
	}
		    
	private const string path = "Traps/";
	/// <summary>
	/// Only half of this is applied, so a border trap moves 1.75 units along its forward axis.
	/// </summary>
	private const float SNAP_OFFSET_WHEN_WALL_BORDER = 3.5f;
    
    /// <summary>
    /// Carga el preset en el grid
    /// </summary>
    /// <param name="_trapsConfigs"></param>
    public static void LoadPreset(List<TrapConfig> _trapsConfigs, bool _combineTraps)
	{
        // The first active grid found is used for snapping and cell lookup; one must exist in the
        // scene.
        GFFGrid grid = FindObjectOfType<GFFGrid>();
        // Si no estamos en play mode, eliminamos todas las trampas (por si habia algo pre-cargado). En play mode entendemos que nunca habrá nada pre-cargado
        if (!Application.isPlaying)
        {
            // Outside play mode, traps left from an earlier preview are destroyed first, so that
            // loading again in the editor does not stack duplicates.
            var traps = GameObject.FindGameObjectsWithTag("Trap");
            foreach (var trap in traps)
            {
                DestroyImmediate(trap.gameObject);
            }
        }

		List<TrapController> combinableTraps = new List<TrapController>();

        // Instanciamos todas las trampas
        foreach (TrapConfig tC in _trapsConfigs)
		{
			GameObject _trap = Resources.Load<GameObject>(path + tC.trap);
            // The trap spawns with the prefab's rotation, and useRotation may override it before
            // snapping.
            GameObject t = Instantiate(_trap, tC.position, _trap.transform.rotation);
			t.name = tC.trap;
            TrapController trapController = t.GetComponent<TrapController>();

            // Rotacion de las trampas
            if (tC.useRotation)
                trapController.transform.rotation = tC.rotation;
            
            // Las snapeamos a la grid
            grid.Snap(t.transform);

            // if we are in play mode
            if (Application.isPlaying)
            {
                // If the trap ends on the border we move it forward by half the snap offset
                GFFGridCell cell = grid.GetCell(t.transform);
                // Cells learn their trap only in play mode, so editor previews leave the grid's
                // cell data untouched.
                cell.AssignedTrap = trapController;
                
                if (cell.endsJustInTheBorder && trapController.useEndInBorderForPositioning)
                    trapController.transform.Translate(trapController.transform.forward * (SNAP_OFFSET_WHEN_WALL_BORDER * 0.5f), Space.World);
            }

            // Time on and off de la trampa, y delay en seg de cuando empieza a funcionar
            trapController.timeOn = tC.timeOn;
            trapController.timeOff = tC.timeOff;
            trapController.startDelay = tC.startDelay;
            if (trapController.canBeCombinedForOptimization)
                combinableTraps.Add(trapController);
        }

		if (combinableTraps.Count > 0)
		{
			if (_combineTraps)
			{
				// Each combinable trap adds its shared mesh and world matrix, and its own renderer
				// is switched off so that only the merged mesh is drawn.
				CombineInstance[] combine = new CombineInstance[combinableTraps.Count];
				int i;

				for (i = 0; i < combinableTraps.Count; i++)
				{
					MeshFilter meshFilter = combinableTraps[i].GetComponent<MeshFilter>();
					combine[i].mesh = meshFilter.sharedMesh;
					combine[i].transform = meshFilter.transform.localToWorldMatrix;
					meshFilter.GetComponent<MeshRenderer>().enabled = false;
				}

				Mesh combinedMesh = new Mesh();
				// The arguments merge everything into a single submesh and apply each matrix, so
				// the vertices end up in world space. This is why the holder object sits at the
				// origin with no rotation.
				combinedMesh.CombineMeshes(combine, true, true);

				GameObject combinedTraps = new GameObject("Combined Traps");
				combinedTraps.transform.position = Vector3.zero;
				combinedTraps.transform.rotation = Quaternion.identity;
				MeshFilter targetMesh = combinedTraps.AddComponent<MeshFilter>();
				targetMesh.mesh = combinedMesh;
				// The whole merged mesh uses the first trap's material, so combinable traps are
				// expected to look alike.
				combinedTraps.AddComponent<MeshRenderer>().material = combinableTraps[0].GetComponent<MeshRenderer>().material;
			}
		}
	}

	/// <summary>
	/// True if any safe cell lies closer than SECURITY_RANGE, by straight distance; an empty list
	/// gives false.
	/// </summary>
	public bool IsSafeCell(Vector3 _position)
	{
		for (int i = 0; i < safeCellList.Count; i++)
		{
			float dist = Distance(_position, safeCellList[i].position);
			if (dist < SECURITY_RANGE)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns null when the count is zero or less or exceeds the list, or when the indices run out
	/// before every slot is filled. Otherwise it returns that many distinct cells in random order.
	/// </summary>
	public TrapSafeCell[] GetSafeCells(int _numberOfSafeCells, List<Vector3> _occupiedPositions = null)
	{
		if (_numberOfSafeCells <= 0)
		{
			return null;
		}

		if (_numberOfSafeCells > safeCellList.Count)
		{
			return null;
		}

		TrapSafeCell[] result = new TrapSafeCell[_numberOfSafeCells];
        List<int> indexUsed = new List<int>();

        for (int i = 0; i < _numberOfSafeCells; i++)
		{
            // Rejected indices are counted as used too, so the list can run out. With three cells
            // and a request for two: A is rejected, B is accepted, C is rejected, and the retry
            // for slot two finds all three used and returns null.
            if (indexUsed.Count >= safeCellList.Count)
            {
                return null;
            }

            // The integer Random.Range excludes its maximum, so the index falls in 0..Count-1. The
            // check above guarantees that an unused index exists, so this redraw loop ends.
            int index = UnityEngine.Random.Range(0, safeCellList.Count);
            while (CheckAlreadyBeenUsed(index, indexUsed))
            {
                index = UnityEngine.Random.Range(0, safeCellList.Count);
            }

			if (_occupiedPositions != null)
			{
				bool hasCenflicts = false;
				for (int j = 0; j < _occupiedPositions.Count; j++)
				{
					Vector3 occupiedPosition = _occupiedPositions[j];
					Vector3 safePosition =  safeCellList[index].position;
					if (Vector3.SqrMagnitude(occupiedPosition - safePosition) < SECURITY_RANGE)
					{
						hasCenflicts = true;
						break;
					}
				}

				if (hasCenflicts)
				{
					// On a conflict this slot is drawn again and the rejected index is
					// marked as used, so it is not drawn again.
					indexUsed.Add(index);
					--i;
					continue;
				}
			}
            indexUsed.Add(index);
			result[i] = safeCellList[index];
		}

        return result;
    }

    /// <summary>
    /// Linear scan; a null or empty list means the index is unused.
    /// </summary>
    private bool CheckAlreadyBeenUsed(int _indexToCheck, List<int> _indexList)
    {
        bool _hasBeenUsed = false;
        if (_indexList != null && _indexList.Count > 0)
        {
            for (int i = 0; i < _indexList.Count; i++)
            {
                if (_indexList[i] == _indexToCheck)
                {
                    _hasBeenUsed = true;
                }
            }
        }

        return _hasBeenUsed;
    }

	/// <summary>
	/// Plain Euclidean distance, computed component by component.
	/// </summary>
	private static float Distance(Vector3 a, Vector3 b)
	{
		Vector3 dif = new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		return Mathf.Sqrt(dif.x * dif.x + dif.y * dif.y + dif.z * dif.z);
	}
}
