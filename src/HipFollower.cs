/*
 * Each frame, copies sibling Hip's local position onto this object once Init has found it.
 */
using UnityEngine;

public class HipFollower : MonoBehaviour
{
	Transform hip;

	public void Init()
	{
		hip = transform.parent.Find("Hip");
	}

	void Update()
	{
		if(hip != null)
		{
			transform.localPosition = hip.localPosition;
		}
	}
}
