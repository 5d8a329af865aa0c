/*
 * Overwrites the attached Light's colour and intensity once at Start.
 */
using UnityEngine;

public class ScenarioLightChange : MonoBehaviour
{
	public Color newColor;
	public float newIntensity=1.5f;
	// Use this for initialization
	void Start ()
	{
		Light light = GetComponent<Light> ();
		light.color = newColor;
		light.intensity = newIntensity;
	}	
}
