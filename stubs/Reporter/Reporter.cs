// Stand-in for the Unity Logs Viewer (Reporter): the in-game log window; nothing is drawn here.
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public void OnGUIDraw()
	{
	}
}
