/*
 * Shows or hides its GameObject as the VIP subscription flag changes; once hidden, OnDisable
 * unsubscribes it, so later changes do not reach it.
 */
using UnityEngine;

using Utils;

public class VipPlayerHUDComponent : MonoBehaviour
{
    private void OnEnable()
    {
        GameData.OnVIPSuscriptionChange += GameData_OnVIPSuscriptionChange;
    }

    private void OnDisable()
    {
        GameData.OnVIPSuscriptionChange -= GameData_OnVIPSuscriptionChange;
    }

    private void GameData_OnVIPSuscriptionChange(bool option)
    {
        this.gameObject.SetActive(option);
    }

}
