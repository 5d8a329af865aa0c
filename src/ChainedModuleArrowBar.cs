/*
 * An arrow bar segment whose blue fill shows only when it is marked as played.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChainedModuleArrowBar : MonoBehaviour
{
    public Image blueImg;

    public void Initialize(bool isPlayed)
    {
        blueImg.gameObject.SetActive(isPlayed);
    }
}
