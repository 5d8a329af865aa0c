/*
 * Holds inspector references to one city object and one chest object.
 */
using Reborn.City;
using UnityEngine;

public class ChallangeAndChestWorlmapTester : MonoBehaviour
{
    public GameObject cityReference;
    public GameObject chestReference;
}
