/*
 * Shows or hides a background image and an arrow together, with Initialize choosing the state from
 * whether the module was played.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChainedModuleScrollBar: MonoBehaviour
{
	public Image blueBgprev;
	public Image arrow;

	public void Initialize(bool _hasPlay)
	{
		if (_hasPlay)
			EnableBar();
		else
			DisableBar();
	}

	public void EnableBar()
	{
		blueBgprev.gameObject.SetActive(true);
		arrow.gameObject.SetActive(true);
	}

	public void DisableBar()
	{
		blueBgprev.gameObject.SetActive(false);
		arrow.gameObject.SetActive(false);
	}
}
