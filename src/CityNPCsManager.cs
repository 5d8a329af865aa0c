/*
 * Spawns city workers and keeps a shared set of target buildings that every worker draws from.
 * Initialize must run after CityManager is ready: it subscribes to its state changes, copies its
 * buildings, spawns and places workers, then assigns targets. Building task events and CityManager
 * state changes update selectedBuildings. Every update re-targets all workers to a random building
 * from that set, or sends them wandering when the set is empty.
 */
using Reborn.TaskManaging;
using System.Collections.Generic;
using UnityEngine;

public class CityNPCsManager : MonoBehaviour
{
    public GameObject[] npcPrefabs;
    private List<CityNPC> npcInstances;
    public int maxNPCs = 20;
    public int debugNPCs = 1;
    private List<Building> buildings = new List<Building>();
    private List<Building> selectedBuildings = new List<Building>();

    public static CityNPCsManager Instance { get; private set; }

    void Awake()
    {
        // The most recent Awake overwrites the static Instance.
        Instance = this;
    }

    void OnEnable()
    {
        Building.onBuildingTask += HandleonBuildingTask;
    }

    void OnDisable()
    {
        // Also removes the CityManager handler that Initialize added.
        Building.onBuildingTask -= HandleonBuildingTask;

        if (CityManager.Instance != null)
        {
            CityManager.Instance.Fsm.OnStateChange -= HandleOnStateChange;
        }
    }

