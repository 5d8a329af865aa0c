/*
 * Serialisable record of one placed building: its position as doubles, level, source prefab,
 * unique id, upgrade flag and statue bonuses. GetPosition and SetPosition convert to and from a
 * Vector3.
 */
using System;
using UnityEngine;

/// <summary>
/// Armaremos un registro con las distintas variaciones del mismo edificio
/// </summary>
public class BuildingData {

    public double positionX;
    public double positionY;
    public double positionZ;
    public int level;
    public string originalPrefab;
    public string id;
    public bool upgrading;
    public BonusData.Group statuesBonuses = new BonusData.Group();

    public BuildingData() { }

    public BuildingData(Vector3 _position, int _level, string _originalPrefab) {
        positionX = _position.x;
        positionY = _position.y;
        positionZ = _position.z;
        level = _level;
        originalPrefab = _originalPrefab;
        // The id joins the prefab name and a fresh GUID with an underscore, so two buildings from
        // one prefab still get distinct ids.
        id = string.Format("{0}_{1}", _originalPrefab, Guid.NewGuid().ToString());
    }

    public Vector3 GetPosition() {
        return new Vector3((float) positionX, (float)positionY, (float)positionZ);
    }

    public void SetPosition(Vector3 _position) {
        positionX = _position.x;
        positionY = _position.y;
        positionZ = _position.z;
    }

    public override string ToString() {
        // Prints X and Z only.
        return string.Format("[BuildingData] ({0}, {1}) LVL: {2} Prefab: {3} ID: {4} Upgrading: {5}", positionX, positionZ, level, originalPrefab, id, upgrading);
    }

}
