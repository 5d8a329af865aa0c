/*
 * Description tooltip that hides itself on any primary mouse press.
 */
using UnityEngine;

public class SuscriptionDescriptionTooltip : GeneralDescriptionTooltip
{
	protected void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Hide(false);
		}
	}
}
