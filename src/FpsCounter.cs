/*
 * Shows the average frame rate in a GUIText on debug builds, recomputed every updateInterval
 * seconds. The text turns red below 10, yellow below 30 and green otherwise.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
	public float updateInterval = 0.5f;

	public bool dontDestroyOnload = true;

	private float accum = 0.0f;
	private int frames = 0;


	private float timeleft;

	private void Awake()
	{
		// The counter is destroyed entirely in non-debug builds and in video mode.
		if (!Debug.isDebugBuild || DeveloperMenu.VideoMode)
		{
			Destroy(gameObject);
			return;
		}
		if (dontDestroyOnload)
		{
			DontDestroyOnLoad(this);
		}
	}

	// Use this for initialization
	void Start()
	{
		if (!GetComponent<GUIText>())
		{
			enabled = false;
			return;
		}

		timeleft = updateInterval;
	}

	// Update is called once per frame
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Sums per-frame rates scaled by timeScale; dividing by frames gives their mean, so a
		// paused game reads 0.
		accum += Time.timeScale / Time.deltaTime;
		++frames;

		if (timeleft <= 0.0)
		{
			// display two fractional digits (f2 format)
			float fps = accum / frames;
			string maintext = System.String.Format("{0:F2} FPS", fps);
			GetComponent<GUIText>().text = maintext;
			if (fps < 10)
			{
				GetComponent<GUIText>().material.color = Color.red;
			}
			else if (fps < 30)
			{
				GetComponent<GUIText>().material.color = Color.yellow;
			}
			else
			{
				GetComponent<GUIText>().material.color = Color.green;
			}
			timeleft = updateInterval;

			accum = 0.0f;
			frames = 0;
		}
	}
}
