/*
 * Each time this object is enabled, it shows the Facebook row and hides the Telegram row.
 */
using UnityEngine;

public class SocialWindowContent : MonoBehaviour
{
    public GameObject facebookRow;
    public GameObject telegramRow;

    public void OnEnable()
    {
        facebookRow.SetActive(true);
        telegramRow.SetActive(false);
    }
}
