/*
 * Supplies grid footprints from Building sizes, falling back to CityObstacle sizes.
 */
using UnityEngine;

public class GFFGridManager : GridManager
{
    protected override Vector2 GetSize(Transform t)
    {
        Vector2 size;
        Building building = t.GetComponent<Building>();
        if (building == null)
        {
            // An object with neither component makes this throw.
            CityObstacle cityObstacle = t.GetComponent<CityObstacle>();
            size = new Vector2(cityObstacle.xSize, cityObstacle.ySize);
        }
        else
        {
            size = new Vector2(building.xSize, building.ySize);
        }
        return size;
    }
}
