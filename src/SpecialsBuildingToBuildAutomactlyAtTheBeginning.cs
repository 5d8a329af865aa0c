/*
 * Serializable pair of a building and the transform where it is placed.
 */
using UnityEngine;

[System.Serializable]
public class SpecialsBuildingToBuildAutomactlyAtTheBeginning
{
    public Building building;
    public Transform positioToBuild;
}
