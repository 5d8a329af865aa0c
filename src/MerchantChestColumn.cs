/*
 * Groups merchant chest buttons and resource bars: Initialize sets up every chest button and
 * refreshes every resource bar, and OnCloseWindow has each button drop its click handler. Calling
 * OnCloseWindow before the next Initialize keeps each button to one click subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MerchantChestColumn : MonoBehaviour
{
    public List<MerchantResourcesBarUpdate> resources;
    public List<MerchantChestButton> chestButtons = new List<MerchantChestButton>();
    public void Initialize()
    {
        for (int i = 0; i < chestButtons.Count; i++)
        {
            chestButtons[i].Initialize();
        }

        for (int i = 0; i < resources.Count; i++)
        {
            resources[i].UpdateResourceValues();
        }
    }

    public void OnCloseWindow()
    {
        for (int i = 0; i < chestButtons.Count; i++)
        {
            this.chestButtons[i].OnCloseWindow();
        }
    }
}
