/*
 * Shows or hides a bar segment: children with an Image are activated or deactivated, and other
 * children only have their Outline toggled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarSegment : MonoBehaviour
{
	public void Toggle(bool _show)
	{
		foreach(Transform child in transform)
		{
			if(child == transform)
			{
				continue;
			}

			if(child.GetComponent<Image>() != null)
			{
				child.gameObject.SetActive(_show);
			}
			else
			{
				Outline outline = child.GetComponent<Outline>();
				if(outline != null)
				{
					outline.enabled= _show;
				}
			}
		}

	}

}
