/*
 * Moves one fighter to the clicked grid cell and asks its NewFighterAI to choose a target cell, as
 * a scene test of the AI. Awake finds the grid and initializes the AI before any query. Update
 * repeats the query on each left click, and Refresh runs it for the current position on request.
 */
using UnityEngine;
using Zalrinix.Hexagons;

public class AITester : MonoBehaviour
{
    public AbstractFighter fighter;
    public bool flee;

    private GFFGrid grid;

    void Awake()
    {
        // Needs a GFFGrid in the scene; the AI is initialized with this same grid.
        grid = FindObjectOfType<GFFGrid>();
        fighter.GetComponent<NewFighterAI>().Initialize(grid);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            grid.ClearColor();

            NewFighterAI fighterAI = fighter.GetComponent<NewFighterAI>();
            // Turns off the fighter component's own callbacks while it is placed by hand.
            fighter.enabled = false;
            fighter.transform.position = grid.GetMouseGridPoint().Position3D();

            HexCoord destination = HexCoord.origin;
            AbstractFighter target = null;
            bool shouldAttack = false;
            // Inputs come from the fighter's stats cast to int; the ref values start at origin,
            // null and false.
            fighterAI.GetTargetCell((int)fighter.GetStatValue(StatType.MOVEMENT_POINTS), (int)fighter.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST), flee, false, ref destination, ref target, ref shouldAttack, null);
        }
        
    }

    public void Refresh()
    {
        HexCoord destination = HexCoord.origin;
        AbstractFighter target = null;
        NewFighterAI fighterAI = fighter.GetComponent<NewFighterAI>();
        bool shouldAttack = false;
        fighterAI.GetTargetCell((int)fighter.GetStatValue(StatType.MOVEMENT_POINTS), (int)fighter.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST), flee, false, ref destination, ref target, ref shouldAttack, null);
    }
}
