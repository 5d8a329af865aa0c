/*
 * Deactivates its object on enable when Facebook login is disabled.
 */
using UnityEngine;

public class DisableIfFacebookDisabled : MonoBehaviour
{
	private void OnEnable()
	{
		if(!GameFSM.Instance.enableFacebookLogin)
			gameObject.SetActive(false);
	}
}
