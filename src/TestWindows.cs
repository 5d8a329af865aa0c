using System.Collections.Generic;
using UnityEngine;

public class TestWindows : MonoBehaviour
{
	public GameObject singlePlayerEvent;

	public GameObject chest;

	public List<GameObject> chestPlaceHolder = new List<GameObject>();

	public List<GameObject> singlePlayerPlaceHolders = new List<GameObject>();

	/// <summary>
	/// Puts one chest copy under each chest placeholder and one event window copy under each event
	/// placeholder; SetParent keeps world position before localPosition is zeroed.
	/// </summary>
	public void OpenWindonw()
	{
		for (int i = 0; i < chestPlaceHolder.Count; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(chest);
			gameObject.transform.SetParent(chestPlaceHolder[i].transform);
			gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		for (int j = 0; j < singlePlayerPlaceHolders.Count; j++)
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate(singlePlayerEvent);
			gameObject2.transform.SetParent(singlePlayerPlaceHolders[j].transform);
			gameObject2.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
	}
}
