/*
 * Turns off shadow receiving on each assigned renderer, once at Start.
 */
using UnityEngine;

public class DisableReceiveShadows : MonoBehaviour
{
	public Renderer[] objects;

	private void Start ()
	{
		
		foreach(Renderer renderer in objects)
		{
			renderer.receiveShadows = false;
		}
	}
}
