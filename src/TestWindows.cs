/*
 * Fills scene placeholders for display: one copy of the chest prefab per chest placeholder and one
 * copy of the single-player event prefab per event placeholder.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestWindows : MonoBehaviour
{
	public GameObject singlePlayerEvent;

	public GameObject chest;

	public List<GameObject> chestPlaceHolder = new List<GameObject>();

	public List<GameObject> singlePlayerPlaceHolders = new List<GameObject>();

	public void OpenWindonw()
	{
		for (int i = 0; i < chestPlaceHolder.Count; i++)
		{
			GameObject chestInstance = UnityEngine.Object.Instantiate(chest);
			// SetParent keeps the world position, so the next line moves the copy to the
			// placeholder's origin.
			chestInstance.transform.SetParent(chestPlaceHolder[i].transform);
			chestInstance.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		for (int j = 0; j < singlePlayerPlaceHolders.Count; j++)
		{
			GameObject eventInstance = UnityEngine.Object.Instantiate(singlePlayerEvent);
			// Same parenting as the chest copies: kept world position, then reset to the
			// placeholder's origin.
			eventInstance.transform.SetParent(singlePlayerPlaceHolders[j].transform);
			eventInstance.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
	}
}