    private void HandleOnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if (_newState == CityManager.Instance.movingState)
        {
            // While CityManager is moving a selected building, that building is taken out of the
            // targets and the workers are re-assigned.
            if (selectedBuildings.Contains(CityManager.Instance.movingState.SelectedBuilding))
            {
                SetTargetToNPCs(CityManager.Instance.movingState.SelectedBuilding, false);
            }
        }
        else
        {
            // The first test always holds in this branch, so this fires when leaving the moving
            // state and restores targets from the active buildings.
            if ((_newState != CityManager.Instance.movingState) &&
                (_oldState == CityManager.Instance.movingState))
            {
                SetTargetToNPCs(FindActiveBuildings(), true);
            }
        }
    }

    private void HandleonBuildingTask(Building _building, Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        Building building = _building;

        if (_task.type == TaskTypes.INSTALL_SLAVE_CAP)
        {
            // Only level-0 buildings are appended, with no duplicate check.
            if (building.GetLevel() == 0)
            {
                buildings.Add(building);
            }

            SetTargetToNPCs(FindActiveBuildings(), true);
        }
    }

    public void Initialize()
    {
        CityManager.Instance.Fsm.OnStateChange += HandleOnStateChange;

        buildings = new List<Building>(CityManager.Instance.buildingsInsideCity);

        npcInstances = new List<CityNPC>();

        // The count is clamped to the quality limit and debugNPCs are then added. For example, 12
        // buildings, a limit of 8 and debugNPCs 1 give 9 spawn attempts.
        int npcsNumber = Mathf.Clamp(buildings.Count, 0, QualitySettingsConfigurator.Instance.MaxNumberOfSlavesInCity);

        List<Building> activeBuildings = FindActiveBuildings();

        Gamelogic.Colors.PaletteGenerator pg = GetComponent<Gamelogic.Colors.PaletteGenerator>();

        pg.Generate();

        for (int i = 0; i < npcsNumber + debugNPCs; i++)
        {
            // If SamplePosition fails the worker is not added, so it is skipped here.
            int countBefore = npcInstances.Count;
            InstantiateNpc(i, pg.palette.colors[Random.Range(0, pg.palette.colors.Length)]);
            if (npcInstances.Count == countBefore)
            {
                continue;
            }
            // Without active buildings, workers are scattered near a random building; otherwise
            // they are placed around an active one.
            if (activeBuildings == null || activeBuildings.Count <= 0)
            {
                SetNPCRandomPosition(npcInstances[npcInstances.Count - 1]);
            }
            else
            {
                SetNPCPositionArroundBuilding(npcInstances[npcInstances.Count - 1], activeBuildings);
            }
        }

        SetTargetToNPCs(activeBuildings, true);
    }

    private List<Building> FindActiveBuildings()
    {
        // Side effect: clearing here empties the target set, so a following SetTargetToNPCs with
        // add=true rebuilds it as exactly the active buildings.
        selectedBuildings.Clear();

        List<Building> building = new List<Building>();

        for (int i = 0, count = buildings.Count; i < count; i++)
        {
            if (buildings[i].IsUpgradeActive())
            {
                building.Add(buildings[i]);
            }
        }
        return building;
    }

    private void InstantiateNpc(int _index, Color _color)
    {
        int index = Random.Range(0, npcPrefabs.Length);
        Vector3 finalPosition = Vector3.zero;
        UnityEngine.AI.NavMeshHit hit;
        // Spawns at the NavMesh point nearest the world origin within 100 units (area mask 1);
        // Initialize warps the worker afterwards.
        if (UnityEngine.AI.NavMesh.SamplePosition(finalPosition, out hit, 100.0f, 1))
        {
            var goNewNpc = Instantiate(npcPrefabs[index], hit.position, Quaternion.identity);
            goNewNpc.name = string.Format("{0}_{1}", npcPrefabs[index].name, _index);
            npcInstances.Add(goNewNpc.GetComponent<CityNPC>());
            // Using .material gives each worker its own material instance, so colors do not leak
            // between workers. A child SkinnedMeshRenderer is required.
            goNewNpc.GetComponentInChildren<SkinnedMeshRenderer>().material.color = _color;
        }
    }

    private void SetTargetToNPCs(Building _target, bool _add)
    {
        SetTargetToNPCs(new List<Building>() { _target }, _add);
    }

    private void SetTargetToNPCs(List<Building> _targets, bool _add)
    {
        // Adding merges without duplicates; removing drops only the listed buildings.
        if (_add)
        {
            for (int i = 0, count = _targets.Count; i < count; i++)
            {
                if (!selectedBuildings.Contains(_targets[i]))
                {
                    selectedBuildings.Add(_targets[i]);
                }
            }
        }
        else
        {
            for (int i = 0, count = _targets.Count; i < count; i++)
            {
                if (selectedBuildings.Contains(_targets[i]))
                {
                    selectedBuildings.Remove(_targets[i]);
                }
            }
        }

        // Every worker is re-targeted, each picking independently. A null building makes it
        // wander, which restarts its current movement.
        foreach (CityNPC item in npcInstances)
        {
            Building building = null;
            if (selectedBuildings != null && selectedBuildings.Count > 0)
            {
                building = selectedBuildings[Random.Range(0, selectedBuildings.Count)];
            }
            item.GoToBuild(building);
        }
    }

    private void SetNPCRandomPosition(CityNPC _cityNPC)
    {
        Vector3 finalPosition = Vector3.zero;

        Vector3 randomDirection = UnityEngine.Random.insideUnitSphere;
        randomDirection.y = 0;
        // The point lies within 15 units of (1,0,1). When a building exists, its position plus its
        // radius on all three axes, y included, is added.
        finalPosition = new Vector3(1, 0, 1) + (randomDirection * 15);

        if (buildings.Count > 0)
        {
            Building building = buildings[UnityEngine.Random.Range(0, buildings.Count)];
            if (building != null)
            {
                finalPosition += building.transform.position + (Vector3.one * building.GetObstacleRadious());
            }
        }

        _cityNPC.transform.Rotate(Vector3.up * Random.Range(0, 360));
        _cityNPC.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(finalPosition);
    }

    private void SetNPCPositionArroundBuilding(CityNPC _cityNpc, List<Building> _buildings)
    {
        Building building = _buildings[UnityEngine.Random.Range(0, _buildings.Count)];
        float distance = building.GetObstacleRadious();
        // Picks a point in a square of half-side equal to the radius around the building center,
        // so it can fall inside the footprint.
        Vector3 value = (Vector3.right * Random.Range(-distance, distance)) + (Vector3.forward * Random.Range(-distance, distance));
        value = building.transform.position + value;
        _cityNpc.transform.LookAt(building.transform.position);
        _cityNpc.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(value);
    }
}
