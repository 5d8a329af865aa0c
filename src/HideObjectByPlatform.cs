/*
 * Deactivates its GameObject on Awake when the app runs on Android or iOS and the flag for that
 * platform is set.
 */
using UnityEngine;

public class HideObjectByPlatform : MonoBehaviour
{
    public bool hideIfAndroid;
    public bool hideIfIOS;
    void Awake()
    {
        if (hideIfAndroid && Application.platform == RuntimePlatform.Android)
        {
            this.gameObject.SetActive(false);
        }

        if (hideIfIOS && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            this.gameObject.SetActive(false);
        }
    }

}
