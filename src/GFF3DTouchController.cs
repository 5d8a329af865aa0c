/*
 * Exposes a read-only pressed flag and pressure value as properties that other scripts can read.
 */
using UnityEngine;

using UnityEngine.SceneManagement;



public class GFF3DTouchController : MonoBehaviour {

	private static float MIN_PRESSURE_THRESHOLD = 0.05f;
	private float pressure;
	private bool pressed;
	private float currentPressure;

	public bool IsPressed{ get { return pressed; } }

	public float Pressure{ get { return pressure; } }


	void Update()
	{
	}


}
