/*
 * Shows or hides the whole notification object and sets its badge text, falling back to the
 * sibling RebornButton when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationButton : MonoBehaviour
{

	public RebornButton button;
	public GameObject badge;
	public Text badgeTxt;

    private void Awake()
    {
        if(button == null)
        {
            button = GetComponent<RebornButton>();
        }
    }

    public void Initialize(bool _enabled, string _badgeTxt = "!")
	{
        if(gameObject != null)
        {

			gameObject.SetActive(_enabled);
			badgeTxt.text = _badgeTxt;
			badgeTxt.ArabicFix();

		}
	}

}
