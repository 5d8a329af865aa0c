/*
 * Building subtype that adds no members and inherits all its behaviour.
 */
using UnityEngine;

public class CustomizationBuilding : Building
{

}
