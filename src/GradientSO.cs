/*
 * Asset that holds a single Gradient so it can be shared as a ScriptableObject.
 */
using UnityEngine;

public class GradientSO : ScriptableObject
{
	public Gradient gradient;
	
}
